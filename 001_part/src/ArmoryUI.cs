/*
 * Runs the forge screen's blacksmith menus, keeping in static state which of three smiths (normal,
 * mix, legend) is active so the choice survives the UI being disabled and re-enabled. Button
 * presses arrive by GameObject name and are routed either to smith switching, which plays a Forge
 * transition animation and refreshes panels and talk text, or to gacha draws. A draw checks free
 * item slots and the player's gold or diamonds against the cost printed on the button's label,
 * then hands off to Forge. The pressed button is remembered so a result popup's retry can repeat
 * the same draw.
 */
using UnityEngine;

/// <summary>
/// none means no smith is selected, which is the state in which the back button leaves the whole
/// screen.
/// </summary>
public enum ArmoryUI_ActiveBlackSmith { blackSmith_A_Normal, blackSmith_B_Mix, blackSmith_C_Legend, none, }

/// <summary>
/// Integer values matter: SortItemButtonTouch casts the number in a button name to this enum and
/// uses it in a sprite name, e.g. "Item_02" gives 2, Class, "ItemSort_02"; reordering members
/// changes that mapping.
/// </summary>
public enum invenSortItemType { Mod, Grade, Class, Part, TrandType, MainStatus, PartType, None, Element, Job, Type, Evo, Att, Def, Mag, Mdef }

public class ArmoryUI : MonoBehaviour {

	/// <summary>
	/// Smith data indices, empty until setTalkBoxForActiveSmith loads them from the territory row;
	/// setBlackSmithButton and PlayNPCTalkSound read them as they stand at call time.
	/// </summary>
	public static string strNormalSmithIndex = string.Empty;
	public static string strLegendSmithIndex = string.Empty;
	/// <summary>
	/// Last gacha button pressed; ResultRetryTouch reads its name to repeat the draw,
	/// ResultBackTouch clears it.
	/// </summary>
	public static GameObject pressedArmoryButton;

	/// <summary>
	/// Static so OnEnable can reopen the panel of the smith that was active when the screen was
	/// last closed.
	/// </summary>
	public static ArmoryUI_ActiveBlackSmith activeBlackSmith = ArmoryUI_ActiveBlackSmith.none;

	private static ArmoryUI my;

	/// <summary>
	/// Finds the component at a fixed scene path on first access and caches it; renaming any object
	/// on that path breaks this lookup.
	/// </summary>
	public static ArmoryUI My {
		get {
			if(my == null) my = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI").gameObject.GetComponent<ArmoryUI>();
			return my;
		}
	}

	/// <summary>
	/// Child panels cached in Start; setBlackSmithButton skips any that are still null.
	/// </summary>
	private Transform blackSmith_A;
	private Transform blackSmith_B;
	private Transform blackSmith_C;
	
	/// <summary>
	/// Set from the sort button's name in SortItemButtonTouch.
	/// </summary>
	public invenSortItemType curItemSortType;
	private bool isItemStarView;
	
	void Start () {
		blackSmith_A = transform.FindChild("Blacksmith_A");
		blackSmith_B = transform.FindChild("Blacksmith_B");
		blackSmith_C = transform.FindChild("Blacksmith_C");
	}

