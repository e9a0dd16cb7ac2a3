using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ServerTests
{
    static void Until(System.Func<bool> done)
    {
        for (int i = 0; i < 200 && !done(); i++)
        {
            System.Threading.Thread.Sleep(10);
            Engine.Frame();
        }
        Assert.True(done());
    }

    static string PopupText()
    {
        return TestGame.Find("GameScene/UI Root/PopUpUI/TextPopup21000/Label").GetComponent<UILabel>().text;
    }

    // 화면은 영지 레벨업의 골드를 먼저 따지므로, 서버의 거절은 요청을 바로 불러 본다: 부른 쪽이 그 errMsg를 팝업으로 띄운다
    [Fact]
    public void LevelUpRefusedByTheServerShowsItsMessage()
    {
        TestGame.Join("server1", u => u.res["gold"] = 500);
        Dictionary<string, object> reply = null;
        CyvotorRequests.RequestTerritoryLevelup(json => reply = json);
        Until(() => TestGame.Find("GameScene/UI Root/PopUpUI/TextPopup21000").activeInHierarchy);
        Assert.Null(reply);
        Assert.Equal("영지레벨업에 필요한 골드 또는 명예포인트가 부족합니다.", PopupText());
    }

    [Fact]
    public void UnknownTokenLeadsBackToTheLogin()
    {
        TestGame.Join("server2", u => { });
        UserData.LoginDateInit("unknown", "server2", "pass1234", "unknown");
        bool called = false;
        CyvotorRequests.RequestGoldGet(0, (line, json) => called = true);
        Until(() => Application.loadedLevelName == "LoginScene");
        TestGame.Run("frames 120");
        Assert.False(called);
        Assert.False(UserData.Login());
        Assert.True(TestGame.Find("LoginScene/UI Root/Login").activeSelf);
    }
}
