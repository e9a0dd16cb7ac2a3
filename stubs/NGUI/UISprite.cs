// Stand-in for NGUI's UISprite (with this game's atlas-release flags): the sprite name the `show` command prints.
using UnityEngine;

public class UISprite : UIWidget
{
    public enum Type { Filled }
    public enum FillDirection { custom360 }

    public static bool isStarted;

    public string spriteName;
    public UIAtlas atlas;
    float mFillAmount = 1f;
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }   // NGUI처럼 0..1
    public Type type;
    public FillDirection fillDirection;
    public bool isDisable;
    public bool isNotAtlasNull;
}
