/*
 * One keyframe for LWSpriteAnimation, kept in private serialized fields so the inspector edits
 * them and exposed through plain get/set properties for code. LWSpriteAnimation.spriteSet applies
 * position, rotation, atlas, sprite name, alpha, color, depth and scale, then holds the frame for
 * time seconds.
 */
using UnityEngine;

[System.Serializable]
public class UISpriteAnimationData 
{
    /// <summary>
    /// Editor preview sprite; when isGizmoView is set, LWSpriteAnimation.viewRemove destroys it at
    /// Start and clears both.
    /// </summary>
    [SerializeField]
    private UISprite viewSprite;
    [SerializeField]
    private bool isGizmoView;
    /// <summary>
    /// Resolved through UIAtlasManager.getAtlas, so it must name a folder, and an asset of the same
    /// name, under Yj/seven/Atlas.
    /// </summary>
    [SerializeField]
    private string atlasName;
    [SerializeField]
    private string spriteName;
    [SerializeField]
    private Vector3 position;
    /// <summary>
    /// Local Euler angles in degrees.
    /// </summary>
    [SerializeField]
    private Vector3 rot;
    [SerializeField]
    private Vector3 scale;
    [SerializeField]
    private float alpha;
    [SerializeField]
    private Color color;
    /// <summary>
    /// Seconds the frame stays before the next; WaitForSeconds scales with game time.
    /// </summary>
    [SerializeField]
    private float time;
    /// <summary>
    /// The Depth Add menu raises it by 1150.
    /// </summary>
    [SerializeField]
    private int depth;

    public int Depth
    {
        get
        {
            return this.depth;
        }
        set
        {
            this.depth = value;
        }
    }

    public UISprite ViewSprite
    {
        get
        {
            return this.viewSprite;
        }
        set
        {
            this.viewSprite = value;
        }
    }

    public bool IsGizmoView
    {
        get
        {
            return this.isGizmoView;
        }
        set
        {
            this.isGizmoView = value;
        }
    }

    public float Time
    {
        get
        {
            return this.time;
        }
        set
        {
            this.time = value;
        }
    }

    public Color Color
    {
        get
        {
            return this.color;
        }
        set
        {
            this.color = value;
        }
    }

    public string AtlasName
    {
        get
        {
            return this.atlasName;
        }
        set
        {
            this.atlasName = value;
        }
    }

    public string SpriteName
    {
        get
        {
            return this.spriteName;
        }
        set
        {
            this.spriteName = value;
        }
    }

    public Vector3 Position
    {
        get
        {
            return this.position;
        }
        set
        {
            this.position = value;
        }
    }

    public Vector3 Rot
    {
        get
        {
            return this.rot;
        }
        set
        {
            this.rot = value;
        }
    }

    public Vector3 Scale
    {
        get
        {
            return this.scale;
        }
        set
        {
            this.scale = value;
        }
    }

    public float Alpha
    {
        get
        {
            return this.alpha;
        }
        set
        {
            this.alpha = value;
        }
    }


}
