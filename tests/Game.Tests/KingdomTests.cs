using System;
using UnityEngine;
using Xunit;

public class KingdomTests
{
    [Fact]
    public void Explore()
    {
        TestGame.Boot();
        TestGame.Join("kexp", true);
        TestGame.Run("frames 100");
        Console.WriteLine("SCENE " + Application.loadedLevelName);
        Console.WriteLine(Program.Show("GameScene/UI Root/MainUI"));
        Console.WriteLine(Program.Show("GameScene/UI Root/ResourceTap"));
    }
}
