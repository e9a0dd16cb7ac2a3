/*
 * Base component for UILabel number effects driven by iTween. labelNumUpEffect counts the label
 * text from one integer to another. labelNumscaleTween pops the font size from 28 to 350 and back
 * to 28, plays a sound at the peak, and then shows the effect object. iTween calls the named
 * callbacks by message, so the method name strings must match these methods.
 */
using UnityEngine;

public class LabelUPEffect : MonoBehaviour 
{
    UILabel mLabel;
    protected UILabel Label
    {
        get
        {
            if (mLabel == null)
                mLabel = gameObject.GetComponent<UILabel>();

            return mLabel;
        }
    }

    [SerializeField]
    GameObject effect;
    
    void OnDestroy()
    {
        mLabel = null;
        effect = null;
    }

    /// <summary>
    /// Stops running tweens on this object and hides the effect.
    /// </summary>
    void OnDisable()
    {
        if (effect != null)
        {
            iTween.Stop(gameObject);
            effect.gameObject.SetActive(false);
        }
    }

    protected void labelSize(int i)
    {
        Label.fontSize = i;
    }

    protected void labelSet(int i)
    {
        Label.text = i.ToString();
    }

    protected void labelNumUpEffect(int startNum, int endNum, float time = 1.6f)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", startNum, "to", endNum, "time", time, "onupdate", "labelSet"));
    }

    /// <summary>
    /// complete names a method on this object that iTween calls when the count finishes.
    /// </summary>
    protected void labelNumUpEffect(int startNum, int endNum, string complete, float time = 1.6f)
    {
        iTween.ValueTo(gameObject, iTween.Hash("from", startNum, "to", endNum, "time", time, "onupdate", "labelSet", "oncomplete", complete));
    }

    protected void labelNumscaleTween()
    {
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", 28, "to", 350, "time", 0.16f, "onupdate", "labelSize", "oncomplete", "labelNumscaleDown","easetype",iTween.EaseType.linear));
    }

    protected void labelNumscaleDown()
    {
        SoundManager.my.effectSoundPlay("result_point");
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", 350, "to", 28, "time", 0.13f, "onupdate", "labelSize", "oncomplete", "labelEffectOn", "easetype", iTween.EaseType.linear));
    }

     protected void labelEffectOn()
    {
        if (effect != null)
        {
            iTween.Stop(gameObject);
            effect.gameObject.SetActive(true);
        }
    }
}
