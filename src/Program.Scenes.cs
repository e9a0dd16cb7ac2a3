using UnityEngine;
using TorroRo;

// 씬 빌더: 씬 파일 대신 각 씬의 루트 오브젝트와 게임 스크립트를, 스크립트가 Find로 찾는 자리에 만든다.
// 나중에 켜지는(SetActive(true)) 오브젝트는 꺼진 채로 만들고, 그 밖의 자리는 Find가 만드는 빈 오브젝트에 맡긴다.
public static partial class Program
{
    // TutorialManager의 인스펙터 값: 확인 순서대로 튜토리얼 번호와 씬 이름.
    // '_'로 시작하면 이어하기: 그 번호는 마쳤고 번호-1은 못 마쳤을 때 그 씬으로 간다.
    static readonly string[] TutorialIndex = { "1000", "10000", "11000", "100000", "150000", "220001", "220000", "230001", "230000", "210000" };
    static readonly string[] TutorialScene = { "LoginScene", "QuestionScene", "QuestionScene", "Tutorial_001", "TutorialBattleScene",
        "_TutorialTerritory2", "TutorialTerritory1", "_TutorialGoldMine2", "TutorialGoldMine1", "TutorialDefence" };

    // MainUI.iconTouch가 이름으로 가르는 버튼: 앞의 것들은 튜토리얼 잠금 아이콘(TutorialLockIcon의 표)이 붙는다.
    static readonly string[] LockedButtons = { "Bottom_Ui/Bottom/ButtonA", "Bottom_Ui/Bottom/ButtonB", "Bottom_Ui/Bottom/ButtonC",
        "Bottom_Ui/Bottom/ButtonD", "Bottom_Ui/Bottom/ButtonE", "User_Info", "temp/ConQuest", "temp/Button_Plunder", "temp/Button_VIP",
        "temp/Button_Mail", "temp/Button_Quest", "temp/Button_Record", "temp/Button_Guild", "temp/Button_Boss", "temp/OptionL",
        "temp/Button_Defence", "temp/Button_Charge" };
    static readonly string[] PlainButtons = { "Chat/ChatA/ChatA_Button", "Chat/ChatB/ChatB_Button", "temp/Button_Slaver", "temp/Merchant", "temp/Button_Coupon" };

    static void RegisterScenes()
    {
        SceneRegistry.Register("GameScene", BuildGameScene);
        SceneRegistry.Register("LoginScene", BuildLoginScene);
        SceneRegistry.Register("QuestionScene", BuildQuestionScene);
        SceneRegistry.Register("Tutorial_001", BuildTutorial001);
        SceneRegistry.Register("TutorialBattleScene", () => new GameObject("BattleTutorial").AddComponent<BattleTutorialControll>());
        SceneRegistry.Register("TutorialTerritory1", () => new GameObject("TutorialTerritory1").AddComponent<TutorialTerritory1>());
        SceneRegistry.Register("TutorialTerritory2", () => new GameObject("Castle UI Root").AddComponent<TutorialTerritory2>());
        SceneRegistry.Register("TutorialGoldMine1", () => new GameObject("TutorialGoldMine1").AddComponent<TutorialGoldMine1>());
        SceneRegistry.Register("TutorialGoldMine2", () => Mine(new GameObject("TutorialGoldMine2").AddComponent<TutorialGoldMine2>()));
        SceneRegistry.Register("TutorialDefence", () => new GameObject("TutorialDefence").AddComponent<TutorialDefence>());
        SceneRegistry.Register("Castle", BuildCastle);
        SceneRegistry.Register("Gold", () => Mine(new GameObject("GoldMine").AddComponent<Gold>()));
        SceneRegistry.Register("Forge", BuildForge);
        SceneRegistry.Register("Hero_Altar", () => new GameObject("HeroAltar").AddComponent<HeroAltar>());
        SceneRegistry.Register("SK_Plunder_AA", BuildPlunder);
        SceneRegistry.Register("SK_Bar", () => new GameObject("SK_Bar").AddComponent<SK_Bar>());
        SceneRegistry.Register("Posmap", BuildPosmap);
        SceneRegistry.Register("World Map_Re", () => new GameObject("WorldMap Root").AddComponent<StageMap>());
        SceneRegistry.Register("RaidMap", () => new GameObject("RaidMap").AddComponent<RaidMapScene>());
        SceneRegistry.Register("Raid Room", BuildRaidRoom);
        SceneRegistry.Register("runViewScene", () => new GameObject("RunView").AddComponent<RunView>());
        SceneRegistry.Register("Temp", () => new GameObject("Temp").AddComponent<TempScene>());
        SceneRegistry.Register("testBattleMap", BuildTestBattleMap);

        // 데이터 시트가 이름을 주는 씬: 영지(iterritoryindex), 전투 라운드 맵, 약탈 전투 맵(ibattlemapindex)
        AutoXmlParser data = AutoXmlParser.Instance;
        foreach (string name in data.getSheetAttributeList("territory", "iterritoryindex"))
        {
            SceneRegistry.Register(name, BuildKingdom);
        }
        foreach (string name in data.getSheetAttributeList("kingdomround", "iroundindex"))
        {
            SceneRegistry.Register(name, () => BuildBattleMap(false, false));
        }
        foreach (string name in data.getSheetAttributeList("bossround", "iroundindex"))
        {
            SceneRegistry.Register(name, () => BuildBattleMap(false, true));
        }
        foreach (string name in data.getSheetAttributeList("territory", "ibattlemapindex"))
        {
            SceneRegistry.Register(name, () => BuildBattleMap(true, false));
        }

        // 연출 씬 D_880200xx: 루트 이름이 씬 이름이고, 같은 이름의 스크립트가 붙는다.
        Story<D_88020004>(); Story<D_88020005>(); Story<D_88020006>(); Story<D_88020007>(); Story<D_88020008>(); Story<D_88020009>();
        Story<D_88020010>(); Story<D_88020011>(); Story<D_88020012>(); Story<D_88020013>(); Story<D_88020014>(); Story<D_88020015>();
        Story<D_88020016>(); Story<D_88020017>(); Story<D_88020018>(); Story<D_88020019>(); Story<D_88020020>(); Story<D_88020021>();
        Story<D_88020022>(); Story<D_88020023>(); Story<D_88020024>(); Story<D_88020025>(); Story<D_88020026>(); Story<D_88020027>();
        Story<D_88020028>(); Story<D_88020029>(); Story<D_88020030>(); Story<D_88020031>(); Story<D_88020032>(); Story<D_88020033>();
        Story<D_88020034>(); Story<D_88020035>(); Story<D_88020036>(); Story<D_88020037>(); Story<D_88020038>(); Story<D_88020039>();
        Story<D_88020040>(); Story<D_88020041>(); Story<D_88020042>(); Story<D_88020043>(); Story<D_88020044>(); Story<D_88020045>();
        Story<D_88020046>(); Story<D_88020047>(); Story<D_88020048>();
    }

