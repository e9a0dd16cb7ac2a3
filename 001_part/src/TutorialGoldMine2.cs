/*
 * Runs a scripted gold-mine tutorial scene. On enable it swaps the main UI for the tutorial UI and
 * resource bar. It then loads the player's mines from the server and builds one production-line
 * object per mine by cloning the first line along negative Z. Each line is tracked in
 * listMineLines, where entry i belongs to object "Production Mine_AA_(i+1)". A repeating
 * UpdateLineData call redraws gauges, carts and buttons every second from gold computed locally
 * from elapsed time and follower ability. Tutorial progress lives in nTutorialStep: TutorialInvoke
 * runs the timed steps, and TutorialTouch runs the step that waits for a tap.
 */
using UnityEngine;
using System.Collections;
using static Gold;
using System.Collections.Generic;
using StateMachine;
using TorroRo;

/// <summary>
/// Many handlers find their line by cutting the 19-character prefix "Production Mine_AA_" off an
/// object name and parsing the rest, so line objects must keep that naming.
/// </summary>
public class TutorialGoldMine2 : MonoBehaviour
{
	GameObject addIcons = null;
	TutorialGoldMineUI goldMineUI = null;
	TutorialGoldMinePopup goldMinePopup = null;
    /// <summary>
    /// TutorialInvoke acts only on steps 0, 20, 30, 40, 60 and 70, and TutorialTouch only on step
    /// 10. Any other value makes both do nothing.
    /// </summary>
    public int nTutorialStep = 0;
	Transform gameScene = null;
	/// <summary>
	/// Holds the guide arrow currently shown. Most steps pass it to SelsaTra.ResetGuideEffect
	/// before placing a new one.
	/// </summary>
	public Transform guideEffect = null;

	/// <summary>
	/// One entry per production line, in scene order. An entry's nLine equals its index. Methods
	/// change a copy taken from the list and then assign it back at the same index.
	/// </summary>
	List<STMineLine> listMineLines = new List<STMineLine>();

	/// <summary>
	/// nSlot is 1-based and picks the "Character/&lt;nSlot&gt;/1" holder. The model prefab is
	/// looked up by image index in YMManager.my.prefabDic, then placed at the holder's origin at
	/// half scale.
	/// </summary>
	public void CreateMiner(Transform transLine, int nSlot, string strImageIndex)
	{
		Transform trSlot = transLine.FindChild("Character/"+nSlot+"/1");

		//병사정보 만들어진게 있다면...
		if(trSlot.childCount > 0)
		{
			if(trSlot.GetChild(0).gameObject.activeInHierarchy)
			{
				return;
			}
		}

		GameObject minerObj = YMManager.my.prefabDic[strImageIndex];
		GameObject obj = Instantiate(minerObj) as GameObject;
		Transform tempItem = obj.transform;
		tempItem.gameObject.SetActive(true);
		tempItem.parent = trSlot;
		tempItem.name = strImageIndex;
		tempItem.localPosition = Vector3.zero;
		tempItem.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		tempItem.localEulerAngles = Vector3.zero;

		//battle관련 스크립트, 유닛표시 전에먼저 처리한다.
		Destroy(tempItem.gameObject.GetComponent<CharBattle>());
		// The battle and navigation components are removed so the copy is display-only and does
		// not run combat or pathing logic in the mine.
		Destroy(tempItem.gameObject.GetComponent<StateMachineBehaviour>());
		Destroy(tempItem.gameObject.GetComponent<NavMeshAgent>());
		
		tempItem.gameObject.SetActive(true);

		// The string form of StartCoroutine passes the transform as the single argument. The clip
		// then starts after a 0.01 s wait instead of in the frame the model was created.
		StartCoroutine("PlayMinerAnimation", tempItem);
	}

	IEnumerator PlayMinerAnimation(Transform chaTra)
	{
		yield return new WaitForSeconds(0.01f);
		chaTra.gameObject.animation.Play("36");
	}

	/// <summary>
	/// Unity's Destroy is deferred to the end of the frame, so childCount stays the same while this
	/// loop indexes through the children.
	/// </summary>
	public void DeleteMiner(Transform transLine, int nSlot)
	{
		Transform trSlot = transLine.FindChild("Character/" + nSlot + "/1");

		for (int i = 0; i < trSlot.childCount; i++)
		{
			Destroy(trSlot.GetChild(i).gameObject);
		}
	}
	
    /// <summary>
    /// Runs every time the object is enabled. Any exception from closing the other windows is only
    /// logged, so the rest of the setup still runs.
    /// </summary>
    void OnEnable()
    {

		try
		{
			DelegateWizard.uiAllWindowClose();

		}catch(System.Exception e)
		{
			Debug.LogError(e.Message);
		}
        // Any arrow from an earlier run is forgotten here; the next guide effect is created after
        // the mine data loads.
        guideEffect = null;
        gameScene = GameObject.Find("GameScene").transform;
        gameScene.FindChild("UI Root/MainUI").gameObject.SetActive(false);
        goldMineUI = gameScene.FindChild("UI Root/BrisaDex/TutorialGoldMineUI").GetComponent<TutorialGoldMineUI>();
        goldMineUI.transform.FindChild("BackButton").gameObject.SetActive(true);
        goldMineUI.gameObject.SetActive(true);

        // 튜토리얼 문구 입력
        goldMineUI.tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010011", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 1);

        gameScene.FindChild("UI Root/BrisaDex/ResourceTap").gameObject.SetActive(true);
        Transform tempItem = gameScene.FindChild("UI Root/BrisaDex/ResourceTap/ResourceTap");
        // The four resource labels are filled once here from SelsaTra.getResourceString; they are
        // not refreshed by the one-second update.
        tempItem.FindChild("Gold/GLabel").GetComponent<UILabel>().text = SelsaTra.getResourceString(ResourcesName.gold);
        tempItem.FindChild("Honor/FLabel").GetComponent<UILabel>().text = SelsaTra.getResourceString(ResourcesName.famePoind);
        tempItem.FindChild("Dia/DLabel").GetComponent<UILabel>().text = SelsaTra.getResourceString(ResourcesName.diamond);
        tempItem.FindChild("Ticket/Label").GetComponent<UILabel>().text = SelsaTra.getResourceString(ResourcesName.plunderTicket);
        goldMinePopup = goldMineUI.transform.FindChild("TutorialGoldMinePopup").GetComponent<TutorialGoldMinePopup>();

        // Called last because its callback starts TutorialInvoke, which needs goldMineUI and
        // goldMinePopup to be assigned already.
        RequestMineInfo();

    }

