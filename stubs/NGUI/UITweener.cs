// Stand-in for NGUI's UITweener: plays once over `duration` seconds of engine frames when enabled, then disables itself.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    internal float duration = 1f;
    float factor;

    void OnEnable() { factor = 0f; }

    void Update()
    {
        factor = duration > 0f ? Mathf.Min(1f, factor + Time.deltaTime / duration) : 1f;
        Sample(factor);
        if (factor >= 1f) enabled = false;
    }

    protected abstract void Sample(float f);

    internal static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tw = go.GetComponent<T>();
        if (tw == null) tw = go.AddComponent<T>();
        tw.duration = duration;
        tw.factor = 0f;
        tw.enabled = true;
        return tw;
    }
}
