using System;
using System.Collections.Generic;
using System.Linq;
using REST;
using UnityEngine;
using Xunit;

public class BattleTests
{
    // 가입하고, 서버에서 튜토리얼을 마치고 setup으로 상태를 맞춘 뒤 로그인해 영지로 들어간다.
    internal static GameServer.User Join(string id, Action<GameServer.User> setup)
    {
        TestGame.Boot();
        Pillage.PlunderSuccess();   // 앞 테스트가 남긴 약탈 상대와 전투 유닛을 지운다 (새 프로세스처럼)
        CharUnit.charUnitClear();
        string form = "type LoginScene/UI Root/Login/B_Creat_Account/JoinLabel/";
        TestGame.Run("send LoginScene/UI Root/Login CheckJoin", form + "IDInput " + id, form + "PWInput pass1234", form + "PWChkInput pass1234",
            "send LoginScene Join");
        foreach (string index in TutorialManager.My.tutorialDic.Keys)
        {
            CLogicClients.Instance.simulate("user/tutorial/update/", HTTPMethod.PUT, new Dictionary<string, string> { { "index", index } });
        }
        GameServer.User user = CLogicClients.Instance.userinfo;
        setup(user);
        TestGame.Run("send LoginScene Login", "frames 160");
        return user;
    }

    static string Label(string path)
    {
        GameObject go = TestGame.Find(path);
        return go == null ? null : go.GetComponent<UILabel>().text;
    }

    const string Rival = "SK_Plunder_AA/UI Root/PlunderInfo/InfoBack/";