    static void Story<T>() where T : Component
    {
        string name = typeof(T).Name;
        SceneRegistry.Register(name, () => new GameObject(name).AddComponent<T>());
    }

    static GameObject Node(Transform parent, string path)
    {
        return parent.Find(path).gameObject;
    }

    static GameObject Off(Transform parent, string path)
    {
        GameObject go = Node(parent, path);
        go.SetActive(false);
        return go;
    }

    // 연결된 버튼: OnClick이면 target에 function(자기 자신)을 보낸다 (send PATH OnClick).
    static void Button(Transform parent, string path, GameObject target, string function)
    {
        UIButtonMessage button = Node(parent, path).AddComponent<UIButtonMessage>();
        button.target = target;
        button.functionName = function;
    }

    // 남는 루트 GameScene: 매니저, 공용 UI. 처음 한 번만 만든다 (UserData.Awake가 DontDestroyOnLoad).
    static void BuildGameScene()
    {
        if (Engine.Lookup("GameScene") != null)
        {
            return;
        }
        Transform scene = new GameObject("GameScene").transform;
        Transform single = Node(scene, "SingletonObject").transform;
        Node(single, "UserData").AddComponent<UserData>();
        Node(single, "SoundManager").AddComponent<SoundManager>();
        Node(single, "UIAtlasManager").AddComponent<UIAtlasManager>();
        TutorialManager tutorial = Node(single, "TutorialManager").AddComponent<TutorialManager>();
        tutorial.tutorialIndex = (string[])TutorialIndex.Clone();
        tutorial.tutoriaSceneName = (string[])TutorialScene.Clone();
        Node(single, "TerritoryUnitPoolManager").AddComponent<TerritoryPoolManager>();
        Node(single, "BattleUnitPoolManager").AddComponent<BattleUnitPoolManager>();
        Node(single, "BuffManager").AddComponent<BuffManager>();
        Node(single, "NoticeManager").AddComponent<NoticeManager>();
        Node(single, "YMManager").AddComponent<YMManager>();
        BHManager back = Node(single, "BHManager").AddComponent<BHManager>();
        back.sceneNames = new[] { "BackScreen" };
        back.typeName = new[] { "BackScreen" };
        back.materials = new[] { Resources.Load<Material>("YM/Material/BackScreen"), Resources.Load<Material>("YM/Material/BackScreen") };

        Transform ui = Node(scene, "UI Root").transform;
        Off(ui, "Logo").AddComponent<Logo>();
        Node(ui, "Option").AddComponent<Option>();
        Off(ui, "Option/Popup_OptionMain");
        Off(ui, "Option/Popup_Option");
        BuildMainUI(Off(ui, "MainUI"));

        GameObject popup = Off(ui, "PopUpUI");
        popup.AddComponent<PublicPopup>();
        foreach (string window in new[] { "TextPopup21000", "Item_Popup", "Fallower_Popup_Cha", "Mon_Popup_Cha", "Charge", "ResultButton" })
        {
            Off(popup.transform, window);
        }
        for (int i = 1; i <= 3; i++)
        {
            Button(popup.transform, "TextPopup21000/TextPopupButton" + i, popup, "popupButtonEvent");
        }

        Transform dex = Node(ui, "BrisaDex").transform;
        dex.gameObject.AddComponent<BrisaDex>();
        foreach (string window in new[] { "ResourceTap", "ResultPopup", "WaitFilter", "TextPopup21000", "EventGachaPopup" })
        {
            Off(dex, window);
        }
        Off(dex, "ArmoryUI").AddComponent<ArmoryUI>();
        Off(dex, "ArmoryUI/Blacksmith_B/B_Popup").AddComponent<B_Popup>();
        Off(dex, "AltarUI").AddComponent<AltarUI>();
        Off(dex, "AltarUI/Summoner_A/AltarMixPopup").AddComponent<AltarMixPopup>();
        Off(dex, "DefenseDeckUI").AddComponent<DefenceDeckUI>();
        Off(dex, "DefenseDeckUI/Tower_Popup").AddComponent<Tower_Popup>();
        Off(dex, "GoldMineUI").AddComponent<GoldMineUI>();
        Off(dex, "GoldMineUI/GoldMinePopup").AddComponent<GoldMinePopup>();
        Off(dex, "TutorialGoldMineUI").AddComponent<TutorialGoldMineUI>();
        Off(dex, "TutorialGoldMineUI/TutorialGoldMinePopup").AddComponent<TutorialGoldMinePopup>();
        Off(dex, "SlavelyUI").AddComponent<SlavelyUI>();

        Off(ui, "CharRoomUI").AddComponent<CharRoomUI>();
        Off(ui, "CharRoomUI/Lodge").AddComponent<Lodge>();
        Off(ui, "BattleUI").AddComponent<BattleUI>();
        Off(ui, "BattleUI/BattleResult5100").AddComponent<BattleResult>();
        Off(ui, "BattleUI/endFilter").AddComponent<EndFilter>();
        Off(ui, "StageSelectMapUI").AddComponent<StageSelectMapUI>();
        Off(ui, "StageSelectMapUI/StageSelect").AddComponent<StageSelect>();
        Off(ui, "StageSelectMapUI/StageSelect/StageSelectPopup").AddComponent<StageSelectPopup>();

        Transform si = Node(ui, "SI_UI").transform;
        foreach (string window in new[] { "MailBox", "PlunderLog", "Achievement", "Popup_Clan" })
        {
            Off(si, window);
        }
        Off(si, "DirectionLoading").AddComponent<DirectionLoading>();
        Off(si, "LoadingTip").AddComponent<LoadingTip>();
        Off(si, "Popup_Profile").AddComponent<PopupRanking>();
        Off(si, "Popup_Profile/Page3").AddComponent<UserRanking>();
        Off(si, "Popup_Profile/Page4").AddComponent<PlunderRanking>();
        Off(si, "Popup_Profile/Result_Popup").AddComponent<PopupRankingResult>();
        Off(si, "Popup_PlunderRanking").AddComponent<PlunderRanking>();
        Off(si, "PopupLimited").AddComponent<PopupLimited>();
        Off(si, "Popup_Attend").AddComponent<PopupAttend>();
        Off(si, "Tuto_Store").AddComponent<Tuto_Store>();
        Off(si, "Tuto_Plunder").AddComponent<Tuto_Plunder>();
    }