	/// <summary>
	/// Restores the remembered smith's panel; with none the panels are left as they are. The
	/// resource tab is hidden each time the screen opens.
	/// </summary>
	void OnEnable()
	{
		switch(activeBlackSmith)
		{
			case ArmoryUI_ActiveBlackSmith.blackSmith_A_Normal:
				setBlackSmithButton(true, false, false);
				break;
			case ArmoryUI_ActiveBlackSmith.blackSmith_B_Mix:
				setBlackSmithButton(false, true, false);
				break;
			case ArmoryUI_ActiveBlackSmith.blackSmith_C_Legend:
				setBlackSmithButton(false, false, true);
				break;
		}
		Debug.Log(GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResourceTap").gameObject.activeInHierarchy);
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResourceTap").gameObject.SetActive(false);
		Debug.Log(GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResourceTap").gameObject.activeInHierarchy);
	}

	#region Result Event
	/// <summary>
	/// Closes the result popup and forgets the pressed button, so a later retry has nothing to
	/// repeat.
	/// </summary>
	void ResultBackTouch(GameObject obj)
	{
		GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI").GetComponent<PublicPopup>().close();
		ArmoryUI.pressedArmoryButton = null;
	}
	
	/// <summary>
	/// Uses the same name-to-count mapping as ArmoryButton: buttons A and B draw one item, C and D
	/// draw five.
	/// </summary>
	void ResultRetryTouch(GameObject obj)
	{
		GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI").GetComponent<PublicPopup>().close();
		
		switch(ArmoryUI.pressedArmoryButton.name)
		{
			case "NormalWeaponA":
			case "NormalArmorB":
				GatchaNormal(1, ArmoryUI.pressedArmoryButton);
				break;
			case "NormalWeaponC":
			case "NormalArmorD":
				GatchaNormal(5, ArmoryUI.pressedArmoryButton);
				break;
			case "LegendWeaponA":
			case "LegendArmorB":
				GatchaLegend(1, ArmoryUI.pressedArmoryButton);
				break;
			case "LegendWeaponC":
			case "LegendArmorD":
				GatchaLegend(5, ArmoryUI.pressedArmoryButton);
				break;
		}
	}
	#endregion

	#region Touch Event
	/// <summary>
	/// Acts only when no smith is active: saves user data, resolves the territory level through two
	/// data-sheet lookups, loads it, then hides the back button and this UI.
	/// </summary>
	void BackButtonTouch (GameObject obj) {
		if(obj.name.Equals("BackButton"))
		{
			if(activeBlackSmith == ArmoryUI_ActiveBlackSmith.none)
			{
				UserData.my.save();
				BlackScreenLoad.levelLoad(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex)));
				transform.FindChild("BackButton").gameObject.SetActive(false);
				gameObject.SetActive(false);
			}
		}
	}

	public void ArmoryButton (GameObject go) {
		
		switch(go.name)
		{
			case "BackButton":
				// A back press first closes an open mix popup; only when none was open does it
				// leave the smith view or the screen.
				if(!resetMixEvoPopup())
				{
					GameObject forge = GameObject.Find("Forge");
					
					if(activeBlackSmith == ArmoryUI_ActiveBlackSmith.none)
					{
						UserData.my.save();
						BlackScreenLoad.levelLoad(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex)));
						transform.FindChild("BackButton").gameObject.SetActive(false);
						GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResourceTap").gameObject.SetActive(false);
						gameObject.SetActive(false);
					}
					else if(activeBlackSmith != ArmoryUI_ActiveBlackSmith.none)
					{
						// Returning from a smith: the return animation is picked by the current
						// smith before the state is reset to none and Forge moves to the main
						// view.
						GameObject.Find("Forge").GetComponent<Forge>().SetMoveToMainAction();

						if(activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_A_Normal) forge.animation.Play("Normal Main");
						else if(activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_B_Mix) forge.animation.Play("Compose Main");
						else if(activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_C_Legend) forge.animation.Play("Legend Main");
						
						activeBlackSmith = ArmoryUI_ActiveBlackSmith.none;
						GameObject.Find("Forge").GetComponent<Forge>().setMoveToMain();
					}
				}
				break;
			case "MixBlackSmithButton":
				Transform gameScene = GameObject.Find("GameScene").transform;
				
				resetMixEvoPopup();
				
