using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void LoginLeadsThroughTheGamesOwnScenesIntoTheKingdom()
    {
        TestGame.Boot();
        Assert.Equal("LoginScene", Application.loadedLevelName);
        TestGame.Join("kingdom1", true);
        TestGame.Run("frames 100");
        Assert.Equal(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", 0), Application.loadedLevelName);
        Assert.True(TestGame.Find("GameScene/UI Root/MainUI").activeSelf);
    }
}