    // 영지 화면의 UI: MainScene.OnEnable이 켠다.
    static void BuildMainUI(GameObject mainUI)
    {
        mainUI.AddComponent<MainUI>();
        Transform sprite = Node(mainUI.transform, "Sprite").transform;
        foreach (string path in LockedButtons)
        {
            Button(sprite, path, mainUI, "iconTouch");
            Node(sprite, path + "/Tutorial_IconLock").AddComponent<TutorialLockIcon>();
        }
        foreach (string path in PlainButtons)
        {
            Button(sprite, path, mainUI, "iconTouch");
        }
        Node(sprite, "Chat").AddComponent<Notice>();
        Off(sprite, "Chat/ChatB");
        Node(sprite, "LimitedEdition").AddComponent<LimitedEdition>();
        Node(sprite, "User_Info/Anchor_TopLeft/UserInfo_L/LeadHero").AddComponent<MainUserLeadHeroIcon>();
        foreach (ResourcesName res in new[] { ResourcesName.gold, ResourcesName.famePoind, ResourcesName.diamond, ResourcesName.plunderTicket })
        {
            Node(sprite, "ResourceTap/" + res).AddComponent<ResLabel>().type = res;
        }
    }

    static void BuildLoginScene()
    {
        BuildGameScene();
        GameObject root = new GameObject("LoginScene");
        root.AddComponent<LoginScene>();
        Transform ui = Node(root.transform, "UI Root").transform;
        Off(ui, "Login").AddComponent<LoginBtn>();
        Off(ui, "Login/B_Creat_Account");
        Off(ui, "Login/C_Login");
        Node(ui, "Login/Nonmember").AddComponent<Nonmember>();
        Off(ui, "Intro").AddComponent<Intro>();
        Off(ui, "NickName");
    }

