/*
 * Drives the running game through UI commands to check the main-menu features: the profile and
 * ranking popups, achievement rewards and mail, the limited-edition shop, charging, MQTT notices,
 * options and attendance tabs. Each test starts a fresh game with TestGame.Join, whose setup
 * callback can use Call to shape the user on the server before login. It then sends click or touch
 * commands by scene path and asserts on label text, sprite names and active flags. Popup reads the
 * shared text popup that several features report through, and Until steps frames while a server
 * reply is pending.
 */
using System.Collections.Generic;
using System.Threading;
using REST;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Menu extends the UI root with the container of the main-menu buttons, so paths read as Menu
    /// + "Button_Mail".
    /// </summary>
    const string UI = "GameScene/UI Root/";
    const string Menu = UI + "MainUI/Sprite/temp/";

    // 네트워크 응답을 기다리며 프레임을 돌린다.
    static void Until(System.Func<bool> done)
    {
        // Runs at most 250 rounds of a 20 ms sleep plus one engine frame, about five seconds, and
        // returns without asserting, so callers assert the same condition again afterwards.
        for (int i = 0; i < 250 && !done(); i++)
        {
            Thread.Sleep(20);
            Engine.Frame();
        }
    }

    static string Call(string route, string key, string value)
    {
        return CLogicClients.Instance.simulate(route, HTTPMethod.POST, new Dictionary<string, string> { { key, value } });
    }

    static string Popup()
    {
        // Through TestGame.Label this is null when the popup object or its label is missing, so a
        // comparison against expected text fails instead of throwing.
        return TestGame.Label(UI + "PopUpUI/TextPopup21000/Label");
    }

    [Fact]
    public void ProfileShowsTheLeaderboardsOfTheServer()
    {
        // 순위는 서버의 모든 사용자(다른 테스트의 사용자 포함)에서 나오므로, 목록에서의 자리와 맞춰 본다
        TestGame.Join("ranker", u => { Call("user/info/nickname/", "nickname", "ranker"); for (int i = 0; i < 6; i++) Call("user/plunder/result/", "isSuccess", "0"); });
        // Twenty frames are stepped after the click before any profile label is read.
        TestGame.Run("send " + UI + "MainUI/Sprite/User_Info OnClick", "frames 20");
        string profile = UI + "SI_UI/Popup_Profile/";
        Assert.Equal("ranker", TestGame.Label(profile + "Page1/NameBox/NickLabel"));
        Assert.Equal("120", TestGame.Label(profile + "Page1/Label/UserRankingLabel_1"));
        // Both rank strings are captured on page 1 before switching tabs, so pages 3 and 4 can be
        // checked against the same values.
        string rank = TestGame.Label(profile + "Page1/Label/UserRankingLabel_2");
        string plunderRank = TestGame.Label(profile + "Page1/Label/PlunderRankingLabel_2");

        TestGame.Run("send " + profile + "Left_Menu/Button3 OnClick");
        Transform grid = TestGame.Find(profile + "Page3/Scroll View/Grid").transform;
        List<string> names = new List<string>();
        // Nicknames are collected in grid child order, and that order gives the expected rank: if
        // "ranker" sits at index 2, the expected text is "3 위".
        foreach (Transform row in grid)
        {
            names.Add(row.FindChild("NickLabel").GetComponent<UILabel>().text);
        }
        // The list has to include a row named Guard besides the test's own user.
        Assert.Contains("Guard", names);
        Assert.Equal((names.IndexOf("ranker") + 1) + " 위", rank);
        Assert.Equal(rank, TestGame.Label(profile + "Page3/UserTap/RankLabel"));

        TestGame.Run("send " + profile + "Left_Menu/Button4 OnClick");
        // Only the suffix of the plunder rank is checked, not a position; page 4's tab must then
        // show the same string.
        Assert.EndsWith(" 위", plunderRank);
        Assert.Equal(plunderRank, TestGame.Label(profile + "Page4/UserTap/RankLabel"));
        TestGame.Run("send " + profile + "OK OnClick");
        Assert.False(TestGame.Find(profile).activeSelf);
    }

    [Fact]
    public void RankingResultShowsTheRewardsOfEachGradeFromItsSheet()
    {
        TestGame.Join("rankless", u => { });
        string profile = UI + "SI_UI/Popup_Profile/", result = profile + "Result_Popup/";
        // In one Run this opens the profile, waits 20 frames, switches to ranking page 3 and opens
        // its result popup.
        TestGame.Run("send " + UI + "MainUI/Sprite/User_Info OnClick", "frames 20", "send " + profile + "Left_Menu/Button3 OnClick", "send " + profile + "Page3/ResultButton OnClick");
        Assert.Equal(LanguageMgr._Instance.getInCodeLanguageString("나의 순위 : 없음"), TestGame.Label(result + "RankLabel"));   // 순위가 없으면 첫 계급(1위)의 보상
        // With no rank, Tap1 is the selected tab, the diamond reward reads 100 and Icon2 is
        // visible.
        Assert.True(TestGame.Find(result + "Tap1/Select").activeSelf);
        Assert.Equal("100", TestGame.Label(result + "Dia/Label"));
        Assert.True(TestGame.Find(result + "Icon2").activeSelf);

        // 4~10위: 추종자 99050006과 다이아 60; 그 카드는 바탕을 누르면 닫힌다
        TestGame.Run("send " + result + "Tap3 OnClick");
        // Selecting Tap3 clears Tap1's selection, so only one grade tab is marked at a time.
        Assert.False(TestGame.Find(result + "Tap1/Select").activeSelf);
        Assert.Equal("60", TestGame.Label(result + "Dia/Label"));
        TestGame.Run("send " + result + "Icon1 OnClick");
        // The expected name is looked up from the follower sheet with the localized sname column,
        // so the check follows the sheet data rather than a fixed string.
        Assert.Equal(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", "99050006", LanguageMgr._Instance.getSheetLanguageString("sname")),
            TestGame.Label(UI + "PopUpUI/Fallower_Popup_Cha/Main/LabelSet/Name"));
        TestGame.Run("send " + UI + "PopUpUI/Fallower_Popup_Cha/Sprite OnClick", "send " + result + "Close OnClick");
        // Clicking the card's background sprite and then Close must leave both the follower card
        // and the result popup inactive.
        Assert.False(TestGame.Find(UI + "PopUpUI/Fallower_Popup_Cha").activeSelf);
        Assert.False(TestGame.Find(result).activeSelf);

        // 약탈 순위 쪽은 plunderranking 시트
        TestGame.Run("send " + profile + "Left_Menu/Button4 OnClick", "send " + profile + "Page4/ResultButton OnClick");
        // The same Result_Popup object is reused for the plunder page, so the diamond label now
        // holds the plunderranking sheet's reward for the unranked case.
        Assert.Equal("200", TestGame.Label(result + "Dia/Label"));
    }

    [Fact]
    public void AchievementRewardArrivesInTheMailBox()
    {
        // Clearing stage 111103 on the server before login is what makes achievement row 0
        // claimable.
        TestGame.Join("medal1", u => TestGame.Clear("111103"));
        string rows = UI + "SI_UI/Achievement/Scroll View/Grid/";
        TestGame.Run("send " + Menu + "Button_Record OnClick");
        // The sprite without a trailing underscore marks a claimable reward; clicking row 1 leaves
        // it visible, while clicking row 0 hides it and raises the mail notice.
        Assert.Equal("Achievement_Reward", TestGame.Find(rows + "0/Reward").GetComponent<UISprite>().spriteName);
        Assert.Equal("Achievement_Reward_", TestGame.Find(rows + "1/Reward").GetComponent<UISprite>().spriteName);
        TestGame.Run("send " + rows + "1/Reward OnClick");
        Assert.True(TestGame.Find(rows + "1/Reward").activeSelf);
        TestGame.Run("send " + rows + "0/Reward OnClick");
        Assert.False(TestGame.Find(rows + "0/Reward").activeSelf);
        Assert.Equal("아이템이 우편함으로 발송되었습니다.", Popup());

        string mail = UI + "SI_UI/MailBox/Popup/Scroll View/Grid/";
        TestGame.Run("send " + UI + "SI_UI/Achievement/Close OnClick", "send " + Menu + "Button_Mail OnClick");
        // The mail row must show the achievement-reward title, a count of x50 and six days left.
        Assert.Equal("업적 보상", TestGame.Label(mail + "0/TextLabel"));
        Assert.Equal("x50", TestGame.Label(mail + "0/CntLabel"));
        Assert.Equal("6일 남음", TestGame.Label(mail + "0/TimeLabel"));
        TestGame.Run("send " + mail + "0 OnTouch", "frames 1");
        // Touching the row receives it; a new user has 50 diamonds (see the charge test), so 50 +
        // 50 gives the 100 checked here.
        Assert.Equal(100, UserData.userInfo.resourcesGet(ResourcesName.diamond));
        Assert.Equal("아이템을 수령하였습니다.", Popup());
        // The received row leaves the grid, and reopening the mailbox after a frame must rebuild
        // it with no children, so the mail does not come back.
        Assert.Null(TestGame.Find(mail + "0"));
        TestGame.Run("send " + UI + "SI_UI/MailBox/Close OnClick", "send " + Menu + "Button_Mail OnClick", "frames 1");
        Assert.Equal(0, TestGame.Find(mail.TrimEnd('/')).transform.childCount);
    }

    [Fact]
    public void LimitedEditionIsBoughtIntoTheMailAndRefusedWithoutDiamonds()
    {
        TestGame.Join("shopper", u =>
        {
            TestGame.Clear("111103");
            Call("user/achievement/reward/", "index", "1");
            // The mail list is fetched with a single empty field, and index 0 of the parsed array
            // supplies the key to receive.
            Call("user/mail/receive/", "m_key", JsonParser.jsonArrayReader(Call("user/mail/", "", ""))[0]["m_key"].ToString());
        });
        string popup = UI + "SI_UI/PopupLimited/";
        Assert.Equal(100, UserData.userInfo.resourcesGet(ResourcesName.diamond));
        Assert.Equal("Weapon_05", TestGame.Find(UI + "MainUI/Sprite/LimitedEdition/Limited_1/ItemSprite").GetComponent<UISprite>().spriteName);   // 첫 판매품 99020005 쌍단검
        TestGame.Run("send " + UI + "MainUI/Sprite/LimitedEdition/Limited_1 OnTouch", "send " + popup + "Button_Buy OnClick");
        Assert.Equal("아이템을 구매하시겠습니까?", Popup());
        // TextPopupButton1 confirms the purchase question.
        TestGame.Run("send " + UI + "PopUpUI/TextPopup21000/TextPopupButton1 OnClick");
        // The purchase reply arrives asynchronously, so frames are stepped until the popup text
        // changes; the price then shows as the drop from 100 diamonds to 0.
        Until(() => Popup() == "아이템이 우편함으로 발송되었습니다.");
        Assert.Equal("아이템이 우편함으로 발송되었습니다.", Popup());
        Assert.Equal(0, UserData.userInfo.resourcesGet(ResourcesName.diamond));
        TestGame.Run("send " + UI + "PopUpUI/TextPopup21000/TextPopupButton3 OnClick", "send " + Menu + "Button_Mail OnClick");
        // The bought item reaches the mail with the same Weapon_05 sprite that the shop slot
        // showed.
        Assert.Equal("Weapon_05", TestGame.Find(UI + "SI_UI/MailBox/Popup/Scroll View/Grid/0/Icon").GetComponent<UISprite>().spriteName);

        TestGame.Run("send " + UI + "MainUI/Sprite/LimitedEdition/Limited_2 OnTouch", "send " + popup + "Button_Buy OnClick");
        // With 0 diamonds the second item is refused at once with the shortage message, before any
        // confirm popup.
        Assert.Equal("다이아가 부족합니다", Popup());
    }

    [Fact]
    public void ChargeIsRefusedUnpaidAndTradesDiamonds()
    {
        TestGame.Join("charger", u => { });
        string charge = UI + "PopUpUI/Charge/";
        TestGame.Run("send " + Menu + "Button_Charge OnClick", "send " + charge + "1 OnClick");
        // The expected text holds a literal backslash and n, not a line break, because the literal
        // is written with "\\n".
        Assert.Equal("과금 요청에 오류가 발생하였습니다.\\n 잠시 후 다시 시도해 주십시오.", Popup());
        // The failed charge leaves the new user's 50 diamonds untouched.
        Assert.Equal(50, UserData.userInfo.resourcesGet(ResourcesName.diamond));
        TestGame.Run("send " + charge + "5 OnClick");
        Assert.Equal("환전에 성공하였습니다.", Popup());
        Assert.Equal(9000, UserData.userInfo.resourcesGet(ResourcesName.gold));
        TestGame.Run("send " + charge + "6 OnClick");
        Assert.Equal("거래에 필요한 재화가 부족합니다.", Popup());
        // Diamonds read 30 after items 5 and 6, a 20-diamond drop from 50; item 5 also brought the
        // gold to 9000.
        Assert.Equal(30, UserData.userInfo.resourcesGet(ResourcesName.diamond));
    }

    [Fact]
    public void NoticePublishedToTheTopicShowsOnTheNoticeLabel()
    {
        TestGame.Join("listener", u => { });
        // The notice goes out through the broker on this process's own port, so the label only
        // changes once the message is delivered back to the game; Until waits for it and the next
        // line asserts.
        NoticeManager.MQTTSend("서버 점검 안내");
        Until(() => TestGame.Label(UI + "MainUI/Sprite/Chat/ChatA/Clipping/view/UserName") == "서버 점검 안내");
        Assert.Equal("서버 점검 안내", TestGame.Label(UI + "MainUI/Sprite/Chat/ChatA/Clipping/view/UserName"));
    }

    [Fact]
    public void OptionsSwitchLanguageAndSound()
    {
        // The nickname is set in setup so the options popup has a known name to show.
        TestGame.Join("options", u => Call("user/info/nickname/", "nickname", "options"));
        string buttons = UI + "Option/Popup_OptionMain/Button/";
        TestGame.Run("send " + Menu + "OptionL OnClick");
        Assert.Equal("options", TestGame.Label(UI + "Option/Popup_OptionMain/LabelSet/NickName"));
        Assert.True(TestGame.Find(buttons + "Tlanslation_Kor").activeSelf);
        // The clickable button is the underscored Tlanslation_Eng_, while Tlanslation_Eng without
        // the underscore is the indicator that must turn on as Kor turns off.
        TestGame.Run("send " + buttons + "Tlanslation_Eng_ OnClick", "send " + buttons + "BgmButton OnClick");
        Assert.True(TestGame.Find(buttons + "Tlanslation_Eng").activeSelf);
        Assert.False(TestGame.Find(buttons + "Tlanslation_Kor").activeSelf);
        Assert.False(UserData.UserSaveData.Bgm);
        // Turning BGM off must both clear UserSaveData.Bgm and switch the button sprite to
        // OptionP_ButtonOff.
        Assert.Equal("OptionP_ButtonOff", TestGame.Find(buttons + "BgmButton").GetComponent<UISprite>().spriteName);
        // 다이아 50으로 한정판(100)을 사려 하면 거절 팝업이 고른 말(영어)로 나온다
        string buy = "send " + UI + "SI_UI/PopupLimited/Button_Buy OnClick", shop = "send " + UI + "MainUI/Sprite/LimitedEdition/Limited_1 OnTouch";
        // Options are closed first so the shop touch and buy reach the limited-edition popup; the
        // refusal text is then in English.
        TestGame.Run("send " + buttons + "Close OnClick", shop, buy);
        Assert.Equal("Not enough diamonds", Popup());
    }

    [Fact]
    public void AttendanceTabsShowOneGradeAtATime()
    {
        TestGame.Join("attender", u => { });
        string attend = UI + "SI_UI/Popup_Attend/";
        TestGame.Run("send " + UI + "MainUI/Sprite/temp/Button_Attend OnClick");
        Assert.True(TestGame.Find(attend + "1_King").activeSelf);
        TestGame.Run("send " + attend + "Knight_Off OnClick");
        // Clicking the Knight_Off tab shows the 3_Knight page and hides 1_King, so only one grade
        // page is active at a time.
        Assert.True(TestGame.Find(attend + "3_Knight").activeSelf);
        Assert.False(TestGame.Find(attend + "1_King").activeSelf);
        TestGame.Run("send " + attend + "Close OnClick");
        // TrimEnd drops the trailing slash so Find resolves the popup object itself.
        Assert.False(TestGame.Find(attend.TrimEnd('/')).activeSelf);
    }
}
