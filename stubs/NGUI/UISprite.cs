// Stand-in for NGUI's UISprite (with this game's atlas-release flags): the sprite name the `show` command prints.
using UnityEngine;

public class UISprite : UIWidget
{
    public enum Type { Filled }
    public enum FillDirection { custom360 }

    public static bool isStarted;

    public string spriteName;
    public UIAtlas atlas;
    public float fillAmount = 1f;
    public Type type;
    public FillDirection fillDirection;
    public bool isDisable;
    public bool isNotAtlasNull;
}
