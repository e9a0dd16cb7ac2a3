/*
 * Runs a scripted defence-deck tutorial on a Unity scene, driven by a single step counter,
 * nTutorialStep, that moves through 0, 30, 40…90, 100, 110, 120, 121, 130, 140 and 150. Taps on
 * the full-screen tutorial label go to TutorialTouch; taps on hero icons, the move icon and tiles
 * go to HeroIconTouch, HeroMoveIconTouch and HeroTileTouch. Each handler acts only at its own step
 * and then advances the counter, so the player must follow the guide arrow in order. Hero
 * placement is mirrored into UserData.userInfo.defensePosition, four entries per slot, and the
 * back button at step 140 sends that array to the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TorroRo;

public class TutorialDefence : MonoBehaviour
{
/// <summary>
/// Interaction modes; the hero handlers check and switch these to decide whether a tile touch moves
/// an existing hero or places a new one.
/// </summary>
public enum _SceneMode
	{
		None = 0,
		Normal,
		DragNewTower,
		TowerSelect,
		HeroSelect,
		MoveHero,
		AddHero,
		DragOldTower,
		DeleteEffect
	}

	/// <summary>
	/// Followers whose renderers ActiveUnits toggles; heroes are appended by CreateHero and read by
	/// SetHeroDefenceMode and HeroIconTouch.
	/// </summary>
	public List<Transform> listFollowers = new List<Transform>();
	public List<Transform> listHeros = new List<Transform>();
	public List<Transform> listEmptyFollowerSlots = new List<Transform>();
	private Transform tutorialLabel;
	private Transform tutorialUI;
	private Transform mainUI;
	private Transform deckUI;
	private Transform lockEffect;
	private Transform guideEffect;
	/// <summary>
	/// Hero currently selected by HeroTouch; ResetSelectMark restores its shadow material and
	/// HeroTileTouch reparents it.
	/// </summary>
	private Transform dragHero;
	private Transform lastOverdHeroTile;
	private _SceneMode nSceneMode;
	/// <summary>
	/// Character chosen from the icon bar; HeroTileTouch uses its CharIndex when writing
	/// defensePosition.
	/// </summary>
	private Char selectedHeroInfo;
	private Camera mainCamera;
	private Material matMChoice;
	private Material matShadow;
	private int nBuildPoint;

	/// <summary>
	/// Static handle assigned in Awake so other scripts, and OnEnable itself, can reach the live
	/// instance.
	/// </summary>
	public static TutorialDefence my = null;
	public _SceneMode SceneMode
	{
		get { return nSceneMode; }
		set { nSceneMode = value; }
	}

    void Awake()
    {
        // Awake runs before OnEnable, so `my` is already set when OnEnable checks it on first
        // activation.
        TutorialDefence.my = this;
    }


    /// <summary>
    /// Runs after OnEnable and replaces the "territory" music started there once 0.1 s has passed.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);
        // The territory level maps onto six town tracks in a cycle: ilevel 3 gives "town_3",
        // ilevel 7 gives (6 % 6) + 1 = "town_1".
        SoundManager.my.bgmSoundPlay("town_" + ((int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ilevel"))-1)%6 + 1), true);
    }

	void OnEnable()
	{
        SoundManager.my.bgmSoundPlay("territory", true);
        

		// Invoking a delegate with no subscribers throws NullReferenceException, so that one case
		// is swallowed and setup continues.
		try{DelegateWizard.uiAllWindowClose();} catch(NullReferenceException) {} 
		if (TutorialDefence.my != null)
		{
            // The main game UI is hidden while the tutorial's own copy of it is shown in its
            // place.
            Transform n = GameObject.Find("GameScene").transform.FindChild("UI Root/MainUI");
            if (TutorialManager.My.tutorialLockIconDic != null && TutorialManager.My.tutorialLockIconDic.Count > 0 && TutorialManager.My.tutorialLockIconDic["Button_Defence"] != null)
            { TutorialManager.My.tutorialLockIconSetActive(false, "Button_Defence"); }
            n.gameObject.SetActive(false);

            GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);

			tutorialUI = GameObject.Find("TutorialUIRoot").transform;
			
			mainUI = tutorialUI.FindChild("TutorialMainUI");
			mainUI.gameObject.SetActive(true);
			mainUI.FindChild("Sprite/Tutorial_User_Info/Anchor_TopLeft/UserInfo/NickName").GetComponent<UILabel>().text = UserData.userInfo.player_name;
			mainUI.FindChild("Sprite/Tutorial_User_Info/Anchor_TopLeft/UserInfo/Fame").GetComponent<UILabel>().text = UserData.userInfo.fameRatings.ToString();

			// The level label shows the 0-based Level plus one for the character whose CharIndex
			// is 1; if several match, the last one wins.
			for (int i = 0; i < UserData.userInfo.charList.Count; i++)
			{
				Char aChar = UserData.userInfo.charList[i];
				if(aChar.CharIndex == 1)
				{
					mainUI.FindChild("Sprite/Tutorial_User_Info/Anchor_TopLeft/UserInfo_L/LevelLabel").GetComponent<UILabel>().text = (aChar.Level+1).ToString();
				}
			}
			
			deckUI = tutorialUI.FindChild("DefenseDeckUI");
			deckUI.gameObject.SetActive(false);
			
			// set characters which have been got in user info
			Transform charPos = transform.FindChild("Char Pos");
			if(charPos != null)
			{
				CreateHeroes(charPos);
				CreateFollowers(charPos);
			}
			

			// instantiate the filtered tutorial label
			tutorialLabel = CreateFilteredLabel(string.Empty);
			// Dialogue entry 0 of sheet 88010009 is the first prompt; later steps show entries 1
			// to 8 in order.
			tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010009", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 0);
		
            // Records tutorial 210001, which in turn loads the territory level unless that index
            // is already on the user's list.
            setTutorialListUpdate("210001");
			mainCamera = transform.FindChild("Main Camera").GetComponent<Camera>();
		}
	}

	void OnDisable()
	{
		// Stops any running InvokeEffectCheck or InvokeCameraZoomIn polling so it cannot fire
		// while the object is disabled.
		CancelInvoke();
	}
	

	void BackButtonTouch(GameObject go)
	{
        // Only accepted after the guide arrow has been moved onto the back button at step 130;
        // setting 150 first blocks repeat taps while the request is pending.
        if (nTutorialStep != 140)
            return;
        nTutorialStep = 150;

        // CancelInvoke stops every pending Invoke on this behaviour, not a named one.
        CancelInvoke();
        // The strings are joined without quotes, so ["-1","3"] becomes {"deck":[-1,3]}.
        string sendData = "{\"deck\":["+ string.Join(",", UserData.userInfo.defensePosition) + "]}";
        // The success and error callbacks do the same thing, so tutorial 210000 is recorded
        // whatever the server answers.
        CyvotorRequests.JsonApi("user/defence/deck/" + UserData.UserSaveData.Uuid, sendData, (int code, string strText) =>
        {
            Debug.Log("RestClinet.JsonAPI success");
            setTutorialListUpdate("210000");
        }, (int code, string strText) =>
        {
            Debug.Log("RestClinet.JsonAPI success");
            setTutorialListUpdate("210000");
        });
	}

    void setTutorialListUpdate(string strTutorialNum)
    {
        // An index already on the list returns early, so neither the server update nor the level
        // load happens twice.
        for (int i = 0; i < UserData.userInfo.tutorialListInfo.Count; i++)
        {
            if (UserData.userInfo.tutorialListInfo[i] == strTutorialNum)
                return;
        }

        // Sends a PUT carrying the tutorial index, then loads the scene found from the user's
        // territory row.
        var ret = CLogicClients.Instance.simulate("user/tutorial/update/", REST.HTTPMethod.PUT, new Dictionary<string, string>()
		{
			{"index", strTutorialNum}
		});
        BlackScreenLoad.levelLoad(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex)));

    }

	/// <summary>
	/// Places one hero model per character and fills defensePosition, which holds four entries per
	/// slot: slot i covers indices 4i to 4i+3.
	/// </summary>
	void CreateHeroes(Transform charPos)
	{
		List<Char> aList = UserData.userInfo.charList;
		Transform tileTransform = transform.FindChild("Arrangement/Arrangement/Pos/My");
		for (int i = 0; i < aList.Count; i++)
		{
			// Characters beyond the number of "My" tiles get no model, and their four entries are
			// set to "-1".
			if(i < tileTransform.childCount)
			{
				Char aChar = aList[i];
				if(aChar != null)
				{
					CreateHero(charPos, i + 1, aChar);
					for (int j = 0; j < 4; j++) 
					{
						// For example, the character at i = 1 writes its CharIndex into entries 4
						// to 7.
						UserData.userInfo.defensePosition[(4 * i) + j] = aChar.CharIndex.ToString();
					}
				}
			}
			else
			{
				for (int j = 0; j < 4; j++) 
				{
					UserData.userInfo.defensePosition[(4 * i) + j] = "-1";
				}
			}
		}
	}

	/// <summary>
	/// Builds a display-only hero from the prefab keyed by the eight-digit DefIndex, so 123 is
	/// looked up as "00000123". nPosIndex is the 1-based defence slot stored on its CharDeck.
	/// </summary>
	public Transform CreateHero(Transform charPos, int nPosIndex, Char hasHero)
	{	
        // instantiate the character model
		string charName = hasHero.DefIndex.ToString("00000000");
		Transform aTransform = ((GameObject)Instantiate(YMManager.my.prefabDic[charName])).transform;
        // Kept inactive while the battle components are removed, then re-enabled.
        aTransform.gameObject.SetActive(false);
		// set parent to the correct tile
		aTransform.parent = getCharPosEmpty(charPos, true);
		aTransform.localPosition = Vector3.zero;
		aTransform.localEulerAngles = Vector3.zero;
		aTransform.localScale = Vector3.one;
		// Dropping "(Clone)" keeps the name as the eight-digit index, which HeroIconTouch and
		// HeroTouch slice to find the character.
		aTransform.name = aTransform.name.Replace("(Clone)", string.Empty);
		
		// remove battle components
        Destroy(aTransform.gameObject.GetComponent<CharBattle>());
        Destroy(aTransform.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
        aTransform.gameObject.SetActive(true);

        ((GameObject)aTransform.gameObject).AddComponent<TutorialDefenceNavMove>().key = aTransform.parent.parent.name;

        // set weapon
        string weaponName = UserData.userInfo.charList.Find(x => x.DefIndex.ToString("00000000") == charName).WeaponIndex.ToString("00000000");
        aTransform.gameObject.GetComponent<SevenChar>().weaponSet(weaponName);

        // set collider layer
		SelsaTra.setLayer(aTransform, LayerMask.NameToLayer("Default"));
		
		// play idle animation
		aTransform.gameObject.animation.Play(YMManager.my.aniDic["Idle01"]);
		
		// add box collider
		BoxCollider aCollider = aTransform.gameObject.AddComponent<BoxCollider>();
		// Starts disabled as a trigger offset half a unit up; other code can enable it when it is
		// needed.
		aCollider.isTrigger = true;
		aCollider.center = Vector3.up * 0.5f;
		aCollider.enabled = false;
		
		// add character deck script
		CharDeck aCharDeck = aTransform.gameObject.AddComponent<CharDeck>();
		aCharDeck.TargetDefSlot = nPosIndex;
		
		// add element to proper list
		listHeros.Add(aTransform);
		
		return aTransform;
	}
	
	/// <summary>
	/// Collects every child-less grandchild of charPos; it appends without clearing, so calling it
	/// twice repeats slots.
	/// </summary>
	public void initEmptyFollowerSlot(Transform charPos)
	{
		int nCurrentTerritoryNum = SelsaTra.getTerritoryIndex();
		for( int i = 0; i < charPos.childCount; ++i)
		{
			Transform pos = charPos.GetChild(i);
			int posChild = pos.childCount;
			for (int j = 0; j < posChild; ++j)
			{
				Transform child = pos.GetChild(j);
				if(child.childCount <= 0)
				{
					listEmptyFollowerSlots.Add(child);
				}
			}
		}
	}

	void CreateFollowers(Transform _charPos)
	{
	}

	/// <summary>
	/// Returns the first child-less grandchild of charPos, or null when all are filled. For heroes
	/// inside the C-position area, only groups whose name minus characters 4 to 6 equals "CPos" are
	/// searched, so "CPos001" qualifies.
	/// </summary>
	public Transform getCharPosEmpty(Transform charPos, bool bIsHero)
	{
		int nCurrentTerritoryNum = SelsaTra.getTerritoryIndex();
		if(SelsaTra.isInCPos(charPos) && bIsHero == true)
		{
			for( int i = 0; i < charPos.childCount; ++i)
			{
				Transform pos = charPos.GetChild(i);
				if(pos.name.Remove(4, 3) != "CPos") continue;
				int posChild = pos.childCount;
				for (int j = 0; j < posChild; ++j)
				{
					Transform child = pos.GetChild(j);
					if(child.childCount <= 0)
					{
						return child ;
					}
				}
			}			
		}
		else
		{
			for( int i = 0; i < charPos.childCount; ++i)
			{
				Transform pos = charPos.GetChild(i);
				int posChild = pos.childCount;
				for (int j = 0; j < posChild; ++j)
				{
					Transform child = pos.GetChild(j);
					if(child.childCount <= 0)
					{
						return child ;
					}
				}
			}
		}
		return null ;
	}
	
	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so any existing child can be
	/// picked with equal odds.
	/// </summary>
	public Vector3 getRandomPos(string parentKey)
	{
		// role a dice to decide location, this assumes that a slot EXISTS
		Transform aTransform = transform.FindChild("Char Pos/" + parentKey);
		return aTransform.GetChild(UnityEngine.Random.Range(0, aTransform.childCount)).position;
	}
	/// <summary>
	/// Tutorial progress; the values are spaced so that each handler's case labels show which step
	/// it owns.
	/// </summary>
	int nTutorialStep = 0;
	public void TutorialTouch(GameObject go)
	{
		// Reached through the TutorialFilter button that CreateFilteredLabel wires to this method;
		// steps not listed here ignore the tap.
		switch (nTutorialStep) 
		{
		// defence button touch
		case 0:
			tutorialLabel.gameObject.SetActive(false);
			UnLockEffect(mainUI.FindChild("Sprite/temp/Tutorial_Button_Defence"));
			// Step 30 waits for InvokeEffectCheck to see the unlock animation end, and that check
			// moves on to 40.
			nTutorialStep = 30;
			break;
			
		// set mode defence
		case 40:
			// The arrow left on the Defence button by InvokeEffectCheck is put away before the
			// deck UI opens.
			ResetGuideEffect();

			SetModeDefence();
			// instantiate the hero icons
			CreateHeroIcons();
			
			// instantiate the filtered tutorial label
			tutorialLabel.gameObject.SetActive(true);
			tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010009", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 1);
			nTutorialStep = 41;
			break;
		case 41:
			tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010009", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 2);
			// Steps 41 through 70 only show dialogue entries 2 to 6, one per tap.
			nTutorialStep = 50;
			break;
		case 50:
			tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010009", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 3);
			nTutorialStep = 60;
			break;
		case 60:
			tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010009", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 4);
			nTutorialStep = 61;
			break;
		case 61:
			tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010009", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 5);
			nTutorialStep = 70;
			break;
		case 70:
			tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010009", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 6);
		
			nTutorialStep = 90;
			break;
			
		case 90:
			// Only the second hero icon gets its collider back, so HeroIconTouch can be triggered
			// by that icon alone.
			tutorialLabel.gameObject.SetActive(false);
			
			// guide effect for touching second heroes icon
			setGuideEffect(deckUI.FindChild("HeroIcon/Hero2"), 1f);
			deckUI.FindChild("HeroIcon/Hero2").GetComponent<BoxCollider>().enabled = true;
			
			nTutorialStep = 100;
			break;
			
		case 121:
			tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010009", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 8);
		
			nTutorialStep = 130;
			break;
			
		case 130:	
			tutorialLabel.gameObject.SetActive(false);
			// guide effect for back button	
			setGuideEffect(deckUI.FindChild("Back"), 1f);
			// The arrow is moved to the UI layer so it renders with the deck UI back button rather
			// than with the 3D scene.
			SelsaTra.setLayer(guideEffect, LayerMask.NameToLayer("UI"));
			guideEffect.gameObject.layer = LayerMask.NameToLayer("UI");
			
			nTutorialStep = 140;
			break;
		}
	}
	
	/// <summary>
	/// Reuses the single "Lock Effect1" object: it is reparented under the button, reset and played
	/// once, while polling every 0.05 s watches for the end.
	/// </summary>
	public void UnLockEffect(Transform parent)
	{
		// unlock effect
		parent.FindChild("Lock").gameObject.SetActive(false);
		this.lockEffect = tutorialUI.FindChild("Lock Effect1");
		lockEffect.gameObject.SetActive(false);
		lockEffect.parent = parent;
		lockEffect.animation.wrapMode = WrapMode.Once;
		lockEffect.localEulerAngles = Vector3.zero;
		lockEffect.localPosition = Vector3.zero;
		lockEffect.localScale = Vector3.one;
		lockEffect.gameObject.SetActive(true);
		InvokeRepeating("InvokeEffectCheck", 0f ,0.05f);
		SoundManager.my.effectSoundPlay("lockopen");
	}
	
	void InvokeEffectCheck()
	{
		// Waits until the one-shot animation stops; only step 30 has work to do, and polling is
		// cancelled either way.
		if(lockEffect.animation.isPlaying == false)
		{
			switch (nTutorialStep)
			{
			// defence button touch
			case 30:
				setGuideEffect(lockEffect.parent, 1f);
				
				// The lock effect is returned under mainUI and hidden, so the button can be
				// unlocked again later.
				lockEffect.parent = mainUI;
				lockEffect.gameObject.SetActive(false);
				
				
				nTutorialStep = 40;
				break;
			}
			CancelInvoke();
		}
	}
	
	/// <summary>
	/// There is a single shared "Arrow1" arrow; calling this moves it away from wherever it was.
	/// HeroTileTouch relies on that name to find the guided tile.
	/// </summary>
	public void setGuideEffect(Transform parent, float fScale)
	{
		guideEffect = tutorialUI.FindChild("Arrow1");
		// Turned off before reparenting and back on after, so it is re-enabled at its new parent
		// with a reset transform.
		guideEffect.gameObject.SetActive(false);
		
		guideEffect.parent = parent;
		guideEffect.localEulerAngles = Vector3.zero;
		guideEffect.localPosition = Vector3.zero;
		guideEffect.localScale = Vector3.one * fScale;
		guideEffect.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Parks the arrow under the tutorial UI root, hidden, so it is no longer a child of a tile or
	/// button.
	/// </summary>
	public void ResetGuideEffect ()
	{
		if(guideEffect != null)
		{
			guideEffect.parent = tutorialUI;
			guideEffect.gameObject.SetActive(false);
		}
	}
	
	public Transform CreateFilteredLabel(string strText)
	{
		GameObject aGameObject = Instantiate(YMManager.my.prefabDic["TutorialLabel"]) as GameObject;
		Transform aTransform = aGameObject.transform;
		aTransform.parent = tutorialUI;
		aTransform.localPosition = Vector3.zero;
		aTransform.localEulerAngles = Vector3.zero;
		aTransform.localScale = Vector3.one;
		
		UIButtonMessage aUIButtonMessage = aTransform.FindChild("TutorialFilter").GetComponent<UIButtonMessage>();
		aUIButtonMessage.target = this.gameObject;
		// Every tap on the label's full-screen filter is routed to TutorialTouch, which is how the
		// dialogue steps advance.
		aUIButtonMessage.functionName = "TutorialTouch";
		
		return aTransform;
	}
	
	/// <summary>
	/// Switches from the overview to the deck arrangement view; nothing happens if
	/// "Arrangement/CameraPos" is absent.
	/// </summary>
	void SetModeDefence()
	{
		Transform pos = transform.FindChild("Arrangement/CameraPos");
		if(pos != null)
		{
			mainUI.gameObject.SetActive(false);
			ActiveUnits(false);
			deckUI.gameObject.SetActive(true);
			Transform heroStatue = transform.FindChild("HeroStatue");
			
			if(heroStatue != null)
			{
				heroStatue.gameObject.SetActive(false);
			}
			
            transform.FindChild("Arrangement/SelectBox").gameObject.SetActive(true);
			transform.FindChild("Arrangement/SelectBox/Weapon").gameObject.SetActive(true);
			transform.FindChild("Arrangement/Arrangement").gameObject.SetActive(true);

			setImpossibleAreaRed("Arrangement/SelectBox/Impossible", true);
			transform.FindChild("Arrangement/SettingLine").gameObject.SetActive(true);
			
			nSceneMode = _SceneMode.Normal;
			
			SetHeroDefenceMode();
			UpdateUI();
			
			if((mainCamera.animation) != null)
			{
				mainCamera.animation.enabled = true;
				string aniName = SelsaTra.getTerritoryCameraAniName(mainCamera.animation, "DC_001");
				// Stopping, rewinding to 0 and playing restarts the zoom clip from its first frame
				// even if it was mid-play.
				mainCamera.animation.Stop(aniName);
				mainCamera.animation[aniName].normalizedTime = 0;
				mainCamera.animation.Play(aniName);
				// Polled every 0.02 s until the clip finishes, then InvokeCameraZoomIn disables
				// the animation so the camera stays at the final frame.
				InvokeRepeating("InvokeCameraZoomIn", 0, 0.02f);
			}
		}
	}
	
	void InvokeCameraZoomIn()
	{
		if(mainCamera.animation.isPlaying == false)
		{
			if(mainCamera.animation)
			{
				mainCamera.animation.Stop(SelsaTra.getTerritoryCameraAniName(mainCamera.animation, "DC_001"));
				mainCamera.animation.enabled = false;
			}
			CancelInvoke();
		}
	}
	
		public void UpdateUI()
	{
		int nTerritoryIndex = SelsaTra.getTerritoryIndex();

		// The cost limit comes from the fieldbuild row 99011000 + fieldLevel, so fieldLevel 2
		// reads row 99011002.
		string strAttributeFind = AutoXmlParser.Instance.getAttributeFind("fieldbuild", "idataindex", (99011000 + UserData.userInfo.fieldLevel).ToString(), "icastleweaponcost");
		int nCurrentBuildPoint = int.Parse(strAttributeFind);
		
		// Needed BuildPoint UPDATE
		deckUI.FindChild("CostFrame/CostText").GetComponent<UILabel>().text = nBuildPoint + "/" + nCurrentBuildPoint;
		
		SelsaTra.ResetPublicResource();
	}
	
	public void ActiveUnits(bool bIsActive)
	{
		// Only renderers are switched off, so followers stay active and keep their positions; aura
		// children are deactivated instead.
		for (int i = 0; i < listFollowers.Count; i++) 
		{
			if(listFollowers[i])
			{
				listFollowers[i].FindChild("Character").GetComponent<SkinnedMeshRenderer>().enabled = bIsActive;
				listFollowers[i].FindChild("Shadow").GetComponent<MeshRenderer>().enabled = bIsActive;

				Transform aura = listFollowers[i].FindChild("Aura");
				if(aura != null)
				{
					aura.GetComponent<MeshRenderer>().enabled = bIsActive;
					for (int i2 = 0; i2 < aura.childCount; i2++) 
					{
						aura.GetChild(i2).gameObject.SetActive(bIsActive);
					}
				}
			}
		}
	}
	
	public void setImpossibleAreaRed(string strPath, bool isActive)
	{
		Transform pObject = transform.FindChild(strPath);
		// The parent is always activated; isActive only switches the tiles' renderers.
		pObject.gameObject.SetActive(true);
		for (int i = 0; i < pObject.childCount; i++) 
		{
			Transform tile = pObject.GetChild(i);
			tile.GetComponent<MeshRenderer>().enabled = isActive;
		}
	}
	
	public void SetHeroDefenceMode()
	{
		for (int i = 0; i < listHeros.Count; i++) 
		{
			Transform aHero = listHeros[i];
			// Each hero's CharDeck receives this object's transform to enter defence mode.
			aHero.GetComponent<CharDeck>().SetHeroDefenceMode(transform);
		}
	}
	
	public void CreateHeroIcons()
	{
		Transform heroIconParent = deckUI.FindChild("HeroIcon");
		Transform heroIcon1 = heroIconParent.GetChild(0);
		Transform heroIcon = heroIcon1;
		// Icons are built only once: if clones already exist beyond the template, nothing is
		// changed.
		if(heroIconParent.childCount <= 1)
		{
			for (int i = 0; i < UserData.userInfo.charList.Count; i++) 
			{
				if(i > 0)
				{
					heroIcon = ((GameObject)Instantiate(heroIcon1.gameObject)).transform;
					heroIcon.parent = heroIconParent;
					heroIcon.localScale = heroIcon1.localScale;
					heroIcon.localEulerAngles = heroIcon1.localEulerAngles;
					// Clones are spaced 130 units apart, so the third character (i = 2) sits 260
					// units right of the template and is named "Hero3".
					heroIcon.localPosition = heroIcon1.localPosition + Vector3.right * 130f * i;
					heroIcon.name = "Hero" + (i + 1);
					// Every icon starts without a working collider; step 90 later enables Hero2
					// only.
					heroIcon.GetComponent<BoxCollider>().enabled = false;
				}
				else
				{
					heroIcon.GetComponent<BoxCollider>().enabled = false;
				}
				Char aChar = UserData.userInfo.charList[i];
				
				UISprite icon = heroIcon.GetChild(0).GetComponent<UISprite>();
				icon.spriteName = aChar.getElIconName("Icon");
				
				UISprite name = heroIcon.GetChild(1).GetComponent<UISprite>();
				// The name sprite index is 17090001 + CharIndex × 100, so CharIndex 3 gives
				// "17090301".
				name.spriteName = (17090001 + aChar.CharIndex * 100).ToString();
			}
		}
	}
	
	/// <summary>
	/// Handles taps on the move icon sprite created by CreateHeroMoveAndDeleteIcon; only step 110
	/// reacts.
	/// </summary>
	public void HeroMoveIconTouch(GameObject obj)
	{	
		switch (nTutorialStep) 
		{
			// user input
		case 110:
			// guide effect for touching empty defence slot
			
			nSceneMode = _SceneMode.MoveHero;
			
			if(obj != null)
			{
				// The tapped sprite sits under the MoveHeroIcon clone, whose parent is the tile,
				// so both the delete icon and the move icon are removed from that tile.
				Destroy(obj.transform.parent.parent.FindChild("DeleteHeroIcon(Clone)").gameObject);
				Destroy(obj.transform.parent.gameObject);
			}
			
			ResetGuideEffect();
			
			// guide effect on the first tile holding a single child
			Transform tileTransform = transform.FindChild("Arrangement/Arrangement/Pos/My");
			for (int i = 0; i < tileTransform.childCount; i++) 
			{
				Transform aTransform = tileTransform.GetChild(i);
				if( aTransform.childCount == 1)
				{
					// The arrow is scaled to 0.02 to suit the tile's scale; HeroTileTouch later
					// accepts only the tile that holds it.
					this.setGuideEffect(aTransform.GetChild(0), 0.02f);
					break;
				}
			}
			
			SelsaTra.setLayer(guideEffect, LayerMask.NameToLayer("Default"));
			
			nTutorialStep = 120;
			break;
		}
	}

	void HeroIconTouch(GameObject obj)
	{
		switch (nTutorialStep) 
		{
		case 100:
			// Icon names are "Hero" plus a 1-based position, so "Hero2" gives index 1 in charList.
			int nHeroIndex = int.Parse(obj.name.Replace("Hero", string.Empty)) - 1;
			if(nHeroIndex >= UserData.userInfo.charList.Count)
				return;
			
			Transform parent = obj.transform.parent;
			for (int i = 0; i < parent.childCount; i++) 
			{
				Transform aChild = parent.GetChild(i);
				aChild.FindChild("select").gameObject.SetActive(false);
			}
			
			selectedHeroInfo = UserData.userInfo.charList[nHeroIndex];
			
			Transform targetHero = null;
			for (int i = 0; i < listHeros.Count; i++)
			{
				if(listHeros[i] != null)
				{
					// Hero names are eight digits; keeping characters 2 and 3 yields the number
					// compared here, so "12345678" gives "34", then 33 after subtracting one.
					string strHeroIndex = listHeros[i].name.Remove(4, 4);
					string strIndex = strHeroIndex.Remove(0, 2);
					
					int nIndex  = int.Parse(strIndex) - 1;
					if(nIndex == nHeroIndex)
					{
						targetHero = listHeros[i];
					}
				}
			}
			
			if(targetHero != null)
			{
				nSceneMode = _SceneMode.HeroSelect;
				HeroTouch(targetHero.gameObject);
			}
			else
			{
				// With no placed model for this character, tapping a tile later adds a new one.
				nSceneMode = _SceneMode.AddHero;
				RemoveAllHeroMoveAndDelIcon();
				ResetSelectMark();
				obj.transform.FindChild("select").gameObject.SetActive(true);
			}
			// guide effect set and trigger mode
			if(nTutorialStep == 100)
			{
				ResetGuideEffect();
				// The arrow moves onto the Move icon that HeroTouch has just created on the
				// selected hero's tile.
				setGuideEffect(targetHero.parent.FindChild("MoveHeroIcon(Clone)/Sprite"), 1f);
				SelsaTra.setLayer(guideEffect, LayerMask.NameToLayer("Default"));
				guideEffect.gameObject.layer = LayerMask.NameToLayer("Default");
				nTutorialStep = 110;
			}
			break;
		}
	}
	
	public void HeroTouch(GameObject obj)
	{
		// Ignored in MoveHero and AddHero, so an in-progress move or add cannot be interrupted by
		// tapping another hero.
		if(nSceneMode != _SceneMode.Normal && nSceneMode != _SceneMode.HeroSelect && nSceneMode != _SceneMode.TowerSelect)
			return;
		
		ResetSelectMark();
		RemoveAllHeroMoveAndDelIcon();
		ResetHeroIconSelect();
		
		
		dragHero = obj.transform;
		string strHeroIndex = dragHero.name.Remove(4, 4);
		string strIndex = strHeroIndex.Remove(0, 2);
		
		// Uses the same name slicing as HeroIconTouch, so the result indexes both the icon bar and
		// charList.
		int nIndex  = int.Parse(strIndex) - 1;
		
		//select sprite setting(show) 
		deckUI.FindChild("HeroIcon/Hero"+(nIndex+1)+"/select").gameObject.SetActive(true);
		
		selectedHeroInfo = UserData.userInfo.charList[nIndex];
		
		
		if(matMChoice == null)
		{
			matMChoice = YMManager.my.materialsDic["MChoice"];
		}
		// The hero's shadow is switched to the highlight material; ResetSelectMark puts back the
		// normal shadow.
		dragHero.FindChild("Shadow").GetComponent<MeshRenderer>().material = matMChoice;
		CreateHeroMoveAndDeleteIcon(dragHero.parent);
		
		nSceneMode = _SceneMode.HeroSelect;
		lastOverdHeroTile = dragHero.parent;
		
		// hide the popup button
		deckUI.FindChild("PopupButton").gameObject.SetActive(false);
	}
	
	public void CreateHeroMoveAndDeleteIcon(Transform tile)
	{
		// Divides by the tile's scale so the sprite offsets keep the same world distance; a tile
		// scaled 0.5 gives fScale 2 and lifts the move sprite to y = 12.
		float fScale = 1f / tile.localScale.x;
		
		GameObject moveIcon = Instantiate(YMManager.my.prefabDic["MoveHeroIcon"]) as GameObject;
		moveIcon.transform.parent = tile;
		moveIcon.transform.localPosition = Vector3.zero;
		moveIcon.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		moveIcon.transform.localScale = Vector3.one;
		UISprite sprCommonCenter = moveIcon.transform.GetChild(0).GetComponent<UISprite>();
		sprCommonCenter.spriteName = "DefenseDeck_HeroMove";
		sprCommonCenter.SetDimensions(174, 112);
		moveIcon.SetActive(true);
		moveIcon.transform.LookAt(transform.FindChild("Main Camera"));
		Transform moveIconSprite = moveIcon.transform.FindChild("Sprite");
		moveIconSprite.localPosition = new Vector3(-0.1f * fScale, 6f * fScale, 0f);
		moveIconSprite.localEulerAngles = new Vector3(0f, 180f, 6f);
		// Taps on the move sprite are sent to this object, where HeroMoveIconTouch handles them.
		moveIconSprite.GetComponent<UIButtonMessage>().target = this.gameObject;
		
		// create delete icon
		GameObject deleteIcon = Instantiate(YMManager.my.prefabDic["DeleteHeroIcon"]) as GameObject;
		deleteIcon.transform.parent = tile;
		deleteIcon.transform.localPosition = Vector3.zero;
		deleteIcon.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		deleteIcon.transform.localScale = Vector3.one;
		deleteIcon.SetActive(true);
		deleteIcon.transform.LookAt(transform.FindChild("Main Camera"));
		Transform deleteIconSprite = deleteIcon.transform.FindChild("Sprite");
		deleteIconSprite.localPosition = new Vector3(2.7f * fScale, 5.35f * fScale, 0f);
		deleteIconSprite.localEulerAngles = new Vector3(0f, 180f, 6f);
		// The delete sprite is shown but its collider is off, so only moving is possible in this
		// tutorial.
		deleteIconSprite.GetComponent<BoxCollider>().enabled = false;
	}
	
	public void RemoveAllHeroMoveAndDelIcon()
	{
		Transform tileTransform = transform.FindChild("Arrangement/Arrangement/Pos/My");
		for (int i = 0; i < tileTransform.childCount; i++) 
		{
			Transform matchTile = tileTransform.GetChild(i);
			for (int i2 = 0; i2 < matchTile.childCount; i2++) 
			{
				Transform preObj = matchTile.GetChild(i2);
				// Icons are matched by their instantiated clone names, which is also how
				// HeroMoveIconTouch finds the delete icon.
				if(preObj.name == "DeleteHeroIcon(Clone)" || preObj.name == "MoveHeroIcon(Clone)")
				{					
					Destroy(preObj.gameObject);
				}
			}
		}
	}
	
	public void ResetHeroIconSelect()
	{
		Transform heroIconParent = deckUI.FindChild("HeroIcon");
		
		for (int i = 0; i < heroIconParent.childCount; i++) 
		{
			Transform heroIcon = heroIconParent.GetChild(i);
			heroIcon.FindChild("select").gameObject.SetActive(false);			
		}
	}
	
	public void ResetSelectMark()
	{
		if(dragHero != null)
		{
			if(matShadow == null)
			{
				matShadow = YMManager.my.materialsDic["Shadow"];
			}
			dragHero.FindChild("Shadow").GetComponent<MeshRenderer>().material = matShadow;
		}
	}
	
	public void HeroTileTouch(GameObject obj)
	{
		switch (nTutorialStep) 
		{
		case 120:			
			// Only the tile carrying the guide arrow counts, and a tile whose group already holds
			// more than one child counts as occupied.
			if(obj.transform.FindChild("Arrow1") == null)
				return;
				
			if (obj.transform.parent.childCount > 1)
				return;
			
			if(nSceneMode == _SceneMode.MoveHero)
			{
				if(dragHero != null)
				{
					// change logic position
					int index =  int.Parse(dragHero.parent.name) - 1;
					for (int i = 0; i < 4; i++) 
					{
						UserData.userInfo.defensePosition[4 * index + i] = "-1";
					}
					
					int nIndex = int.Parse(obj.name) - 1;
					for (int i = 0; i < 4; i++) 
					{
						UserData.userInfo.defensePosition[4 * nIndex + i] = selectedHeroInfo.CharIndex.ToString();
					}
					dragHero.SetParent(obj.transform.parent, false);
					dragHero.GetComponent<CharDeck>().TargetDefSlot = int.Parse(obj.name);
				}
				// restore selected directive
				ResetSelectMark();
				nSceneMode = _SceneMode.Normal;
				ResetHeroIconSelect();
			}
			else if(nSceneMode == _SceneMode.AddHero)
			{
				if(selectedHeroInfo != null)
				{
					Transform pos = transform.FindChild("Arrangement/Arrangement/Pos/My");
					int selectedCount = 0;
					// Counts groups with more than one child as holding a hero; the popup appears
					// once five or more are filled.
					for (int da = 0; da < pos.childCount; da++)
					{
						Transform aTran = pos.GetChild(da);
						if(aTran.childCount > 1)
						{
							selectedCount++;
						}
					}
					
					if(selectedCount >= 5)
					{
						PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("영웅은 5명까지만 배치 가능합니다."));
					}
					else
					{
						int index = int.Parse(obj.name) - 1;				
						Transform newHero = CreateHero(transform.FindChild("Char Pos"), index + 1, selectedHeroInfo);
						newHero.position = obj.transform.position;
						newHero.GetComponent<CharDeck>().SetHeroDefenceMode(transform);
						
						nSceneMode = _SceneMode.Normal;
						
						// modidy logic position
						string[] defensePosition = UserData.userInfo.defensePosition;
						for (int i = 0; i < 4; i++) 
						{
							defensePosition[(4 * index) + i] = selectedHeroInfo.CharIndex.ToString();
						}
						
						// Clears the choice so that the next add must start from an icon again.
						selectedHeroInfo = null;
						ResetHeroIconSelect();
						ResetSelectMark();
						setHeroAreaRed("Arrangement/Arrangement/Pos/My", false);
					}
				}
			}
			ResetGuideEffect();
			
			// From here on, tutorial taps return to TutorialTouch, starting with dialogue entry 7.
			nTutorialStep = 121;
			tutorialLabel.gameObject.SetActive(true);
			tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010009", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 7);
			break;
		}
	}
	
	public void setHeroAreaRed(string strPath, bool isActive)
	{
		Transform pObject = transform.FindChild(strPath);
		for (int i = 0; i < pObject.childCount; i++) 
		{	
			// Each tile's child is named with its 1-based number padded to three digits: i = 0
			// finds "001", i = 9 finds "010", and i = 99 finds "100".
			string strZero = "00";
			if(i >= 99)
				strZero = string.Empty;
			else if(i >= 9)
				strZero = "0";
			Transform tile = pObject.GetChild(i).FindChild(strZero+ (i+1));
			tile.GetComponent<MeshRenderer>().enabled = isActive;
		}
	}
}
