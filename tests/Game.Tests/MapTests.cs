/*
 * Tests the world map's dominion buttons, the defence deck's hero and tower placement, and the
 * mission clear count and reward. Here Join returns the GameServer.User, so the tests check the
 * server-side account (deck, gold, clears, rewards) next to the UI and client data. The deck tests
 * rely on a fixed mapping between deck indices and pads: tower pad 041 is deck[40] and 045 is
 * deck[44], and hero pad 3 fills deck[8] to deck[11].
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
    /// <summary>
    /// Unlike the other files, Popup here is already the label's path, so it is passed straight to
    /// Label.
    /// </summary>
    const string Popup = "GameScene/UI Root/PopUpUI/TextPopup21000/Label";
    const string Select = "GameScene/UI Root/StageSelectMapUI/StageSelect";

    [Fact]
    public void WorldMapButtonOpensAnOpenDominionAndRefusesLockedOnes()
    {
        TestGame.Join("map1", u => { });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100",
            "send WorldMap Root/SK_WM_ALL/WM_001/Collider/2 OnClick");
        // Collider 2 of the first dominion is locked: the popup explains why and the stage select
        // stays hidden.
        Assert.Equal("이전 지역을 클리어해야 진행이 가능합니다.", TestGame.Label(Popup));
        Assert.False(TestGame.Find(Select).activeSelf);
        TestGame.Run("send WorldMap Root/SK_WM_ALL/WM_001/Collider/1 OnClick");
        Assert.True(TestGame.Find(Select).activeSelf);
        Assert.NotNull(TestGame.Find(Select + "/Stage_Scroll/Scroll View/Button_Story111101"));
        // Moving right and opening the second dominion's first area gives the "update planned"
        // message instead of a stage list.
        TestGame.Run("send GameScene/UI Root/StageSelectMapUI/right OnClick", "frames 40", "send WorldMap Root/SK_WM_ALL/WM_002/Collider/1 OnClick");
        Assert.Equal("업데이트 예정중 입니다.", TestGame.Label(Popup));
    }

    const string Deck = "GameScene/UI Root/BrisaDex/DefenseDeckUI";

    [Fact]
    public void DefenceDeckPlacesAHeroAndKeepsOnlyTheSavedTowers()
    {
        // deck[40] holds a tower before login, and the returned user lets the test read the deck
        // as the server stored it.
        GameServer.User user = TestGame.Join("deck1", u => { u.territoryLevel = 2; u.deck[40] = 99090001; });
        string open = "send GameScene/UI Root/MainUI/Sprite/temp/Button_Defence OnClick", back = "send " + Deck + "/BackButton OnClick";
        // The hero is placed on pad 3, the deck is closed (which saves it), and then reopened to
        // read what was kept.
        TestGame.Run(open, "frames 100", "send " + Deck + "/HeroIcon/Hero1 OnClick", "send Territory/Arrangement/Arrangement/Pos/My/3/003 OnClick",
            back, "frames 100", open, "frames 100");
        // 놓인 영웅을 다시 골라도 (앞의 이동, 삭제 아이콘이 지워져도) 그 자리는 남는다
        string pad = "Territory/Arrangement/Arrangement/Pos/My/3", touch = "send " + pad + "/" + TestGame.Find(pad).GetComponentInChildren<CharDeck>().name + " OnClick";
        TestGame.Run(touch, touch, back, "frames 100");
        int hero = UserData.userInfo.charList[0].CharIndex;
        // Pad 3 covers four deck entries, 8 to 11, and all four must hold the placed hero's index.
        Assert.Equal(new[] { hero, hero, hero, hero }, user.deck.Skip(8).Take(4));
        // The tower saved in deck[40] is shown on pad 041, and it is the only tower: every entry
        // from index 41 on is -1.
        Assert.NotNull(TestGame.Find("Territory/Arrangement/SelectBox/Weapon/041/Tower_Obj"));
        Assert.Equal(99090001, user.deck[40]);
        Assert.All(user.deck.Skip(41), x => Assert.Equal(-1, x));
        Assert.True(TestGame.Find("GameScene/UI Root/MainUI").activeSelf);
    }

    [Fact]
    public void DefenceDeckBuildsATowerFromItsPopupOnAChosenPad()
    {
        GameServer.User user = TestGame.Join("deck2", u => u.territoryLevel = 2);
        // Gold is read from the server account before building, so the cost check below covers
        // only this tower.
        int gold = user.res["gold"];
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Defence OnClick", "frames 100",
            "send Territory/Arrangement/SelectBox/Weapon/045 OnClick", "send Territory/Arrangement/SelectBox/Weapon/045/BuildIcon(Clone)/Button OnClick");
        Assert.True(TestGame.Find(Deck + "/Tower_Popup").activeSelf);
        TestGame.Run("send " + Deck + "/Tower_Popup/Tower_Icon/Tower_Icon2 OnClick", "send " + Deck + "/Tower_Popup/BuildButton OnClick",
            "send " + Deck + "/BuildConfirmButton OnClick", "frames 40");
        // Building on pad 045 writes the second tower's index into deck[44], and the cost display
        // reads 3/8.
        Assert.Equal(99090002, user.deck[44]);
        Assert.Equal("3/8", TestGame.Label(Deck + "/CostFrame/CostText"));
        // Gold drops by 1000 both on the server and in the client's copy, so the client is updated
        // from the reply.
        Assert.Equal(gold - 1000, user.res["gold"]);   // 투석기 igold
        Assert.Equal(gold - 1000, UserData.userInfo.resourcesGet(ResourcesName.gold));
    }

    // 화면은 로그인 때의 야전 레벨(2, COST 10)을 알고 서버는 1(COST 8): 서버가 1026 으로 거절하고 값을 받지 않는다
    [Fact]
    public void DefenceDeckTowerPastTheFieldsCostIsRefusedUnpaid()
    {
        GameServer.User user = TestGame.Join("deck3", u => { u.territoryLevel = 2; u.lv["fieldLevel"] = 2; u.deck[40] = 99090004; });
        user.lv["fieldLevel"] = 1;
        int gold = user.res["gold"];
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Defence OnClick", "frames 100",
            "send Territory/Arrangement/SelectBox/Weapon/045 OnClick", "send Territory/Arrangement/SelectBox/Weapon/045/BuildIcon(Clone)/Button OnClick",
            "send " + Deck + "/Tower_Popup/Tower_Icon/Tower_Icon4 OnClick", "send " + Deck + "/Tower_Popup/BuildButton OnClick",
            "send " + Deck + "/BuildConfirmButton OnClick", "frames 40");
        // The expected text goes through getInCodeLanguageString, so it matches in the current
        // language, and the escaped \n is part of the key.
        Assert.Equal(LanguageMgr._Instance.getInCodeLanguageString("야전레벨에 따른 최대 COST 범위를\\n 벗어난 요청입니다."), TestGame.Label(Popup));
        // The refused build leaves deck[44] at -1 and the server gold unchanged.
        Assert.Equal(-1, user.deck[44]);
        Assert.Equal(gold, user.res["gold"]);
    }

    // 511001 의 첫 승리는 끝 이야기(D_88020004)를 연다: 이야기가 끝나면 전투가 다시 켜져(BattleStage.OnEnable) 제 승리 화면이 뜨고,
    // 그 화면의 누름으로 떠난다. 다음 전투는 앞 결과 없이 시작한다.
    [Fact]
    public void AMissionsFirstClearShowsItsResultAfterItsClosingStoryAndIsCountedUpToItsReward()
    {
        GameServer.User user = TestGame.Join("mission1", u => { });
        // mission is the clear-count label of mission 511001; victory is the result panel checked
        // after each battle.
        string mission = Select + "/Stage_Scroll/Scroll View/Button_Mission511001/ClearCountLabel", victory = "GameScene/UI Root/BattleUI/BattleResult5100/Victory";
        // The same command list opens the mission tab from the main UI, and it is run once before
        // each of the three visits.
        string[] missions = { "send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100", "send WorldMap Root/SK_WM_ALL/WM_001/Collider/1 OnClick",
            "send " + Select + "/SelectTap/Mission OnClick" };
        TestGame.Run(missions);
        Assert.Equal("0/2 클리어", TestGame.Label(mission));
        // After 1600 frames the closing story object exists, and the battle UI is hidden behind
        // it.
        TestGame.Run("send " + Select + "/ButtonStart OnClick", "frames 1600");
        Assert.NotNull(TestGame.Find("D_88020004"));
        Assert.False(TestGame.Find("GameScene/UI Root/BattleUI").activeSelf);
        // Skipping the story is what lets the server record the clear and the victory panel
        // appear.
        TestGame.Run("send D_88020004/UI Root/Skip OnClick", "frames 100");
        Assert.Equal(1, user.stageClears[511001]);
        Assert.True(TestGame.Find(victory).activeInHierarchy);
        // The first clear shows 100 in the result's gold point label.
        Assert.Equal("100", TestGame.Label(victory + "/ResourcesLabel/PointG"));
        // Three result touches, with Box2 in between, leave the result and load level "11010001".
        TestGame.ResultTouch("Victory");
        TestGame.ResultTouch("Victory/Box2");
        TestGame.ResultTouch("Victory");
        TestGame.Run("frames 100");
        Assert.Equal("11010001", Application.loadedLevelName);

        TestGame.Run(missions);
        Assert.Equal("1/2 클리어", TestGame.Label(mission));
        TestGame.Run("send " + Select + "/ButtonStart OnClick", "frames 100");
        Assert.False(TestGame.Find(victory).activeInHierarchy);
        TestGame.Run("frames 1500");
        // The second battle is given 1500 more frames, which brings the clear count to 2 and shows
        // the victory panel again.
        Assert.Equal(2, user.stageClears[511001]);
        Assert.True(TestGame.Find(victory).activeInHierarchy);
        // This time the battle is left through the option menu's first button instead of the
        // result touches.
        TestGame.Run("send GameScene/UI Root/BattleUI/Option OnClick", "frames 20", "send GameScene/UI Root/Option/Popup_Option/Button/Button1 OnClick", "frames 100");
        TestGame.Run(missions);
        Assert.Equal("2/2 클리어", TestGame.Label(mission));
        // At 2/2 the start button's sprite changes to the reward sprite, and pressing it opens a
        // popup instead of starting a battle.
        Assert.Equal("World_Reword", TestGame.Find(Select + "/ButtonStart").GetComponent<UISprite>().spriteName);
        TestGame.Run("send " + Select + "/ButtonStart OnClick", "send GameScene/UI Root/PopUpUI/TextPopup21000/TextPopupButton1 OnClick", "frames 20");
        // Confirming the popup records 511001 in missionRewards and adds a piece with index
        // 99050001 on the server.
        Assert.Equal(new[] { 511001 }, user.missionRewards);
        Assert.Contains(user.pieces.Values, p => p.index == 99050001);   // ifollower2
    }
}
