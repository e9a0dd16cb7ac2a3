/*
 * Plays battle flows end to end through TestGame command strings and checks the result. The flows
 * are defence entry, paid stage battles recorded as clears, skills, battle options, the plunder
 * log, plunder matches and raid rounds. Each test joins a user under its own id, and the callback
 * shapes the server-side GameServer.User before play. The test then sends UI clicks and frame
 * counts, and asserts on scene names, labels and sprites, and on that same User object, whose res,
 * stageClears and plunderCount change as requests are handled. RunUntil and Shown poll for states
 * that arrive after real time rather than after a fixed number of frames. GoldOf asks the server
 * directly for another user's gold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
    /// <summary>
    /// Path prefix of the plunder screen's rival panel. RankLabel turning non-empty is what the
    /// tests wait for before pressing Plunder, and NickLabel must show the matched rival's
    /// nickname.
    /// </summary>
    const string Rival = "SK_Plunder_AA/UI Root/PlunderInfo/InfoBack/";

    // WWW(순위 조회)의 답은 실제 시간이 지나야 오므로, 화면이 바뀔 때까지 프레임을 돌리며 기다린다.
    static void RunUntil(Func<bool> done)
    {
        // Polls at most 200 times, each time sleeping 10 ms and then running 10 frames, so it
        // gives up after about 2 seconds of sleep and 2000 frames. It never fails on its own: a
        // timeout only shows through the assertions that follow it.
        for (int i = 0; i < 200 && !done(); i++)
        {
            System.Threading.Thread.Sleep(10);
            TestGame.Run("frames 10");
        }
    }

    // UI Root 바로 아래(안내 문구 PublicLabel) 또는 BattleUIParent 아래(대미지 숫자 DamageLabel)에 보이는 그 이름의 라벨
    static bool Shown(string name, Func<UILabel, bool> label)
    {
        // PublicLabel is searched among UI Root's direct children and any other name among
        // BattleUIParent's children. Only active objects with that exact name count, and the
        // predicate gets the UILabel of their child named Label, so true means at least one
        // visible label satisfies it.
        return TestGame.Find(name == "PublicLabel" ? "GameScene/UI Root" : "GameScene/UI Root/BattleUIParent").transform.Cast<Transform>()
            .Any(t => t.name == name && t.gameObject.activeSelf && label(t.FindChild("Label").GetComponent<UILabel>()));
    }

    /// <summary>
    /// The shared text popup's label, where refusals such as a failed request, an ongoing plunder
    /// or a missing ticket are shown.
    /// </summary>
    const string Popup = "GameScene/UI Root/PopUpUI/TextPopup21000/Label";
    const string Defence = "GameScene/UI Root/BrisaDex/DefenseDeckUI";

    [Fact]
    public void DefenceIsClosedOnTheFirstTerritoryAndWhileBeingPlundered()
    {
        // Default user, whose territoryLevel is 1: pressing Defence must leave the defence deck
        // hidden.
        TestGame.Join("defence2", u => { });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Defence OnClick", "frames 100");
        Assert.False(TestGame.Find(Defence).activeSelf);

        // Territory 2 moves past the first-territory case, and a sufferUntil of long.MaxValue
        // means the plunder period never ends. The button is still refused, this time with the
        // plunder-in-progress text in the popup.
        TestGame.Join("defence3", u => { u.territoryLevel = 2; u.sufferUntil = long.MaxValue; });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Defence OnClick", "frames 100");
        Assert.False(TestGame.Find(Defence).activeSelf);
        Assert.Contains("약탈이 진행중", TestGame.Label(Popup));
    }

    [Fact]
    public void StageBattleIsPaidFoughtRoundByRoundToARecordedVictoryAndLeftByItsRewardBox()
    {
        // Level 20 for the first hero is what the 7000-frame run below relies on to win. Clearing
        // 111101 in the join callback makes 111102 selectable on the stage list.
        GameServer.User user = TestGame.Join("stage1", u =>
        {
            u.heroes[0].level = 20;
            TestGame.Clear("111101");
        });
        int gold = user.res["gold"];
        string select = "GameScene/UI Root/StageSelectMapUI/StageSelect/", result = "GameScene/UI Root/BattleUI/BattleResult5100/";
        // Opens conquest and the first world map node; reused later in this test to come back to
        // stage selection.
        string[] map = { "send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100", "send WorldMap Root/SK_WM_ALL/WM_001/Collider/1 OnClick", "frames 20" };
        TestGame.Run(map);
        TestGame.Run("send " + select + "Stage_Scroll/Scroll View/Button_Story111102 OnClick");
        Assert.Equal("S 1/3", TestGame.Label("WorldMap Root/SK_WM_ALL/WM_001/ButtonParent/1/Mark/Button/StageLabelSet/Label"));
        Assert.Equal("World_StageSelect", TestGame.Find(select + "Stage_Scroll/Scroll View/Button_Story111102").GetComponent<UISprite>().spriteName);
        TestGame.Run("send " + select + "ButtonStart OnClick", "frames 100");
        // The 200 gold is taken when the battle starts, before any fighting, while the clear is
        // not yet recorded.
        Assert.Equal(gold - 200, user.res["gold"]);
        Assert.Equal("11110001", Application.loadedLevelName);
        Assert.True(TestGame.Find("GameScene/UI Root/BattleUI").activeSelf);
        Assert.False(user.stageClears.ContainsKey(111102));
        // 첫 타격들(CharBattle): 맞은 유닛의 게이지가 내려가 보이고 대미지 숫자가 잠시 뜬다
        TestGame.Run("frames 40");
        // Snapshot taken 40 frames in. Some HpGage must show an active Gage filled below 1, and
        // some DamageLabel must show a positive integer.
        Transform[] ui = TestGame.Find("GameScene/UI Root/BattleUIParent").transform.Cast<Transform>().ToArray();
        Assert.Contains(ui, t => t.name.EndsWith("HpGage") && t.FindChild("Gage").gameObject.activeSelf && t.FindChild("Gage").GetComponent<UISprite>().fillAmount < 1f);
        Assert.Contains(ui, t => t.name == "DamageLabel" && int.TryParse(t.FindChild("Label").GetComponent<UILabel>().text, out int damage) && damage > 0);
        TestGame.Run("frames 7000");
        // After 7000 frames the scene name has moved from 11110001 to 11110002 and stageClears
        // holds 111102 with a count of 1.
        Assert.Equal("11110002", Application.loadedLevelName);
        Assert.Equal(1, user.stageClears[111102]);
        Assert.True(TestGame.Find(result + "Victory").activeInHierarchy);
        Assert.Equal("100", TestGame.Label(result + "Victory/ResourcesLabel/PointG"));

        TestGame.ResultTouch("Victory");        // 영웅들이 보이면 보상 상자가 나온다
        TestGame.ResultTouch("Victory/Box2");   // 상자를 열면 보상 팝업; 팝업이 다 보이면 다음 터치로 영지에
        Assert.True(TestGame.Find("GameScene/UI Root/PopUpUI/Item_Popup").activeInHierarchy);
        TestGame.ResultTouch("Victory");
        TestGame.Run("frames 100");
        // The third touch leaves the battle: scene 11010001 loads and BattleUI is hidden.
        Assert.Equal("11010001", Application.loadedLevelName);
        Assert.False(TestGame.Find("GameScene/UI Root/BattleUI").activeSelf);

        // 다음 전투는 앞 전투의 결과 없이 시작해 제 결과를 보인다
        TestGame.Run(map);
        // Starting 111101 right after the earlier victory must not show the old Victory panel. The
        // callback's Clear already counted 111101 once, so reaching 2 shows that each clear adds
        // one.
        TestGame.Run("send " + select + "Stage_Scroll/Scroll View/Button_Story111101 OnClick", "send " + select + "ButtonStart OnClick", "frames 100");
        Assert.False(TestGame.Find(result + "Victory").activeInHierarchy);
        TestGame.Run("frames 3000");
        Assert.Equal(2, user.stageClears[111101]);
        Assert.True(TestGame.Find(result + "Victory").activeInHierarchy);
    }

    // 장착한 스킬(99060101, 범위 5)의 Skill 버튼: 영웅이 스킬 동작을 하고, 그 이벤트(skillEffect)가 첫 적의 둘레 5 안의 적에게만
    // 시트의 대미지(idamage 55 + 공격력 x 1.2 - 마법 방어, 0.9~1.1배)를 준다; 스킬 중에는 영웅의 보통 공격이 멈춘다
    [Fact]
    public void ASkillPressedInBattleHarmsTheEnemiesInItsRangeByTheSheet()
    {
        // The skill id is put both into learned and into skills[0]. Clearing 111101 makes the
        // stage start button usable from the first node.
        TestGame.Join("skill1", u => { u.heroes[0].learned.Add(99060101); u.heroes[0].skills[0] = 99060101; TestGame.Clear("111101"); });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100", "send WorldMap Root/SK_WM_ALL/WM_001/Collider/1 OnClick",
            "frames 20", "send GameScene/UI Root/StageSelectMapUI/StageSelect/ButtonStart OnClick", "frames 160");
        // Active enemies are picked from every SevenBehaviourScript by the tag string Enumy as it
        // stands. The first one's position is the centre for the range check, and each enemy's HP
        // is saved before the press.
        CharBattle[] enemies = SevenBehaviourScript.sevenScriptList.OfType<CharBattle>().Where(c => c.tag == "Enumy" && c.gameObject.activeSelf).ToArray();
        Vector3 target = enemies[0].transform.position;
        int[] before = enemies.Select(e => e.getCurHp()).ToArray();
        TestGame.Run("send GameScene/UI Root/BattleUI/SkillInfoIcon1300/SkillIcon1/Skill OnClick", "frames 12");
        Assert.True(Shown("PublicLabel", l => l.text == "마이어스의 강타: 적에게 큰 피해를 준다."));
        // Enemy indices are split by distance under 5 from that centre. At least one near enemy
        // must lose 49 HP or more, and every far enemy must lose none. The base 55 at the lowest
        // factor is 55 x 0.9 = 49.5, which still passes 49.
        ILookup<bool, int> near = Enumerable.Range(0, enemies.Length).ToLookup(i => Vector3.Distance(target, enemies[i].transform.position) < 5);
        Assert.Contains(near[true], i => before[i] - enemies[i].getCurHp() >= 49);
        Assert.All(near[false], i => Assert.Equal(before[i], enemies[i].getCurHp()));
    }

    [Fact]
    public void BattleOptionsPauseRestartTheStageAndGoHome()
    {
        TestGame.Join("stage4", u => TestGame.Clear("111101"));
        string options = "GameScene/UI Root/Option/Popup_Option/Button/";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100",
            "send WorldMap Root/SK_WM_ALL/WM_001/Collider/1 OnClick", "frames 20",
            "send GameScene/UI Root/StageSelectMapUI/StageSelect/ButtonStart OnClick", "frames 300",
            "send GameScene/UI Root/BattleUI/Option OnClick", "frames 20");
        // Opening options pauses the game (timeScale 0). Button2 restarts at round 1 in the
        // stage's first scene with timeScale back at 1, and Button1 returns to 11010001.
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
        // 50 gold is too little to start. The scene stays World Map_Re, the popup reports a failed
        // request and the gold is left at 50.
        GameServer.User user = TestGame.Join("stage2", u => u.res["gold"] = 50);
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100",
            "send WorldMap Root/SK_WM_ALL/WM_001/Collider/1 OnClick", "frames 20",
            "send GameScene/UI Root/StageSelectMapUI/StageSelect/ButtonStart OnClick", "frames 100");
        Assert.Equal("World Map_Re", Application.loadedLevelName);
        Assert.Equal("통신 실패", TestGame.Label(Popup));
        Assert.Equal(50, user.res["gold"]);
    }

    [Fact]
    public void PlunderLogListsTheDefencesAndPaysAWonDefenceOnce()
    {
        GameServer.User user = TestGame.Join("guard1", u =>
        {
            // Entry with success set and a deposit of 300: listed first, it is the one defence
            // whose reward can be paid.
            u.logs.Add(new GameServer.PlunderLog { idx = 1, key = "thief", nickname = "thief", deposit = 300, success = true, heroes = new[] { 0 }, regDate = 1000 });
            // Entry with success false and gold 500: it shows -500, the defeat frame and no reward
            // button.
            u.logs.Add(new GameServer.PlunderLog { idx = 2, key = "robber", nickname = "robber", gold = 500, heroes = new[] { 0, 1 }, regDate = 1000 });
        });
        int gold = user.res["gold"];
        string log = "GameScene/UI Root/SI_UI/PlunderLog/Scroll View/Grid/";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Quest OnClick");
        Assert.Equal("thief", TestGame.Label(log + "0/Nickname"));
        Assert.Equal("-500", TestGame.Label(log + "1/Coin/Label"));
        Assert.Equal("DFLog_Defeat", TestGame.Find(log + "1/Frame").GetComponent<UISprite>().spriteName);
        Assert.False(TestGame.Find(log + "1/Reward").activeSelf);
        // Pressing Reward adds the 300 deposit to gold and turns the row's coin text to +300, and
        // the button is hidden afterwards.
        TestGame.Run("send " + log + "0/Reward OnClick", "frames 20");
        Assert.Equal(gold + 300, user.res["gold"]);
        Assert.Equal("+300", TestGame.Label(log + "0/Coin/Label"));
        Assert.False(TestGame.Find(log + "0/Reward").activeSelf);   // 보상은 한 번
    }

    [Fact]
    public void PlunderIsRefusedWithoutATicket()
    {
        // With no tickets, pressing Plunder keeps the scene at SK_Plunder_AA and shows the ticket
        // popup. The press comes only after the rival's rank label has filled in.
        TestGame.Join("plunder2", u => u.res["plunderTicket"] = 0);
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Plunder OnClick");
        RunUntil(() => !string.IsNullOrEmpty(TestGame.Label(Rival + "RankLabel")));
        TestGame.Run("send SK_Plunder_AA/UI Root/PlunderInfo/Plunder OnClick", "frames 100");
        Assert.Equal("SK_Plunder_AA", Application.loadedLevelName);
        Assert.Equal("약탈권이 부족합니다.", TestGame.Label(Popup));
    }

    // 보스 라운드: 보스(15991001)가 BossPos/1에 서서 영웅 모두를 친다. 강한 영웅은 보스의 HP를 0으로 만들어 (Dead01의 이벤트가
    // 라운드를 끝낸다) 타이머(600초) 전에 이기고, 약한 영웅은 보스에게 쓰러져 진다.
    [Fact]
    public void RaidBossRoundIsWonByTheBossDeathBeforeItsTimerAndLostToItsAttacks()
    {
        const string boss = "BattleMapRoot/BattlePos/BossPos/1/15991001";
        const string result = "GameScene/UI Root/BattleUI/BattleResult5100/";
        // Enters the first raid node and starts it from the raid room; used by both the win half
        // and the loss half.
        string[] raid = { "send RaidMap/Collider/1 OnClick", "frames 100", "send Raid Room/UI Root/RaidRoom_UI/RaidStart OnClick", "frames 100" };
        // The finally clears Raid_Mgr._Instance.Raid, which the raid start sets to true as
        // asserted below, so the flag does not stay set after this test whether it passes or
        // fails.
        try
        {
            // Level 20 with all four stats at 300 is the strong hero of the win half.
            GameServer.User user = TestGame.Join("raid2", u => { u.heroes[0].level = 20; u.heroes[0].stat = new[] { 300, 300, 300, 300 }; });
            TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Boss OnClick", "frames 100", "send RaidMap/Collider/2 OnClick");
            Assert.Equal("입장하실 수 없습니다.", TestGame.Label(Popup));   // 첫 보스만 열려 있다
            TestGame.Run(raid);
            Assert.True(Raid_Mgr._Instance.Raid);
            // The expected rounds are read from the kingdomstagesetup row 111100. Its
            // icamproundsetup1 value is the first round and the first scene to load, and its
            // isiegewarfare value is the second round.
            string first = AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup", "istageindex", "111100", "icamproundsetup1");
            Assert.Equal(new[] { first, AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup", "istageindex", "111100", "isiegewarfare") },
                BattleUI.My.RoundIndexList);
            Assert.Equal(first, Application.loadedLevelName);
            TestGame.Run("frames 1400");   // 1라운드(11110003)를 지나 보스 라운드
            Assert.Equal("11510002", Application.loadedLevelName);
            BossChar bossChar = TestGame.Find(boss).GetComponent<BossChar>();
            Assert.Equal("Boss", bossChar.tag);
            // Up to this point in the boss round, nothing has been recorded for 111100.
            Assert.False(user.stageClears.ContainsKey(111100));
            // 보스의 막대와 대미지 숫자(적의 것은 흰색)가 그 체력을 따르고, 깎인 체력(iskillhpuse 50)이 스킬을 부른다
            string bar = "GameScene/UI Root/BattleUI/bossGageBar/BossGageBarFrame/";
            // The bar's maximum shows 20000. After an enemy damage number appears, the bar's curHp
            // text must equal the boss's actual HP.
            Assert.Equal("20000", TestGame.Label(bar + "maxHp"));
            RunUntil(() => Shown("DamageLabel", l => l.color == Color.white && int.TryParse(l.text, out int damage) && damage > 0));
            Assert.Equal(bossChar.getCurHp().ToString(), TestGame.Label(bar + "curHp"));
            TestGame.Run("wait 4");   // 스킬 사이의 대기(idelaytime 3초)는 실제 시간이다
            RunUntil(() => Shown("PublicLabel", l => l.text == "용의 숨결: 넓은 범위를 불태운다."));
            // RunUntil does not fail on timeout, so the skill notice is asserted once more here.
            Assert.True(Shown("PublicLabel", l => l.text == "용의 숨결: 넓은 범위를 불태운다."));
            TestGame.Run("frames 2000");   // 보스 라운드의 100초 남짓: 타이머보다 한참 앞
            // Win: HP at or below 0, the boss object inactive, the clear counted once, and
            // Clan_Label18 visible on the victory panel.
            Assert.True(bossChar.getCurHp() <= 0);
            Assert.False(bossChar.gameObject.activeSelf);
            Assert.Equal(1, user.stageClears[111100]);
            Assert.True(TestGame.Find(result + "Victory/ResourcesLabel/Clan_Label18").activeInHierarchy);

            // Second user with level 20 but default stats. After 4900 frames it is still in the
            // boss round and Defeat shows. The boss is hurt but alive (HP 1 to 19999 of 20000),
            // and no clear is recorded.
            user = TestGame.Join("raid3", u => u.heroes[0].level = 20);
            TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Boss OnClick", "frames 100");
            TestGame.Run(raid);
            TestGame.Run("frames 4900");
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

    // 레이드 방: 빈 자리(CharIcon2)를 누르면 초대 창에 리더 말고 다른 영웅이 한 줄; 초대하면 그 영웅이 방의 2번 자리에 서고
    // 아이콘과 이름이 붙는다. 방의 자리(Collider/Char2)를 다시 누르면 그 줄은 취소 버튼이고, 취소하면 자리가 빈다.
    [Fact]
    public void RaidRoomInvitesTheOtherHeroIntoThePartyAndCancelsIt()
    {
        // Clearing 111103 gives the user a second hero, the one the invite list shows as Rookie.
        TestGame.Join("raid4", u => TestGame.Clear("111103"));
        const string room = "Raid Room/UI Root/RaidRoom_UI/", row = room + "Invite_Popup/Scroll View/Grid/Clan_Person0/";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Boss OnClick", "frames 100", "send RaidMap/Collider/1 OnClick", "frames 100",
            "send " + room + "CharInfoIcon1100/CharIcon2/Icon/Raid_Label01 OnClick", "frames 5");
        Assert.True(TestGame.Find(room + "Invite_Popup").activeSelf);
        Assert.Equal("Rookie", TestGame.Label(row + "ID"));
        // Inviting closes the popup and puts the hero in slot 2. The slot gets the ID label and
        // the 17090201 icon, and a 13021004 object appears under StartPos/My/2.
        TestGame.Run("send " + row + "Button/InviteButton OnClick", "frames 10");
        Assert.False(TestGame.Find(room + "Invite_Popup").activeSelf);
        Assert.Equal("Rookie", TestGame.Label(room + "CharInfoIcon1100/CharIcon2/ID_Label"));
        Assert.Equal("17090201", TestGame.Find(room + "CharInfoIcon1100/CharIcon2/Icon/Char").GetComponent<UISprite>().spriteName);
        Assert.NotNull(TestGame.Find("Raid Room/BattlePos/StartPos/My/2/Char/13021004"));
        // Pressing the room's Char2 collider reopens the same row, now with InviteButton hidden
        // and CancelButton in its place.
        TestGame.Run("send Raid Room/Collider/Char2 OnClick");
        Assert.False(TestGame.Find(row + "Button/InviteButton").activeSelf);
        TestGame.Run("send " + row + "Button/CancelButton OnClick", "frames 10");
        // After cancelling, the empty-slot label is active again and Find gives null for the
        // hero's object at StartPos/My/2.
        Assert.True(TestGame.Find(room + "CharInfoIcon1100/CharIcon2/Icon/Raid_Label01").activeSelf);
        Assert.Null(TestGame.Find("Raid Room/BattlePos/StartPos/My/2/Char/13021004"));
    }

    // 서버에 있는 다른 사용자의 골드 (그 사용자의 키가 토큰이다)
    static int GoldOf(string key)
    {
        // The server handler is called with the other user's key as the token. The JSON text in
        // Value is parsed by JsonParser, and its gold field is cast to int.
        string info = GameServer.Server.Handle(key, "user/info/", new Dictionary<string, string>()).Value;
        return (int)JsonParser.jsonReader(info)["gold"];
    }

    // 상대는 Guard(방어 덱에 영웅과 성 무기 둘: 045 마법탑, 046 투석기): 새 서버의 다른 사용자는 그 하나다. 성 무기는 적 진영 뒤에 서서 쏘고 맞으며,
    // 곁에 선 영웅에게 마법탑의 버프(91001, 시트의 대상 2: My)가 그 주기(10.4초)마다 걸린다.
    [Fact]
    public void PlunderFightsTheRivalsHeroAndTowersToAVictoryThatTheServerRecords()
    {
        GameServer.User user = TestGame.Join("plunder3", u => { u.heroes[0].level = 20; u.heroes[0].stat = new[] { 30, 30, 30, 30 }; });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Plunder OnClick");
        RunUntil(() => !string.IsNullOrEmpty(TestGame.Label(Rival + "RankLabel")));
        // The rival's key and nickname come from the client's Pillage.DicPlunderMatchUser. The
        // rival's gold is read from the server before the fight so that the share can be checked
        // afterwards.
        string rival = Pillage.DicPlunderMatchUser["key"].ToString();
        Assert.Equal(Pillage.DicPlunderMatchUser["nickname"].ToString(), TestGame.Label(Rival + "NickLabel"));
        int gold = user.res["gold"], honor = user.res["honor"], rivalGold = GoldOf(rival);
        TestGame.Run("send SK_Plunder_AA/UI Root/PlunderInfo/Plunder OnClick", "frames 20");
        // One of the 5 default tickets is spent, and the battle map is the territory sheet's
        // ibattlemapindex for level 1.
        Assert.Equal(4, user.res["plunderTicket"]);
        Assert.Equal(AutoXmlParser.Instance.getAttributeFind("territory", "ilevel", "1", "ibattlemapindex"), Application.loadedLevelName);
        const string pads = "BattleMapRoot/BattlePos/WeaponPos/WP/";
        // The two towers are found on the WeaponPos pads and the hero is the single unit tagged
        // My. The guard is the single remaining unit that is neither, and Single throws if there
        // is more than one.
        CharBattle[] towers = { TestGame.Find(pads + "045/castleweapon45").GetComponent<CharBattle>(), TestGame.Find(pads + "046/castleweapon46").GetComponent<CharBattle>() };
        CharBattle hero = SevenBehaviourScript.sevenScriptList.OfType<CharBattle>().Single(c => c.tag == "My");
        CharBattle guard = SevenBehaviourScript.sevenScriptList.OfType<CharBattle>().Single(c => c != hero && !towers.Contains(c));
        bool buffed = false, shot = false;
        // Runs up to 150 steps of 20 frames and stops once no tower is tagged Enumy. After the
        // guard's tag turns Untagged, any HP the hero loses in a step counts as tower fire. buffed
        // records whether a buff key starting with 91001_ was ever on the hero.
        for (int i = 0; i < 150 && towers.Any(t => t.tag == "Enumy"); i++)
        {
            int hp = hero.getCurHp();
            bool towersOnly = guard.tag == "Untagged";
            TestGame.Run("frames 20");
            shot |= towersOnly && hero.getCurHp() < hp;   // 남은 것이 성 무기뿐일 때 영웅이 맞는다
            buffed |= hero.buffKeyList.Any(k => k.StartsWith("91001_"));
        }
        Assert.True(shot);
        Assert.True(buffed);
        TestGame.Run("frames 200");
        Assert.True(TestGame.Find("GameScene/UI Root/BattleUI/BattleResult5100/PillageVictory").activeInHierarchy);
        // Integer division: a rival holding 5000 gold yields 500. Honor rises by 20 and
        // plunderCount becomes 1.
        Assert.Equal(gold + rivalGold / 10, user.res["gold"]);   // 상대 골드의 10%
        Assert.Equal(honor + 20, user.res["honor"]);
        Assert.Equal(1, user.plunderCount);
    }
}