    // 영지(메인 화면): MainUI가 태그 "Territory"로 찾는 루트에 MainScene과 DefenceDeckMap.
    static void BuildKingdom()
    {
        GameObject root = new GameObject("Territory");
        root.tag = "Territory";
        root.AddComponent<MainScene>();
        root.AddComponent<DefenceDeckMap>();
        Node(root.transform, "Main Camera").AddComponent<MainSceneCameraControl>();
        Node(root.transform, "HeroStatue").AddComponent<HeroStatue>();
    }

    static void BuildPosmap()
    {
        GameObject root = new GameObject("Posmap");
        root.tag = "Territory";
        root.AddComponent<DefenceDeckMap>();
    }

    static void BuildCastle()
    {
        GameObject root = new GameObject("Castle UI Root");
        root.AddComponent<Castle>();
        Off(root.transform, "CastleUpdatePopup");
    }

    static void Mine(Component mine)
    {
        Node(mine.transform, "Camera").AddComponent<GoldMineCameraControl>();
    }

    static void BuildForge()
    {
        GameObject root = new GameObject("Forge");
        root.AddComponent<Forge>();
        root.AddComponent<Smithy>();
    }

    static void BuildPlunder()
    {
        Transform root = new GameObject("SK_Plunder_AA").transform;
        Pillage pillage = root.gameObject.AddComponent<Pillage>();
        pillage.leftCloud = Node(root, "Camera/Cloud_L");
        pillage.rightCloud = Node(root, "Camera/Cloud_R");
        pillage.searchItem = Node(root, "SearchItem");
        pillage.castleParent = Node(root, "CastleParent").transform;
        Node(root, "UI Root/Pillage").AddComponent<PillageUI>();
    }

    static void BuildRaidRoom()
    {
        Transform root = new GameObject("Raid Room").transform;
        root.gameObject.AddComponent<RaidRoomScene>();
        Node(root, "UI Root/RaidRoom_UI").AddComponent<RaidRoom_UI>();
        Off(root, "UI Root/RaidRoom_UI/Invite_Popup").AddComponent<PopupRaidInvite>();
    }

    // 전투 맵(라운드): BattleStage가 "BattleMapRoot"에, 약탈·보스 맵은 표시가 켜진다.
    static void BuildBattleMap(bool plunder, bool boss)
    {
        BattleStage stage = new GameObject("BattleMapRoot").AddComponent<BattleStage>();
        stage.isPlunderMap = plunder;
        stage.isBossMap = boss;
    }

    static void BuildQuestionScene()
    {
        Transform root = new GameObject("Question Scene").transform;
        root.gameObject.AddComponent<QuestionScene>();
        Off(root, "UI Root/Provision").AddComponent<Provision>();
        GameObject question = Off(root, "UI Root/Question");
        question.AddComponent<Question>();
        foreach (string answer in new[] { "questionA", "questionB", "questionC", "questionD" })
        {
            Button(question.transform, answer, question, "OnClickAnswer");
        }
    }

    // 첫 연출: Pos/MyPos 아래 네 영웅(프리팹 이름)을 세운다.
    static void BuildTutorial001()
    {
        Transform root = new GameObject("Tutorial_001").transform;
        root.gameObject.AddComponent<Tutorial_001>();
        foreach (string hero in new[] { "13011004", "13021004", "13082006", "13062001" })
        {
            Node(root, "Pos/MyPos/" + hero);
        }
    }

    static void BuildTestBattleMap()
    {
        Node(new GameObject("BattleMapRoot").transform, "Mapinfo/Game Camera").AddComponent<TestCamera>();
        new GameObject("Player").AddComponent<TestChar>();
    }
}
