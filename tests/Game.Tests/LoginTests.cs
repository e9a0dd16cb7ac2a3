using UnityEngine;
using Xunit;

public class LoginTests
{
    const string Form = "type LoginScene/UI Root/Login/B_Creat_Account/JoinLabel/";

    static string Popup()
    {
        return TestGame.Find("GameScene/UI Root/PopUpUI/TextPopup21000/Label").GetComponent<UILabel>().text;
    }

    static void Join(string id, string pw, string check)
    {
        TestGame.Run("send LoginScene/UI Root/Login CheckJoin", Form + "IDInput " + id, Form + "PWInput " + pw, Form + "PWChkInput " + check, "send LoginScene Join");
    }

    [Fact]
    public void LogoIntroAndNicknameLeadANewUserToTheQuestion()
    {
        TestGame.Join("newcomer", null);
        Assert.Equal("LoginScene", Application.loadedLevelName);
        Assert.Equal("일곱 왕국이 하나였던 시절이 있었다.", TestGame.Find("LoginScene/UI Root/Intro/Intro_TextLabel").GetComponent<UILabel>().text);
        TestGame.Run("send LoginScene/UI Root/Intro touch", "send LoginScene/UI Root/Intro touch", "send LoginScene/UI Root/Intro touch", "frames 100");
        Assert.True(TestGame.Find("LoginScene/UI Root/NickName").activeSelf);

        TestGame.Run("type LoginScene/UI Root/NickName/NickInput ninechars", "send LoginScene onClickNickName");
        Assert.StartsWith("닉네임은 최대 8자까지", Popup());
        Assert.Equal("LoginScene", Application.loadedLevelName);

        TestGame.Run("type LoginScene/UI Root/NickName/NickInput hero", "send LoginScene onClickNickName", "frames 40");
        Assert.Equal("QuestionScene", Application.loadedLevelName);
        Assert.Equal("hero", UserData.userInfo.player_name);
        Assert.Contains("1000", UserData.userInfo.tutorialListInfo);
    }

    [Fact]
    public void JoinRefusesBadIdsPasswordsAndATakenId()
    {
        TestGame.Boot();
        Join("abc", "pass1234", "pass1234");
        Assert.StartsWith("아이디와 패스워드 확인후", Popup());
        Join("bad!id#1", "pass1234", "pass1234");
        Assert.Equal("아이디는 영문과 숫자만 가능합니다.", Popup());
        Join("player2", "pass1234", "pass9999");
        Assert.StartsWith("입력된 패스워드가 다릅니다", Popup());
        Join("player2", "pass1234", "pass1234");
        Assert.True(TestGame.Find("LoginScene/UI Root/Login/A_Login").activeSelf);
        Join("player2", "pass1234", "pass1234");
        Assert.Equal("이미 가입된 아이디입니다.", Popup());
    }
}