				// Entering the mix smith opens its first menu (A_Menu); the weapon and shield
				// buttons replace it with B_Popup.
				transform.FindChild("Blacksmith_B/A_Menu").gameObject.SetActive(true);
				transform.FindChild("BackButton").gameObject.SetActive(true);
				transform.FindChild("TalkBox").gameObject.SetActive(true);
				setBlackSmithButton(false, true, false);
				// Transition animations are chosen from the previous smith, so activeBlackSmith
				// must be overwritten only afterwards.
				if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_A_Normal) GameObject.Find("Forge").animation.Play("Normal Movie Compose");
				if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_C_Legend) GameObject.Find("Forge").animation.Play("Legend Movie Compose");
				activeBlackSmith = ArmoryUI_ActiveBlackSmith.blackSmith_B_Mix;
				// Called after the state change because the talk text depends on the newly active
				// smith.
				setTalkBoxForActiveSmith();
				GameObject.Find("Forge").GetComponent<Forge>().SetBlackSmithMoveAction();
				break;
			case "CreateBlackSmithButton":
				resetMixEvoPopup();
				
				transform.FindChild("TalkBox").gameObject.SetActive(true);
				setBlackSmithButton(true, false, false);
				if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_B_Mix) GameObject.Find("Forge").animation.Play("Compose Movie Normal");
				if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_C_Legend) GameObject.Find("Forge").animation.Play("Legend Movie Normal");
				activeBlackSmith = ArmoryUI_ActiveBlackSmith.blackSmith_A_Normal;
				setTalkBoxForActiveSmith();
				GameObject.Find("Forge").GetComponent<Forge>().SetBlackSmithMoveAction();
				break;
			case "LegendBlackSmithButton":
				resetMixEvoPopup();
				
				transform.FindChild("TalkBox").gameObject.SetActive(true);
				setBlackSmithButton(false, false, true);
				if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_A_Normal) GameObject.Find("Forge").animation.Play("Normal Movie Legend");
				if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_B_Mix) GameObject.Find("Forge").animation.Play("Compose Movie Legend");
				activeBlackSmith = ArmoryUI_ActiveBlackSmith.blackSmith_C_Legend;
				setTalkBoxForActiveSmith();
				GameObject.Find("Forge").GetComponent<Forge>().SetBlackSmithMoveAction();
				break;
			case "MixBS_Weapon":
				Transform aMenu = transform.FindChild("Blacksmith_B/A_Menu");
				aMenu.gameObject.SetActive(false);
				
				Transform bPopup;
				
				bPopup = transform.FindChild("Blacksmith_B/B_Popup");
				bPopup.gameObject.SetActive(true);
				// The same popup serves weapons and armor; the mode passed here selects which one
				// it initializes for.
				bPopup.gameObject.GetComponent<B_Popup>().setModeAndInit(B_Popup.WeaponArmorMode.weapon);
				break;
			case "MixBS_Shield":
				Transform cMenu = transform.FindChild("Blacksmith_B/A_Menu");
				cMenu.gameObject.SetActive(false);
				
				Transform cbPopup;
				
				cbPopup = transform.FindChild("Blacksmith_B/B_Popup");
				cbPopup.gameObject.SetActive(true);
				cbPopup.gameObject.GetComponent<B_Popup>().setModeAndInit(B_Popup.WeaponArmorMode.armor);
				break;
			case "NormalWeaponA":
			case "NormalArmorB":
				// The button is recorded even when the draw is refused by a slot or cost check.
				GatchaNormal(1, go);
				ArmoryUI.pressedArmoryButton = go;
				break;
			case "NormalWeaponC":
			case "NormalArmorD":
				GatchaNormal(5, go);
				ArmoryUI.pressedArmoryButton = go;
				break;
			case "LegendWeaponA":
			case "LegendArmorB":
				GatchaLegend(1, go);
				ArmoryUI.pressedArmoryButton = go;
				break;
			case "LegendWeaponC":
			case "LegendArmorD":
				GatchaLegend(5, go);
				ArmoryUI.pressedArmoryButton = go;
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Refuses first on slots, then on gold against the cost parsed from the "Gold/GLabel" under
	/// the button's parent. Example: a five-item draw with 3 empty slots shows the slot message;
	/// with 5 slots, 900 gold and a label of 1000 it shows the cost message. int.Parse throws if
	/// the label is not an integer.
	/// </summary>
	private void GatchaNormal(int nMaxCount, GameObject go)
	{
		int nEmptySlotCount = GameObject.Find("Forge").GetComponent<Forge>().getItemEmptySlotCount();
		
		if(nEmptySlotCount < nMaxCount)
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("슬롯이 부족합니다."));
		}
		else if(UserData.userInfo.resourcesGet(ResourcesName.gold) < int.Parse(go.transform.parent.FindChild("Gold/GLabel").GetComponent<UILabel>().text))
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("금액이 부족합니다."));
		}
		else
		{
			GameObject.Find("Forge").GetComponent<Forge>().startNormalAnimation(go);
		}
	}
	
	/// <summary>
	/// Same checks as GatchaNormal, but compared against diamonds, and success starts the legend
	/// animation.
	/// </summary>
	private void GatchaLegend(int nMaxCount, GameObject go)
	{
		int nEmptySlotCount = GameObject.Find("Forge").GetComponent<Forge>().getItemEmptySlotCount();
		
		if(nEmptySlotCount < nMaxCount)
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("슬롯이 부족합니다."));
		}
		else if(UserData.userInfo.resourcesGet(ResourcesName.diamond) < int.Parse(go.transform.parent.FindChild("Gold/GLabel").GetComponent<UILabel>().text))
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("금액이 부족합니다."));
		}
		else
		{
			GameObject.Find("Forge").GetComponent<Forge>().startLegendAnimation(go);
		}
	}
	
	/// <summary>
	/// Returns true when B_Popup was open and has been released and swapped back to A_Menu, letting
	/// the back button treat that as the whole action.
	/// </summary>
	public bool resetMixEvoPopup()
	{
		Transform bPopup = transform.FindChild("Blacksmith_B/B_Popup");
		if(bPopup.gameObject.activeInHierarchy)
		{
			bPopup.GetComponent<B_Popup>().setRelease();
			bPopup.gameObject.SetActive(false);
			Transform aMenu = transform.FindChild("Blacksmith_B/A_Menu");
			aMenu.gameObject.SetActive(true);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Shows exactly the panels flagged true. Panels A and C also rewrite their four cost labels
	/// from the smithgacha row of the current smith index, even when they are being hidden, so
	/// costs are ready when they next appear.
	/// </summary>
	public void setBlackSmithButton(bool bButtonA, bool bButtonB, bool bButtonC)
	{
		if(blackSmith_A != null)
		{
			blackSmith_A.gameObject.SetActive(bButtonA);
			
			UILabel v1 = blackSmith_A.FindChild("ButtonA/Gold/GLabel").GetComponent<UILabel>();
			v1.text = AutoXmlParser.Instance.getAttributeFind("smithgacha", "inpcdataindex", strNormalSmithIndex, "iarmscost1");
			UILabel v2 = blackSmith_A.FindChild("ButtonB/Gold/GLabel").GetComponent<UILabel>();
			v2.text = AutoXmlParser.Instance.getAttributeFind("smithgacha", "inpcdataindex", strNormalSmithIndex, "iarmorcost1");
			UILabel v5 = blackSmith_A.FindChild("ButtonC/Gold/GLabel").GetComponent<UILabel>();
			v5.text = AutoXmlParser.Instance.getAttributeFind("smithgacha", "inpcdataindex", strNormalSmithIndex, "iarmscost2");
			UILabel v6 = blackSmith_A.FindChild("ButtonD/Gold/GLabel").GetComponent<UILabel>();
			v6.text = AutoXmlParser.Instance.getAttributeFind("smithgacha", "inpcdataindex", strNormalSmithIndex, "iarmorcost2");
		}
		if(blackSmith_B != null)
		{
			blackSmith_B.gameObject.SetActive(bButtonB);
		}
		if(blackSmith_C != null)
		{
			blackSmith_C.gameObject.SetActive(bButtonC);
			
			UILabel v1 = blackSmith_C.FindChild("ButtonA/Gold/GLabel").GetComponent<UILabel>();
			v1.text = AutoXmlParser.Instance.getAttributeFind("smithgacha", "inpcdataindex", strLegendSmithIndex, "iarmscash1");
			UILabel v2 = blackSmith_C.FindChild("ButtonB/Gold/GLabel").GetComponent<UILabel>();
			v2.text = AutoXmlParser.Instance.getAttributeFind("smithgacha", "inpcdataindex", strLegendSmithIndex, "iarmorash1");
			UILabel v5 = blackSmith_C.FindChild("ButtonC/Gold/GLabel").GetComponent<UILabel>();
			v5.text = AutoXmlParser.Instance.getAttributeFind("smithgacha", "inpcdataindex", strLegendSmithIndex, "iarmscash2");
			UILabel v6 = blackSmith_C.FindChild("ButtonD/Gold/GLabel").GetComponent<UILabel>();
			v6.text = AutoXmlParser.Instance.getAttributeFind("smithgacha", "inpcdataindex", strLegendSmithIndex, "iarmorash2");
		}
	}
	
	/// <summary>
	/// Hides every MixResult child from index 1 on, leaving child 0 as it was, then hides MixResult
	/// itself.
	/// </summary>
	void CloseResultTouch(GameObject go){
		if(go.name.Equals("CloseMixResult")){
			
			Transform mixResult = transform.FindChild("Result/MixResult");
			
			for(int i=1; i<mixResult.childCount; i++){
				mixResult.GetChild(i).gameObject.SetActive(false);
			}
			
			transform.FindChild("Result/MixResult").gameObject.SetActive(false);
		}
	}
	#endregion

	/// <summary>
	/// Smith indices are loaded from the territory row only while empty, so they are read once and
	/// then kept for later calls.
	/// </summary>
	public void setTalkBoxForActiveSmith () {
		if(ArmoryUI.strNormalSmithIndex.Length <= 0)
		{
			ArmoryUI.strNormalSmithIndex = AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ismith1");
		}
		
		if(ArmoryUI.strLegendSmithIndex.Length <= 0)
		{
			ArmoryUI.strLegendSmithIndex = AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ismith2");
		}
	
		
		if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_A_Normal){
			// Random.Range with int arguments excludes the upper bound, so this yields 1 to 5 and
			// selects one of sdescription1 to sdescription5.
			int nRandomQuote = Random.Range(0,5) + 1;
			transform.FindChild("TalkBox/Label").GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("smithgacha", "inpcdataindex", ArmoryUI.strNormalSmithIndex, "sdescription" + nRandomQuote );
		} else if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_B_Mix){
			// The mix smith has no data row here, so it always shows one fixed localized line.
			transform.FindChild("TalkBox/Label").GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("합성, 강화의 성공률은\\n무기의 등급이 높을수록 낮아집니다.");
		} else if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_C_Legend){
			int nRandomQuote = Random.Range(0,5) + 1;
			transform.FindChild("TalkBox/Label").GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("smithgacha", "inpcdataindex", ArmoryUI.strLegendSmithIndex, "sdescription" + nRandomQuote );
		}
	}
	
	/// <summary>
	/// Plays the voice clip matching the active smith's index; the mix smith, or an index with no
	/// case, plays nothing.
	/// </summary>
	public void PlayNPCTalkSound()
	{
		string strTempIndex = string.Empty;
		
		if(activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_A_Normal) strTempIndex = ArmoryUI.strNormalSmithIndex;
		else if(activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_C_Legend) strTempIndex = ArmoryUI.strLegendSmithIndex;
		
		switch(strTempIndex)
		{
			case "99072004":
				SoundManager.my.effectSoundStopPlay("smith_01");
				break;
			case "99072005":
				SoundManager.my.effectSoundStopPlay("smith_02");
				break;
			case "99072006":
				SoundManager.my.effectSoundStopPlay("smith_03");
				break;
			case "99072007":
				SoundManager.my.effectSoundStopPlay("smith_04");
				break;
			case "99072008":
				SoundManager.my.effectSoundStopPlay("smith_05");
				break;
			case "99072009":
				SoundManager.my.effectSoundStopPlay("smith_06");
				break;
			case "99072010":
				SoundManager.my.effectSoundStopPlay("smith_07");
				break;
			case "99072011":
				SoundManager.my.effectSoundStopPlay("smith_08");
				break;
			case "99072012":
				SoundManager.my.effectSoundStopPlay("smith_09");
				break;
			case "99072001":
				SoundManager.my.effectSoundStopPlay("smith_10");
				break;
			case "99072002":
				SoundManager.my.effectSoundStopPlay("smith_11");
				break;
			case "99072003":
				SoundManager.my.effectSoundStopPlay("smith_12");
				break;
		}
	}

	/// <summary>
	/// Parses the number after "Item_" as the sort type; only Class turns star view on. Then it
	/// swaps the sort popup back to B_Popup and starts Forge's coroutine by name to rebuild the
	/// list.
	/// </summary>
	private void SortItemButtonTouch(GameObject go)
	{
		SI_Mgr.SystemLog("SortItemButtonTouch" + int.Parse(go.name.Replace("Item_", string.Empty)));
		
		curItemSortType = (invenSortItemType)(int.Parse(go.name.Replace("Item_", string.Empty)));
		isItemStarView = curItemSortType == invenSortItemType.Class ? true : false;
		
		B_Popup B_popup = transform.FindChild("Blacksmith_B/B_Popup").GetComponent<B_Popup>();
		
		// ToString("00") pads to two digits, e.g. Part (3) gives "ItemSort_03".
		B_popup.transform.FindChild("Mode").GetComponent<UISprite>().spriteName = ("ItemSort_" + ((int)curItemSortType).ToString("00"));

		transform.FindChild("SortPopup").gameObject.SetActive(false);
		B_popup.gameObject.SetActive(true);
		
		GameObject.Find("Forge").GetComponent<Forge>().StartCoroutine("ArmoryMixPopupReset");
	}
	
	/// <summary>
	/// Cancels sorting without changing curItemSortType and returns to B_Popup.
	/// </summary>
	private void CloseSortPopup()
	{
		transform.FindChild("SortPopup").gameObject.SetActive(false);
		transform.FindChild("Blacksmith_B/B_Popup").gameObject.SetActive(true);
	}
}