    /// <summary>
    /// CancelInvoke with no arguments stops every pending Invoke on this behaviour, including the
    /// one-second UpdateLineData repeat and any queued TutorialInvoke step.
    /// </summary>
    void OnRelease()
    {
        CancelInvoke();
    }

	/// <summary>
	/// Called once after loading and then every second. Follower counts are recounted before
	/// setLineGuage because that method reads nActiveFollowerCount.
	/// </summary>
	void UpdateLineData()
	{
		for (int i = 0; i < listMineLines.Count; i++)
		{
			STMineLine line = listMineLines[i];
			line.ResetActiveFollowerCount();
			setLineGuage(line);
			setLineCart(line);
			setLineButtons(line);
		}
	}

	/// <summary>
	/// Picks the cart model for the storage level, then shows one of its fill-stage children based
	/// on how full the line is. Only children whose name contains "SK Mine Cart_" are toggled.
	/// </summary>
	void setLineCart(STMineLine mineLine)
	{
		Transform transLine = transform.FindChild(mineLine.strLineObjName);
		Transform transCarts = transLine.FindChild("Cart");

		//레벨별로 카트 활성화
		Transform tempItem = null;
		int nLevel = mineLine.mine.StorageLevel;
		// Levels above 9 reuse the level-9 cart. For example, level 12 shows "SK Mine Cart_9".
		if (nLevel > 9)
			nLevel = 9;
		for (int i = 0; i < transCarts.childCount; i++)
		{
			Transform tempCart = transCarts.GetChild(i);
			if (tempCart.name.IndexOf("SK Mine Cart_") >= 0)
			{
				if (tempCart.name.Equals("SK Mine Cart_" + nLevel))
				{
					tempItem = tempCart;
					tempCart.gameObject.SetActive(true);
				}
				else
				{
					tempCart.gameObject.SetActive(false);
				}
			}
		}

		//골드보유량에 따라 표시
		if (tempItem != null)
		{
			for (int i = 0; i < tempItem.childCount; i++)
			{
				tempItem.GetChild(i).gameObject.SetActive(false);
			}

			// The capacity shown is the "ivisiblesupply" column of the minebuild row for the
			// current storage level. long.Parse throws if that lookup is not numeric.
			long limitGold = long.Parse(
				AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel",
					"" + mineLine.mine.StorageLevel, "ivisiblesupply"));
			// Computed gold is clamped into [0, capacity] before the ratio is taken.
			long nowGold = long.Parse(getNowGold(mineLine));
			if(nowGold > limitGold)
			{
				nowGold = limitGold;
			}
			if(nowGold < 0)
			{
				nowGold = 0;
			}

			float fLimitGold = nowGold;
			float fReqGold = limitGold;

			int nCheck = 0;
			float fPer = fLimitGold / fReqGold;
			// A full cart stops the line's animation and marks the line inactive. The change is
			// written back by nLine so the one-second update does not repeat it.
			if (fPer >= 1.0f)
			{
				fPer = 1;
				if (mineLine.isActive)
				{
					DeActiveLineAnimation(mineLine.nLine);
					mineLine.isActive = false;
					listMineLines[mineLine.nLine] = mineLine;
				}
			}
			// Stage index by fill ratio: above 0.7 uses child 3, above 0.33 child 2, above about
			// zero child 1, otherwise child 0. For example, 500 of 1000 gives 0.5 and child 2, so
			// each cart needs at least four stage children.
			if (fPer > 0.7f)
			{
				nCheck = 3;
			}
			else if (fPer > 0.33f)
			{
				nCheck = 2;
			}
			else if (fPer > 0.00001f)
			{
				nCheck = 1;
			}
			
			if (nCheck > 3)
				nCheck = 3;
			
			tempItem.GetChild(nCheck).gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// The success callback rebuilds all line state from UserData.userInfo.mineList. The failure
	/// callback changes nothing.
	/// </summary>
	void RequestMineInfo()
	{
		UserData.my.restClientApiMineLoad
		(
			delegate()
			{

				// Cleared so a later reload does not append to old entries.
				listMineLines.Clear();
				Transform mineSample = transform.FindChild("Production Mine_AA_1");
				List<Mine> mines = UserData.userInfo.mineList;
				for (int i = 0; i < mines.Count; i++)
				{
					STMineLine jungMineLine = new STMineLine(LanguageMgr._Instance.getInCodeLanguageString("생산 ") + (i + 1) + LanguageMgr._Instance.getInCodeLanguageString("라인"));
					jungMineLine.mine = mines[i];

					// The first mine reuses the existing "Production Mine_AA_1". Every later mine
					// gets a clone 1440 units further along negative Z. For example, mine index 2
					// gets offset -2880 and name "Production Mine_AA_3".
					Transform tempItem = mineSample;
					if (i >= 1)
					{
						tempItem = ((GameObject)Instantiate(mineSample.gameObject)).transform;
						tempItem.parent = transform;
						tempItem.localScale = mineSample.localScale;
						tempItem.localEulerAngles = mineSample.localEulerAngles;
						tempItem.localPosition = mineSample.localPosition + (i * (Vector3.back * 1440));
						tempItem.name = "Production Mine_AA_" + (i + 1);
					}
					jungMineLine.ResetActiveFollowerCount();
					// A line counts as active only when at least one follower is counted in it.
					if (jungMineLine.nActiveFollowerCount > 0)
					{
						jungMineLine.isActive = true;
					}
					jungMineLine.strLineObjName = tempItem.name;
					jungMineLine.nLine = i;
					listMineLines.Add(jungMineLine);

					// A GatherTime of 0 is stored as start time -1, and the gauge is drawn at
					// once. Otherwise the server's gather time becomes the base that getNowGold
					// measures from.
					if (jungMineLine.mine.GatherTime == 0)
					{
						jungMineLine.nMineStartTime = -1;
						setLineGuage(jungMineLine);
					}
					else
					{
						jungMineLine.nMineStartTime = jungMineLine.mine.GatherTime;
					}
					listMineLines[i] = jungMineLine;
				}

				Transform side = transform.FindChild("Production Mine_Side_All");
				// The side piece goes one slot past the last line. With 3 mines it sits at offset
				// -4320.
				side.localPosition = mineSample.localPosition + (mines.Count * (Vector3.back * 1440));

                // The camera drag range is (count - 2) * 1440, floored at 0. One or two mines give
                // 0; four mines give 2880.
                float fDragLimit = (mines.Count - 2) * 1440;
                if (fDragLimit < 0)
                    fDragLimit = 0;
                GameObject.Find("TutorialGoldMine2").transform.FindChild("Camera").GetComponent<GoldMineCameraControl>().DragLimit = fDragLimit;
				Transform transExtension = transform.FindChild("Production Mine_Side_All");
				
				// The guide arrow goes on the first side child that has a "LineExtention" child,
				// and tutorial step 0 is queued 1.5 s later. If no such child exists, step 0 is
				// never queued from here.
				for (int i = 0; i < transExtension.childCount; i++)
				{
					Transform tempItem = transExtension.GetChild(i) ;
					if ((Transform)tempItem.FindChild("LineExtention") != null)
					{
                        // 라인 확장 가이드
                        guideEffect = SelsaTra.setGuideEffect(tempItem.FindChild("Resource_SaleBa"), transform.FindChild("Arrow2"), 50);
                        guideEffect.localEulerAngles = new Vector3(0, 180, 0);
                        guideEffect.localPosition = new Vector3(0, 100, 0);
                        Invoke("TutorialInvoke", 1.5f);

						break;
					}
				}
				

				// One immediate refresh, then a refresh every second. After that, models are
				// spawned for lines that are active.
				UpdateLineData();

				InvokeRepeating("UpdateLineData", 0, 1);

				StartCoroutine("CreateMiners");

			},
			delegate()
			{

				return;

			}
		);
	}

    public void TutorialInvoke()
    {
        switch (nTutorialStep)
        {
            case 0:
                // text 숨기기
                goldMineUI.tutorialLabel.gameObject.SetActive(false);

                // 효과 리셋
                SelsaTra.ResetGuideEffect(transform, guideEffect);
                // The arrow for the house popup uses "Arrow1" at scale 1, while the extension and
                // follower-slot arrows use "Arrow2" at 50.
                guideEffect = SelsaTra.setGuideEffect(transform.FindChild("Production Mine_AA_1/House/Popup"), transform.FindChild("Arrow1"), 1);

                nTutorialStep = 10;
                break;
            case 20:
                goldMineUI.tutorialLabel.gameObject.SetActive(true);

                // text 변경
                goldMineUI.tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010011", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 2);
                goldMineUI.tutorialLabel.localPosition = new Vector3(0, 250, 0);

                guideEffect = SelsaTra.setGuideEffect(goldMinePopup.transform.FindChild("PopupBottom/BottomItemSlot1/None_FllowerA"), transform.FindChild("Arrow2"), 50.0f);
                nTutorialStep = 30;

                Invoke("TutorialInvoke", 2);
                break;
            case 30:
                // 효과 리셋
                SelsaTra.ResetGuideEffect(transform, guideEffect);

                // text 변경
                goldMineUI.tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010011", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 2);
            
                nTutorialStep = 40;
                Invoke("TutorialInvoke", 2);
                break;
            case 40:
                // text 숨기기
                goldMineUI.tutorialLabel.gameObject.SetActive(false);
                guideEffect = SelsaTra.setGuideEffect(goldMinePopup.transform.FindChild("Filter"), transform.FindChild("Arrow1"), 1);
                // The arrow is shifted 510 units left of the filter object's origin.
                guideEffect.localPosition = new Vector3(-510, 0, 0);
                nTutorialStep = 50;
                break;
            // Step 60 shows dialogue 4 and then, 2 s later, step 70 hides the text and points an
            // arrow, rotated 180 degrees, at the back button. The step ends at 80.
            case 60:
                goldMineUI.tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010011", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 4);
                nTutorialStep = 70;
                Invoke("TutorialInvoke", 2);
                break;
            case 70:
                // text 숨기기
                goldMineUI.tutorialLabel.gameObject.SetActive(false);
                SelsaTra.ResetGuideEffect(transform, guideEffect);
                guideEffect = SelsaTra.setGuideEffect(goldMineUI.transform.FindChild("BackButton"), transform.FindChild("Arrow1"), 1);
                guideEffect.localEulerAngles = new Vector3(0, 0, 180);
                nTutorialStep = 80;
                break;
        }
    }

    /// <summary>
    /// Acts only at step 10. The tapped object's grandparent name gives the 1-based line. For
    /// example, "Production Mine_AA_1" minus 19 characters is "1", so entry 0 is shown in the
    /// popup. Step 20 then runs 0.5 s later.
    /// </summary>
    public void TutorialTouch(GameObject go)
    {
        switch (nTutorialStep)
        {
            case 10:
                SelsaTra.ResetGuideEffect(transform, guideEffect);
                goldMinePopup.gameObject.SetActive(true);
                string democutStr = "Production Mine_AA_";
                int nJungSelectLine = int.Parse(go.transform.parent.parent.name.Remove(0, democutStr.Length));
                STMineLine mineLine = listMineLines[nJungSelectLine - 1];
                goldMinePopup.setMineInfo(mineLine);

                nTutorialStep = 20;
                Invoke("TutorialInvoke", 0.5f);
                break;
        }
    }

	/// <summary>
	/// Gold is computed locally, not fetched. Whole elapsed blocks of 60000 time units are
	/// multiplied by the sum of "itypeability" over every slot whose index is not -1. For example,
	/// elapsed 150000 with abilities 3 and 4 gives 2 * 7 = 14. A start time later than now can give
	/// a negative result, which callers clamp.
	/// </summary>
	public string getNowGold(STMineLine mineLine)
	{
		long nNow = SelsaTra.getNowTime();
		long nBf = mineLine.nMineStartTime;

		long nElapsedTime = nNow - nBf;
		int nAbilityPoint = 0;
		for (int i = 0; i < mineLine.mine.EquipFollowerIndexs.Length; i++)
		{
			int nIndex = mineLine.mine.EquipFollowerIndexs[i];

			if(nIndex != -1)
			{
				string abilityPoint = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex",
													"" + nIndex, "itypeability");
				nAbilityPoint += int.Parse(abilityPoint);
			}
		}

		long nTotalGet = ( nElapsedTime / 60000 ) * nAbilityPoint;

		return "" + nTotalGet;
	}

