/*
 * Keeps a persistent player-data object alive across scenes, restores the saved login, and pulls
 * the player's account state into the static userInfo before the first game scene opens. Start
 * waits for the logo and the XML tables, then LoginCheck restores the saved UserSaveData from
 * PlayerPrefs and picks a sign-in path. A successful sign-in runs GameLoad, which fills userInfo
 * and the inventory maps through six loader methods, with the user-info loader first. It then
 * saves the login data, hands control to the caller's delegate and starts the repeating
 * action-point timer. The static my, userInfo and userSaveData are the shared state that every
 * other method reads or writes.
 */
using JsonFx.Json;
using TorroRo;
using REST;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using UnityEngine;

public class UserData : MonoBehaviour {

    public const int MAX_I_INVENNUM = 90;

    public const int MAX_F_INVENNUM = 180;    

    /// <summary>
    /// Unix epoch in UTC; actingTimer subtracts it to get milliseconds since 1970, so that its
    /// timestamps are comparable with the actingPowerChargeTime values the hero loader stores in
    /// NextAPTime.
    /// </summary>
    private DateTime centuryBegin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Set in Awake; the static methods such as loadLevelTerritory reach instance methods through
    /// it, so they must not run before Awake.
    /// </summary>
    public static UserData my;
    public static UserInfo userInfo;

    private bool isNewGame = false;

    private bool isDataInit = false;

    /// <summary>
    /// Width-to-height ratio, taken once when the class is first initialised; for example, 1920 by
    /// 1080 gives about 1.78.
    /// </summary>
    public static float screen_whd = (float)Screen.width / (float)Screen.height;

    /// <summary>
    /// Millisecond timestamp of the last accepted input check, used only by isTouchEnable; zero
    /// means no check has been accepted yet.
    /// </summary>
    private long touchTime = 0;

    private static UserSaveData userSaveData = null;
    /// <summary>
    /// Lazily restores the saved login through Login the first time it is read; if nothing is
    /// stored, or restoring fails, the getter returns null, so callers must be ready for that.
    /// </summary>
    public static UserSaveData UserSaveData
    {
        get
        {
            if (userSaveData == null)
            {
                if (Login().Equals(false))
                {
                }
            }
            return userSaveData;
        }
    }

    /// <summary>
    /// Throttles Update to at most one accepted check per 150 ms. The first call always passes and
    /// stamps the time. For example, a call 100 ms after a stamp returns false and leaves the stamp
    /// alone, while a call 151 ms after it returns true and re-stamps.
    /// </summary>
    private bool isTouchEnable()
    {
        if (touchTime == 0)
        {
            touchTime = DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond;
            return true;
        }

        if (touchTime + 150 < DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond)
        {
            touchTime = DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond;
            return true;
        }
        else
        {
            return false;
        }
    }

