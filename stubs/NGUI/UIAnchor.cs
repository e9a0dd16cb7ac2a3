// Stand-in for NGUI's UIAnchor: the screen-relative offset (there is no screen to place against).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public Vector2 relativeOffset;
}
