using System;
using System.IO;
using UnityEngine;
using Xunit;

public class HeroTests
{
    [Fact]
    public void Explore()
    {
        TextWriter old = Console.Out;
        using (StreamWriter w = new StreamWriter("/tmp/heroes-out.txt"))
        {
            Console.SetOut(w);
            TestGame.Boot();
            TestGame.Join("hexp", true);
            TestGame.Run("frames 100");
            Console.WriteLine("SCENE " + Application.loadedLevelName);
            foreach (string c in File.ReadAllLines("/tmp/heroes-cmds.txt"))
            {
                Console.WriteLine("> " + c);
                TestGame.Run(c);
            }
            Console.SetOut(old);
        }
    }
}
