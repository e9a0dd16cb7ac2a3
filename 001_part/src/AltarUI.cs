/*
 * Runs the altar summoning screen together with the HeroAltar scene object. SetAllSummonerUI
 * writes prices from the followergacha table into labels. The summon buttons in ButtonTouch read
 * those prices back, check the player's fame points or diamonds, and call Gatcha. Gatcha checks
 * for free monster slots, hides the menus and asks HeroAltar.RequestGacha to run the draw, with
 * CreateFallower placing each returned monster model. The static pressedSummonButton remembers the
 * chosen summon so the retry and back handlers can repeat it or leave it. The Summon1End and
 * Summon5End coroutines then reveal grades from HeroAltar.lastRecvedPackets with timed sounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorroRo;

public class AltarUI : UIBase {
    /// <summary>
    /// Found by name in OnEnable; the coroutines and the retry, result and sort handlers use this
    /// field, so OnEnable must have run first.
    /// </summary>
    HeroAltar heroAltar;
    AltarMixPopup altarMixPopup;
    /// <summary>
    /// Set only from a sort button's name in SortFallowButtonTouch.
    /// </summary>
    public invenSortMonType curMonSortType;
    /// <summary>
    /// True only when the current sort type is Class.
    /// </summary>
    bool isFollwerStarView;

    /// <summary>
    /// Static, so every AltarUI instance shares it; it holds the last summon button pressed, and
    /// the retry, back and payment lookups branch on its name.
    /// </summary>
    public static UnityEngine.GameObject pressedSummonButton = null;

    /// <summary>
    /// Follower gacha indexes for the talk box, read from the territory table on first need and
    /// kept while non-empty.
    /// </summary>
    string strNormalSummonerIndex = string.Empty;
    string strLegendSummonerIndex = string.Empty;

    /// <summary>
    /// Places one returned monster at a result slot as a display model and stores the monster on
    /// that slot's MonResult.
    /// </summary>
    void CreateFallower(int i, Monster mon)
    {
        // An index of -1 adds nothing.
        if (i == -1) return;

        string strDataIndex = mon.Dataindex.ToString();
        // The prefab key is the follower's iimageindex, looked up by its data index in the
        // follower table.
        Transform creFallower = ((GameObject)Instantiate(YMManager.my.prefabDic[AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", strDataIndex, "iimageindex")])).transform;
        // Kept inactive while it is reparented and stripped, and activated only at the end, after
        // Cha1 is added.
        creFallower.gameObject.SetActive(false);
        Transform restAltar = GameObject.Find("HeroAltar").transform;
        Transform transResult = null;
        // Slot 0 uses the child Result and later slots are numbered from 2: i = 1 gives Result2, i
        // = 4 gives Result5.
        if (i == 0)
        {
            transResult = restAltar.FindChild("Result");
        }
        else
        {
            transResult = restAltar.FindChild("Result" + (i + 1));
        }
        		
		creFallower.transform.parent = transResult;
        // Summon1End later reads this monster back from Result's MonResult to open the follower
        // popup.
        transResult.GetComponent<MonResult>().MonInfo = mon;

        // Gatcha and PopupCloseFrom1Fallower look up this fixed name as Result/Pallower.
        creFallower.name = "Pallower";
        creFallower.transform.localPosition = Vector3.zero;	// ユニット座標
        creFallower.transform.localScale    = Vector3.one;
        creFallower.transform.localEulerAngles = Vector3.zero;
        // Removes the battle, state machine and NavMeshAgent components from the copy; Unity
        // applies these Destroy calls at the end of the frame.
        Destroy(creFallower.gameObject.GetComponent<CharBattle>());
        Destroy(creFallower.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
        Destroy(creFallower.gameObject.GetComponent<NavMeshAgent>());
        creFallower.gameObject.AddComponent<Cha1>();

        creFallower.gameObject.SetActive(true);
    }

    void OnEnable()
    {
        // Both fields are cached here for the coroutines and popup handlers below.
        heroAltar = GameObject.Find("HeroAltar").transform.GetComponent<HeroAltar>();
        altarMixPopup = transform.FindChild("Summoner_A/AltarMixPopup").GetComponent<AltarMixPopup>();
    }

    /// <summary>
    /// Finds the popup by its full scene path rather than by the cached field. It releases the
    /// popup and returns true only when it is active in the hierarchy; otherwise it returns false
    /// and changes nothing.
    /// </summary>
    public bool resetMixEvoPopup()
    {
        Transform altarMixPopupTrans = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/AltarUI/Summoner_A/AltarMixPopup");
        if (altarMixPopupTrans.gameObject.activeInHierarchy)
        {
            altarMixPopupTrans.GetComponent<AltarMixPopup>().setRelease();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Counts null entries in the owned monster list as free slots; an empty list gives 0, so
    /// Gatcha then refuses every draw.
    /// </summary>
    int getEmptyMonsterSlotCount()
    {
        int retCount = 0;
        for (int i = 0; i < UserData.userInfo.hasMonster.Count; i++)
        {
            if (UserData.userInfo.hasMonster[i] == null)
            {
                retCount++;
            }
        }

        return retCount;
    }
				
    /// <summary>
    /// Shows or hides the three summoner panels and refreshes the price labels that the summon and
    /// retry handlers later parse. Showing panel A re-initializes its mix popup, and hiding it
    /// releases that popup first. Panel B prices come from MyFollower1's gacha row (iarmscost1/2)
    /// and panel C prices from MyFollower2's (iarmscash1/2). Prices are written even when a panel
    /// is hidden.
    /// </summary>
    public void SetAllSummonerUI(bool bButtonA, bool bButtonB, bool bButtonC)
    {
        if (transform.FindChild("Summoner_A") != null)
        {
            if (bButtonA)
            {
                transform.FindChild("Summoner_A").gameObject.SetActive(true);
                GameObject summoner_A = transform.FindChild("Summoner_A").gameObject;
                summoner_A.SetActive(true);
                summoner_A.transform.FindChild("AltarMixPopup").GetComponent<AltarMixPopup>().setInit();
            }
            else
            {
                resetMixEvoPopup();

                GameObject summoner_A = transform.FindChild("Summoner_A").gameObject;
                summoner_A.SetActive(false);
            }
        }
        if (transform.FindChild("Summoner_B") != null)
        {
            Transform summoner_B = transform.FindChild("Summoner_B");
            summoner_B.gameObject.SetActive(bButtonB);

            string strPrice1 = AutoXmlParser.Instance.getAttributeFind("followergacha", "idataindex", heroAltar.MyFollower1.strSummonerIndex, "iarmscost1");
            summoner_B.FindChild("ButtonA/FrameA/PriceLabel").GetComponent<UILabel>().text = strPrice1;

            string strPrice2 = AutoXmlParser.Instance.getAttributeFind("followergacha", "idataindex", heroAltar.MyFollower1.strSummonerIndex, "iarmscost2");
            summoner_B.FindChild("ButtonB/FrameB/PriceLabel").GetComponent<UILabel>().text = strPrice2;
        }
        if (transform.FindChild("Summoner_C") != null)
        {
            Transform summoner_C = transform.FindChild("Summoner_C");
            summoner_C.gameObject.SetActive(bButtonC);

            string strPrice1 = AutoXmlParser.Instance.getAttributeFind("followergacha", "idataindex", heroAltar.MyFollower2.strSummonerIndex, "iarmscash1");
            summoner_C.FindChild("ButtonA/FrameA/PriceLabel").GetComponent<UILabel>().text = strPrice1;

            string strPrice2 = AutoXmlParser.Instance.getAttributeFind("followergacha", "idataindex", heroAltar.MyFollower2.strSummonerIndex, "iarmscash2");
            summoner_C.FindChild("ButtonB/FrameB/PriceLabel").GetComponent<UILabel>().text = strPrice2;
        }
    }

    /// <summary>
    /// Shows each summoner switch button by its flag and positions them. When exactly two are
    /// shown, those two take offsets 0.182 and 0.262 in A, B, C order, and their anchors are
    /// enabled. Any other mix, including all or none shown, puts A, B and C at 0.142, 0.222 and
    /// 0.302 without enabling the anchors.
    /// </summary>
    public void SetAllSummonerButton(bool bButtonA, bool bButtonB, bool bButtonC)
    {
        Transform Button_SummonerA = transform.FindChild("Button_SummonerA");
        Button_SummonerA.gameObject.SetActive(bButtonA);

        Transform Button_SummonerB = transform.FindChild("Button_SummonerB");
        Button_SummonerB.gameObject.SetActive(bButtonB);

        Transform Button_SummonerC = transform.FindChild("Button_SummonerC");
        Button_SummonerC.gameObject.SetActive(bButtonC);

        if (bButtonA == false && bButtonB == true && bButtonC == true)
        {
            Button_SummonerB.GetComponent<UIAnchor>().relativeOffset = new Vector2(0.182f, -0.089f);
            Button_SummonerB.GetComponent<UIAnchor>().enabled = true;
            Button_SummonerC.GetComponent<UIAnchor>().relativeOffset = new Vector2(0.262f, -0.089f);
            Button_SummonerC.GetComponent<UIAnchor>().enabled = true;
        }
        else if (bButtonA == true && bButtonB == false && bButtonC == true)
        {
            Button_SummonerA.GetComponent<UIAnchor>().relativeOffset = new Vector2(0.182f, -0.089f);
            Button_SummonerA.GetComponent<UIAnchor>().enabled = true;
            Button_SummonerC.GetComponent<UIAnchor>().relativeOffset = new Vector2(0.262f, -0.089f);
            Button_SummonerC.GetComponent<UIAnchor>().enabled = true;
        }
        else if (bButtonA == true && bButtonB == true && bButtonC == false)
        {
            Button_SummonerA.GetComponent<UIAnchor>().relativeOffset = new Vector2(0.182f, -0.089f);
            Button_SummonerA.GetComponent<UIAnchor>().enabled = true;
            Button_SummonerB.GetComponent<UIAnchor>().relativeOffset = new Vector2(0.262f, -0.089f);
            Button_SummonerB.GetComponent<UIAnchor>().enabled = true;
        }
        else
        {
            Button_SummonerA.GetComponent<UIAnchor>().relativeOffset = new Vector2(0.142f, -0.089f);
            Button_SummonerB.GetComponent<UIAnchor>().relativeOffset = new Vector2(0.222f, -0.089f);
            Button_SummonerC.GetComponent<UIAnchor>().relativeOffset = new Vector2(0.302f, -0.089f);
        }
    }

    /// <summary>
    /// Closes the shared popup. Only if a summon was pressed, it also clears the result objects,
    /// has HeroAltar return from the result for that button, hides the touched button's parent and
    /// re-enables summoner touch.
    /// </summary>
    void ResultBackTouch(GameObject go)
    {
        PublicPopup.My.close();

        if (pressedSummonButton != null)
        {
            heroAltar.DestroyAllResultObject();
            GameObject.Find("HeroAltar").GetComponent<HeroAltar>().BackFromResult(pressedSummonButton);
            go.transform.parent.gameObject.SetActive(false);
            heroAltar.setActiveSummonerTouch(true);
        }
    }

    /// <summary>
    /// Maps the pressed summon button to the price label it was charged from, and returns "0" for
    /// any other name; pressedSummonButton must be set.
    /// </summary>
    string getResultRetryPayment()
    {
        if (pressedSummonButton.name == "HonorSummonA")
        {
            return transform.FindChild("Summoner_B/ButtonA/FrameA/PriceLabel").GetComponent<UILabel>().text;
        }
        else if (pressedSummonButton.name == "HonorSummonB")
        {
            return transform.FindChild("Summoner_B/ButtonB/FrameB/PriceLabel").GetComponent<UILabel>().text;
        }
        else if (pressedSummonButton.name == "DiaSummonA")
        {
            return transform.FindChild("Summoner_C/ButtonA/FrameA/PriceLabel").GetComponent<UILabel>().text;
        }
        else if (pressedSummonButton.name == "DiaSummonB")
        {
            return transform.FindChild("Summoner_C/ButtonB/FrameB/PriceLabel").GetComponent<UILabel>().text;
        }

        return "0";
    }

    /// <summary>
    /// Repeats the last summon with the retry flag set both on HeroAltar and in Gatcha;
    /// pressedSummonButton must be set. The price is read from the panel label by path. If points
    /// or diamonds are too few, it shows a message popup and draws nothing, but the log line still
    /// runs.
    /// </summary>
    void ResultRetryTouch(GameObject go)
    {
        heroAltar.bIsRetry = true;

        PublicPopup.My.close();

        if (pressedSummonButton.name == "HonorSummonA")
        {
            string strPrice = transform.FindChild("Summoner_B/ButtonA/FrameA/PriceLabel").GetComponent<UILabel>().text;
            // int.Parse throws unless the label holds an integer, so SetAllSummonerUI must have
            // filled it.
            if (UserData.userInfo.resourcesGet(ResourcesName.famePoind) < int.Parse(strPrice))
            {
                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("명성포인트가 부족합니다."));
            }
            else
            {
                // 1 free slot is needed, a_type 1 marks a fame-point summon and m_type 1 a single
                // draw; the five-draw variants pass 5 and m_type 2, and the diamond variants pass
                // a_type 2.
                Gatcha(true, 1, 1, 1, strPrice, "Summoner_B");
            }
        }
        else if (pressedSummonButton.name == "HonorSummonB")
        {
            string strPrice = transform.FindChild("Summoner_B/ButtonB/FrameB/PriceLabel").GetComponent<UILabel>().text;
            if (UserData.userInfo.resourcesGet(ResourcesName.famePoind) < int.Parse(strPrice))
            {
                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("명성포인트가 부족합니다."));
            }
            else
            {
                Gatcha(true, 5, 1, 2, strPrice, "Summoner_B");
            }
        }
        else if (pressedSummonButton.name == "DiaSummonA")
        {
            string strPrice = transform.FindChild("Summoner_C/ButtonA/FrameA/PriceLabel").GetComponent<UILabel>().text;
            if (UserData.userInfo.resourcesGet(ResourcesName.diamond) < int.Parse(strPrice))
            {
                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("다이아가 부족합니다."));
            }
            else
            {
                Gatcha(true, 1, 2, 1, strPrice, "Summoner_C");
            }
        }
        else if (pressedSummonButton.name == "DiaSummonB")
        {
            string strPrice = transform.FindChild("Summoner_C/ButtonB/FrameB/PriceLabel").GetComponent<UILabel>().text;
            if (UserData.userInfo.resourcesGet(ResourcesName.diamond) < int.Parse(strPrice))
            {
                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("다이아가 부족합니다."));
            }
            else
            {
                Gatcha(true, 5, 2, 2, strPrice, "Summoner_C");
            }
        }

        SI_Mgr.SystemLog("AltarUI.cs 194 m_ActiveSummoner" + heroAltar.m_ActiveSummoner.ToString());
    }

    /// <summary>
    /// Shared path for first summons and retries. If free monster slots are fewer than nMaxCount,
    /// it shows a popup and returns before touching the UI; for example, 3 free slots block a
    /// five-draw but allow a single. Otherwise it hides the result buttons, the panel named by
    /// strSummoner, the back button and the talk box, clears old results and stops the altar
    /// animation. It then starts the draw.
    /// </summary>
    void Gatcha(bool bIsRetry, int nMaxCount, int a_type, int m_type, string strPrice, string strSummoner)
    {
        int nEmptyMonsterSlotCount = getEmptyMonsterSlotCount();
        if (nEmptyMonsterSlotCount < nMaxCount)
        {
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("슬롯이 부족합니다."));
            return;
        }

        transform.FindChild("ResultButton").gameObject.SetActive(false);
        PublicPopup.My.transform.FindChild("Fallower_Popup_Cha/ResultButton").gameObject.SetActive(false);
        heroAltar.DestroyAllResultObject();
        Transform altarTrans = GameObject.Find("HeroAltar").transform;
        altarTrans.animation.Stop();
        GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/AltarUI/" + strSummoner).gameObject.SetActive(false);
        GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/AltarUI/BackButton").gameObject.SetActive(false);
        setTalkBoxForActiveSummoner(false);

        // Removes a leftover single-result model, found by the name CreateFallower gives it.
        if (altarTrans.FindChild("Result/Pallower") != null)
        {
            Destroy(altarTrans.FindChild("Result/Pallower").gameObject);
        }

        SetAllSummonerButton(false, false, false);
        // CreateFallower is passed as the callback for placing each result.
        altarTrans.GetComponent<HeroAltar>().RequestGacha(bIsRetry, a_type, m_type, CreateFallower);
        altarTrans.GetComponent<HeroAltar>().SetActiveAllSummonerLabel(false, false, false);
    }
		
	/// <summary>
	/// Dispatches clicks by the GameObject's name. All three summoner switch buttons go to
	/// MoveSummonerToSummoner with the button itself. Summon buttons record themselves in
	/// pressedSummonButton before the price check, so a refused summon still changes what retry and
	/// back act on.
	/// </summary>
	void ButtonTouch(GameObject go)
    {
        if (go.name.Equals("BackButton"))
        {
            GameObject.Find("HeroAltar").GetComponent<HeroAltar>().BackButtonTouch(go);
        }
        else if (go.name.Equals("Button_SummonerA"))
        {
            GameObject.Find("HeroAltar").GetComponent<HeroAltar>().MoveSummonerToSummoner(go);
        }
        else if (go.name.Equals("Button_SummonerB"))
        {
            GameObject.Find("HeroAltar").GetComponent<HeroAltar>().MoveSummonerToSummoner(go);
        }
        else if (go.name.Equals("Button_SummonerC"))
        {
            GameObject.Find("HeroAltar").GetComponent<HeroAltar>().MoveSummonerToSummoner(go);
        }
        else if (go.name.Equals("HonorSummonA"))
        {
            pressedSummonButton = go;

            // The price comes from FrameA or FrameB under the button's parent, the labels
            // SetAllSummonerUI fills.
            string strPrice = go.transform.parent.FindChild("FrameA/PriceLabel").GetComponent<UILabel>().text;
            if (UserData.userInfo.resourcesGet(ResourcesName.famePoind) < int.Parse(strPrice))
            {
                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("명성포인트가 부족합니다."));
                return;
            }

            Gatcha(false, 1, 1, 1, strPrice, "Summoner_B");
        }
        else if (go.name.Equals("HonorSummonB"))
        {
            pressedSummonButton = go;

            string strPrice = go.transform.parent.FindChild("FrameB/PriceLabel").GetComponent<UILabel>().text;
            if (UserData.userInfo.resourcesGet(ResourcesName.famePoind) < int.Parse(strPrice))
            {
                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("명성포인트가 부족합니다."));
                return;
            }

            Gatcha(false, 5, 1, 2, strPrice, "Summoner_B");
        }
        else if (go.name.Equals("DiaSummonA"))
        {
            pressedSummonButton = go;

            string strPrice = go.transform.parent.FindChild("FrameA/PriceLabel").GetComponent<UILabel>().text;
            if (UserData.userInfo.resourcesGet(ResourcesName.diamond) < int.Parse(strPrice))
            {
                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("다이아가 부족합니다."));
                return;

            }
            Gatcha(false, 1, 2, 1, strPrice, "Summoner_C");
        }
        else if (go.name.Equals("DiaSummonB"))
        {
            pressedSummonButton = go;

            string strPrice = go.transform.parent.FindChild("FrameB/PriceLabel").GetComponent<UILabel>().text;
            if (UserData.userInfo.resourcesGet(ResourcesName.diamond) < int.Parse(strPrice))
            {
                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("다이아가 부족합니다."));
                return;
            }

            Gatcha(false, 5, 2, 2, strPrice, "Summoner_C");
        }
        else if (go.name.Equals("Fallower_Popup_Back"))
        {
            // Closes the follower popup and returns HeroAltar from the result of the last pressed
            // summon.
            PublicPopup.My.transform.FindChild("Fallower_Popup_Cha/ResultButton").gameObject.SetActive(false);
            PublicPopup.My.transform.FindChild("Fallower_Popup_Cha").gameObject.SetActive(false);

            GameObject.Find("HeroAltar").GetComponent<HeroAltar>().BackFromResult(pressedSummonButton);
        }
    }

    /// <summary>
    /// Close callback for the single-result popup opened in Summon1End; it does nothing if no
    /// HeroAltar object exists. For Normal or Legend it plays that loop animation and destroys the
    /// Result/Pallower model; other states skip both. It then re-shows the labels and starts
    /// HeroAltar's PopupCloseAltarActivate coroutine with argument 1f.
    /// </summary>
    void PopupCloseFrom1Fallower()
    {
        if (GameObject.Find("HeroAltar"))
        {
            HeroAltar heroAltar = GameObject.Find("HeroAltar").transform.GetComponent<HeroAltar>();
            if (heroAltar.m_ActiveSummoner == HeroAltar.ActiveSummoner.Normal)
            {
                heroAltar.animation.Play("Normal Loop Movie Main");
                Destroy(heroAltar.transform.FindChild("Result/Pallower").gameObject);
            }
            else if (heroAltar.m_ActiveSummoner == HeroAltar.ActiveSummoner.Legend)
            {
                heroAltar.animation.Play("Legend Loop Movie Main");
                Destroy(heroAltar.transform.FindChild("Result/Pallower").gameObject);
            }
            heroAltar.SetActiveAllSummonerLabel(true, true, true);
            heroAltar.StartCoroutine("PopupCloseAltarActivate", 1f);
        }
    }

    /// <summary>
    /// Hiding the box returns at once; showing it fills the label according to the active summoner.
    /// </summary>
    public void setTalkBoxForActiveSummoner(bool bIsActive)
    {
        HeroAltar heroAltar = GameObject.Find("HeroAltar").transform.GetComponent<HeroAltar>();

        transform.FindChild("TalkBox").gameObject.SetActive(bIsActive);
        if (bIsActive == false)
            return;
        // Each index is read from the territory table once and kept while non-empty.
        if (strNormalSummonerIndex.Length <= 0)
            strNormalSummonerIndex = AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ifollower1");
        if (strLegendSummonerIndex.Length <= 0)
            strLegendSummonerIndex = AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ifollower2"); 
        if (heroAltar.m_ActiveSummoner == HeroAltar.ActiveSummoner.Normal)
        {
            // Integer Random.Range excludes its upper bound, so nDes runs from 1 to 5 and picks
            // sdescription1 to sdescription5.
            int nDes = (Random.Range(0, 5) + 1);
            transform.FindChild("TalkBox/Label").GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("followergacha", "idataindex", strNormalSummonerIndex, "sdescription" + nDes);
        }
        else if (heroAltar.m_ActiveSummoner == HeroAltar.ActiveSummoner.Compose)
        {
            // Compose shows a fixed localized hint instead of a table line; any other state leaves
            // the previous text.
            transform.FindChild("TalkBox/Label").GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("합성, 강화의 성공률은\\n추종자의 등급이 높을수록 낮아집니다.");
        }
        else if (heroAltar.m_ActiveSummoner == HeroAltar.ActiveSummoner.Legend)
        {
            int nDes = (Random.Range(0, 5) + 1);
            transform.FindChild("TalkBox/Label").GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("followergacha", "idataindex", strLegendSummonerIndex, "sdescription" + nDes);
        }
    }

    /// <summary>
    /// Reveals a single-draw result. It waits 1 s, reads the grade from lastRecvedPackets[0], plays
    /// a sound and waits 3 s. It then shows the Class child named by the grade number and the
    /// matching star, plays the landing sound and one of three success sounds, and waits 4 s.
    /// Finally it opens the follower popup with the monster CreateFallower stored on Result.
    /// </summary>
    IEnumerator Summon1End()
    {
        yield return new WaitForSeconds(2f - 1);

        int nGrade = int.Parse(heroAltar.lastRecvedPackets[0]["grade"].ToString());

        SoundManager.my.effectSoundPlay("defeat");
        yield return new WaitForSeconds(3);

        Transform transResult = heroAltar.transform.FindChild("Result");
        Transform transClass = transResult.FindChild("Class");
        for (int i = 0; i < transClass.childCount; i++)
        {
            transClass.GetChild(i).gameObject.SetActive(false);
        }
        transResult.FindChild("Class/" + nGrade).gameObject.SetActive(true);

        Transform starClass = heroAltar.transform.FindChild("LabelPos1/StarClass");
        for (int i = 0; i < starClass.childCount; i++)
        {
            starClass.GetChild(i).gameObject.SetActive(false);
        }
        // The grade maps to a letter: grade 1 gives Star_A and grade 3 gives Star_C.
        Transform star = starClass.FindChild("Star_" + ((char)('A' + nGrade - 1)));
        star.gameObject.SetActive(true);

        SoundManager.my.effectSoundPlay("landing");
        // nRand runs from 1 to 3 and is formatted to two digits, so 2 plays 02_gachasuccess.
        int nRand = UnityEngine.Random.Range(0, 3) + 1;
        SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_gachasuccess");

        yield return new WaitForSeconds(5 - 1);
        PublicPopup.monPublicPopupOpen(GameObject.Find("HeroAltar").transform.FindChild("Result").GetComponent<MonResult>().MonInfo, PopupCloseFrom1Fallower);
        SoundManager.my.effectSoundPlay("gacha_completion");
        SI_Mgr.SystemLog("AltarUI.cs 356 activeSummoner=" + heroAltar.m_ActiveSummoner);
        PublicPopup.My.transform.FindChild("Fallower_Popup_Cha/ResultButton").gameObject.SetActive(true);
        transform.FindChild("BackButton").gameObject.SetActive(false);

        heroAltar.setResultButtonFromFollowerPopup();

        Transform starPopup = PublicPopup.My.transform.FindChild("Fallower_Popup_Cha/Main/Star/Star_" + ((char)('A' + nGrade - 1)));
        starPopup.animation.Play("Popup Star1");
        starPopup.gameObject.SetActive(true);
        // Destroys any effects present under LabelPos1 to LabelPos5.
        for (int i = 0; i < 5; i++)
        {
            Transform effect = heroAltar.transform.FindChild("LabelPos" + (i + 1) + "/LabelEffect");
            if (effect != null)
                Destroy(effect.gameObject);
        }
    }

    /// <summary>
    /// Uses the same timing as Summon1End for five results and needs at least five packets. It ends
    /// by showing this UI's ResultButton instead of opening a popup.
    /// </summary>
    IEnumerator Summon5End()
    {
        yield return new WaitForSeconds(2f - 1);
        SoundManager.my.effectSoundPlay("defeat");
        yield return new WaitForSeconds(3);

        for (int j = 0; j < 5; j++)
        {
            // Packet j drives Result when j is 0 or Result{j+1} otherwise, plus LabelPos{j+1}; j =
            // 2 gives Result3 and LabelPos3.
            int nGrade = int.Parse(heroAltar.lastRecvedPackets[j]["grade"].ToString());
            Transform transResult = null;
            if (j == 0)
            {
                transResult = heroAltar.transform.FindChild("Result");
            }
            else
            {
                transResult = heroAltar.transform.FindChild("Result" + (j + 1));
            }
            Transform transClass = transResult.FindChild("Class");
            for (int i = 0; i < transClass.childCount; i++)
            {
                transClass.GetChild(i).gameObject.SetActive(false);
            }
            transResult.FindChild("Class/" + nGrade).gameObject.SetActive(true);

            Transform starClass = heroAltar.transform.FindChild("LabelPos" + (j + 1) + "/StarClass");
            for (int i = 0; i < starClass.childCount; i++)
            {
                starClass.GetChild(i).gameObject.SetActive(false);
            }
            Transform star = starClass.FindChild("Star_" + ((char)('A' + nGrade - 1)));
            star.gameObject.SetActive(true);
        }

        SoundManager.my.effectSoundPlay("landing");
        int nRand = UnityEngine.Random.Range(0, 3) + 1;
        SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_gachasuccess");
        yield return new WaitForSeconds(5 - 1);
        transform.FindChild("ResultButton").gameObject.SetActive(true);
        transform.FindChild("BackButton").gameObject.SetActive(false);
    }

    /// <summary>
    /// The button name carries the sort value: Fallow_3 gives type 3 and sprite FollowSort_03, and
    /// int.Parse throws if the suffix is not a number. It closes the sort popup, reopens the mix
    /// popup and has HeroAltar restart AltarMixPopupReset.
    /// </summary>
    void SortFallowButtonTouch(GameObject go) {
        curMonSortType = (invenSortMonType)int.Parse(go.name.Replace("Fallow_", string.Empty));
        isFollwerStarView = curMonSortType == invenSortMonType.Class;

        altarMixPopup.transform.FindChild("Mode").GetComponent<UISprite>().spriteName = "FollowSort_" + ((int)curMonSortType).ToString("00");
        transform.FindChild("SortPopup").gameObject.SetActive(false);
        altarMixPopup.gameObject.SetActive(true);
        heroAltar.StartCoroutine("AltarMixPopupReset");
    }

    /// <summary>
    /// Closes the sort popup and reopens the mix popup without changing the sort type.
    /// </summary>
    void CloseSortPopup()
    {
        transform.FindChild("SortPopup").gameObject.SetActive(false);
        altarMixPopup.gameObject.SetActive(true);
    }
}