	/// <summary>
	/// Both the cart extension button and the house popup button are shown every time, whatever the
	/// computed gold is.
	/// </summary>
	void setLineButtons(STMineLine line)
	{
		Transform transLine = transform.FindChild(line.strLineObjName);
		
		long totalGold = long.Parse(getNowGold(line));

		transLine.FindChild("Cart/Extention").gameObject.SetActive(true);
		transLine.FindChild("House/Popup").gameObject.SetActive(true);
	}

	/// <summary>
	/// With no followers, both gauges show zero. The miner gauge is written only where it is active
	/// in the hierarchy, and the gold label shows "0/capacity". With followers, 3 miners give "3/5"
	/// and fill 0.6, and gold 250 of capacity 1000 gives "250/1000" and fill 0.25.
	/// </summary>
	void setLineGuage(STMineLine line)
	{
		int nNowUsePerson = line.nActiveFollowerCount;

		Transform transLine = transform.FindChild(line.strLineObjName);
		if (nNowUsePerson <= 0 )
		{
			Transform tempItem = transLine.FindChild("MinerGuage/Label");
			if (tempItem.gameObject.activeInHierarchy)
			{
				tempItem.GetComponent<UILabel>().text = "0/5";
			}

			tempItem = transLine.FindChild("MinerGuage/GuageBar");
			if (tempItem.gameObject.activeInHierarchy)
			{
				tempItem.GetComponent<UISprite>().fillAmount = 0;
			}


			long limitGold = long.Parse(
					AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel",
						"" + line.mine.StorageLevel, "ivisiblesupply"));
			transLine.FindChild("GoldGuage/Label").GetComponent<UILabel>().text = "0/" + limitGold;
			transLine.FindChild("GoldGuage/GuageBar").GetComponent<UISprite>().fillAmount = 0;
		}
		else
		{
			transLine.FindChild("MinerGuage/Label").GetComponent<UILabel>().text = "" + nNowUsePerson + "/5";
			transLine.FindChild("MinerGuage/GuageBar").GetComponent<UISprite>().fillAmount = float.Parse(nNowUsePerson.ToString()) * 0.2f;


			long limitGold = long.Parse(
				AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel",
					"" + line.mine.StorageLevel, "ivisiblesupply"));
			long nowGold = long.Parse(getNowGold(line));
			if (nowGold > limitGold)
			{
				nowGold = limitGold;
			}
			if(nowGold < 0)
			{
				nowGold = 0;
			}

