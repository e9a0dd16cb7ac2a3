/*
 * Tests the kingdom screen, the castle's build and level-up buttons, the event gacha box and the
 * gold mine by driving the game's UI objects through TestGame.Run commands. The commands used here
 * are "send path method" and "frames n". Each test first calls TestGame.Join with an account id
 * and a setup lambda for that account's user. It then presses buttons by hierarchy path and checks
 * label text, active flags, and the user data on the client (CLogicClients, UserData). Press adds
 * real waiting time so an HTTP reply can reach the main loop before the next assert.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using REST;
using UnityEngine;
using Xunit;

// 영지 화면·성(영지/건물 레벨업)·금광: 로그인해서 플레이어의 버튼으로 서버 스탠드인까지 간다.
public class KingdomTests
{
    /// <summary>
    /// Path of the shared text popup; tests read its /Label child for the message and press its
    /// TextPopupButton children to close or confirm it.
    /// </summary>
    const string Popup = "GameScene/UI Root/PopUpUI/TextPopup21000";
    /// <summary>
    /// Castle paths start at "Castle UI Root" rather than "GameScene", so they are found under a
    /// separate root object.
    /// </summary>
    const string Castle = "Castle UI Root/Castle/";
    /// <summary>
    /// The first production line of the gold mine; the second line is "Production Mine_AA_2", added
    /// in the last test.
    /// </summary>
    const string Line = "GoldMine/Production Mine_AA_1/";
    const string Menu = "GameScene/UI Root/MainUI/Sprite/temp/";

    // 버튼을 누르고 서버의 HTTP 응답이 메인 루프에 올 때까지 프레임을 돌린다.
    static void Press(string path)
    {
        // Only the click is sent here; the loop below supplies the waiting.
        TestGame.Run("send " + path + " OnClick");
        // Six rounds give about 600 ms of wall-clock time and 12 frames; a reply slower than that
        // is not yet applied when the caller's next assert runs.
        for (int i = 0; i < 6; i++)
        {
            // The sleep is what lets the network reply arrive, because running frames alone takes
            // almost no real time.
            Thread.Sleep(100);
            TestGame.Run("frames 2");
        }
    }

    [Fact]
    public void KingdomScreenShowsTheServersResources()
    {
        // The lambda sets gold, diamond and fame rating on the account; the fame-point and
        // plunder-ticket values checked below are not set here, so they are the account's starting
        // values.
        TestGame.Join("kingdom3", u => { u.res["gold"] = 12345; u.res["diamond"] = 0; u.fameRatings = 77; });
        string res = "GameScene/UI Root/MainUI/Sprite/ResourceTap/";
        // 12345 is shown with a thousands separator, so the label reads "12,345", while zero is
        // shown as "0".
        Assert.Equal("12,345", TestGame.Label(res + "gold"));
        Assert.Equal("1,000", TestGame.Label(res + "famePoind"));
        Assert.Equal("0", TestGame.Label(res + "diamond"));
        Assert.Equal("5", TestGame.Label(res + "plunderTicket"));
        Assert.Equal("77", TestGame.Label("GameScene/UI Root/MainUI/Sprite/User_Info/Anchor_TopLeft/UserInfo/Fame"));

        // VIP 바(SK_Bar)와 그 뒤로 가기
        TestGame.Run("send " + Menu + "Button_VIP OnClick", "frames 60");
        // The VIP panel is opened with a plain Run, not Press, so this check comes after 60 frames
        // with no sleep.
        Assert.True(TestGame.Find("GameScene/UI Root/BrisaDex/SlavelyUI").activeSelf);
        // Closing takes 100 frames, after which the VIP panel is inactive and the main UI is
        // active again.
        TestGame.Run("send GameScene/UI Root/BrisaDex/SlavelyUI/BackButton OnClick", "frames 100");
        Assert.False(TestGame.Find("GameScene/UI Root/BrisaDex/SlavelyUI").activeSelf);
        Assert.True(TestGame.Find("GameScene/UI Root/MainUI").activeSelf);
    }

    // 있고 보이는가 (아직 만들어지지 않은 창은 없다)
    static bool Shown(string path)
    {
        // Find returns null for a window that has not been created, and the null check turns that
        // into false.
        GameObject go = TestGame.Find(path);
        // activeInHierarchy is false when a parent is hidden, so a card under a closed popup does
        // not count as shown.
        return go != null && go.activeInHierarchy;
    }

    [Fact]
    public void EventGachaBoxShowsWhatTheServerDrewAndItsMailGivesIt()
    {
        // The empty lambda keeps the default account, which starts with the event gacha button
        // visible.
        TestGame.Join("kingdom7", u => { });
        Assert.True(TestGame.Find(Menu + "Button_EventGacha").activeSelf);
        Press(Menu + "Button_EventGacha");
        string box = "GameScene/UI Root/MainUI/GachaBox/";
        Assert.True(TestGame.Find(box + "Item/1").activeSelf);   // 시트의 상자 종류 1
        TestGame.Run("frames 80");

        // 상자가 보여 준 것: 자원(RewardType 4~8)이면 그 카드 "골드 x1000", 아이템·추종자면 그 카드
        string card = "GameScene/UI Root/BrisaDex/EventGachaPopup/", pop = "GameScene/UI Root/PopUpUI/";
        // cards, icons and res are parallel arrays: index k in one must match index k in the
        // others, or the mail icon and resource checks compare the wrong entries.
        string[] cards = { "DiaCard", "GoldCard", "HonorCard", "TicketCard", "PotionCard" };
        string[] icons = { "Icon_Dia", "Icon_Gold", "Icon_HonorPoint", "Icon_PlunderPoint", "Icon_Stamina" };
        ResourcesName[] res = { ResourcesName.diamond, ResourcesName.gold, ResourcesName.famePoind, ResourcesName.plunderTicket, ResourcesName.staminaPosition };
        // k is the index of the first card that is shown, or -1 when no resource card appeared.
        int k = Array.FindIndex(cards, c => Shown(card + c));
        // item is the item popup's icon sprite name when the draw was an item, and null otherwise.
        string item = Shown(pop + "Item_Popup") ? TestGame.Find(pop + "Item_Popup/Icon/ItemIcon_A").GetComponent<UISprite>().spriteName : null;
        // At least one of three outcomes must hold: a resource card, an item popup, or a follower
        // popup. In the follower case k is -1 and item is null.
        Assert.True(k >= 0 || item != null || Shown(pop + "Fallower_Popup_Cha"));
        // Pressing Filter2 closes the whole box and raises the popup saying the reward went to the
        // mailbox.
        TestGame.Run("send " + box + "Filter2 OnClick");
        Assert.False(TestGame.Find(box).activeSelf);
        Assert.Equal("우편함으로 보상이 지급되었습니다.", TestGame.Label(Popup + "/Label"));

        // 우편함의 줄은 상자가 보여 준 것이고, 받으면 그것을 준다
        TestGame.Run("send " + Popup + "/TextPopupButton3 OnClick");
        // Press is used because opening the mailbox waits for a server reply; row 0 is the first
        // entry of the grid.
        Press(Menu + "Button_Mail");
        string row = "GameScene/UI Root/SI_UI/MailBox/Popup/Scroll View/Grid/0";
        Assert.Equal("이벤트 가챠", TestGame.Label(row + "/TextLabel"));
        string icon = TestGame.Find(row + "/Icon").GetComponent<UISprite>().spriteName;
        if (k >= 0)
        {
            Assert.Equal(icons[k], icon);
            // The card title must end with the row's count text, so a title ending in "x1000"
            // needs a count label of "x1000".
            Assert.EndsWith(TestGame.Label(row + "/CntLabel"), TestGame.Label(card + cards[k] + "/Charg_1/Title"));
        }
        else if (item != null)
            Assert.Equal(item, icon);
        // Substring(1) drops the leading character, so "x1000" gives 1000; item and follower rows
        // are counted as 1.
        int count = k >= 0 ? int.Parse(TestGame.Label(row + "/CntLabel").Substring(1)) : 1;
        // For items and followers the test sums both collections, so either kind of reward raises
        // the total by one.
        Func<int> has = () => k >= 0 ? UserData.userInfo.resourcesGet(res[k]) : UserData.userInfo.hasItem.Count + UserData.userInfo.hasMonster.Count;
        // The value is read before the touch, so the assert below measures only what this one
        // claim added.
        int before = has();
        TestGame.Run("send " + row + " OnTouch", "frames 20");
        Assert.Equal("아이템을 수령하였습니다.", TestGame.Label(Popup + "/Label"));
        Assert.Equal(before + count, has());

        // 받은 이벤트 상자는 영지에 다시 와도 나오지 않는다
        TestGame.Run("send " + Popup + "/TextPopupButton3 OnClick", "send GameScene/UI Root/SI_UI/MailBox/Close OnClick",
            "send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonA OnClick", "frames 40", "send " + Castle + "Button_Back OnClick", "frames 100");
        // Visiting the castle and going back reloads the main UI, which is where the event gacha
        // button's visibility is checked again.
        Assert.True(TestGame.Find("GameScene/UI Root/MainUI").activeSelf);
        Assert.False(TestGame.Find(Menu + "Button_EventGacha").activeSelf);
    }

    [Fact]
    public void CastleBuildsWithBuildPointsUntilTheCapAndRefusesWithoutThem()
    {
        // The default account starts with territory level 1; ButtonA opens the castle screen.
        TestGame.Join("kingdom4", u => { });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonA OnClick", "frames 40");
        // The castle starts with four build points.
        Assert.Equal("x4", TestGame.Label(Castle + "BuildPoint/PointLabel"));
        // 1레벨 영지의 다음 행(99010002): 명성 조건 5, 약탈 0회; 광산 2레벨 건설 포인트 2
        Assert.Equal("5", TestGame.Label(Castle + "Info/ResourceTab/Honor/Label"));
        Assert.Equal("0회", TestGame.Label(Castle + "Info/ResourceTab/Plunder/Label"));
        Assert.Equal("2", TestGame.Label(Castle + "Tap_D/CostLabel"));

        // The two builds together spend all four points: Tap_D costs 2, so Tap_A also cost 2 (4 -
        // 2 - 2 = 0).
        Press(Castle + "Tap_A/Tap_A_Button_ON");
        Assert.Equal("Lv2/2", TestGame.Label(Castle + "Tap_A/LVLabel"));
        // At its cap the Tap_A build button is hidden, so it cannot be pressed again.
        Assert.False(TestGame.Find(Castle + "Tap_A/Tap_A_Button_ON").activeSelf);
        Press(Castle + "Tap_D/Tap_D_Button_ON");
        Assert.Equal("x0", TestGame.Label(Castle + "BuildPoint/PointLabel"));
        Assert.Equal(2, CLogicClients.Instance.userinfo.lv["mineLevel"]);

        // With zero points left, the Tap_B build is refused; the label and the client's
        // castleGateLevel both stay at 1.
        Press(Castle + "Tap_B/Tap_B_Button_ON");
        Assert.Equal("건설 포인트가 부족합니다.", TestGame.Label(Popup + "/Label"));
        Assert.Equal("Lv1/2", TestGame.Label(Castle + "Tap_B/LVLabel"));
        Assert.Equal(1, CLogicClients.Instance.userinfo.lv["castleGateLevel"]);

        Press(Castle + "Bar_Back/Button_Repair");
        Assert.Contains("MAX", TestGame.Label(Popup + "/Label"));
        // Asking for a territory level-up at this stage is refused, and the client's
        // territoryLevel stays 1.
        Press(Castle + "Info/Button_Up_ON");
        Assert.Equal("영지레벨업이 가능한 진행단계가 아닙니다.", TestGame.Label(Popup + "/Label"));
        Assert.Equal(1, CLogicClients.Instance.userinfo.territoryLevel);
    }

    [Fact]
    public void AWonPlunderLevelsTheTerritoryUpByQuickBuildAndTheNextLevelAsksMoreFame()
    {
        // 영지 튜토리얼의 3레벨; 약탈(잡 12)을 이길 만한 영웅
        TestGame.Join("kingdom5", u => { u.territoryLevel = 3; u.heroes[0].level = 20; u.heroes[0].stat = new[] { 30, 30, 30, 30 }; });
        // The plunder battle is given 13000 frames to finish. ResultTouch is then called twice,
        // 200 frames apart, to get through the victory screens.
        TestGame.Run("send " + Menu + "Button_Plunder OnClick", "frames 300", "send SK_Plunder_AA/UI Root/PlunderInfo/Plunder OnClick", "frames 13000");
        TestGame.ResultTouch("PillageVictory");
        TestGame.Run("frames 200");
        TestGame.ResultTouch("PillageVictory");
        TestGame.Run("frames 100", "send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonA OnClick", "frames 40");
        // The stored territoryLevel 3 is shown as "LV1 영지", and 4 later as "LV2 영지", so in these
        // cases the title is the stored level minus 2.
        Assert.Equal("LV1 영지", TestGame.Label("Castle UI Root/Title/Label"));
        // After the one won plunder, the castle shows fame 20 and a plunder count of 1.
        Assert.Equal("20", TestGame.Label(Castle + "Info/ResourceTab/Honor/Label"));
        Assert.Equal("1회", TestGame.Label(Castle + "Info/ResourceTab/Plunder/Label"));

        // Gold is read from the client before the press, so the check below measures only the
        // level-up's cost of 1500.
        int gold = CLogicClients.Instance.userinfo.res["gold"];
        Press(Castle + "Info/Button_Up_ON");
        Assert.Equal(gold - 1500, CLogicClients.Instance.userinfo.res["gold"]);
        // Once the level-up starts, the Info panel closes and the complete button stays hidden;
        // only the quick-build option, priced at 20 diamonds, is offered.
        Assert.False(TestGame.Find(Castle + "Info").activeSelf);
        Assert.False(TestGame.Find(Castle + "Castle_InfoFrame/Button_Complite").activeSelf);
        Assert.Equal("20", TestGame.Label(Castle + "Castle_InfoFrame/QuickBuildDia/DLabel"));
        Press(Castle + "Castle_InfoFrame/QuickBuildDia");
        TestGame.Run("frames 60");
        // After the quick build the territory level is 4 and the client holds 30 diamonds.
        Assert.Equal(4, CLogicClients.Instance.userinfo.territoryLevel);
        Assert.Equal(30, CLogicClients.Instance.userinfo.res["diamond"]);
        Assert.Equal("LV2 영지", TestGame.Label("Castle UI Root/Title/Label"));

        // 5레벨은 명성 40: 성의 팝업
        Press(Castle + "Info/Button_Up_ON");
        Assert.Contains("명성도 조건", TestGame.Label(Popup + "/Label"));
        // The refused request starts no upgrade, so territoryUpgradeTime stays null.
        Assert.Null(CLogicClients.Instance.userinfo.territoryUpgradeTime);
    }

    [Fact]
    public void GoldMineGathersWhatTheDefaultMinerDugAndExtendsTheStorage()
    {
        // The setup lambda ignores the user and instead posts the default-miner route through the
        // client's simulate.
        TestGame.Join("kingdom6", u => CLogicClients.Instance.simulate("user/mine/follower/default/", HTTPMethod.POST, null));   // 금광 튜토리얼이 부르는 것
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonB OnClick", "frames 40");
        // A fresh line shows an empty 2000 storage and one of five miner slots filled.
        Assert.Equal("0/2000", TestGame.Label(Line + "GoldGuage/Label"));
        Assert.Equal("1/5", TestGame.Label(Line + "MinerGuage/Label"));

        // 집을 눌러 광부 팝업: 1라인의 기본 광부(두더지)를 빼고 다시 둔다
        string popup = "GameScene/UI Root/BrisaDex/GoldMineUI/GoldMinePopup/";
        TestGame.Run("send " + Line + "House OnClick");
        Assert.Equal("Follower_04", TestGame.Find(popup + "PopupBottom/BottomItemSlot1/None_FllowerA").GetComponent<UISprite>().spriteName);
        // Pressing the filled slot removes the miner, which leaves an empty string in
        // followers[0].
        Press(popup + "PopupBottom/BottomItemSlot1");
        Assert.Equal("", CLogicClients.Instance.userinfo.mines[0].followers[0]);
        // Picking the first list slot and pressing the bottom slot again puts a miner back into
        // followers[0].
        TestGame.Run("send " + popup + "Scroll View/Scroll ItemParent/itemRow1/itemSlot1 OnClick");
        Press(popup + "PopupBottom/BottomItemSlot1");
        TestGame.Run("send " + popup + "BackButton OnClick");
        Assert.NotEqual("", CLogicClients.Instance.userinfo.mines[0].followers[0]);

        // Gathering right away has nothing to collect, and a toast is shown instead.
        Press(Line + "Cart");
        Assert.True(TestGame.Find("GameScene/UI Root/BrisaDex/GoldMineUI/Toast").activeSelf);

        // 10분 전에 둔 것으로: 두더지는 분당 5골드, 캔 만큼 코인이 날고 "+50"이 떠올랐다 사라진다
        CLogicClients.Instance.userinfo.mines[0].gatherTime -= 10 * 60000;
        // The gold label in the gold-mine UI's resource tab reads 5,050, which is 50 more than the
        // 5,000 shown before this gather.
        Press(Line + "Cart");
        Assert.Equal("+50", TestGame.Label(Line + "GoldGuage/GoldFontEffect"));
        Assert.True(TestGame.Find(Line + "GoldGuage/GoldFontEffect").activeSelf);
        Assert.True(TestGame.Find(Line + "Coin03").activeSelf);
        Assert.Equal("5,050", TestGame.Label("GameScene/UI Root/BrisaDex/ResourceTap/ResourceTap/Gold/GLabel"));
        // After 120 frames the "+50" effect is hidden and the last coin is inactive again.
        TestGame.Run("frames 120");
        Assert.False(TestGame.Find(Line + "GoldGuage/GoldFontEffect").activeSelf);
        Assert.False(TestGame.Find(Line + "Coin50").activeSelf);

        // Confirming the storage extension doubles the storage to 4000 and drops gold from 5,050
        // to 4,050, so the extension cost 1000.
        Press(Line + "Cart/Extention");
        Press(Popup + "/TextPopupButton1");
        TestGame.Run("frames 50");
        Assert.Equal("0/4000", TestGame.Label(Line + "GoldGuage/Label"));
        Assert.Equal("4,050", TestGame.Label("GameScene/UI Root/BrisaDex/ResourceTap/ResourceTap/Gold/GLabel"));

        // Gold is set to 100 on the client only. The refusal leaves storageLevel at 2, the level
        // reached by the first extension.
        CLogicClients.Instance.userinfo.res["gold"] = 100;
        Press(Line + "Cart/Extention");
        Press(Popup + "/TextPopupButton1");
        Assert.Equal("저장고 확장에 필요한 골드가 부족합니다.", TestGame.Label(Popup + "/Label"));
        Assert.Equal(2, CLogicClients.Instance.userinfo.mines[0].storageLevel);
    }

    [Fact]
    public void GoldMineAddsALineForItsGoldWhereTheMinerGathers()
    {
        // Gold is set to 4000 so that exactly one new line, at 2000, is affordable.
        TestGame.Join("kingdom8", u => { u.res["gold"] = 4000; CLogicClients.Instance.simulate("user/mine/follower/default/", HTTPMethod.POST, null); });
        string popup = "GameScene/UI Root/BrisaDex/GoldMineUI/GoldMinePopup/", line2 = "GoldMine/Production Mine_AA_2/";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonB OnClick", "frames 40", "send GoldMine/Addition OnClick");
        Assert.Equal("2000에 확장하시겠습니까?", TestGame.Label(Popup + "/Label"));
        Press(Popup + "/TextPopupButton1");
        TestGame.Run("frames 100");
        // 4000 - 2000 leaves 2000 gold, and the new line starts with an empty 2000 storage.
        Assert.Equal(2000, CLogicClients.Instance.userinfo.res["gold"]);
        Assert.Equal("0/2000", TestGame.Label(line2 + "GoldGuage/Label"));

        // 두더지를 1라인에서 빼서 새 라인의 첫 자리에 둔다
        TestGame.Run("send " + Line + "House OnClick");
        Press(popup + "PopupBottom/BottomItemSlot1");
        TestGame.Run("send " + popup + "BackButton OnClick", "send " + line2 + "House OnClick", "send " + popup + "Scroll View/Scroll ItemParent/itemRow1/itemSlot1 OnClick");
        Press(popup + "PopupBottom/BottomItemSlot1");
        TestGame.Run("send " + popup + "BackButton OnClick", "frames 20");
        Assert.Equal("1/5", TestGame.Label(line2 + "MinerGuage/Label"));
        // 1라인의 빈 자리를 눌러도 2라인의 광부는 그대로
        TestGame.Run("send " + Line + "House OnClick");
        Press(popup + "PopupBottom/BottomItemSlot1");
        TestGame.Run("send " + popup + "BackButton OnClick", "frames 20");
        Assert.Equal("1/5", TestGame.Label(line2 + "MinerGuage/Label"));
        CLogicClients.Instance.userinfo.mines[1].gatherTime -= 10 * 60000;
        Press(line2 + "Cart");
        Assert.Equal("+50", TestGame.Label(line2 + "GoldGuage/GoldFontEffect"));

        // 세 번째 라인은 3000: 골드가 모자라다
        TestGame.Run("send GameScene/UI Root/BrisaDex/GoldMineUI/BackButton OnClick", "frames 100", "send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonB OnClick", "frames 40",
            "send GoldMine/Addition OnClick", "send " + Popup + "/TextPopupButton1 OnClick");
        // The third line is refused with 2000 gold left, and the client still has two mines.
        Assert.Equal("금액이 부족합니다.", TestGame.Label(Popup + "/Label"));
        Assert.Equal(2, CLogicClients.Instance.userinfo.mines.Count);
    }
}
