using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using REST;
using UnityEngine;

// 테스트에서 게임을 시작으로부터 돌린다: 이 프로세스만의 포트에 서버와 브로커를 두고, Program의 명령으로 움직인다.
static class TestGame
{
    static bool ports;

    static int FreePort()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    // 새로 시작한 게임: LoginScene에서 로고가 끝나고 로그인 창이 뜰 때까지.
    public static void Boot()
    {
        if (!ports)
        {
            ports = true;
            Settings.Instance.Host = "http://127.0.0.1:" + FreePort() + "/";
            Settings.Instance.MqttPort = FreePort();
            PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Settings.Instance.MqttPort + ".txt");
        }
        Engine.Reset();
        PlayerPrefs.DeleteAll();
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

    // 가입하고 로그인한다; skipTutorials면 가입 뒤 서버에 튜토리얼을 모두 마친 것으로 올린다.
    public static void Join(string id, bool skipTutorials)
    {
        string form = "type LoginScene/UI Root/Login/B_Creat_Account/JoinLabel/";
        Run("send LoginScene/UI Root/Login CheckJoin", form + "IDInput " + id, form + "PWInput pass1234", form + "PWChkInput pass1234",
            "send LoginScene Join");
        if (skipTutorials)
        {
            foreach (string index in TutorialManager.My.tutorialDic.Keys)
            {
                CLogicClients.Instance.simulate("user/tutorial/update/", HTTPMethod.PUT, new Dictionary<string, string> { { "index", index } });
            }
        }
        Run("send LoginScene Login", "frames 60");
    }

    public static GameObject Find(string path)
    {
        return Engine.Lookup(path);
    }
}
