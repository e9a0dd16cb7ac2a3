/*
 * Runs a scripted tutorial on the territory screen and also draws that screen's live state:
 * resources, four upgradeable tabs, the territory upgrade timer and the level-up flows. Awake
 * draws everything through UpdateCastle, starts a once-per-second gauge refresh and schedules
 * TutorialInvoke, which advances nTutorialStep every 1.5 seconds and moves one shared guide arrow
 * between targets. Limits, costs and bonuses come from AutoXmlParser table rows whose ids are
 * built from levels stored in UserData.userInfo. The level-up callbacks change those levels and
 * resources, then call UpdateCastle again. CheckUpgradeError reads requirements back from label
 * text that UpdateCastle wrote, so a redraw must come before any check.
 */
using System;

    using UnityEngine;

    using System.Collections;

    using System.Collections.Generic;

    using JsonFx.Json;

    using REST;

  /// <summary>
  /// Attached to the tutorial castle panel; child lookups by path (Tap_A to Tap_D, Info,
  /// Castle_InfoFrame, BuildPoint) assume that hierarchy under this transform, and several lookups
  /// go through the parent or the "Castle UI Root" object.
  /// </summary>
  public class TutorialTerritory2 : MonoBehaviour

{

    /// <summary>
    /// Displayed territory level, computed in UpdateCastle as the progress index minus 2 and
    /// clamped to at least 1; it stays -1 until the first redraw.
    /// </summary>
    int nTerritoryIndex = -1;//현재 영지 인덱스 1~23



    /// <summary>
    /// Full duration of a territory upgrade in milliseconds: the table gives minutes and
    /// UpdateCastle multiplies by 60000, so 30 minutes becomes 1,800,000.
    /// </summary>
    long nMaxTerritoryUpgradeTime = -1;//성 최대 업그레이드 시간



    public Texture2D[] BackImages;



    int nHP;//성벽 체력



    /// <summary>
    /// The four tab limits are read from the territory row in UpdateCastle; while they are 0, every
    /// level counts as maxed, so UpdateCastle must run before buttons are shown or taps are
    /// handled.
    /// </summary>
    int nTapAMaxLevel = 0;//정찰탑 레벨제한

    int nTapBMaxLevel = 0;//성문 레벨제한

    int nTapCMaxLevel = 0;//성 레벨제한

    int nTapDMaxLevel = 0;//광산 레벨제한



    /// <summary>
    /// Label that shows the tutorial dialogue lines; it is hidden at step 60 when the tutorial
    /// moves on to waiting for a tap.
    /// </summary>
    Transform tutorialText;



    // Use this for initialization

    void Awake()

    {

        // A failure while closing other windows is swallowed so the rest of Awake still builds the
        // screen.
        try {

        DelegateWizard.uiAllWindowClose();

        } catch (Exception e) {

        }

        tutorialText = this.transform.FindChild("TutorialText");

        tutorialText.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010010", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 1);



        // The first redraw fills the tab limits and labels that the gauge, buttons and requirement
        // checks depend on.
        UpdateCastle();



        // The first arrow placement goes to the Honor resource without a ResetGuideEffect, because
        // the arrow still sits under this transform at this point.
        setGuideEffect(this.transform.FindChild("Info/ResourceTab/Honor"), "Arrow2", 25);



        // Repeats every second with no initial delay, so the upgrade frame is correct from the
        // first frame; CancelInvoke in the upgrade callbacks stops it.
        this.InvokeRepeating("UpdateUpgradeGuage", 0, 1);



        // Starts the tutorial sequence at step 0 after 1.5 seconds.
        Invoke("TutorialInvoke", 1.5f);

    }



    /// <summary>
    /// The single arrow object currently in use, moved between targets by setGuideEffect and
    /// returned to this transform by ResetGuideEffect.
    /// </summary>
    Transform guideEffect;



    /// <summary>
    /// Tutorial state: 0, 10, 11, 20, 30, 40, 50 and 60 are timed steps; 70 waits for
    /// TutorialTouch, and 80 marks that the closing request has already been sent.
    /// </summary>
    int nTutorialStep;

    /// <summary>
    /// Each case sets the next step and schedules itself again 1.5 seconds later, except step 60,
    /// which sets 70 and stops so that the tutorial waits for a tap. CancelInvoke in the upgrade
    /// callbacks also cancels any pending step.
    /// </summary>
    void TutorialInvoke()

