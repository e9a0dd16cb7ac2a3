using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
    static string Label(string path)
    {
        GameObject go = TestGame.Find(path);
        return go == null ? null : go.GetComponent<UILabel>().text;
    }

    const string Popup = "GameScene/UI Root/PopUpUI/TextPopup21000/Label";
    const string Select = "GameScene/UI Root/StageSelectMapUI/StageSelect";

    [Fact]
    public void WorldMapButtonOpensAnOpenDominionAndRefusesLockedOnes()
    {
        BattleTests.Join("map1", u => { });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100",
            "send WorldMap Root/SK_WM_ALL/WM_001/Collider/2 OnClick");
        Assert.Equal("이전 지역을 클리어해야 진행이 가능합니다.", Label(Popup));
        Assert.False(TestGame.Find(Select).activeSelf);
        TestGame.Run("send WorldMap Root/SK_WM_ALL/WM_001/Collider/1 OnClick");
        Assert.True(TestGame.Find(Select).activeSelf);
        Assert.NotNull(TestGame.Find(Select + "/Stage_Scroll/Scroll View/Button_Story111101"));
        TestGame.Run("send GameScene/UI Root/StageSelectMapUI/right OnClick", "frames 40", "send WorldMap Root/SK_WM_ALL/WM_002/Collider/1 OnClick");
        Assert.Equal("업데이트 예정중 입니다.", Label(Popup));
    }

    const string Deck = "GameScene/UI Root/BrisaDex/DefenseDeckUI";

    [Fact]
    public void DefenceDeckPlacesAHeroAndKeepsOnlyTheSavedTowers()
    {
        GameServer.User user = BattleTests.Join("deck1", u => { u.territoryLevel = 2; u.deck[40] = 99090001; });
        string open = "send GameScene/UI Root/MainUI/Sprite/temp/Button_Defence OnClick", back = "send " + Deck + "/BackButton OnClick";
        TestGame.Run(open, "frames 100", "send " + Deck + "/HeroIcon/Hero1 OnClick", "send Territory/Arrangement/Arrangement/Pos/My/3/003 OnClick",
            back, "frames 100", open, "frames 100", back, "frames 100");
        int hero = UserData.userInfo.charList[0].CharIndex;
        Assert.Equal(new[] { hero, hero, hero, hero }, user.deck.Skip(8).Take(4));
        Assert.NotNull(TestGame.Find("Territory/Arrangement/SelectBox/Weapon/041/Tower_Obj"));
        Assert.Equal(99090001, user.deck[40]);
        Assert.All(user.deck.Skip(41), x => Assert.Equal(-1, x));
    }

    [Fact]
    public void DefenceDeckBuildsATowerFromItsPopupOnAChosenPad()
    {
        GameServer.User user = BattleTests.Join("deck2", u => u.territoryLevel = 2);
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Defence OnClick", "frames 100",
            "send Territory/Arrangement/SelectBox/Weapon/045 OnClick", "send Territory/Arrangement/SelectBox/Weapon/045/BuildIcon(Clone)/Button OnClick");
        Assert.True(TestGame.Find(Deck + "/Tower_Popup").activeSelf);
        TestGame.Run("send " + Deck + "/Tower_Popup/Tower_Icon/Tower_Icon2 OnClick", "send " + Deck + "/Tower_Popup/BuildButton OnClick",
            "send " + Deck + "/BuildConfirmButton OnClick", "frames 40");
        Assert.Equal(99090002, user.deck[44]);
        Assert.Equal("3/8", Label(Deck + "/CostFrame/CostText"));
    }
}
