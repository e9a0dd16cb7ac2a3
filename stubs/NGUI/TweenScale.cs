// Stand-in for NGUI's TweenScale: scales its object from `from` to `to`.
using UnityEngine;

public class TweenScale : UITweener
{
    Vector3 from = Vector3.one;
    Vector3 to = Vector3.one;

    protected override void Sample(float f) { transform.localScale = Vector3.Lerp(from, to, f); }
}
