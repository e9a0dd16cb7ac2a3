/*
 * Plays a keyframe animation on a UISprite from spriteAnimationData. Each frame sets the
 * transform, atlas, sprite, alpha, color and depth, then holds for its Time in seconds. Setting
 * isPlay, directly or through aniplay, is consumed by the next Update, which stops earlier
 * playback coroutines and starts the one for type. Start destroys any editor preview sprites
 * first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("category_LW/SevenKingdom/LWSpriteAnimation")]
[RequireComponent(typeof(UISprite))]

public class LWSpriteAnimation : MonoBehaviour
{
    //============sradio sprite============
    public enum AnimationType
    {
        single,
        loop,
        pingpong,
        back,
    }

    public AnimationType type;

    [SerializeField]
    public  UISpriteAnimationData[] spriteAnimationData;
    public bool isPlay;
    /// <summary>
    /// One-based: single, loop and ping-pong playback begins at spriteAnimationData[startIndex -
    /// 1]; back ignores it.
    /// </summary>
    public int startIndex = 1;
    private UISprite mSprite;
    [SerializeField]
    private List<string> mSpriteNames;

    public UISprite UIsprite
    {
        get
        {
            if (mSprite == null)
                mSprite = GetComponent<UISprite>();
            return mSprite;
        }
    }

    /// <summary>
    /// List of sprites that can be chosen from.
    /// </summary>

    public List<string> SpriteNames
    {
        get
        {
            // Rebuilds when the cached count no longer matches the atlas, for example after
            // swapping to an atlas with a different sprite count.
            if (mSpriteNames == null || mSpriteNames.Count != UIsprite.atlas.spriteList.Count)
                RebuildSpriteList();
            return mSpriteNames;
        }
    }

    /// <summary>
    /// Rebuild the sprite list after changing the atlas.
    /// </summary>
    void RebuildSpriteList()
    {
        mSpriteNames = new List<string>() ;
        mSpriteNames.Clear();

        if (UIsprite != null && UIsprite.atlas != null)
        {
            List<UISpriteData> sprites = UIsprite.atlas.spriteList;

            for (int i = 0, imax = sprites.Count; i < imax; ++i)
            {
                UISpriteData sprite = sprites[i];
                mSpriteNames.Add(sprite.name);
            }

            // Names are sorted, so their order can differ from the atlas sprite list.
            mSpriteNames.Sort();
        }
    }
    // Use this for initialization
    void Start()
    {
        viewRemove();
    }

    // Update is called once per frame
    void Update()
    {
        if (isPlay)
        {
            StopCoroutine("aniSinglePlay");
            StopCoroutine("aniLoopPlay");
            StopCoroutine("aniPingPongPlay");
            
            switch(type)
            {
                case AnimationType.single:
                    StartCoroutine("aniSinglePlay");
                    break;
                case AnimationType.loop:
                    StartCoroutine("aniLoopPlay");
                    break;
                case AnimationType.pingpong:
                    StartCoroutine("aniPingPongPlay");
                    break;
                case AnimationType.back:
                    StartCoroutine("aniBackPlay");
                    break;
            }
            // Cleared so a play request starts playback only once.
            isPlay=false;
        }
    }

    void aniplay()
    {
        isPlay = true;
    }

    IEnumerator aniBackPlay()
    {
        // Runs once from the last frame down to index 0 and then ends.
        int index = spriteAnimationData.Length - 1;
        while (true)
        {
            spriteSet(index);
            yield return new WaitForSeconds(spriteAnimationData[index].Time);
            index--;
            if (index < 0)
                break;
        }
        
    }

    IEnumerator aniSinglePlay()
    {
        int index = startIndex - 1;
        while(true)
        {
            spriteSet(index);
            yield return new WaitForSeconds(spriteAnimationData[index].Time);
            index++;
            // Wraps past the end and stops on returning to the start; with 4 frames and startIndex
            // 3 it shows 2, 3, 0, 1.
            if (index == spriteAnimationData.Length)
                index = 0;
            if (index == startIndex - 1)
                break;
        }
    }

    IEnumerator aniLoopPlay()
    {
        int index = startIndex - 1;
        while (true)
        {
            spriteSet(index);
            yield return new WaitForSeconds(spriteAnimationData[index].Time);
            index++;
            // Same wrap as single but with no exit, so it runs until stopped.
            if (index == spriteAnimationData.Length)
                index = 0;
        }
    }

    IEnumerator aniPingPongPlay()
    {
        int index = startIndex - 1;
        int p = 1;

        while (true)
        {
            spriteSet(index);
            yield return new WaitForSeconds(spriteAnimationData[index].Time);
            index +=p;

            // Direction flips at either end: with 4 frames from startIndex 1 the order is 0, 1, 2,
            // 3, 2, 1, 0, 1 and so on.
            if (index == spriteAnimationData.Length - 1)
                p = -1;
            else if (index == 0)
                p = 1;

        }
    }

    void spriteSet(int index)
    {
        this.transform.localPosition = spriteAnimationData[index].Position;
        this.transform.localEulerAngles = spriteAnimationData[index].Rot;

        UIsprite.atlas = UIAtlasManager.my.getAtlas(spriteAnimationData[index].AtlasName);
        UIsprite.spriteName = spriteAnimationData[index].SpriteName;

        UIsprite.alpha = spriteAnimationData[index].Alpha;
        UIsprite.color = spriteAnimationData[index].Color;
        UIsprite.depth = spriteAnimationData[index].Depth;

        // Pixel-perfect sizing runs first so the frame's Scale, set next, overrides it.
        UIsprite.MakePixelPerfect();

        this.transform.localScale = spriteAnimationData[index].Scale;
    }

    public void viewRemove()
    {
        // Removes preview sprites flagged IsGizmoView and clears the reference and flag, so a
        // later call skips them.
        for (int a = 0; a < spriteAnimationData.Length; a++)
        {
            if (spriteAnimationData[a].IsGizmoView)
            {
                Destroy(spriteAnimationData[a].ViewSprite.gameObject);
                spriteAnimationData[a].ViewSprite = null;
                spriteAnimationData[a].IsGizmoView = false;
            }
        }
    }

    /// <summary>
    /// Editor context menu that raises every frame's depth and the current sprite depth by 1150.
    /// </summary>
    [ContextMenu("Depth Add")]
    void vv()
    {
        for (int a = 0; a < spriteAnimationData.Length; a++)
        {
            spriteAnimationData[a].Depth += 1150;
        }
        UIsprite.depth += 1150;
    }

    /// <summary>
    /// Editor context menu that sets every frame's sprite name to the parent object's name.
    /// </summary>
    [ContextMenu("pp")]
    void vvs()
    {
        for (int a = 0; a<spriteAnimationData.Length; a++)
        {
            spriteAnimationData[a].SpriteName = transform.parent.name;
        }
    }
}