    {

        switch (nTutorialStep)

        {

            case 0:

                tutorialText.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010010", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 2);

                nTutorialStep = 10;

                Invoke("TutorialInvoke", 1.5f); 

                break;



            case 10:

                // The arrow has to be returned to this transform first, because setGuideEffect
                // looks it up by name among this transform's children.
                ResetGuideEffect();

                setGuideEffect(this.transform.FindChild("Tap_A"), "Arrow2", 50);

                tutorialText.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010010", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 3);

                // Rotation and offset are applied after setGuideEffect has zeroed them, so the
                // arrow ends up 140 units left of the tab's origin and turned a quarter turn.
                guideEffect.localEulerAngles = new Vector3(0, 0, 90);

                Vector3 pos10 = guideEffect.localPosition;

                pos10.x -= 140;

                guideEffect.localPosition = pos10;



                nTutorialStep = 11;

                Invoke("TutorialInvoke", 1.5f); 

                break;



            case 11:

                tutorialText.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010010", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 4);

                nTutorialStep = 20;

                Invoke("TutorialInvoke", 1.5f); 

                break;



            case 20:

                ResetGuideEffect();

                setGuideEffect(this.transform.FindChild("Tap_B"), "Arrow2", 50);

                tutorialText.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010010", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 5);

                guideEffect.localEulerAngles = new Vector3(0, 0, 90);

                Vector3 pos20 = guideEffect.localPosition;

                pos20.x -= 140;

                guideEffect.localPosition = pos20;



                nTutorialStep = 30;

                Invoke("TutorialInvoke", 1.5f); 

                break;



            case 30:

                ResetGuideEffect();

                setGuideEffect(this.transform.FindChild("Tap_C"), "Arrow2", 50);

                tutorialText.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010010", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 6);

                guideEffect.localEulerAngles = new Vector3(0, 0, 90);

                Vector3 pos30 = guideEffect.localPosition;

                pos30.x -= 140;

                guideEffect.localPosition = pos30;



                nTutorialStep = 40;

                Invoke("TutorialInvoke", 1.5f); 

                break;



            case 40:

                ResetGuideEffect();

                setGuideEffect(this.transform.FindChild("Tap_D"), "Arrow2", 50);

                tutorialText.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010010", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 7);

                guideEffect.localEulerAngles = new Vector3(0, 0, 90);

                Vector3 pos40 = guideEffect.localPosition;

                pos40.x -= 140;

                guideEffect.localPosition = pos40;



                nTutorialStep = 50;

                Invoke("TutorialInvoke", 1.5f); 

                break;



            case 50:

                ResetGuideEffect();

                // This target is looked up from the parent, not from this transform, because the
                // upgrade info button lives under the parent's Title object.
                setGuideEffect(this.transform.parent.FindChild("Title/UpgradeInfo"), "Arrow2", 50);

                tutorialText.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010010", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 8);

                guideEffect.localEulerAngles = new Vector3(0, 0, 180);



                nTutorialStep = 60;

                Invoke("TutorialInvoke", 1.5f); 

                break;



            case 60:

                ResetGuideEffect();

                // The final prompt uses the separate Arrow1 object at scale 1; Arrow2 has already
                // been parked by the reset above.
                setGuideEffect(this.transform.FindChild("Button_Back"), "Arrow1", 1);

                tutorialText.gameObject.SetActive(false);

                guideEffect.localEulerAngles = new Vector3(0, 0, 180);

                nTutorialStep = 70;

                break;

        }

    }



    /// <summary>
    /// Acts only at step 70. The step moves to 80 before the request is sent, so repeated taps do
    /// not send it twice. The next scene loads only when the request's callback runs.
    /// </summary>
    public void TutorialTouch(GameObject go)

    {

        switch (nTutorialStep)

        {

            case 70:

                nTutorialStep = 80;

                SelsaTra.setTutorialListUpdate("220000", delegate() {

                    BlackScreenLoad.levelLoad("TutorialGoldMine1");

                });



                break;

        }

    }





    /// <summary>
    /// Rebuilds the whole screen from table data and UserData.userInfo: resources, the four tabs
    /// (current level, limit, build cost and current and next effect), the upgrade buttons, title,
    /// build points and territory requirements. It is called on entry, after every tab level-up and
    /// at the end of a territory upgrade.
    /// </summary>
    void UpdateCastle()
    {

        // long.Parse throws if the row or attribute text is not a number, which stops the rest of
        // the redraw.
        nMaxTerritoryUpgradeTime = long.Parse(AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "iupgrademinute"));

        nMaxTerritoryUpgradeTime *= 60000;



        int territoryIndex = SelsaTra.getTerritoryIndex();

        // For example, an index of 5 displays as level 3, and indexes of 2 or below are clamped to
        // 1.
        nTerritoryIndex = territoryIndex - 2;

        

        if (nTerritoryIndex < 1)

            nTerritoryIndex = 1;



        // ChageBackGround also writes Title/Label, but the "LV" text set at the end of this method
        // replaces it.
        ChageBackGround(territoryIndex);


        Transform tabObj = this.transform.FindChild("ResourceTap/ResourceTap");

        (tabObj.FindChild("Gold/GLabel")).GetComponent<UILabel>().text = "" + UserData.userInfo.resourcesGet(ResourcesName.gold);

        (tabObj.FindChild("Honor/FLabel")).GetComponent<UILabel>().text = "" + UserData.userInfo.resourcesGet(ResourcesName.famePoind);

        (tabObj.FindChild("Dia/DLabel")).GetComponent<UILabel>().text = "" + UserData.userInfo.resourcesGet(ResourcesName.diamond);

