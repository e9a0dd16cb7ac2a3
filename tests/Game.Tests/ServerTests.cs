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

    [Fact]
    public void LevelUpSpendsGoldThenIsRefusedWithTheServersMessage()
    {
        TestGame.Join("server1", u => { });
        Dictionary<string, object> reply = null;
        CyvotorRequests.RequestTerritoryLevelup(json => reply = json);
        Until(() => reply != null);
        Assert.IsType<long>(reply["upgradeTime"]);

        // 빠른 건축으로 2레벨을 마치고, 다시 받아 온 정보에 쓴 골드가 보인다 (5000 - 4000)
        int quick = 0;
        LWClientApi.api("user/territory/quickBuild/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.POST, new Dictionary<string, string>(), (code, text) => quick = code);
        Until(() => quick != 0);
        bool loaded = false;
        UserData.my.restclientApiAllInfoLoad(() => loaded = true, null);
        Until(() => loaded);
        Assert.Equal("99010002", UserData.userInfo.myTerritoryIndex);
        Assert.Equal(1000, UserData.userInfo.resourcesGet(ResourcesName.gold));

        // 3레벨은 골드 9000: 서버가 거절하고, 부른 쪽이 그 errMsg를 팝업으로 띄운다
        reply = null;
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
