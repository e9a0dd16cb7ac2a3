using UnityEngine;
using Xunit;

public class DataTests
{
    [Fact]
    public void IntroReadsItsLinesByIndexAndFollowsTheLanguageSwitch()
    {
        TestGame.Join("data1", null);
        string intro = "LoginScene/UI Root/Intro";
        Assert.True(TestGame.Find(intro).activeSelf);
        Assert.Equal("일곱 왕국이 하나였던 시절이 있었다.", TestGame.Label(intro + "/Intro_TextLabel"));

        // Option이 하듯 언어를 영어로 바꾸면 다음 줄과 코드 안 문장이 영어로 나온다
        Option option = TestGame.Find("GameScene/UI Root/Option").GetComponent<Option>();
        option.mainOptionButtonEvent(new GameObject("Tlanslation_Eng_"));
        TestGame.Run("send " + intro + " touch");
        Assert.Equal("When the armies of chaos swept the continent, the kingdom fell.", TestGame.Label(intro + "/Intro_TextLabel"));
        Assert.Equal("Logging in", LanguageMgr._Instance.getInCodeLanguageString("로그인 중"));
        Assert.Equal("번역 없는 문장", LanguageMgr._Instance.getInCodeLanguageString("번역 없는 문장"));

        // 4줄(88020001의 행 수)을 다 보이면 더 넘어가지 않고 닉네임 창이 뜬다
        TestGame.Run("send " + intro + " touch", "send " + intro + " touch", "send " + intro + " touch");
        Assert.Equal("Your name shall begin the new kingdom.", TestGame.Label(intro + "/Intro_TextLabel"));
        TestGame.Run("frames 150");
        Assert.True(TestGame.Find("LoginScene/UI Root/NickName").activeSelf);

        option.mainOptionButtonEvent(new GameObject("Tlanslation_Kor_"));
        Assert.Equal("로그인 중", LanguageMgr._Instance.getInCodeLanguageString("로그인 중"));
    }
}
