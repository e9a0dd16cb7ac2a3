// Stand-in for NGUI's UIButtonScale: grows the object while it is pressed or hovered.
using UnityEngine;

public class UIButtonScale : MonoBehaviour
{
    Vector3 baseScale;
    bool hasBase;

    void OnPress(bool isPressed) { Grow(isPressed); }

    void OnHover(bool isOver) { Grow(isOver); }

    void Grow(bool on)
    {
        if (!enabled) return;
        if (!hasBase)
        {
            baseScale = transform.localScale;
            hasBase = true;
        }
        transform.localScale = on ? baseScale * 1.1f : baseScale;
    }
}