	void Update(){
        // Skipping throttled frames keeps a held Escape key from firing a popup button on every
        // frame.
        if (!isTouchEnable())
            return;

        // Escape first presses whichever popup button object is present, looking for
        // TextPopupButton2 before TextPopupButton3. A quit confirmation opens only when neither
        // exists and no buttoned popup is showing.
        if (Input.GetKey(KeyCode.Escape))
        {
            GameObject escapeGame = GameObject.Find("TextPopupButton2");
            if (escapeGame != null)
            {
                escapeGame.SendMessage("OnClick");
                return;
            }
            escapeGame = GameObject.Find("TextPopupButton3");
            if (escapeGame != null)
            {
                 escapeGame.SendMessage("OnClick");
                 return;
            }
            else
            {
                if(PublicPopup.My.curPopupType == PublicPopup.PopupType.noButton)
                    PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("종료하시겠습니까?"), delegate ()
                        {
                            Application.Quit();
                        });
            }
        }
	}

	private void OnInitialized()
	{
	}

	void Awake()
	{
		// The static handle is set first, because UserInfo.Create and later callbacks may reach
		// this instance through UserData.my.
		my = this;
        TorroRo.SevenDllTool.create();
        userInfo = UserInfo.Create();
        // Keeps the grandparent object, and with it this component, alive across scene loads, so
        // this object must always sit two levels below a root that may persist.
        DontDestroyOnLoad(transform.parent.parent.gameObject);
        

        // RESTClient is initialised only once per run, even if Awake runs again on a new instance.
        if (!RESTClient.IsInitialized)
		{
			RESTClient.Init(OnInitialized);
        }
	}

    // Use this for initialization
    IEnumerator Start()
    {
        // The steps are ordered: the logo must finish, then the XML parser must report isInit,
        // before any login work that reads XML tables, such as the territory and hero sheets the
        // loaders use.
        GameObject.Find("UI Root").transform.FindChild("Logo").gameObject.SetActive(true);

        while (!Logo.isLogoEnd)
            yield return null;

        AutoXmlParser.create(this.gameObject);
        
        while (!AutoXmlParser.Instance.isInit)
            yield return null;

        // One extra frame passes after the parser is ready before login starts.
        yield return null;

        bool isLogin = false;
        LoginCheck();
    }

    void LoginCheck()
    {
        // The client must be initialised before Login and before any loader, because the loaders
        // call its simulate method and read its userinfo key.
        CLogicClients.Instance.init();

        if (Login())//login true -> GPGS 자동로그인
        {
            // The restored Pw field holds the login type, because restClientApiUserInfoLoad stores
            // Login_Mgr.LoginType in that slot: "g" retries Google Play Games and "f" retries
            // Facebook, both silently, with the false flag. Any other value goes to the login
            // scene.
            if ("g" == UserSaveData.Pw)
            {
                Login_Mgr._Instance.GooglePlayGamesLogin(LoginSuccess, LoginFailed, false); 
            }
            else if ("f" == UserSaveData.Pw)
            {
                Login_Mgr._Instance.FacebookInit(LoginSuccess, LoginFailed, false);
            }
            else
            {
                LevelLoader.My.LoadLevelAsync("LoginScene");
                GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);
            }
        }
        else
        {
            LevelLoader.My.LoadLevelAsync("LoginScene");
            GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);
            
        }
    }

    public static void LoginSuccess()
    {
        // Records the sign-in moment in raw DateTime ticks of local time, not in the epoch
        // milliseconds used by actingTimer.
        userInfo.expires_inTime = DateTime.Now.Ticks;
        Debug.Log("LoginSuccess");
        loadLevelTerritory();
        //성공시에 정보받고 territory로 입장
    }
    
    void LoginFailed()
    {
        LevelLoader.My.LoadLevel("LoginScene");
        GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Starts GameLoad only while no load has started. isDataInit stays true after a load, so later
    /// calls do nothing until GameLoadStop clears it.
    /// </summary>
    public void GameStart(CustomDelegate del = null)
    {
        if (isDataInit.Equals(false))
        {
            StartCoroutine("GameLoad", del);
        }
    }

    /// <summary>
    /// After all player data is loaded, the tutorial manager's answer picks the next scene. "end"
    /// loads the territory scene whose name is looked up through the player's territory index,
    /// "Tutorial_001" goes through the directed loading path, and any other answer is loaded by
    /// name.
    /// </summary>
    public static void loadLevelTerritory()
    {
        my.GameStart(delegate ()
        {
            string loadLv = TutorialManager.My.goToTutorial();
            Debug.Log(loadLv);
            if (loadLv.Equals("end"))
            {
                // The inner lookup finds the territory row whose idataindex matches the player's
                // territory, and the outer one reads that row's iterritoryindex, which is used as
                // the level name.
                BlackScreenLoad.levelLoad(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex)));
            }
            else if(loadLv.Equals("Tutorial_001"))
            {
                SI_Mgr.DirectionLoading_NextScene(loadLv);
            }
            else
            {
                BlackScreenLoad.levelLoad(loadLv);
            }
        });

    }

    /// <summary>
    /// Clears the guard so a later GameStart can run the load again, and stops any load in
    /// progress.
    /// </summary>
    public void GameLoadStop()
    {
        isDataInit = false;
        StopCoroutine("GameLoad");
    }

    /// <summary>
    /// Loads every part of the player's state in two phases and uses httpGetUserInfoCount as a join
    /// counter. User info must finish first, reaching a count of 1, because it rebuilds the hasItem
    /// and hasMonster slot lists and userSaveData, and the follower and item loaders write into
    /// those. The other five loaders then each add one, so a count of 6 means all succeeded.
    /// </summary>
    IEnumerator GameLoad(CustomDelegate del)
    {
        GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(true);
        Transform jsonLoadingUITra = GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI");
        jsonLoadingUITra.FindChild("Label").gameObject.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("로그인 중");
        if (isDataInit)
        {
            del();
            StopCoroutine("GameLoad");
        }

        // The flag is set before the first yield, so a GameStart call during the load does not
        // start a second one.
        isDataInit = true;
        yield return null;
        yield return null;
        // Requests go out only after the RESTClient initialisation started in Awake has finished.
        while (!RESTClient.IsInitialized)
            yield return null;
        int httpGetUserInfoCount = 0;

        bool isGetUserInfoFail = false;
        restClientApiUserInfoLoad(delegate () {
            httpGetUserInfoCount++;
        }, delegate () {
            isGetUserInfoFail = true;
        });

        // Each loader calls its success delegate before it returns, so the count may already be
        // final here; the loop still yields at least one frame before checking.
        while (true)
        {
            yield return null;
            if (httpGetUserInfoCount == 1)
                break;
        }

        restClientApiHeroInfoLoad(delegate () {
            httpGetUserInfoCount++;
        }, delegate () {
            isGetUserInfoFail = true;
        });
        restClientApiFollowerInfoLoad(delegate () {
            httpGetUserInfoCount++;
        }, delegate () {
            isGetUserInfoFail = true;
        });
        restClientApiItemInfoLoad(delegate () {
            httpGetUserInfoCount++;
        }, delegate () {
            isGetUserInfoFail = true;
        });
        restClientApiKingdomInfoLoad(delegate () {
            httpGetUserInfoCount++;
        }, delegate () {
            isGetUserInfoFail = true;
        
        });
        restClientApiMineLoad(delegate () {
            httpGetUserInfoCount++;
        }, delegate () {
            isGetUserInfoFail = true;
        });


        while (true)
        {
            yield return null;
            if (httpGetUserInfoCount == 6)
                break;
            if (isGetUserInfoFail)
            {
                StopCoroutine("GameLoad");
            }
        }
        // The login data is persisted only after all six parts loaded, so the next launch's Login
        // restores data that matches a complete load.
        LoginDataSave();
        GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI/Label").gameObject.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("씬 로딩중");
        del();
        // Starts the self-restarting action-point timer, which needs charList from the hero
        // loader.
        StartCoroutine("actingTimer");
        Android_Native_Mgr.RegstrationId(false);

    }

    /// <summary>
    /// Fills the scalar fields of userInfo from the user-info response. It converts the server's
    /// index bases, rebuilds empty inventory slot lists, and creates or reuses userSaveData. The
    /// type casts assume each field arrives in the exact type shown, so a missing or differently
    /// typed field throws.
    /// </summary>
    public void restClientApiUserInfoLoad(CustomDelegate successDel, CustomDelegate failDel)
    {
        Debug.Log("UserDta.cs 297");
        string _result = CLogicClients.Instance.simulate("user/info/00000000-0000-0000-0000-000000000000", HTTPMethod.GET, new Dictionary<string, string>());

        
        Dictionary<string, object> result = JsonParser.jsonReader(_result);

        userInfo.player_name = (string)result["nickname"];
        // The server sends a territory level; the XML territory sheet turns it into the idataindex
        // that loadLevelTerritory later looks up.
        userInfo.myTerritoryIndex = AutoXmlParser.Instance.getAttributeFind("territory", "ilevel", ((int)result["territoryLevel"]).ToString(), "idataindex");
        userInfo.resourcesSet(ResourcesName.gold, (int)result["gold"]);
        userInfo.resourcesSet(ResourcesName.famePoind, (int)result["honor"]);
        userInfo.resourcesSet(ResourcesName.diamond, (int)result["diamond"]);
        userInfo.resourcesSet(ResourcesName.stPoint, (int)result["statePoint"]);
        userInfo.resourcesSet(ResourcesName.skPoint, (int)result["skillPoint"]);
        userInfo.resourcesSet(ResourcesName.plunderTicket, (int)result["plunderTicket"]);
        userInfo.resourcesSet(ResourcesName.buildPoint, (int)result["buildPoint"]);
        userInfo.resourcesSet(ResourcesName.staminaPosition, (int)result["potion"]);

        userInfo.isReview = (bool)result["isReview"];
        userInfo.castleGateHp = (int)result["castleGateHp"];
        userInfo.leadCharIndex = (int)result["selectedHero"];
        userInfo.accumulatedAmount = (int)result["accumulatedAmount"];

        // Battle positions arrive with one base and are stored with one added; save_BattlePosition
        // subtracts one again before sending. For example, a server value of 0 is stored as 1. The
        // loop writes into the existing battlePosition array, so that array must be at least as
        // long as the response.
        int[] pos = (int[])result["battlePosition"];
        for (int i = 0; i < pos.Length; i++)
        {
            userInfo.battlePosition[i] = pos[i] + 1;
        }

        // Position levels go the other way: one is subtracted, so a server level of 1 is stored as
        // 0.
        int[] posLv = (int[])result["battlePositionLevel"];
        for (int i = 0; i < posLv.Length; i++)
        {
            userInfo.battlePositionLevel[i] = posLv[i] - 1;
        }
        
        

        int[] defencePosition = (int[])result["defencePosision"];
        for (int i = 0; i < defencePosition.Length; i++)
        {
            userInfo.defensePosition[i] = defencePosition[i].ToString();
        }

        userInfo.fameRatings = (int)result["fameRatings"];
        userInfo.mineLevel = (int)result["mineLevel"];
        userInfo.fieldLevel = (int)result["fieldLevel"];
        userInfo.rampartLevel = (int)result["rampartLevel"];
        userInfo.castleGateLevel = (int)result["castleGateLevel"];
        userInfo.plunderCount = (int)result["plunderCount"];
        if (result["territoryUpgradeTime"] != null)
        {
            userInfo.territoryUpgradeTime = (long)result["territoryUpgradeTime"];
        }

        // Each history list is read only when it is present and comes through as a typed int
        // array. A value that comes through as a plain object array, whose ToString gives the type
        // name, is skipped. Entries are appended as strings.
        if (result["tutorialInfos"] != null && result["tutorialInfos"].ToString() != "System.Object[]")
        {
            int[] test = (int[])result["tutorialInfos"];
            if (test != null)
            {
                for (int i = 0; i < test.Length; i++)
                {
                    userInfo.tutorialListInfo.Add(test[i].ToString());
                }
            }
        }

        if (result["achievementRewardsHistory"] != null && result["achievementRewardsHistory"].ToString() != "System.Object[]")
        {
            int[] test = (int[])result["achievementRewardsHistory"];

            if (test != null)
            {
                for (int i = 0; i < test.Length; i++)
                {
                    userInfo.achievementRewardsHistory.Add(test[i].ToString());
                }
            }
        }

        if (result["limitedItemHistory"] != null && result["limitedItemHistory"].ToString() != "System.Object[]")
        {
            int[] test = (int[])result["limitedItemHistory"];
            if (test != null)
            {
                for (int i = 0; i < test.Length; i++)
                {
                    userInfo.limitedItemHistory.Add(test[i].ToString());
                }
            }
        }

        if (result["presentGachaHistory"] != null && result["presentGachaHistory"].ToString() != "System.Object[]")
        {
            int[] test = (int[])result["presentGachaHistory"];
            if (test != null)
            {
                for (int i = 0; i < test.Length; i++)
                {
                    userInfo.presentGachaHistory.Add(test[i].ToString());
                }
            }
        }

        
        if (result["obtainMedal"] != null && result["obtainMedal"].ToString() != "System.Object[]")
        {
            int[] test = (int[])result["obtainMedal"];
            if (test != null)
            {
                for (int i = 0; i < test.Length; i++)
                {
                    userInfo.medalListInfo.Add(test[i].ToString());
                }
            }
        }

        int itemInvBuyCount = (int)result["itemInvBuyCount"];
        int followerInvBuyCount = (int)result["followerInvBuyCount"];

        // Both inventories are rebuilt as lists of empty slots, so the follower and item loaders
        // can place entries by slot index. The slot count is the base size from the default sheet
        // plus five per purchase. For example, a base of 30 with 2 purchases gives 40 slots.
        userInfo.hasItem = new List<Item>();  
        userInfo.hasMonster = new List<Monster>();
        int emptyItemCnt = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("default", "iequipmentinven", 0));
        int emptyFollowerCnt = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("default", "ifollowerinven", 0));
        for (int i = 0; i < emptyItemCnt; i++)
        {
            userInfo.hasItem.Add(null);
        }
        for (int i = 0; i < emptyFollowerCnt; i++)
        {
            userInfo.hasMonster.Add(null);
        }

        for (int i = 0; i < (itemInvBuyCount * 5); i++)
        {
            userInfo.hasItem.Add(null);
        }
        for (int i = 0; i < (followerInvBuyCount * 5); i++)
        {
            userInfo.hasMonster.Add(null);
        }

        

        // The first load creates save data keyed by the client's user key, with the current login
        // type in the Pw slot that LoginCheck reads. Later loads keep the restored object and call
        // invenRest on it before the follower and item loaders call setMonInven and setItemInven.
        if (userSaveData == null)
        {
            userSaveData = new UserSaveData(CLogicClients.Instance.userinfo.key,"id",Login_Mgr._Instance.LoginType,"dummy");
        }
        else
        {
            userSaveData.invenRest();
        }

        if (successDel != null)
            successDel.Invoke();
    }
    
    /// <summary>
    /// Replaces charList with one Char per hero entry. Hero indexes are stored with one added, so
    /// the ability sheet lookup subtracts one to get the zero-based row. The maximum action points
    /// come from the row of that hero's sheet that matches its level.
    /// </summary>
    public void restClientApiHeroInfoLoad(CustomDelegate successDel, CustomDelegate failDel)
    {
        string _result = CLogicClients.Instance.simulate("user/hero/00000000-0000-0000-0000-000000000000", HTTPMethod.GET, new Dictionary<string, string>());
        Dictionary<string, object>[] result = JsonParser.jsonArrayReader(_result);

        userInfo.charList = new List<Char>();
        for (int i = 0; i < result.Length; i++)
        {
            Char c = new Char();
            c.CharIndex = ((int)result[i]["index"]) + 1;
            c.Level = (int)result[i]["level"];
            c.Exp = (int)result[i]["exp"];
            c.ActionPoint = (int)result[i]["actingPower"];
            string sheetName = AutoXmlParser.Instance.getXmlAttributeIndexItem("abilitybasestate", "isheetname", c.CharIndex - 1);
            c.MaxActionPoint = int.Parse(AutoXmlParser.Instance.getAttributeFind(sheetName, "ilevel", c.Level.ToString(), "iactingpower"));


            // A missing charge time becomes 0, which actingTimer treats as not charging.
            if (result[i]["actingPowerChargeTime"] == null)
            {
                c.NextAPTime = 0;
            }
            else
            {
                c.NextAPTime = long.Parse(result[i]["actingPowerChargeTime"].ToString());
            }
            
            if(result[i]["equipSkill"] != null)
            { 
                int[] SkillSet = (int[])result[i]["equipSkill"];
                if (SkillSet != null)
                {
                    c.SkillSet = SkillSet;
                }
            }
            

            if (result[i]["equipItemInfo"] != null)
            {
                // Equipped item and follower keys are copied into the Char's existing key arrays
                // by position, so a response longer than those arrays throws.
                string[] temp = (string[])result[i]["equipItemInfo"];
                for (int j = 0; j < temp.Length; j++)
                {
                    c.ItemEquip_Key[j] = temp[j];
                }
            }

            if (result[i]["equipFollowerInfo"] != null && result[i]["equipFollowerInfo"].ToString() != "System.Object[]")
            {
                string[] temp2 = (string[])result[i]["equipFollowerInfo"];
                for (int j = 0; j < temp2.Length; j++)
                {
                    c.FollwerIndex_Key[j] = temp2[j];
                }
            }
            

            if(result[i]["addedStat"] != null)
                c.AddStat = (int[])result[i]["addedStat"];

            if (result[i]["retentionSkillList"] != null && result[i]["retentionSkillList"].ToString() != "System.Object[]")
            {
                int[] test = (int[])result[i]["retentionSkillList"];
                if (test != null)
                {
                    for (int j = 0; j < test.Length; j++)
                    {
                        c.HasSkillDic.Add(test[j]);
                    }
                }
            }
            userInfo.charList.Add(c);
        }

        if (successDel != null)
            successDel.Invoke();
    }

    /// <summary>
    /// Places each follower in the hasMonster slot that setMonInven returns for its key, then sorts
    /// by class. It depends on the user-info loader having already sized hasMonster and prepared
    /// userSaveData. Older entries without wholeStrengthenCount fall back to maxStrengthenCount for
    /// the maximum.
    /// </summary>
    public void restClientApiFollowerInfoLoad(CustomDelegate successDel, CustomDelegate failDel)
    {
        string _result = CLogicClients.Instance.simulate("user/follower/list/00000000-0000-0000-0000-000000000000", HTTPMethod.GET, new Dictionary<string, string>());
        Dictionary<string, object>[] result = JsonParser.jsonArrayReader(_result);
        
        for (int i = 0; i < result.Length; i++)
        {
            int nowF_Index = (int)result[i]["index"];
            string nowF_Key = result[i]["f_key"].ToString();
            float nowF_Property = float.Parse(result[i]["rateOfIncrease"].ToString());
            // The server's hero index gets one added, matching the one-based hero indexes stored
            // by the hero loader.
            int nowHeroN = (int)(result[i]["useHeroIndex"]) + 1;
            

            Monster m = new Monster(nowF_Index, nowF_Key, nowF_Property, nowHeroN);
            if(result[i].ContainsKey("wholeStrengthenCount"))
                m.MaxEvolutionCount = (int)result[i]["wholeStrengthenCount"];
            else
                m.MaxEvolutionCount = (int)result[i]["maxStrengthenCount"];
            m.EvolutionCount = (int)result[i]["strengthenCount"];
            userInfo.hasMonster[userSaveData.setMonInven(m.M_key)] = m;
        }
        userSaveData.sortInvenMon(invenSortMonType.Class);
        successDel.Invoke();
    }
    
    /// <summary>
    /// Works like the follower loader but for items. Any entries beyond the current number of slots
    /// are dropped, so the item list never grows past the slots that user info allotted.
    /// </summary>
    public void restClientApiItemInfoLoad(CustomDelegate successDel, CustomDelegate failDel)
    {
        string _result = CLogicClients.Instance.simulate("user/item/list/00000000-0000-0000-0000-000000000000", HTTPMethod.GET, new Dictionary<string, string>());
        Dictionary<string, object>[] result = JsonParser.jsonArrayReader(_result);

        for (int i = 0; i < result.Length; i++)
        {
            if (i >= userInfo.hasItem.Count)
                break;
            int nowI_Index = (int)result[i]["index"];
            string nowI_Key = result[i]["i_key"].ToString();
            float nowI_Property = float.Parse(result[i]["rateOfIncrease"].ToString());
            int nowHeroN = (int)(result[i]["useHeroIndex"]) + 1;

            Item it = new Item(nowI_Index, nowI_Key, nowI_Property, nowHeroN);
            if (result[i].ContainsKey("wholeStrengthenCount"))
                it.MaxEvolutionCount = (int)result[i]["wholeStrengthenCount"];
            else
                it.MaxEvolutionCount = (int)result[i]["maxStrengthenCount"];
            it.EvolutionCount = (int)result[i]["strengthenCount"];
            userInfo.hasItem[userSaveData.setItemInven(it.I_key)] = it;
        }
        userSaveData.sortInvenItem(invenSortItemType.Class);
        if (successDel != null)
            successDel.Invoke();
    }

    /// <summary>
    /// Rebuilds kingdomData as a three-level tree of kingdoms, their dominions, and each dominion's
    /// stages and missions. Each stage's star rating is derived from its clear time against the
    /// kingdomstagesetup thresholds.
    /// </summary>
    public void restClientApiKingdomInfoLoad(CustomDelegate successDel, CustomDelegate failDel)
    {
        string _result = CLogicClients.Instance.simulate("user/kingdom/00000000-0000-0000-0000-000000000000", HTTPMethod.GET, new Dictionary<string, string>());
        Dictionary<string, object>[] result = JsonParser.jsonArrayReader(_result);
        userInfo.kingdomData = new List<KingDom>();
        for (int i = 0; i < result.Length; i++)
        {
            KingDom nowKingdom = new KingDom();
            nowKingdom.KingdomIndex = (int)result[i]["kingdomIndex"];
            Dictionary<string, object>[] nowKingdomData = (Dictionary<string, object>[])result[i]["dominionList"];
            for (int j = 0; j < nowKingdomData.Length; j++)
            {
                Dominion dominion = new Dominion();
                dominion.DominionIndex = (int)nowKingdomData[j]["dominionIndex"];
                dominion.ProgressStage = (int)nowKingdomData[j]["kingdomProgressStage"];

                Dictionary<string, object>[] nowProgressList = (Dictionary<string, object>[])nowKingdomData[j]["kingdomStageList"];
                for (int k = 0; k < nowProgressList.Length; k++)
                {
                    Stage stage = new Stage();
                    stage.StageIndex = ((int)nowProgressList[k]["stageIndex"]).ToString();
                    stage.StageClearCount = (int)(nowProgressList[k]["stageClearCount"]);
                    stage.StageClearTime = (int)(nowProgressList[k]["stageClearTime"]);
                    


                    // A clear time of 0 means never cleared and gives 0 stars. Otherwise a time
                    // under itime1 gives 3 stars, a time under itime2 gives 2, and anything else
                    // gives 1. For example, with thresholds of 60 and 120, a time of 90 gives 2
                    // stars.
                    if (stage.StageClearTime == 0)
                    {
                        stage.StageClearStar = 0;
                    }
                    else if (stage.StageClearTime < int.Parse(AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup", "istageindex", stage.StageIndex, "itime1")))
                    {
                        stage.StageClearStar = 3;
                    }
                    else if (stage.StageClearTime < int.Parse(AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup", "istageindex", stage.StageIndex, "itime2")))
                    {
                        stage.StageClearStar = 2;
                    }
                    else
                    {
                        stage.StageClearStar = 1;
                    }

                    dominion.KingdomStageList.Add(stage);
                }


                // The mission list is read only when it comes through as a typed array of
                // dictionaries; a plain object array is skipped, leaving the mission list empty.
                if (!nowKingdomData[j]["missionStageList"].ToString().Equals("System.Object[]"))
                {
                    Dictionary<string, object>[] nowMissionList = (Dictionary<string, object>[])nowKingdomData[j]["missionStageList"];
                    for (int k = 0; k < nowMissionList.Length; k++)
                    {
                        Mission tmp = new Mission();
                        tmp.StageIndex = ((int)nowMissionList[k]["missionIndex"]).ToString();
                        tmp.StageClearCount = (int)(nowMissionList[k]["missionClearCount"]);
                        tmp.StageClearTime = (int)(nowMissionList[k]["missionClearTime"]);
                        tmp.MissionClear = (int)(nowMissionList[k]["missionClear"]);
                        dominion.MissionStageList.Add(tmp);
                    }
                    
                }
                
                nowKingdom.DominionList.Add(dominion);
            }

            userInfo.kingdomData.Add(nowKingdom);
        }
        if (successDel != null)
            successDel.Invoke();
    }
    /// <summary>
    /// Replaces mineList with one Mine per response entry. The equipped-follower keys and indexes
    /// are taken as the arrays the JSON reader produced.
    /// </summary>
    public void restClientApiMineLoad(CustomDelegate successDel, CustomDelegate failDel)
    {
        string _result = CLogicClients.Instance.simulate("user/mine/00000000-0000-0000-0000-000000000000", HTTPMethod.GET, new Dictionary<string, string>());
        Dictionary<string, object>[] result = JsonParser.jsonArrayReader(_result);
        userInfo.mineList = new List<Mine>();
        for (int i = 0; i < result.Length; i++)
        {
            Mine m = new Mine();
            m.Sequence = (int)result[i]["sequence"];
            m.StorageLevel = (int)result[i]["storageLevel"];
            m.GatherTime = long.Parse(result[i]["gatherTime"].ToString());
            m.EquipFollowerList = (string[])result[i]["equipFollowerList"];
            m.EquipFollowerIndexs = (int[])result[i]["equipFollowerIndexs"];
            userInfo.mineList.Add(m);
        }
        successDel.Invoke();
    }

    /// <summary>
    /// Runs the same six loaders as GameLoad, but strictly one after another: each starts only from
    /// the previous one's success delegate. The outer success fires after the mine loader succeeds,
    /// and any failure delegate forwards to failDel.
    /// </summary>
    public void restclientApiAllInfoLoad(CustomDelegate successDel, CustomDelegate failDel)
    {
        restClientApiUserInfoLoad(delegate ()
        {
            restClientApiHeroInfoLoad(delegate ()
            {
                restClientApiFollowerInfoLoad(delegate ()
                {
                    restClientApiItemInfoLoad(delegate ()
                    {
                        restClientApiKingdomInfoLoad(delegate ()
                        {
                            restClientApiMineLoad(delegate ()
                            {
                                if (successDel != null)
                                    successDel.Invoke();
                            }, delegate ()
                            {
                                if (failDel != null)
                                    failDel.Invoke();
                            });
                        }, delegate ()
                        {
                            if (failDel != null)
                                failDel.Invoke();
                        });
                    }, delegate ()
                    {
                        if (failDel != null)
                            failDel.Invoke();
                    });
                }, delegate ()
                {
                    if (failDel != null)
                        failDel.Invoke();
                });
            }, delegate ()
            {
                if (failDel != null)
                    failDel.Invoke();
            });
        }, delegate ()
        {
            if (failDel != null)
                failDel.Invoke();
        });
    }

    /// <summary>
    /// Charges action points: 0.1 seconds after it starts it checks every hero and then starts a
    /// fresh copy of itself, so it runs until the object goes away or the coroutine is stopped.
    /// Heroes whose NextAPTime is 0 are skipped. Others gain one point once more than 300 seconds
    /// have passed since NextAPTime, and charging restarts from now until ActionPoint reaches 10,
    /// when NextAPTime is set to 0.
    /// </summary>
    IEnumerator actingTimer()
    {
        yield return new WaitForSeconds(0.1f);

        long nowTime = (DateTime.UtcNow.Ticks - centuryBegin.Ticks) / System.TimeSpan.TicksPerMillisecond;
        for (int i = 0; i < userInfo.charList.Count; i++)
        {
            if (userInfo.charList[i].NextAPTime == 0)
            {
                continue;
            }
            else
            {
                // Whole seconds since the last charge. For example, with NextAPTime at 1,000,000
                // ms and now at 1,301,500 ms, dele is 301, which is over 300, so one point is
                // added.
                int dele = (int)(((nowTime - userInfo.charList[i].NextAPTime)) / 1000);
                userInfo.charList[i].NewApTimeSecond = dele;
                if (dele > 300)
                {
                    userInfo.charList[i].ActionPoint++;
                    if (userInfo.charList[i].ActionPoint < 10)
                    {
                        userInfo.charList[i].NextAPTime = nowTime;
                    }
                    else
                    {
                        userInfo.charList[i].NextAPTime = 0;
                    }
                }
            }
        }
        StartCoroutine("actingTimer");
    }
    
    private void OnDestroy()
	{

	}

    /// <summary>
    /// Sends all nine battle positions, taking one off each to undo the offset added when loading;
    /// battlePosition must therefore hold at least nine entries. The delegate runs only when the
    /// response is non-empty.
    /// </summary>
    public void save_BattlePosition(CustomDelegate del = null)
    {
        string _result = CLogicClients.Instance.simulate("user/battle/pos/", HTTPMethod.PUT, new Dictionary<string, string>()
        {
            {"pos1",(userInfo.battlePosition[0]-1).ToString() },
            {"pos2",(userInfo.battlePosition[1]-1).ToString() },
            {"pos3",(userInfo.battlePosition[2]-1).ToString() },
            {"pos4",(userInfo.battlePosition[3]-1).ToString() },
            {"pos5",(userInfo.battlePosition[4]-1).ToString() },
            {"pos6",(userInfo.battlePosition[5]-1).ToString() },
            {"pos7",(userInfo.battlePosition[6]-1).ToString() },
            {"pos8",(userInfo.battlePosition[7]-1).ToString() },
            {"pos9",(userInfo.battlePosition[8]-1).ToString() }
        });

        if (_result.Length > 0)
        {
            if (del != null)
                del();
        }
    }
    
    /// <summary>
    /// Asks the server to strengthen one position and runs the delegate only when the response is
    /// non-empty.
    /// </summary>
    public void save_BattleUpgrade(string upgradePos, CustomDelegate del = null)
    {
        string _result = CLogicClients.Instance.simulate("user/battle/pos/strengthen/", HTTPMethod.PUT, 
            new Dictionary<string, string>()
            {
                {"position", upgradePos}
            });

        Debug.Log("UserData.cs 1632 result=" + _result);

        if (_result.Length > 0)
        {
            if (del != null)
                del();
        }
    }

	public void save()
    {
    }

    /// <summary>
    /// Swaps every other pair of characters: pairs 0, 2, 4 and so on are swapped, and pairs 1, 3
    /// and so on are kept. For example, "abcdefgh" becomes "bacdfegh". Applying it twice gives back
    /// the input, which is why the same function both encodes and decodes PlayerPrefs keys and
    /// values. With an odd length the last character is not copied; Base64 text always has a length
    /// that is a multiple of four, so it keeps every character.
    /// </summary>
    public static string to_StringPassword(string s)
    {
        int length = s.Length;
        StringBuilder res = new StringBuilder();
        for (int i = 0; i < length / 2; i++)
        {
            if (i % 2 == 0)
            {
                res.Append(s[i * 2 + 1]);
                res.Append(s[i * 2]);
            }
            else
            {
                res.Append(s[i * 2]);
                res.Append(s[i * 2 + 1]);
            }
        }
        return res.ToString();
    }

    /// <summary>
    /// Restores userInfo from the PlayerPrefs entry whose key is the scrambled Base64 form of the
    /// serialized string "Save". It returns false when the entry is missing or empty, or when
    /// decoding or deserialising throws.
    /// </summary>
    public bool load()
    {
        try
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream stream1 = new MemoryStream();
            bf.Serialize(stream1, "Save");
            string passKey = UserData.to_StringPassword(System.Convert.ToBase64String(stream1.GetBuffer()));
            // PlayerPrefs returns an empty string for a missing key, and scrambling it still gives
            // an empty string, so the check below catches a missing save.
            string keyValue = UserData.to_StringPassword(PlayerPrefs.GetString(passKey));
            if (keyValue == string.Empty)
            {
                return false;
            }

            MemoryStream stream = new MemoryStream(System.Convert.FromBase64String(keyValue));
            userInfo = (UserInfo)bf.Deserialize(stream);
            if (userInfo == null)
            {
                Debug.Log("load miss");
                return false;
            }
            return true;
        }
        catch (System.Exception e)
        {
            Debug.Log("save Exception : " + e.Message);
            return false;
        }
    }

    
    /// <summary>
    /// Restores userSaveData the same way as load, under a key built from "LoginSaveData". On
    /// success it initialises SoundManager before returning true. It is static so the UserSaveData
    /// getter can call it lazily.
    /// </summary>
    public static bool Login()
    {
        try
        {
            BinaryFormatter bf = new BinaryFormatter();
            MemoryStream stream1 = new MemoryStream();
            bf.Serialize(stream1, "LoginSaveData");
            string passKey = UserData.to_StringPassword(System.Convert.ToBase64String(stream1.GetBuffer()));
            string keyValue = UserData.to_StringPassword(PlayerPrefs.GetString(passKey));
            if (keyValue == string.Empty)
            {
                return false;
            }

            MemoryStream stream = new MemoryStream(System.Convert.FromBase64String(keyValue));
            userSaveData = (UserSaveData)bf.Deserialize(stream);
            if (userSaveData == null)
            {
                Debug.Log("login miss");
                return false;
            }
            SoundManager.my.init();
            return true;
        }
        catch (System.Exception e)
        {
            Debug.Log("save Exception : " + e.ToString());
            return false;
        }
    }

    /// <summary>
    /// The reverse of Login: it serialises the current userSaveData, turns it into Base64 and
    /// scrambles it, then stores it under the same scrambled key that Login and LoginDataDelete
    /// rebuild.
    /// </summary>
    public static void LoginDataSave()
    {
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream stream = new MemoryStream();
        MemoryStream stream1 = new MemoryStream();

        bf.Serialize(stream, UserData.userSaveData);
        bf.Serialize(stream1, "LoginSaveData");
        PlayerPrefs.SetString(to_StringPassword(System.Convert.ToBase64String(stream1.GetBuffer())), to_StringPassword(System.Convert.ToBase64String(stream.GetBuffer())));
    }

    /// <summary>
    /// Removes the stored login, so the next Login returns false and LoginCheck sends the player to
    /// the login scene.
    /// </summary>
    public static void LoginDataDelete()
    {
        BinaryFormatter bf = new BinaryFormatter();
        MemoryStream stream = new MemoryStream();

        bf.Serialize(stream, "LoginSaveData");
        PlayerPrefs.DeleteKey(to_StringPassword(System.Convert.ToBase64String(stream.GetBuffer())));
    }

    /// <summary>
    /// Replaces the save data with new values. The pw argument becomes the Pw field that LoginCheck
    /// later compares with "g" and "f". Nothing is written to PlayerPrefs until LoginDataSave runs.
    /// </summary>
    public static void LoginDateInit(string uuid,string id, string pw, string accessToken)
    {
        Debug.Log("LoginDateInit");
        UserData.userSaveData = new UserSaveData(uuid, id, pw, accessToken);

    }

    public static void SetUserInfo()
    {
        Debug.Log("setUserInfo");
    }
}
