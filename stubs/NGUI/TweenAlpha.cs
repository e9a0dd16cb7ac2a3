// Stand-in for NGUI's TweenAlpha: fades the widget on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
    float from = 1f;
    float to = 1f;

    protected override void Sample(float f)
    {
        // Only a UIWidget fades here; NGUI's TweenAlpha also fades a UIPanel.
        UIWidget w = GetComponent<UIWidget>();
        if (w != null) w.alpha = Mathf.Lerp(from, to, f);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        UIWidget w = go.GetComponent<UIWidget>();
        TweenAlpha tw = Begin<TweenAlpha>(go, duration);
        tw.from = w != null ? w.alpha : 1f;
        tw.to = alpha;
        return tw;
    }
}
