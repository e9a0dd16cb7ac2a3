// Stand-in for NGUI's NGUITools: adding a sprite under a parent.
using UnityEngine;

public static class NGUITools
{
    public static UISprite AddSprite(GameObject parent, UIAtlas atlas, string spriteName)
    {
        // Unlike NGUI, which gives the new sprite the next free depth under the parent, this stub
        // sets no depth.
        GameObject go = new GameObject(spriteName);
        go.layer = parent.layer;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        UISprite sprite = go.AddComponent<UISprite>();
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }
}