    // WWW(순위 조회)의 답은 실제 시간이 지나야 오므로, 화면이 바뀔 때까지 프레임을 돌리며 기다린다.
    static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 200 && !done(); i++)
        {
            System.Threading.Thread.Sleep(10);
            TestGame.Run("frames 10");
        }
    }

    const string Popup = "GameScene/UI Root/PopUpUI/TextPopup21000/Label";
    const string Defence = "GameScene/UI Root/BrisaDex/DefenseDeckUI";

    [Fact]
    public void DefenceDeckOpensFromTheKingdomAndSavesTheDeckOnTheServer()
    {
        GameServer.User user = Join("defence1", u => u.territoryLevel = 2);
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Defence OnClick", "frames 100");
        Assert.True(TestGame.Find(Defence).activeSelf);
        Assert.Equal("0/8", Label(Defence + "/CostFrame/CostText"));
        user.deck[0] = 7;
        TestGame.Run("send " + Defence + "/BackButton OnClick", "frames 100");
        Assert.True(TestGame.Find("GameScene/UI Root/MainUI").activeSelf);
        Assert.Equal(-1, user.deck[0]);
    }

    [Fact]
    public void DefenceIsClosedOnTheFirstTerritoryAndWhileBeingPlundered()
    {
        GameServer.User user = Join("defence2", u => { });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Defence OnClick", "frames 100");
        Assert.False(TestGame.Find(Defence).activeSelf);

        Join("defence3", u => { u.territoryLevel = 2; u.sufferUntil = long.MaxValue; });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Defence OnClick", "frames 100");
        Assert.False(TestGame.Find(Defence).activeSelf);
        Assert.Contains("약탈이 진행중", Label(Popup));
    }

    [Fact]
    public void StageStartPaysTheServerAndRunsIntoTheRoundMap()
    {
        GameServer.User user = Join("stage1", u => CLogicClients.Instance.simulate("user/kingdom/stage/clear/", HTTPMethod.POST,
            new Dictionary<string, string> { { "s_idx", "111101" } }));
        int gold = user.res["gold"];
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100",
            "send GameScene/UI Root/StageSelectMapUI/StageSelect open 1");
        Assert.Equal("S 1/3", Label("WorldMap Root/SK_WM_ALL/WM_001/ButtonParent/1/Mark/Button/StageLabelSet/Label"));
        Assert.Equal("World_StageSelect", TestGame.Find("GameScene/UI Root/StageSelectMapUI/StageSelect/Stage_Scroll/Scroll View/Button_Story111102")
            .GetComponent<UISprite>().spriteName);
        TestGame.Run("send GameScene/UI Root/StageSelectMapUI/StageSelect/ButtonStart OnClick", "frames 100");
        Assert.Equal(gold - 200, user.res["gold"]);
        Assert.Equal("11110001", Application.loadedLevelName);
        Assert.True(TestGame.Find("GameScene/UI Root/BattleUI").activeSelf);
    }

    [Fact]
    public void StageBattleIsFoughtRoundByRoundToAVictoryThatTheServerRecords()
    {
        GameServer.User user = Join("stage3", u =>
        {
            u.heroes[0].level = 20;
            CLogicClients.Instance.simulate("user/kingdom/stage/clear/", HTTPMethod.POST, new Dictionary<string, string> { { "s_idx", "111101" } });
        });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100",
            "send GameScene/UI Root/StageSelectMapUI/StageSelect open 1",
            "send GameScene/UI Root/StageSelectMapUI/StageSelect/Stage_Scroll/Scroll View/Button_Story111102 OnClick",
            "send GameScene/UI Root/StageSelectMapUI/StageSelect/ButtonStart OnClick", "frames 100");
        Assert.False(user.stageClears.ContainsKey(111102));
        TestGame.Run("frames 7000");
        Assert.Equal("11110002", Application.loadedLevelName);
        Assert.Equal(1, user.stageClears[111102]);
        Assert.True(TestGame.Find("GameScene/UI Root/BattleUI/BattleResult5100/Victory").activeInHierarchy);
        Assert.Equal("100", Label("GameScene/UI Root/BattleUI/BattleResult5100/Victory/ResourcesLabel/PointG"));
    }

    // 결과 화면의 터치는 실제 시간 0.45초 안에 다시 오면 버려진다 (BattleResult.isTouchEnable)
    static void Touch(string path)
    {
        System.Threading.Thread.Sleep(500);
        TestGame.Run("send GameScene/UI Root/BattleUI/BattleResult5100/" + path + " OnClick", "frames 60");
    }

    [Fact]
    public void AVictoryIsLeftByItsRewardBoxAndTheNextBattleShowsItsOwnResult()
    {
        GameServer.User user = Join("result1", u => CLogicClients.Instance.simulate("user/kingdom/stage/clear/", HTTPMethod.POST,
            new Dictionary<string, string> { { "s_idx", "111101" } }));
        string select = "GameScene/UI Root/StageSelectMapUI/StageSelect/";
        string map = "send WorldMap Root/SK_WM_ALL/WM_001/Collider/1 OnClick";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100", map, "frames 20",
            "send " + select + "Stage_Scroll/Scroll View/Button_Story111101 OnClick", "send " + select + "ButtonStart OnClick", "frames 3100");
        Assert.Equal(2, user.stageClears[111101]);
        Touch("Victory");        // 영웅들이 보이면 보상 상자가 나온다
        Touch("Victory/Box2");   // 상자를 열면 보상 팝업; 팝업이 다 보이면 다음 터치로 영지에
        Assert.True(TestGame.Find("GameScene/UI Root/PopUpUI/Item_Popup").activeInHierarchy);
        Touch("Victory");
        TestGame.Run("frames 100");
        Assert.Equal("11010001", Application.loadedLevelName);
        Assert.False(TestGame.Find("GameScene/UI Root/BattleUI").activeSelf);

        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100", map, "frames 20",
            "send " + select + "Stage_Scroll/Scroll View/Button_Story111102 OnClick", "send " + select + "ButtonStart OnClick", "frames 7100");
        bool won = user.stageClears.ContainsKey(111102);
        Assert.Equal(won, TestGame.Find("GameScene/UI Root/BattleUI/BattleResult5100/Victory").activeInHierarchy);
        Assert.Equal(!won, TestGame.Find("GameScene/UI Root/BattleUI/BattleResult5100/Defeat").activeInHierarchy);
    }

    [Fact]
    public void BattleOptionsPauseRestartTheStageAndGoHome()
    {
        Join("stage4", u => CLogicClients.Instance.simulate("user/kingdom/stage/clear/", HTTPMethod.POST,
            new Dictionary<string, string> { { "s_idx", "111101" } }));
        string options = "GameScene/UI Root/Option/Popup_Option/Button/";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100",
            "send GameScene/UI Root/StageSelectMapUI/StageSelect open 1",
            "send GameScene/UI Root/StageSelectMapUI/StageSelect/ButtonStart OnClick", "frames 300",
            "send GameScene/UI Root/BattleUI/Option OnClick", "frames 20");
        Assert.True(TestGame.Find("GameScene/UI Root/Option/Popup_Option").activeSelf);
        Assert.Equal(0f, Time.timeScale);
        TestGame.Run("send " + options + "Button2 OnClick", "frames 100");
        Assert.Equal("11110001", Application.loadedLevelName);
        Assert.Equal(1, BattleUI.My.CurRound);
        Assert.Equal(1f, Time.timeScale);
        TestGame.Run("send GameScene/UI Root/BattleUI/Option OnClick", "frames 20", "send " + options + "Button1 OnClick", "frames 200");
        Assert.Equal("11010001", Application.loadedLevelName);
    }

    [Fact]
    public void StageStartIsRefusedWithoutGold()
    {
        GameServer.User user = Join("stage2", u => u.res["gold"] = 50);
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100",
            "send GameScene/UI Root/StageSelectMapUI/StageSelect open 1",
            "send GameScene/UI Root/StageSelectMapUI/StageSelect/ButtonStart OnClick", "frames 100");
        Assert.Equal("World Map_Re", Application.loadedLevelName);
        Assert.Equal("통신 실패", Label(Popup));
        Assert.Equal(50, user.res["gold"]);
    }

    [Fact]
    public void PlunderFindsARivalAndSpendsATicketToAttack()
    {
        GameServer.User user = Join("plunder1", u => { });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Plunder OnClick");
        RunUntil(() => !string.IsNullOrEmpty(Label(Rival + "RankLabel")));
        Assert.NotEqual(user.key, Pillage.DicPlunderMatchUser["key"].ToString());
        Assert.Equal(Pillage.DicPlunderMatchUser["nickname"].ToString(), Label(Rival + "NickLabel"));
        TestGame.Run("send SK_Plunder_AA/UI Root/PlunderInfo/Plunder OnClick", "frames 100");
        Assert.Equal(4, user.res["plunderTicket"]);
        Assert.Equal(AutoXmlParser.Instance.getAttributeFind("territory", "ilevel", "1", "ibattlemapindex"), Application.loadedLevelName);
    }

    [Fact]
    public void PlunderLogListsTheDefencesAndPaysAWonDefenceOnce()
    {
        GameServer.User user = Join("guard1", u =>
        {
            u.logs.Add(new GameServer.PlunderLog { key = "plunder:w", nickname = "thief", deposit = 300, success = true, heroes = new[] { 0 }, regDate = 1000 });
            u.logs.Add(new GameServer.PlunderLog { key = "plunder:l", nickname = "robber", gold = 500, heroes = new[] { 0, 1 }, regDate = 1000 });
        });
        int gold = user.res["gold"];
        string log = "GameScene/UI Root/SI_UI/PlunderLog/Scroll View/Grid/";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Quest OnClick");
        Assert.Equal("thief", Label(log + "0/Nickname"));
        Assert.Equal("-500", Label(log + "1/Coin/Label"));
        Assert.Equal("DFLog_Defeat", TestGame.Find(log + "1/Frame").GetComponent<UISprite>().spriteName);
        Assert.False(TestGame.Find(log + "1/Reward").activeSelf);
        TestGame.Run("send " + log + "0/Reward OnClick", "frames 20");
        Assert.Equal(gold + 300, user.res["gold"]);
        Assert.Equal("+300", Label(log + "0/Coin/Label"));
        TestGame.Run("send " + log + "0/Reward OnClick", "frames 20");   // 두 번째 보상은 서버가 거절한다
        Assert.Equal(gold + 300, user.res["gold"]);
    }

    [Fact]
    public void PlunderIsRefusedWithoutATicket()
    {
        Join("plunder2", u => u.res["plunderTicket"] = 0);
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Plunder OnClick");
        RunUntil(() => !string.IsNullOrEmpty(Label(Rival + "RankLabel")));
        TestGame.Run("send SK_Plunder_AA/UI Root/PlunderInfo/Plunder OnClick", "frames 100");
        Assert.Equal("SK_Plunder_AA", Application.loadedLevelName);
        Assert.Equal("약탈권이 부족합니다.", Label(Popup));
    }

    [Fact]
    public void RaidRoomOpensOnlyTheFirstBossAndStartsItsRounds()
    {
        Join("raid1", u => { });
        try
        {
            TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Boss OnClick", "frames 100", "send RaidMap/Collider/2 OnClick");
            Assert.Equal("입장하실 수 없습니다.", Label(Popup));
            TestGame.Run("send RaidMap/Collider/1 OnClick", "frames 100", "send Raid Room/UI Root/RaidRoom_UI/RaidStart OnClick", "frames 100");
            Assert.True(Raid_Mgr._Instance.Raid);
            string first = AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup", "istageindex", "111100", "icamproundsetup1");
            Assert.Equal(new[] { first, AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup", "istageindex", "111100", "isiegewarfare") },
                BattleUI.My.RoundIndexList);
            Assert.Equal(first, Application.loadedLevelName);
        }
        finally
        {
            Raid_Mgr._Instance.Raid = false;
        }
    }

    // 보스 라운드: 보스(15991001)가 BossPos/1에 서서 영웅 모두를 친다. 강한 영웅은 보스의 HP를 0으로 만들어 (Dead01의 이벤트가
    // 라운드를 끝낸다) 타이머(600초) 전에 이기고, 약한 영웅은 보스에게 쓰러져 진다.
    [Fact]
    public void RaidBossRoundIsWonByTheBossDeathBeforeItsTimerAndLostToItsAttacks()
    {
        const string boss = "BattleMapRoot/BattlePos/BossPos/1/15991001";
        const string result = "GameScene/UI Root/BattleUI/BattleResult5100/";
        string[] raid = { "send GameScene/UI Root/MainUI/Sprite/temp/Button_Boss OnClick", "frames 100", "send RaidMap/Collider/1 OnClick", "frames 100",
            "send Raid Room/UI Root/RaidRoom_UI/RaidStart OnClick" };
        try
        {
            GameServer.User user = Join("raid2", u => { u.heroes[0].level = 20; u.heroes[0].stat = new[] { 300, 300, 300, 300 }; });
            TestGame.Run(raid);
            TestGame.Run("frames 1500");   // 1라운드(11110003)를 지나 보스 라운드
            Assert.Equal("11510002", Application.loadedLevelName);
            BossChar bossChar = TestGame.Find(boss).GetComponent<BossChar>();
            Assert.Equal("Boss", bossChar.tag);
            Assert.False(user.stageClears.ContainsKey(111100));
            TestGame.Run("frames 2000");   // 보스 라운드의 100초 남짓: 타이머보다 한참 앞
            Assert.True(bossChar.getCurHp() <= 0);
            Assert.False(bossChar.gameObject.activeSelf);
            Assert.Equal(1, user.stageClears[111100]);
            Assert.True(TestGame.Find(result + "Victory/ResourcesLabel/Clan_Label18").activeInHierarchy);

            user = Join("raid3", u => u.heroes[0].level = 20);
            TestGame.Run(raid);
            TestGame.Run("frames 5000");
            Assert.Equal("11510002", Application.loadedLevelName);
            Assert.True(TestGame.Find(result + "Defeat").activeInHierarchy);
            Assert.InRange(TestGame.Find(boss).GetComponent<BossChar>().getCurHp(), 1, 19999);
            Assert.False(user.stageClears.ContainsKey(111100));
        }
        finally
        {
            Raid_Mgr._Instance.Raid = false;
        }
    }

    [Fact]
    public void PlunderIsFoughtToAVictoryThatTheServerRecords()
    {
        GameServer.User user = Join("plunder3", u => { u.heroes[0].level = 20; u.heroes[0].stat = new[] { 300, 300, 300, 300 }; });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Plunder OnClick");
        RunUntil(() => !string.IsNullOrEmpty(Label(Rival + "RankLabel")));
        int gold = user.res["gold"], honor = user.res["honor"];
        // 상대(서버의 아무 사용자)의 방어 덱이 비어 있으면 전투 시간이 다 찰 때 끝난다
        TestGame.Run("send SK_Plunder_AA/UI Root/PlunderInfo/Plunder OnClick", "frames 13000");
        Assert.True(user.res["gold"] >= gold);   // 상대 골드의 10%
        Assert.Equal(honor + 20, user.res["honor"]);
        Assert.Equal(1, user.plunderCount);
        Assert.True(TestGame.Find("GameScene/UI Root/BattleUI/BattleResult5100/PillageVictory").activeInHierarchy);
    }
}