        (tabObj.FindChild("Ticket/Label")).GetComponent<UILabel>().text = "" + UserData.userInfo.resourcesGet(ResourcesName.plunderTicket);

        

        // The limit comes from row 99010000 plus the progress index, while the upgrade time above
        // uses myTerritoryIndex directly; the two keys are built in different ways.
        nTapAMaxLevel = int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", "" + (99010000 + territoryIndex), "ifieldlvlimit")); //정찰탑 레벨제한

        // The current and next rows are level and level + 1, so a field level of 3 reads rows
        // 99011003 and 99011004, and the build cost shown comes from 99011004.
        string costA = AutoXmlParser.Instance.getAttributeFind("fieldbuild", "idataindex", "" + (99011000 + UserData.userInfo.fieldLevel), "icastleweaponcost");

        string costA_next = AutoXmlParser.Instance.getAttributeFind("fieldbuild", "idataindex", "" + (99011000 + UserData.userInfo.fieldLevel + 1), "icastleweaponcost");



        SetTabPublicInfo((99011000 + UserData.userInfo.fieldLevel + 1).ToString(),

            "Tap_A/",

            "fieldbuild",

            UserData.userInfo.fieldLevel.ToString(),

            nTapAMaxLevel.ToString(),

            LanguageMgr._Instance.getInCodeLanguageString("병기코스트 ") + costA,

            LanguageMgr._Instance.getInCodeLanguageString("▶병기코스트 ") + costA_next);



        nTapBMaxLevel = int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", "" + (99010000 + territoryIndex), "icastlegatelvlimit")); //성문 레벨제한

        string costB = AutoXmlParser.Instance.getAttributeFind("castlegatebuild", "idataindex", "" + (99012300 + UserData.userInfo.castleGateLevel), "icastlehp");

        string costB_next = AutoXmlParser.Instance.getAttributeFind("castlegatebuild", "idataindex", "" + (99012300 + UserData.userInfo.castleGateLevel + 1), "icastlehp");



        SetTabPublicInfo((99012300 + UserData.userInfo.castleGateLevel + 1).ToString(),

            "Tap_B/",

            "castlegatebuild",

            UserData.userInfo.castleGateLevel.ToString(),

            nTapBMaxLevel.ToString(),

            LanguageMgr._Instance.getInCodeLanguageString("내구도 ") + costB,

            LanguageMgr._Instance.getInCodeLanguageString("▶내구도") + costB_next);



        nTapCMaxLevel = int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", "" + (99010000 + territoryIndex), "irampartlvlimit")); //성 레벨제한

        string costC = AutoXmlParser.Instance.getAttributeFind("rampartbuild", "idataindex", "" + (99012500 + UserData.userInfo.rampartLevel), "pattbuff");

        // A multiplier text becomes a percentage by subtracting 0.99 and scaling by 100, so "1.05"
        // gives about 6; the int cast truncates toward zero.
        int costCInt = (int)((float.Parse(costC) - 0.99f) * 100);

        string costC_next = AutoXmlParser.Instance.getAttributeFind("rampartbuild", "idataindex", "" + (99012500 + UserData.userInfo.rampartLevel + 1), "pattbuff");

        int costCInt_next = (int)((float.Parse(costC_next) - 0.99f) * 100);

        string costD = AutoXmlParser.Instance.getAttributeFind("rampartbuild", "idataindex", "" + (99012500 + UserData.userInfo.rampartLevel), "pdefbuff");

        int costDInt = (int)((float.Parse(costD) - 0.99f) * 100);

        string costD_next = AutoXmlParser.Instance.getAttributeFind("rampartbuild", "idataindex", "" + (99012500 + UserData.userInfo.rampartLevel + 1), "pdefbuff");

        int costDInt_next = (int)((float.Parse(costD_next) - 0.99f) * 100);

        SetTabPublicInfo((99012500 + UserData.userInfo.rampartLevel + 1).ToString(),

            "Tap_C/",

            "rampartbuild",

            UserData.userInfo.rampartLevel.ToString(),

            nTapCMaxLevel.ToString(),

            LanguageMgr._Instance.getInCodeLanguageString(LanguageMgr._Instance.getInCodeLanguageString(LanguageMgr._Instance.getInCodeLanguageString("공격"))) + costCInt + LanguageMgr._Instance.getInCodeLanguageString("%,방어") + costDInt + "%",

            LanguageMgr._Instance.getInCodeLanguageString("▶공격") + costCInt_next + LanguageMgr._Instance.getInCodeLanguageString("%,방어") + costDInt_next + "%");



        nTapDMaxLevel = int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", "" + (99010000 + territoryIndex), "iminelvlimit")); //광산 레벨제한

        string costE = AutoXmlParser.Instance.getAttributeFind("minebuild", "idataindex", "" + (99012000 + UserData.userInfo.mineLevel), "imineex");

        string costE_next = AutoXmlParser.Instance.getAttributeFind("minebuild", "idataindex", "" + (99012000 + UserData.userInfo.mineLevel + 1), "imineex");



