/*
 * Checks that a request made with an unknown token returns the game to the login scene, with no
 * callback and no login. This file's Until polls up to 200 frames at 10 ms and asserts that the
 * condition held.
 */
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
