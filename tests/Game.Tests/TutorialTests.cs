using System;
using System.Collections.Generic;
using REST;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    [Fact]
    public void Explore()
    {
        var w = new System.IO.StreamWriter("/tmp/tuto/out.txt") { AutoFlush = true };
        Console.SetOut(w);
        TestGame.Boot();
        string form = "type LoginScene/UI Root/Login/B_Creat_Account/JoinLabel/";
        TestGame.Run("send LoginScene/UI Root/Login CheckJoin", form + "IDInput tuto1", form + "PWInput pass1234", form + "PWChkInput pass1234", "send LoginScene Join");
        foreach (string index in new[] { "1000", "10000", "11000", "100000", "150000" })
        {
            CLogicClients.Instance.simulate("user/tutorial/update/", HTTPMethod.PUT, new Dictionary<string, string> { { "index", index } });
        }
        TestGame.Run("send LoginScene Login", "frames 60");
        foreach (string c in (Environment.GetEnvironmentVariable("TUTO_CMDS") ?? "").Split(';'))
        {
            if (c.StartsWith("wait")) { for (int i = 0; i < int.Parse(c.Substring(5)); i++) { System.Threading.Thread.Sleep(10); TestGame.Run("frames 1"); } }
            else if (c.StartsWith("dir")) SI_Mgr._Instance.OpenDirScene(c.Substring(4), () => Console.WriteLine("DIR END"));
            else TestGame.Run(c);
        }
    }
}