        // The mine text shows how many mines the player owns against the row's value, for example
        // "3/5".
        SetTabPublicInfo((99012000 + UserData.userInfo.mineLevel + 1).ToString(),

            "Tap_D/",

            "minebuild",

            UserData.userInfo.mineLevel.ToString(),

            nTapDMaxLevel.ToString(),

            LanguageMgr._Instance.getInCodeLanguageString("광산 ") + UserData.userInfo.mineList.Count + "/" + costE,

            LanguageMgr._Instance.getInCodeLanguageString("▶광산 ") + UserData.userInfo.mineList.Count + "/" + costE_next);



        UpdateUpgradeButtons();



        (transform.parent.FindChild("Title/Label")).GetComponent<UILabel>().text = "LV" + nTerritoryIndex + LanguageMgr._Instance.getInCodeLanguageString(" 영지");

		(transform.FindChild("BuildPoint/PointLabel")).GetComponent<UILabel>().text = "x" + UserData.userInfo.resourcesGet(ResourcesName.buildPoint);

		(transform.FindChild("Info/ResourceTab/Honor/Label")).GetComponent<UILabel>().text = "" + AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", "" + UserData.userInfo.myTerritoryIndex, "ifamecondition");

		(transform.FindChild("Info/ResourceTab/Plunder/Label")).GetComponent<UILabel>().text = "" + AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", "" + UserData.userInfo.myTerritoryIndex, "iplunder") + LanguageMgr._Instance.getInCodeLanguageString("회");      

    }



    /// <summary>
    /// InvokeRepeating target; it reapplies the stored upgrade start time once per second so the
    /// bar and the minutes left keep moving.
    /// </summary>
    void UpdateUpgradeGuage()
    {

        SetUpgradeState(UserData.userInfo.territoryUpgradeTime);

    }


    /// <summary>
    /// A value of 0 or less means no upgrade is running, so only the info frame is hidden. Info
    /// stays hidden until UpgradeEnd shows it again. Otherwise the elapsed time is the current time
    /// minus the start time, clamped at 0, and it is compared with the maximum in milliseconds.
    /// </summary>
    void SetUpgradeState(long nUpgradeTime)
    {

        if (nUpgradeTime <= 0)
        {

				((transform.FindChild("Castle_InfoFrame"))).gameObject.SetActive(false);

        }

        else

        {

            ((transform.FindChild("Info"))).gameObject.SetActive(false);

            Transform up_State = transform.FindChild("Castle_InfoFrame");

            up_State.gameObject.SetActive(true);



            long nCurTime = SelsaTra.getNowTime();



            long nProgressTime = nCurTime - nUpgradeTime;



            // A start time in the future, for example from clock skew, would give a negative
            // elapsed time and a negative fill.
            if (nProgressTime < 0)

                nProgressTime = 0;



            // Once the full duration has passed, the complete button appears, and
            // UpgradeCompliteTouch confirms the upgrade with the server.
            if (nProgressTime >= nMaxTerritoryUpgradeTime)

            {

                (up_State.FindChild("Button_Complite")).gameObject.SetActive(true);



                (up_State.FindChild("TextLabel")).gameObject.SetActive(true);

                (up_State.FindChild("TextLabel")).GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("업그레이드 완료");

                (up_State.FindChild("TimeLabel")).GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("0분");

                (up_State.FindChild("Up_Bar")).GetComponent<UISprite>().fillAmount = 1;



			} else {

                (up_State.FindChild("Button_Complite")).gameObject.SetActive(false);



                (up_State.FindChild("TextLabel")).gameObject.SetActive(true);

                (up_State.FindChild("TextLabel")).GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("업그레이드 중...");



                string timeText = "";



                Debug.Log("Castle.cs 148 nProgressTime=" + nProgressTime);

                DateTime cct = new DateTime(nProgressTime);



                // Whole minutes left, rounded down: with a maximum of 1,800,000 and 600,000
                // elapsed this shows 20 minutes, and the bar fill below is about 0.33.
                timeText += "" + (nMaxTerritoryUpgradeTime - nProgressTime) / 60000 + LanguageMgr._Instance.getInCodeLanguageString("분");



                (up_State.FindChild("TimeLabel")).gameObject.SetActive(true);

                (up_State.FindChild("TimeLabel")).GetComponent<UILabel>().text = timeText;

                (up_State.FindChild("Up_Bar")).GetComponent<UISprite>().fillAmount = (float)nProgressTime / (float)nMaxTerritoryUpgradeTime;

            }

        }

    }



    /// <summary>
    /// Shows each tab's upgrade button only while its level is below the limit that UpdateCastle
    /// read; the same comparisons guard the taps in ButtonTouch.
    /// </summary>
    void UpdateUpgradeButtons()

    {

        //정찰탑

        if (UserData.userInfo.fieldLevel >= nTapAMaxLevel)

        {

            ((transform.FindChild("Tap_A/Tap_A_Button_ON"))).gameObject.SetActive(false);

        }

        else

        {

            ((transform.FindChild("Tap_A/Tap_A_Button_ON"))).gameObject.SetActive(true);



        }



        //성문

        if (UserData.userInfo.castleGateLevel >= nTapBMaxLevel)

        {

            ((transform.FindChild("Tap_B/Tap_B_Button_ON"))).gameObject.SetActive(false);

        }

        else

        {

            ((transform.FindChild("Tap_B/Tap_B_Button_ON"))).gameObject.SetActive(true);



        }



        if (UserData.userInfo.rampartLevel >= nTapCMaxLevel)

        {

            ((transform.FindChild("Tap_C/Tap_C_Button_ON"))).gameObject.SetActive(false);

        }

        else

        {

            ((transform.FindChild("Tap_C/Tap_C_Button_ON"))).gameObject.SetActive(true);



        }



        if (UserData.userInfo.mineLevel >= nTapDMaxLevel)

        {

            ((transform.FindChild("Tap_D/Tap_D_Button_ON"))).gameObject.SetActive(false);

        }

        else

        {

            ((transform.FindChild("Tap_D/Tap_D_Button_ON"))).gameObject.SetActive(true);



        }

    }



    /// <summary>
    /// Fills one tab's labels. The build-point cost comes from the row passed in, which callers set
    /// to level + 1, so it is the cost of the next level. The level text reads as "Lv3/10".
    /// </summary>
    void SetTabPublicInfo(string strDataIndex, string objPath, string sheetName, string strTabLevel, string strTabMaxLevel, string strText, string strNextText)

    {

        string costA = AutoXmlParser.Instance.getAttributeFind(sheetName, "idataindex", "" + strDataIndex, "ibuildpoint");



        (transform.FindChild(objPath + "CostLabel")).GetComponent<UILabel>().text = costA;



        (transform.FindChild(objPath + "LVLabel")).GetComponent<UILabel>().text = "Lv" + strTabLevel + "/" + strTabMaxLevel;

        (transform.FindChild(objPath + "NextLabel")).GetComponent<UILabel>().text = strText;

        (transform.FindChild(objPath + "RequireLabel")).GetComponent<UILabel>().text = strNextText;

    }



    /// <summary>
    /// Asks the server to finish the running territory upgrade at once. Success requires HTTP 200
    /// and a body of exactly "1"; any other success reply changes nothing on screen, and the error
    /// callback only logs.
    /// </summary>
    void QuickBuildTouch(GameObject go)

    {

        LWClientApi.api("user/territory/quickBuild/" + UserData.UserSaveData.Uuid, HTTPMethod.POST, new Dictionary<string, string>(), delegate(int code, string text)

                        {

            Debug.Log("Castle.cs 206 code=" + code + " , text=" + text);

            Debug.Log ("code=" + code + " text=" + text);

            if (code == 200 && text == "1")
            {

                Dictionary<string, object> getDic = new Dictionary<string, object>();

                // The next level is the stored index with "9901" removed, plus one: "99010005"
                // becomes 5 and then "6". UpgradeEnd adds 99010000 back to get "99010006".
                int _nTerritoryIndex = int.Parse(UserData.userInfo.myTerritoryIndex.Replace("9901", ""));

                getDic["level"] = "" + (_nTerritoryIndex + 1);

                

                Transform aniObj = GameObject.Find("Castle UI Root").transform.FindChild("Castle Upgrade");

                aniObj.gameObject.animation.Play("Castle Upgrade");

                // Cancels every Invoke on this component, both the gauge refresh and any pending
                // tutorial step, so the hidden frame is not shown again during the animation.
                CancelInvoke();

                ((transform.FindChild("Castle_InfoFrame"))).gameObject.SetActive(false);
                // UpgradeEnd waits for the animation before it writes the new level and redraws.
                StartCoroutine(UpgradeEnd(getDic));                

            }

        }, delegate(int code, string text)

                        {

            Debug.Log("request error code=" + code + ", text=" + text);

        });

    }



    /// <summary>
    /// Confirms a finished upgrade with the server. The success handling matches QuickBuildTouch:
    /// animation, cancelled invokes, hidden frame, then UpgradeEnd.
    /// </summary>
    void UpgradeCompliteTouch(GameObject go)

    {

        Debug.Log("Castel.cs 196 QuickBuildTouch");

        LWClientApi.api("user/territory/levelUp/confirm/" + UserData.UserSaveData.Uuid, HTTPMethod.POST, new Dictionary<string, string>(), delegate(int code, string text)

                        {

            if (code == 200 && text == "1")
            {

                Dictionary<string, object> getDic = new Dictionary<string, object>();

                int _nTerritoryIndex = int.Parse(UserData.userInfo.myTerritoryIndex.Replace("9901", ""));

                getDic["level"] = "" + (_nTerritoryIndex + 1);



                Transform aniObj = GameObject.Find("Castle UI Root").transform.FindChild("Castle Upgrade");

                aniObj.gameObject.animation.Play("Castle Upgrade");

                CancelInvoke();

                ((transform.FindChild("Castle_InfoFrame"))).gameObject.SetActive(false);
                StartCoroutine(UpgradeEnd(getDic));

            }

        }, delegate(int code, string text)

                        {

            Debug.Log("request error code=" + code + ", text=" + text);

        });

    }



    /// <summary>
    /// Routes all button taps on this screen by the name of the tapped object.
    /// </summary>
    void ButtonTouch(GameObject go)
    {

        if (go.name.Equals("Button_DEF"))
        {
            BlackScreenLoad.levelLoad("Posmap");
        }
        else if (go.name.Equals("Button_Back"))
        {
            BlackScreenLoad.levelLoad("TutorialGoldMine1");
        }
        else if (go.name.Equals("Button_Up_ON"))
        {

            // CheckUpgradeError returns true on any failed check, and true is the only path that
            // sends the temporary level-up. That request is sent only when the progress index is
            // below 3, a case in which the popup has also been shown; the other failures only show
            // their popup.
            if (CheckUpgradeError())

            { //오류 조건 체크

				int territoryIndex = SelsaTra.getTerritoryIndex();

				if(territoryIndex < 3) {

					CyvotorRequests.RequestTerritoryLevelupTemp((territoryIndex+1).ToString(),new CyvotorRequestDelegate(TerritoryLevelUpTemp));

				}

            }

            else

            {

				// All checks passed, so the real level-up request runs, and TerritoryLevelUp
				// receives the server's upgrade start time.
				CyvotorRequests.RequestTerritoryLevelup(new CyvotorRequestDelegate(TerritoryLevelUp));

            }
        }
        else if (go.name.Equals("Tap_A_Button_ON") || go.name.Equals("Tap_A"))
        {

            // The same limit that hides the button; a tap on the tab itself is ignored at the
            // maximum level as well.
            if (UserData.userInfo.fieldLevel >= nTapAMaxLevel) { return; }



			CyvotorRequests.RequestFieldLevelUp(new CustomDelegate(FieldLevelUp));

        }

        else if (go.name.Equals("Tap_B_Button_ON") || go.name.Equals("Tap_B"))

        {

            if (UserData.userInfo.castleGateLevel >= nTapBMaxLevel) { return; }



			CyvotorRequests.RequestGateLevelUp(new CustomDelegate(GateLevelUp));

        }

        else if (go.name.Equals("Tap_C_Button_ON") || go.name.Equals("Tap_C"))

        {

            if (UserData.userInfo.rampartLevel >= nTapCMaxLevel) { return; }



			CyvotorRequests.RequestRampartLevelUp(new CustomDelegate(RampartLevelUp));

        }

        else if (go.name.Equals("Tap_D_Button_ON") || go.name.Equals("Tap_D"))

        {

            if (UserData.userInfo.mineLevel >= nTapDMaxLevel) { return; }



			CyvotorRequests.RequestMineLevelUp(new CustomDelegate(MineLevelUp));

        }

        else if (go.name.Equals("UpgradeInfo"))

        {

            // Opens the popup found under the shared UI root, not under this panel.
            GameObject.Find("Castle UI Root").transform.FindChild("CastleUpdatePopup").gameObject.SetActive(true);

        }

    }



    /// <summary>
    /// Returns true and shows a popup for the first requirement that fails, in this order: progress
    /// stage, fame rating, plunder count, fame points, gold. It returns false only when every check
    /// passes.
    /// </summary>
    bool CheckUpgradeError()

    {

        int territoryIndex = SelsaTra.getTerritoryIndex();



        // The plunder requirement is parsed back from the label that UpdateCastle wrote by
        // removing its localized suffix; int.Parse throws if any other text remains.
        int nRequirePlunderCount = int.Parse(transform.FindChild("Info/ResourceTab/Plunder/Label").GetComponent<UILabel>().text.

                                            Replace(LanguageMgr._Instance.getInCodeLanguageString("회"), ""));



        if (territoryIndex < 3)

        {

            PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("영지레벨업이 가능한 진행단계가 아닙니다."));

            return true;

        }

        else if (UserData.userInfo.fameRatings < int.Parse(transform.FindChild("Info/ResourceTab/Honor/Label").GetComponent<UILabel>().text))

        {

            PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("영지레벨업에 필요한 명성도 조건을\\n 확보하지 못했습니다."));

            return true;

        }

        else if (UserData.userInfo.plunderCount < nRequirePlunderCount)

        {

            PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("영지레벨업에 필요한 약탈누적카운트 조건을\\n 만족하지 못했습니다."));

            return true;

        }

        else if (UserData.userInfo.resourcesGet(ResourcesName.famePoind) < int.Parse(AutoXmlParser.Instance.getAttributeFind("territory",

            "idataindex", (UserData.userInfo.myTerritoryIndex), "ifamepoint")))

        {

            PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("영지레벨업에 필요한 명예포인트가 부족합니다."));

            return true;

        }

        else if (UserData.userInfo.resourcesGet(ResourcesName.gold) < int.Parse(AutoXmlParser.Instance.getAttributeFind("territory",

            "idataindex", (UserData.userInfo.myTerritoryIndex), "igolduseup")))

        {

            PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("영지레벨업에 필요한 골드가 부족합니다."));

            return true;

        }

        return false;

    }



    /// <summary>
    /// Shows the tab's level-up animation and the button's Effect01, stopping each before playing
    /// so that a repeated level-up restarts them, then writes the level label.
    /// </summary>
    void LevelupEffect(string strType, int nLV, Transform parent, Transform child)

    {

        parent.FindChild("Tap_" + strType + "_Levelup").gameObject.SetActive(true);

        parent.FindChild("Tap_" + strType + "_Levelup").animation.Stop();

        parent.FindChild("Tap_" + strType + "_Levelup").animation.Play();



        child.transform.FindChild("Effect01").gameObject.SetActive(true);

        child.transform.FindChild("Effect01").animation.Stop();

        child.transform.FindChild("Effect01").animation.Play();



        parent.FindChild("LVLabel").GetComponent<UILabel>().text = "Lv" + nLV + "/" + nTapAMaxLevel;

    }



    /// <summary>
    /// Called after the field level-up request. The effect is shown with the old level, then the
    /// level goes up, and the build-point cost of the new level's row is taken. From level 3 that
    /// row is 99011004, the same cost the tab showed before the tap. UpdateCastle then redraws.
    /// </summary>
    void FieldLevelUp()
    {

        Transform obj = GameObject.Find("Castle UI Root").transform.FindChild("Castle/Tap_A");

        Transform child = obj.FindChild("Tap_A_Button_ON");



        if (child.name.Equals("Tap_A"))

            LevelupEffect("A", UserData.userInfo.fieldLevel, child.transform, child.transform.FindChild("Tap_A_Button_ON"));

        else

            LevelupEffect("A", UserData.userInfo.fieldLevel, child.transform.parent, child.transform);



        UserData.userInfo.fieldLevel++;



        int nOldBuildPoint = UserData.userInfo.resourcesGet(ResourcesName.buildPoint);

        int nSubPoint = int.Parse(AutoXmlParser.Instance.getAttributeFind("fieldbuild", "idataindex", "" + (99011000 + UserData.userInfo.fieldLevel), "ibuildpoint"));

        // The subtraction is not clamped, so the stored points can go negative if the table cost
        // is larger than the balance.
        UserData.userInfo.resourcesSet(ResourcesName.buildPoint, nOldBuildPoint - nSubPoint);



        UpdateCastle();

    }



    /// <summary>
    /// Same sequence as FieldLevelUp for the gate tab, using castlegatebuild rows from 99012300.
    /// </summary>
    void GateLevelUp()
    {

        Transform obj = GameObject.Find("Castle UI Root").transform.FindChild("Castle/Tap_B");

        Transform child = obj.FindChild("Tap_B_Button_ON");



        if (child.name.Equals("Tap_B"))

            LevelupEffect("B", UserData.userInfo.castleGateLevel, child.transform, child.transform.FindChild("Tap_B_Button_ON"));

        else

            LevelupEffect("B", UserData.userInfo.castleGateLevel, child.transform.parent, child.transform);



        UserData.userInfo.castleGateLevel++;



        int nOldBuildPoint = UserData.userInfo.resourcesGet(ResourcesName.buildPoint);

        int nSubPoint = int.Parse(AutoXmlParser.Instance.getAttributeFind("castlegatebuild", "idataindex", "" + (99012300 + UserData.userInfo.castleGateLevel), "ibuildpoint"));

        UserData.userInfo.resourcesSet(ResourcesName.buildPoint, nOldBuildPoint - nSubPoint);



        UpdateCastle();

    }



    /// <summary>
    /// Same sequence as FieldLevelUp for the rampart tab, using rampartbuild rows from 99012500.
    /// </summary>
    void RampartLevelUp()
    {

        Transform obj = GameObject.Find("Castle UI Root").transform.FindChild("Castle/Tap_C");

        Transform child = obj.FindChild("Tap_C_Button_ON");



        if (child.name.Equals("Tap_C"))

            LevelupEffect("C", UserData.userInfo.rampartLevel, child.transform, child.transform.FindChild("Tap_C_Button_ON"));

        else

            LevelupEffect("C", UserData.userInfo.rampartLevel, child.transform.parent, child.transform);



        UserData.userInfo.rampartLevel++;



        int nOldBuildPoint = UserData.userInfo.resourcesGet(ResourcesName.buildPoint);

        int nSubPoint = int.Parse(AutoXmlParser.Instance.getAttributeFind("rampartbuild", "idataindex", "" + (99012500 + UserData.userInfo.rampartLevel), "ibuildpoint"));

        UserData.userInfo.resourcesSet(ResourcesName.buildPoint, nOldBuildPoint - nSubPoint);



        UpdateCastle();

    }



    /// <summary>
    /// Same sequence as FieldLevelUp for the mine tab, using minebuild rows from 99012000.
    /// </summary>
    void MineLevelUp()
    {

        Transform obj = GameObject.Find("Castle UI Root").transform.FindChild("Castle/Tap_D");

        Transform child = obj.FindChild("Tap_D_Button_ON");



        if (child.name.Equals("Tap_D"))

            LevelupEffect("D", UserData.userInfo.mineLevel, child.transform, child.transform.FindChild("Tap_D_Button_ON"));

        else

            LevelupEffect("D", UserData.userInfo.mineLevel, child.transform.parent, child.transform);



        UserData.userInfo.mineLevel++;



        int nOldBuildPoint = UserData.userInfo.resourcesGet(ResourcesName.buildPoint);

        int nSubPoint = int.Parse(AutoXmlParser.Instance.getAttributeFind("minebuild", "idataindex", "" + (99012000 + UserData.userInfo.mineLevel), "ibuildpoint"));

        UserData.userInfo.resourcesSet(ResourcesName.buildPoint, nOldBuildPoint - nSubPoint);



        UpdateCastle();

    }

	/// <summary>
	/// Callback of the temporary level-up. It plays the castle animation and hands the response to
	/// UpgradeEnd, which needs a "level" entry in it. The gauge invoke is not cancelled here.
	/// </summary>
	void TerritoryLevelUpTemp( Dictionary<string, object> getDic)
	{

		Transform aniObj = GameObject.Find("Castle UI Root").transform.FindChild("Castle Upgrade");
		
		aniObj.gameObject.animation.Play("Castle Upgrade");
		
		StartCoroutine(UpgradeEnd(getDic));

	}


	/// <summary>
	/// The indexer throws if the response has no "upgradeTime" key, and the unboxing cast requires
	/// a boxed long. The stored start time is applied at once, so the frame appears before the next
	/// gauge tick.
	/// </summary>
	void TerritoryLevelUp(Dictionary<string, object> getDic)

    {

		if (getDic ["upgradeTime"] != null) {

			UserData.userInfo.territoryUpgradeTime = (long)getDic ["upgradeTime"];

			SetUpgradeState(UserData.userInfo.territoryUpgradeTime);

		}



    }



    /// <summary>
    /// Picks the castle material by progress index minus 7, clamped to 1: an index of 9 uses
    /// "Castle_Level_02", and any index of 8 or below uses "Castle_Level_01". The dictionary lookup
    /// throws if that name is missing.
    /// </summary>
    private void ChageBackGround(int nTerritoryIndex)

    {

        int nRealIndex = nTerritoryIndex - 7;



        if (nRealIndex < 1)

            nRealIndex = 1;



        MeshRenderer itemObj = ((transform.parent.FindChild("Castle_Level")).GetComponent<MeshRenderer>());

        itemObj.material = TorroRo.YMManager.my.materialsDic["Castle_Level_0" + nRealIndex];



        (transform.parent.FindChild("Title/Label")).GetComponent<UILabel>().text = "" + nRealIndex;

    }





    /// <summary>
    /// Runs after the upgrade animation and waits 2.7 seconds first. It shows Info again, stores
    /// the new territory row id, redraws, clears the upgrade time so the gauge reports no upgrade,
    /// and adds the new row's build-point reward.
    /// </summary>
    IEnumerator UpgradeEnd(Dictionary<string, object> getDic)

    {
        yield return new WaitForSeconds(2.7f);


        ((transform.FindChild("Info"))).gameObject.SetActive(true);



        int _nTerritoryIndex = int.Parse(getDic["level"].ToString());

        _nTerritoryIndex += 99010000;



        UserData.userInfo.myTerritoryIndex = "" + _nTerritoryIndex;



        // The redraw comes before the build points are added, which is why the points label is
        // written again at the end.
        UpdateCastle();



        UserData.userInfo.territoryUpgradeTime = 0;



        string strBuildPointAdd = AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ibuildpoint");

        int nOldBuildPoint = UserData.userInfo.resourcesGet(ResourcesName.buildPoint);

        UserData.userInfo.resourcesSet(ResourcesName.buildPoint, nOldBuildPoint + int.Parse(strBuildPointAdd));



		(transform.FindChild("BuildPoint/PointLabel")).GetComponent<UILabel>().text = "x" + UserData.userInfo.resourcesGet(ResourcesName.buildPoint);

    }





    /// <summary>
    /// Moves the named arrow under a target and resets its rotation and position and sets a uniform
    /// scale. The arrow must currently be a direct child of this transform to be found. Turning it
    /// off and on again around the reparent gives its components a fresh enable.
    /// </summary>
    public void setGuideEffect(Transform parent, string strName, float fScale)

    {

        guideEffect = transform.FindChild(strName);



        guideEffect.gameObject.SetActive(false);



        guideEffect.parent = parent;



        guideEffect.localEulerAngles = Vector3.zero;

        guideEffect.localPosition = Vector3.zero;

        guideEffect.localScale = Vector3.one * fScale;



        guideEffect.gameObject.SetActive(true);

    }



    /// <summary>
    /// Parks the arrow back under this transform, hidden, so the next setGuideEffect can find it by
    /// name.
    /// </summary>
    public void ResetGuideEffect()

    {

        guideEffect.parent = transform;



        guideEffect.gameObject.SetActive(false);

    }

}
