using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using REST;
using UnityEngine;
using Xunit;

// 테스트에서 게임을 시작으로부터 돌린다: 이 프로세스만의 포트에 서버와 브로커를 두고, Program의 명령으로 움직인다.
static class TestGame
{
    static bool ports;

    /// <summary>
    /// Binding port 0 makes the OS pick an unused loopback port; the listener is stopped at once so
    /// the server and broker can bind it.
    /// </summary>
    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    // 새로 시작한 게임: LoginScene에서 로고가 끝나고 로그인 창이 뜰 때까지. keepUsers면 서버는 앞 실행의 사용자를 읽는다(다음 로그인).
    public static void Boot(bool keepUsers = false)
    {
        Pillage.PlunderSuccess();   // 앞 테스트가 남긴 약탈 상대와 전투 유닛을 지운다 (새 프로세스처럼)
        CharUnit.charUnitClear();
        // Ports and file paths are chosen once per process and then reused, so a later Boot(true)
        // finds the same server file; naming the files after the MQTT port keeps parallel test
        // processes apart.
        if (!ports)
        {
            ports = true;
            Settings.Instance.Host = "http://127.0.0.1:" + FreePort() + "/";
            Settings.Instance.MqttPort = FreePort();
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Settings.Instance.MqttPort + ".txt");
            GameServer.Server.FilePath = Path.Combine(Path.GetTempPath(), "server-" + Settings.Instance.MqttPort + ".json");
        }
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        if (!keepUsers)
        {
            File.Delete(GameServer.Server.FilePath);   // 저장된 사용자 없이 시작한다
        }
        Program.Start();
        Run("frames 120");
    }

    public static void Run(params string[] commands)
    {
        foreach (string c in commands)
        {
            Program.Command(c);
        }
    }

    // 새 게임에서 가입하고 로그인한다. setup이 없으면 새 사용자(인트로부터); 있으면 로그인 전에 서버에서 튜토리얼을 모두 마치고
    // setup으로 사용자 상태를 맞춘 뒤 게임의 씬들을 지나 영지로 들어간다.
    public static GameServer.User Join(string id, Action<GameServer.User> setup)
    {
        Boot();
        string form = "type LoginScene/UI Root/Login/B_Creat_Account/JoinLabel/";
        Run("send LoginScene/UI Root/Login CheckJoin", form + "IDInput " + id, form + "PWInput pass1234", form + "PWChkInput pass1234",
            "send LoginScene Join");
        GameServer.User user = CLogicClients.Instance.userinfo;
        if (setup == null)
        {
            Run("send LoginScene Login", "frames 60");
            return user;
        }
        // Every tutorial is marked done on the server first, so setup only has to reopen the ones
        // a test needs.
        foreach (string index in TutorialManager.My.tutorialDic.Keys)
        {
            CLogicClients.Instance.simulate("user/tutorial/update/", HTTPMethod.PUT, new Dictionary<string, string> { { "index", index } });
        }
        setup(user);
        Run("send LoginScene Login", "frames 160");
        // The territory scene name is item 0 of the territory sheet.
        Assert.Equal(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", 0), Application.loadedLevelName);
        Assert.True(Find("GameScene/UI Root/MainUI").activeSelf);
        return user;
    }

    // 결과 화면의 터치는 실제 시간 0.45초 안에 다시 오면 버려진다 (BattleResult.isTouchEnable)
    public static void ResultTouch(string path)
    {
        Run("wait 0.5", "send GameScene/UI Root/BattleUI/BattleResult5100/" + path + " OnClick", "frames 60");
    }

    // 로그인 전 준비: 서버에서 그 스테이지를 한 번 깬 것으로 둔다
    public static void Clear(string stage)
    {
        CLogicClients.Instance.simulate("user/kingdom/stage/clear/", HTTPMethod.POST, new Dictionary<string, string> { { "s_idx", stage } });
    }

    // PATH의 라벨 글자; 오브젝트나 라벨이 없으면 null
    public static string Label(string path)
    {
        GameObject go = Find(path);
        UILabel label = go == null ? null : go.GetComponent<UILabel>();
        return label == null ? null : label.text;
    }

    /// <summary>
    /// Gives null for a path with no object; Label and the story test rely on that.
    /// </summary>
    public static GameObject Find(string path)
    {
        return Engine.Lookup(path);
    }
}
