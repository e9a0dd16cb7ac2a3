using UnityEngine;
using Xunit;

public class UiTests
{
    [Fact]
    public void LogoFadesInAndOutOverFramesToLogoEnd()
    {
        Engine.Reset();
        GameObject root = new GameObject("Logo");
        UISprite logo = Sprite(root, "logo");
        UISprite logoB = Sprite(root, "logoB");
        root.AddComponent<Logo>();

        Engine.RunFrames(12);
        Assert.InRange(logo.alpha, 0.2f, 0.8f);
        Engine.RunFrames(18);
        Assert.Equal(1f, logo.alpha, 3);
        Assert.Equal(1f, logoB.alpha, 3);
        Engine.RunFrames(40);
        Assert.InRange(logoB.alpha, 0.2f, 0.9f);
        Assert.False(Logo.isLogoEnd);
        Engine.RunFrames(40);
        Assert.True(Logo.isLogoEnd);
        Assert.Equal(0f, logo.alpha, 3);
        Assert.False(root.activeSelf);
    }

    static UISprite Sprite(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<UISprite>();
    }
}
