using System.Linq;
using UnityEngine;
using Xunit;

// 6 영웅 제단, 7 대장간, 8 숙소: 영지에서 버튼으로 들어가 서버의 답이 화면에 나오는지.
public class HeroTests
{
    const string Altar = "GameScene/UI Root/BrisaDex/AltarUI/";
    const string Popup = "GameScene/UI Root/PopUpUI/";

    static void Kingdom(string id)
    {
        TestGame.Boot();
        TestGame.Join(id, true);
        TestGame.Run("frames 100");
    }

    static string Label(string path)
    {
        return TestGame.Find(path).GetComponent<UILabel>().text;
    }

    static string Refusal(string text)
    {
        return LanguageMgr._Instance.getInCodeLanguageString(text);
    }

    [Fact]
    public void AltarSummonsAFollowerForHonorThenRefusesWhenHonorRunsOut()
    {
        Kingdom("altar1");
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonD OnClick", "frames 120",
            "send HeroAltar/Summoner02 OnClick", "frames 60");
        Assert.Equal("1000", Label(Altar + "Summoner_B/ButtonA/FrameA/PriceLabel"));
        TestGame.Run("send " + Altar + "Summoner_B/ButtonA/HonorSummonA OnClick", "frames 300");
        Assert.Equal(0, UserData.userInfo.resourcesGet(ResourcesName.famePoind));
        Assert.Single(UserData.userInfo.hasMonster, m => m != null);
        Assert.NotEqual("", Label(Popup + "Fallower_Popup_Cha/Main/LabelSet/Name"));

        TestGame.Run("send " + Popup + "Fallower_Popup_Cha/ResultButton/Reset OnClick");
        Assert.Equal(Refusal("명성포인트가 부족합니다."), Label(Popup + "TextPopup21000/Label"));
        Assert.Single(UserData.userInfo.hasMonster, m => m != null);
    }

    [Fact]
    public void AltarCombineShowsTheSheetCostAndRefusesWithoutHonor()
    {
        Kingdom("altar2");
        string mix = Altar + "Summoner_A/AltarMixPopup/";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonD OnClick", "frames 120",
            "send HeroAltar/Summoner02 OnClick", "frames 60", "send " + Altar + "Summoner_B/ButtonA/HonorSummonA OnClick", "frames 300",
            "send " + Popup + "Fallower_Popup_Cha/ResultButton/Back OnClick", "frames 60",
            "send " + Altar + "Button_SummonerC OnClick", "frames 60", "send " + Altar + "Summoner_C/ButtonA/DiaSummonA OnClick", "frames 300",
            "send " + Popup + "Fallower_Popup_Cha/ResultButton/Back OnClick", "frames 60",
            "send " + Altar + "Button_SummonerA OnClick", "frames 60");
        Assert.Equal(20, UserData.userInfo.resourcesGet(ResourcesName.diamond));
        TestGame.Run("send " + mix + "ButtonMix OnClick");
        Assert.False(TestGame.Find(Popup + "TextPopup21000").activeInHierarchy);   // 아무것도 고르지 않으면 버튼은 잠겨 있다

        TestGame.Run("send " + mix + "Scroll View/Scroll ItemParent/itemRow1/itemSlot1 OnClick", "send " + mix + "TargetItemB OnClick",
            "send " + mix + "Scroll View/Scroll ItemParent/itemRow1/itemSlot2 OnClick");
        int grades = UserData.userInfo.hasMonster.Where(m => m != null)
            .Sum(m => int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", m.Dataindex.ToString(), "iclass")));
        Assert.Equal(AutoXmlParser.Instance.getAttributeFind("followerstrengthen", "imixclass", grades.ToString(), "imixcost"), Label(mix + "Gold/GLabel"));
        TestGame.Run("send " + mix + "ButtonMix OnClick", "frames 20");
        Assert.Equal(Refusal("명예포인트가 부족합니다."), Label(Popup + "TextPopup21000/Label"));
        Assert.Equal(2, UserData.userInfo.hasMonster.Count(m => m != null));
    }

    [Fact]
    public void ForgeMakesAWeaponForGoldAndShowsIt()
    {
        Kingdom("forge1");
        int items = UserData.userInfo.hasItem.Count(i => i != null);
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonC OnClick", "frames 120", "send Forge/Char/Forge01 OnClick", "frames 60");
        Assert.Equal("1000", Label("GameScene/UI Root/BrisaDex/ArmoryUI/Blacksmith_A/ButtonA/Gold/GLabel"));
        TestGame.Run("send GameScene/UI Root/BrisaDex/ArmoryUI/Blacksmith_A/ButtonA/NormalWeaponA OnClick", "frames 200");
        Assert.Equal(4000, UserData.userInfo.resourcesGet(ResourcesName.gold));
        Assert.Equal(items + 1, UserData.userInfo.hasItem.Count(i => i != null));
        Assert.NotEqual("", Label(Popup + "Item_Popup/LabelSet/name"));
    }

    [Fact]
    public void LodgeStatusTabShowsTheServersStatPoints()
    {
        Kingdom("lodge1");
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonE OnClick", "frames 40",
            "send GameScene/UI Root/CharRoomUI/Lodge/Lodge_Menu/MenuButton/ON_Button_B OnClick", "frames 10");
        Assert.Equal("5", Label("GameScene/UI Root/CharRoomUI/Lodge/Lodge_Menu/2_Status/Serve_Status/InvenMark/ST"));
        Assert.Equal("LV.1", Label("GameScene/UI Root/CharRoomUI/Lodge/Lodge_Menu/UserInfo/Info/LV"));
    }
}