			transLine.FindChild("GoldGuage/Label").GetComponent<UILabel>().text = "" + nowGold + "/" + limitGold;

			float fLimitGold = nowGold;
			float fReqGold = limitGold;
			transLine.FindChild("GoldGuage/GuageBar").GetComponent<UISprite>().fillAmount = fLimitGold / fReqGold;
		}
	}

	void MineStart(Dictionary<string, object> JsonResult)
	{
		STMineLine line = listMineLines[0];
		line.nMineStartTime = long.Parse(JsonResult["gatherTime"].ToString());
		line.isActive = true;
		listMineLines[0] = line;
		setLineGuage(line);
		setLineButtons(line);

		StartCoroutine("CreateMiners");
	}

	/// <summary>
	/// Slot by slot across all lines, so every line's first miner appears before any line's second
	/// one. Each spawn waits a random 0.5 to 2 s, which spreads out the arrivals. Each line's
	/// follower arrays must have at least five entries. When spawning is done, lines that are still
	/// inactive are set back to their stopped animation.
	/// </summary>
	IEnumerator CreateMiners()
	{
		int nFollowerCount = 0;
		while (nFollowerCount < 5)
		{
			for (int i = 0; i < (listMineLines.Count); i++)
			{
				STMineLine line = listMineLines[i];
				if (line.isActive)
				{
					if (line.mine.EquipFollowerIndexs[nFollowerCount] != -1)
					{
						yield return new WaitForSeconds(Random.Range(0.5f, 2));

						string strImageIndex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", 
							""+line.mine.EquipFollowerIndexs[nFollowerCount], "iimageindex");

						Transform tempItem = transform.FindChild("Production Mine_AA_" + (i + 1));
						tempItem.FindChild("Character/" + (nFollowerCount + 1)).gameObject.SetActive(true);
						CreateMiner(tempItem, nFollowerCount + 1, strImageIndex);
					}
				}
			}
			nFollowerCount++;
		}

		for (int i = 0; i < (listMineLines.Count); i++)
		{
			STMineLine line = listMineLines[i];
			if (!line.isActive)
			{
				DeActiveLineAnimation(i);
			}
		}
	}
	/// <summary>
	/// Same staggered spawning as CreateMiners, but only for the given line, located by its nLine.
	/// </summary>
	IEnumerator CreateLineMiners(STMineLine line)
	{
		int nFollowerCount = 0;
		while (nFollowerCount < 5)
		{
			if (line.mine.EquipFollowerIndexs[nFollowerCount] != -1)
			{
				yield return new WaitForSeconds(Random.Range(0.5f, 2));

				string strImageIndex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", 
					""+line.mine.EquipFollowerIndexs[nFollowerCount], "iimageindex");

				Transform tempItem = transform.FindChild("Production Mine_AA_" + (line.nLine + 1));
				tempItem.FindChild("Character/" + (nFollowerCount + 1)).gameObject.SetActive(true);
				CreateMiner(tempItem, nFollowerCount + 1, strImageIndex);
			}
			nFollowerCount++;
		}
	}


	/// <summary>
	/// Sends the line index as "m_seq" and the 0-based slot as "eq_seq". A 200 status only logs;
	/// any other status shows the server's response text in a popup.
	/// </summary>
	void RequestEquip(string f_key, string m_seq, string eq_seq)
	{
		RESTClient.Api("user/mine/follower/equip/" + f_key, REST.HTTPMethod.PATCH,
				delegate(REST.Result result)
				{
					Debug.Log ("user/mine/follower/equip/" + f_key + " " + REST.HTTPMethod.PATCH);
					Debug.Log(result.Text);
					if (result.StatusCode == 200)
					{
					}
					else
					{
						PublicPopup.okPopupOpen(result.Text);
					}
				},
				new Dictionary<string, string> {	{"m_seq", m_seq},   {"eq_seq", eq_seq}}
		);
	}

	/// <summary>
	/// Same request shape as RequestEquip, against the unequip endpoint.
	/// </summary>
	void RequestEquipOff(string f_key, string m_seq, string eq_seq)
	{
		RESTClient.Api("user/mine/follower/equipOff/" + f_key, REST.HTTPMethod.PATCH,
				delegate(REST.Result result)
				{
					Debug.Log ("user/mine/follower/equipOff/" + f_key + " " + REST.HTTPMethod.PATCH);
					Debug.Log(result.Text);
					if (result.StatusCode == 200)
					{
					}
					else
					{
						PublicPopup.okPopupOpen(result.Text);
					}
				},
				new Dictionary<string, string> {	{"m_seq", m_seq},   {"eq_seq", eq_seq}}
		);
	}

	/// <summary>
	/// On success, the "Addition" effect is moved to the side piece's Z and shown. The new line is
	/// built 2.2 s later, and the effect is hidden at 3.2 s.
	/// </summary>
	void RequestLineExtention()
	{
		RESTClient.Api("user/mine/addLine/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PATCH,
				delegate(REST.Result result)
				{
					Debug.Log ("user/mine/addLine/" + UserData.UserSaveData.Uuid + " " + REST.HTTPMethod.PATCH);
					Debug.Log(result.Text);
					if (result.StatusCode == 200)
					{
						Transform transAdditionEffect = transform.FindChild("Addition");
						transAdditionEffect.gameObject.SetActive(true);

						Transform line = transform.FindChild("Production Mine_Side_All");
						Vector3 pos = transAdditionEffect.localPosition;
						transAdditionEffect.localPosition = new Vector3(pos.x, pos.y, line.localPosition.z);

						StartCoroutine("LineExtention");
						StartCoroutine("LineExtentionEnd");

					}
					else
					{
						PublicPopup.okPopupOpen(result.Text);
					}
				},
				new Dictionary<string, string> { }
		);
	}

	/// <summary>
	/// Builds a line with five empty slots (key "" and index -1), storage level 1 and start time
	/// now. With 3 lines, it creates "Production Mine_AA_4" at offset -4320, moves the side piece
	/// to -5760 and sets the drag limit to 2880.
	/// </summary>
	IEnumerator LineExtention()
	{
		yield return new WaitForSeconds(2.2f);
		STMineLine jungMineLine = new STMineLine(LanguageMgr._Instance.getInCodeLanguageString("생산 ") + (listMineLines.Count + 1) + LanguageMgr._Instance.getInCodeLanguageString("라인"));
		string[] equipfollowerList = { "", "", "", "", "" };
		int[] equipfollowerIndexs = { -1, -1, -1, -1, -1 };

		Transform mineSample = transform.FindChild("Production Mine_AA_1");
		Transform tempItem = ((GameObject)Instantiate(mineSample.gameObject)).transform;
		tempItem.parent = transform;
		tempItem.localScale = mineSample.localScale;
		tempItem.localEulerAngles = mineSample.localEulerAngles;
		tempItem.localPosition = mineSample.localPosition + (listMineLines.Count * (Vector3.back * 1440));
		tempItem.name = "Production Mine_AA_" + (listMineLines.Count + 1);
		jungMineLine.strLineObjName = tempItem.name;

		Transform character = tempItem.FindChild("Character");
		for(int i = 0;i < character.childCount;i++)
		{
			Transform slotParent = character.GetChild(i);
			if(slotParent.gameObject.activeInHierarchy)
			{
				Transform slot = slotParent.FindChild("1");
				if(slot != null)
				{
					for(int j = 0;j < slot.childCount;j++)
					{
						Destroy(slot.GetChild(j).gameObject);
					}
				}
			}
		}


		// Values are written into the mine's existing arrays element by element, so those arrays
		// need at least five entries.
		for (int nFollowerCount = 0; nFollowerCount < equipfollowerList.Length; nFollowerCount++)
		{
			jungMineLine.mine.EquipFollowerList[nFollowerCount] = equipfollowerList[nFollowerCount];
			jungMineLine.mine.EquipFollowerIndexs[nFollowerCount] = equipfollowerIndexs[nFollowerCount];
		}
		jungMineLine.mine.StorageLevel = 1;

		jungMineLine.nLine = listMineLines.Count;
		jungMineLine.nMineStartTime = SelsaTra.getNowTime();

		// setLineCart runs before Add. Because the start time is now, computed gold is 0 and the
		// cart does not reach the full branch that writes into the list by index.
		setLineCart(jungMineLine);
		listMineLines.Add(jungMineLine);

		Transform line = transform.FindChild("Production Mine_Side_All");
		line.localPosition = mineSample.localPosition + (listMineLines.Count * (Vector3.back * 1440));

		float fDragLimit = (listMineLines.Count - 2) * 1440;
		if (fDragLimit < 0)
			fDragLimit = 0;
		GameObject.Find("TutorialGoldMine2").transform.FindChild("Camera").GetComponent<GoldMineCameraControl>().DragLimit = fDragLimit;

		Transform transCharacter = tempItem.FindChild("Character");
		// Every active character slot of the clone is hidden, so the new line starts with no
		// visible miners.
		for (int i = 0; i < transCharacter.childCount; i++)
		{
			Transform slot = transCharacter.GetChild(i);
			if (slot.gameObject.activeInHierarchy)
			{
				slot.gameObject.SetActive(false);
			}
		}
		SelsaTra.ResetPublicResource();
	}

	IEnumerator LineExtentionEnd()
	{
		yield return new WaitForSeconds(3.2f);
		Transform transAdditionEffect = transform.FindChild("Addition");
		transAdditionEffect.gameObject.SetActive(false);
	}





    // 이벤트 터치
	void touchItem(GameObject go)
	{
		if (go.name == "Cart")
		{
			if (nGoldEffectLine != -1)
			{
				return;
			}

			string democutStr = "Production Mine_AA_";
			int nSelectLine = int.Parse(go.transform.parent.name.Remove(0, democutStr.Length)) - 1;
			CyvotorRequests.RequestGoldGet(nSelectLine, GoldGet);
		}
		else if (go.name == "House")
		{
			goldMinePopup.gameObject.SetActive(true);
			string democutStr = "Production Mine_AA_";
			int nSelectLine = int.Parse(go.transform.parent.name.Remove(0, democutStr.Length));
			STMineLine mineLine = listMineLines[nSelectLine - 1];
			goldMinePopup.setMineInfo(mineLine);
		}
	}

	/// <summary>
	/// The line whose coin effect is playing, or -1 when none. GoldGet sets it and
	/// SetManyGoldEffect clears it at the end.
	/// </summary>
	int nGoldEffectLine = -1;
	/// <summary>
	/// The line whose cart upgrade animation is playing, or -1. ExtendButtonTouch refuses taps
	/// while it is set, so only one upgrade runs at a time.
	/// </summary>
	int nCartExtentionEffectLine = -1;
	/// <summary>
	/// Called back with the 0-based line once the upgrade request succeeds. The transition clip is
	/// named "&lt;old&gt;_&lt;new&gt;", so level 2 plays "2_3".
	/// </summary>
	void GoldCartExtention(int nLine)
	{
		nCartExtentionEffectLine = nLine;
		STMineLine line = listMineLines[nLine];
		Transform cart = transform.FindChild("Production Mine_AA_" + (nLine + 1) + "/Cart");

		int bfLV = line.mine.StorageLevel;
		int afLV = line.mine.StorageLevel + 1;

		cart.animation.Play("" + bfLV + "_" + afLV);

		StartCoroutine("GoldCartExtentionEnd");
	}
	/// <summary>
	/// After 2 s it stops the transition, plays the new level's clip, raises StorageLevel by one,
	/// writes the line back and redraws. Then it frees the cart-upgrade lock.
	/// </summary>
	IEnumerator GoldCartExtentionEnd()
	{
		yield return new WaitForSeconds(2);
		STMineLine line = listMineLines[nCartExtentionEffectLine];
		Transform cart = transform.FindChild("Production Mine_AA_" + (nCartExtentionEffectLine + 1) + "/Cart");

		int bfLV = line.mine.StorageLevel;
		int afLV = line.mine.StorageLevel + 1;

		cart.animation.Stop("" + bfLV + "_" + afLV);
		cart.animation.Play("" + afLV);
		line.mine.StorageLevel++;
		listMineLines[nCartExtentionEffectLine] = line;

		setLineCart(listMineLines[nCartExtentionEffectLine]);
		setLineGuage(listMineLines[nCartExtentionEffectLine]);
		setLineButtons(listMineLines[nCartExtentionEffectLine]);

		SelsaTra.ResetPublicResource();

		UpdateLineData();

		nCartExtentionEffectLine = -1;
	}

	int nSelectedLine = -1;
	/// <summary>
	/// nSelectedLine is 1-based. The upgrade is requested only when the line's computed gold is
	/// exactly "0". The selection is cleared either way.
	/// </summary>
	void ExtendButtonTouchYes()
	{
		if (nSelectedLine != -1)
		{
			int nLine = nSelectedLine;
			if (getNowGold(listMineLines[nLine - 1]) == "0")
			{
				CyvotorRequests.RequestGoldCartExtention(nLine - 1, new IndexDelegate(GoldCartExtention));
			}
			nSelectedLine = -1;
		}
	}



	/// <summary>
	/// The price shown comes from "isgolduseup" for the next storage level. For example, a level-3
	/// line reads row "4".
	/// </summary>
	void ExtendButtonTouch(GameObject go)
	{
		if (nCartExtentionEffectLine != -1)
		{
			return;
		}

		string democutStr = "Production Mine_AA_";
		int nSelectLine = int.Parse(go.transform.parent.parent.name.Remove(0, democutStr.Length));

		string nCapasity = AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel",
				"" + (listMineLines[nSelectLine - 1].mine.StorageLevel + 1), "isgolduseup");

		nSelectedLine = nSelectLine;

		PublicPopup.yesAnoPopupOpen(nCapasity + LanguageMgr._Instance.getInCodeLanguageString("에 광산 저장고를 확장 하시겠습니까?"), ExtendButtonTouchYes, null);
	}

	/// <summary>
	/// The popup opens only when the line's computed gold is exactly "0".
	/// </summary>
	void PopupButtonTouch(GameObject go)
	{
		string democutStr = "Production Mine_AA_";
		int nSelectLine = int.Parse(go.transform.parent.parent.name.Remove(0, democutStr.Length));
		if (getNowGold(listMineLines[nSelectLine - 1]) == "0")
		{
			goldMinePopup.gameObject.SetActive(true);
			STMineLine mineLine = listMineLines[nSelectLine - 1];
			goldMinePopup.setMineInfo(mineLine);
		}
	}

	IEnumerator ToastClose()
	{
		yield return new WaitForSeconds(1);
		Transform transToast = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/TutorialGoldMineUI/Toast");
		transToast.gameObject.SetActive(false);
	}

	/// <summary>
	/// Called with a 0-based line and the server result. If "gatherGold" is 0 or less, only a
	/// one-second toast is shown, and only when it is not already visible. Otherwise the line's
	/// start time is reset to the server's "gatherTime" and the gold gauge is zeroed.
	/// </summary>
	void GoldGet(int nLine, Dictionary<string, object> getDic)
	{
		STMineLine line = listMineLines[nLine];
		int getGold = int.Parse(getDic["gatherGold"].ToString());

		if (getGold <= 0)
		{
			Transform transToast = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/TutorialGoldMineUI/Toast");
			if (!transToast.gameObject.activeInHierarchy)
			{
				transToast.gameObject.SetActive(true);
				StartCoroutine("ToastClose");
			}
			return;
		}


		line.nMineStartTime = long.Parse(getDic["gatherTime"].ToString());
		listMineLines[nLine] = line;

		transform.FindChild(line.strLineObjName + "/GoldGuage/GuageBar").GetComponent<UISprite>().fillAmount = 0;
		int limitGold = int.Parse(AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel",
				"" + line.mine.StorageLevel, "ivisiblesupply"));
		transform.FindChild(line.strLineObjName + "/GoldGuage/Label").GetComponent<UILabel>().text = "0/" + limitGold;


		GameObject conObj = transform.FindChild(line.strLineObjName + "/Coin01").gameObject;
		// One coin object per gold unit: Coin01 already exists, so 12 gold adds Coin02 to Coin12.
		// Numbers below 10 get a leading zero, and the clones start hidden.
		if (getGold > 1)
		{
			for (int i = 1; i < getGold; i++)
			{
				Transform tempItem = ((GameObject)Instantiate(conObj)).transform;
				tempItem.gameObject.SetActive(false);
				tempItem.parent = conObj.transform.parent;
				tempItem.localScale = conObj.transform.localScale;
				tempItem.localEulerAngles = conObj.transform.localEulerAngles;
				tempItem.localPosition = conObj.transform.localPosition;
				if ((i + 1) >= 10)
				{
					tempItem.name = "Coin" + (i + 1);
				}
				else
				{
					tempItem.name = "Coin0" + (i + 1);
				}
			}
		}


		// The line and count are passed to SetManyGoldEffect through fields because the coroutine
		// is started by name with no argument.
		nGoldEffectLine = nLine;
		nGoldEffectCount = getGold;
		StartCoroutine("SetManyGoldEffect");

