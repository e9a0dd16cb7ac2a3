/*
 * Drives the login scene through TestGame command strings: "type" with an input path and text,
 * "send" with an object path and a message name, and "frames" with a count. Assertions read UI
 * labels, panel active state and the loaded level. One test walks a newcomer from the intro text
 * to nickname registration; the other submits bad account details until a valid set shows the
 * login panel.
 */
using UnityEngine;
using Xunit;

public class LoginTests
{
    /// <summary>
    /// The field name and its value are appended to this prefix to make one "type" command.
    /// </summary>
    const string Form = "type LoginScene/UI Root/Login/B_Creat_Account/JoinLabel/";

    static string Popup()
    {
        // Failure messages run on past what the tests check, so callers compare only their start.
        return TestGame.Find("GameScene/UI Root/PopUpUI/TextPopup21000/Label").GetComponent<UILabel>().text;
    }

    static void Join(string id, string pw, string check)
    {
        // CheckJoin is sent before the fields are typed, and Join only after all three are filled.
        TestGame.Run("send LoginScene/UI Root/Login CheckJoin", Form + "IDInput " + id, Form + "PWInput " + pw, Form + "PWChkInput " + check, "send LoginScene Join");
    }

    [Fact]
    public void IntroPlaysLineByLineAndANicknameOverEightOrTakenIsRefused()
    {
        TestGame.Join("newcomer", null);
        string intro = "LoginScene/UI Root/Intro";
        Assert.Equal("LoginScene", Application.loadedLevelName);
        Assert.NotEqual("pass1234", UserData.UserSaveData.Pw);   // 저장된 로그인에는 로그인 종류가 들고 비밀번호는 들지 않는다
        Assert.Equal("일곱 왕국이 하나였던 시절이 있었다.", TestGame.Label(intro + "/Intro_TextLabel"));
        TestGame.Run("send " + intro + " touch");
        Assert.Equal("혼돈의 군대가 대륙을 덮치자, 왕국은 무너졌다.", TestGame.Label(intro + "/Intro_TextLabel"));
        // Two more touches and 100 frames must pass before the nickname panel is active.
        TestGame.Run("send " + intro + " touch", "send " + intro + " touch", "frames 100");
        Assert.True(TestGame.Find("LoginScene/UI Root/NickName").activeSelf);

        // "ninechars" is nine characters, one over the limit of eight.
        TestGame.Run("type LoginScene/UI Root/NickName/NickInput ninechars", "send LoginScene onClickNickName");
        Assert.StartsWith("닉네임은 최대 8자까지", Popup());
        // A refused nickname keeps the player in LoginScene so another can be tried.
        Assert.Equal("LoginScene", Application.loadedLevelName);
        // 약탈 상대(Guard)가 쓰는 이름은 서버가 거절하고, 다른 이름으로 다시 할 수 있다
        TestGame.Run("type LoginScene/UI Root/NickName/NickInput Guard", "send LoginScene onClickNickName");
        Assert.StartsWith("닉네임 등록에 실패", Popup());
        TestGame.Run("type LoginScene/UI Root/NickName/NickInput hero", "send LoginScene onClickNickName");
        Assert.False(TestGame.Find("LoginScene/UI Root/NickName").activeSelf);
    }

    [Fact]
    public void JoinRefusesBadIdsAndPasswords()
    {
        TestGame.Boot();
        Join("abc", "pass1234", "pass1234");
        Assert.StartsWith("아이디와 패스워드 확인후", Popup());
        Join("bad!id#1", "pass1234", "pass1234");
        Assert.Equal("아이디는 영문과 숫자만 가능합니다.", Popup());
        // A Korean password gets the same message as the three-character id above.
        Join("player2", "비밀번호12", "비밀번호12");
        Assert.StartsWith("아이디와 패스워드 확인후", Popup());
        Join("player2", "pass1234", "pass9999");
        Assert.StartsWith("입력된 패스워드가 다릅니다", Popup());
        Join("player2", "pass1234", "pass1234");
        // Only an id and a matching, accepted password pair leave the form and show A_Login.
        Assert.True(TestGame.Find("LoginScene/UI Root/Login/A_Login").activeSelf);
    }
}