#region 폰트이펙트 표시
		Transform transGoldFontEffect = transform.FindChild(line.strLineObjName + "/GoldGuage/GoldFontEffect");
		transGoldFontEffect.gameObject.SetActive(true);
		transGoldFontEffect.GetComponent<UILabel>().text = "+" + getGold.ToString();
#endregion

		// A line that was marked full and inactive starts animating again. It also gets its miners
		// respawned; CreateMiner skips slots that still hold an active model.
		if (!line.isActive)
		{
			StartCoroutine("ActiveLineAnimation", nLine);
			line.isActive = true;
			listMineLines[nLine] = line;
		}

		StartCoroutine("CreateLineMiners", line);

		SelsaTra.ResetPublicResource();
	}

	int nGoldEffectCount = 0;
	/// <summary>
	/// Reveals Coin01 to CoinN one every 0.1 s, so 3 coins take 0.3 s. Clearing nGoldEffectLine at
	/// the end allows cart taps again.
	/// </summary>
	IEnumerator SetManyGoldEffect()
	{
		STMineLine line = listMineLines[nGoldEffectLine];
		for (int i = 0; i < nGoldEffectCount; i++)
		{
			yield return new WaitForSeconds(0.1f);
			string name = "";
			if ((i + 1) >= 10)
			{
				name = "Coin" + (i + 1);
			}
			else
			{
				name = "Coin0" + (i + 1);
			}
			GameObject conObj = transform.FindChild(line.strLineObjName + "/" +name).gameObject;
			conObj.SetActive(true);
		}
		nGoldEffectLine = -1;

	}
	/// <summary>
	/// The price is the "ilinegolduse" column of the minebuild row numbered one past the current
	/// line count. With 2 lines it reads row "3".
	/// </summary>
	void touchLineExtentionIcon(GameObject go)
	{
		int nLine = listMineLines.Count;
		string nMineLv = AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel",
				"" + (nLine + 1), "ilinegolduse");

		PublicPopup.yesAnoPopupOpen(nMineLv + LanguageMgr._Instance.getInCodeLanguageString("에 확장하시겠습니까?"), LineExtentionPopupYes, null);
	}
	/// <summary>
	/// Checks run in order: enough gold first, then a fixed cap of 15 lines, then the "imineex"
	/// limit for the player's mine level. For example, a limit of 4 rejects the request when 4
	/// lines already exist.
	/// </summary>
	void LineExtentionPopupYes()
	{
		int nLine = listMineLines.Count;
		string nMineLv = AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel",
				"" + (nLine + 1), "ilinegolduse");

		int needGold = int.Parse(nMineLv);

		if (needGold > UserData.userInfo.resourcesGet(ResourcesName.gold))
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("금액이 부족합니다."));
			return;
		}

		string nMaxLine = AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel",
				"" + UserData.userInfo.mineLevel, "imineex");

		long nNeedMaxLine = long.Parse(nMaxLine);

		if (nLine >= 15)
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("광산라인 최대 허용치를 초과하는 요청입니다."));
			return;
		}
		if (nLine >= nNeedMaxLine)
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("광산레벨이 허용하는 라인수를 벗어난 요청입니다."));
			return;
		}

		RequestLineExtention();
	}

	/// <summary>
	/// For "B", the grandparent is renamed "B" so its clips play only on the first tap. For "L",
	/// the first inactive character is activated and the "n/3" label goes up by one, so "1/3"
	/// becomes "2/3".
	/// </summary>
	void addIcon(GameObject go)
	{
		if (go.name == "B")
		{
			if (go.transform.parent.parent.name != "B")
			{
				go.transform.parent.parent.name = "B";
				go.transform.parent.parent.animation.Play("2");
				go.transform.parent.parent.animation.PlayQueued("3");
			}
		}
		else if (go.name == "L")
		{
			Transform transCharacter = go.transform.parent.parent.parent.FindChild("Character");
			for (int i = 0; i < transCharacter.childCount; i++)
			{
				if (!transCharacter.GetChild(i).gameObject.activeSelf)
				{
					transCharacter.GetChild(i).gameObject.SetActive(true);

					transCharacter.GetChild(i).gameObject.animation.Play("1");
					transCharacter.GetChild(i).gameObject.animation.PlayQueued("2");

					string value = go.transform.parent.parent.parent.FindChild("w").FindChild("l").gameObject.GetComponent<UILabel>().text;
					go.transform.parent.parent.parent.FindChild("w").FindChild("l").gameObject.GetComponent<UILabel>().text = (int.Parse(value.Replace("/3", "")) + 1).ToString() + "/3";

					break;

				}

			}
		}
		if (addIcons != null)
			addIcons.SetActive(false);
		addIcons = null;
	}

	/// <summary>
	/// Matches by M_key across every slot of every line.
	/// </summary>
	public bool IsEquipedFollower(Monster monster)
	{
		for (int i = 0; i < listMineLines.Count; i++)
		{
			STMineLine line = listMineLines[i];
			for (int nEq = 0; nEq < line.mine.EquipFollowerList.Length; nEq++)
			{
				if (line.mine.EquipFollowerList[nEq] == monster.M_key)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns false if the follower already sits in any slot of any line. Otherwise any occupant
	/// of the slot is unequipped on the server and the new follower is equipped. A line that had no
	/// active followers restarts its gold clock at now, so idle time does not count.
	/// </summary>
	public bool EquipMiner(int nLine, int nEquipSlot, Monster monster)
	{
		for (int i = 0; i < listMineLines.Count; i++)
		{
			for (int nEq = 0; nEq < listMineLines[i].mine.EquipFollowerList.Length; nEq++)
			{
				if (listMineLines[i].mine.EquipFollowerList[nEq] == monster.M_key)
				{
					return false;
				}
			}
		}


		STMineLine stMineLine = listMineLines[nLine];
		stMineLine.ResetActiveFollowerCount();
		int nMiners = stMineLine.nActiveFollowerCount;

		//장착중이라면...
		if (stMineLine.mine.EquipFollowerList[nEquipSlot].Length > 0)
		{
			if (stMineLine.mine.EquipFollowerList[nEquipSlot] == monster.M_key)
			{
				return false;
			}
			RequestEquipOff(stMineLine.mine.EquipFollowerList[nEquipSlot], "" + nLine, "" + nEquipSlot);
			stMineLine.mine.EquipFollowerList[nEquipSlot] = "";
			stMineLine.mine.EquipFollowerIndexs[nEquipSlot] = -1;		
		}

		stMineLine.mine.EquipFollowerList[nEquipSlot] = monster.M_key;
		stMineLine.mine.EquipFollowerIndexs[nEquipSlot] = monster.Dataindex;
		RequestEquip(monster.M_key, "" + nLine, "" + nEquipSlot);
		if (nMiners == 0)
		{
			stMineLine.nMineStartTime = SelsaTra.getNowTime();
		}
		listMineLines[nLine] = stMineLine;
		return true;
	}

	/// <summary>
	/// Each character slot waits a random 0.5 to 2 s, then plays clip "2", and its first child's
	/// models play "36". Each slot must have at least one child.
	/// </summary>
	IEnumerator ActiveLineAnimation(int nLine)
	{
		Transform transCharacter = transform.FindChild("Production Mine_AA_" + (nLine + 1) + "/Character");
		for (int i = 0; i < transCharacter.childCount; i++)
		{
			Transform slot = transCharacter.GetChild(i);

			yield return new WaitForSeconds(Random.Range(0.5f, 2));

			slot.animation.Play("2");
			Transform subslot = slot.GetChild(0);
			for (int s = 0; s < subslot.childCount; s++)
			{
				subslot.GetChild(s).animation.Play("36");
			}
		}
	}

	/// <summary>
	/// Unlike ActiveLineAnimation, this runs at once with no waits: it stops every slot and
	/// switches each model to clip "01".
	/// </summary>
	void DeActiveLineAnimation(int nLine)
	{
		Transform transCharacter = transform.FindChild("Production Mine_AA_" + (nLine + 1) + "/Character");
		for (int i = 0; i < transCharacter.childCount; i++)
		{
			Transform slot = transCharacter.GetChild(i);

			slot.animation.Stop();
			Transform subslot = slot.GetChild(0);
			for (int s = 0; s < subslot.childCount; s++)
			{
				subslot.GetChild(s).animation.Stop();
				subslot.GetChild(s).animation.Play("01");
			}
		}
	}

	/// <summary>
	/// Only the first matching slot is cleared and reported to the server.
	/// </summary>
	public void ReleaseEquipedMiner(Monster monster)
	{
		for (int i = 0; i < listMineLines.Count; i++)
		{
			STMineLine line = listMineLines[i];
			for (int nEq = 0; nEq < line.mine.EquipFollowerList.Length; nEq++)
			{
				if (line.mine.EquipFollowerList[nEq] == monster.M_key)
				{

					line.mine.EquipFollowerList[nEq] = "";
					line.mine.EquipFollowerIndexs[nEq] = -1;
					RequestEquipOff(monster.M_key, "" + i, "" + nEq);
					return;
				}
			}
		}
	}

	public void ReOpenPopup(int nLine)
	{
		if (nLine < 0)
			nLine = listMineLines.Count - 1;
		else if (nLine >= listMineLines.Count)
			nLine = 0;

		goldMinePopup.gameObject.SetActive(false);
		goldMinePopup.gameObject.SetActive(true);
		goldMinePopup.setMineInfo(listMineLines[nLine]);
	}
}
