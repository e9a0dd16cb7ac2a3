/*
 * Fades two child sprites in and out once as a splash logo, then hides the object and sets a
 * static flag other code can poll. Start runs as a coroutine: iTween tweens alpha through
 * setLogoAlpah while waits pace each stage.
 */
using UnityEngine;
using System.Collections;

public class Logo : MonoBehaviour
{
    UISprite logoSprite;
    UISprite logoBSprite;

    /// <summary>
    /// Cleared at each Start, set only after fade-out and deactivation.
    /// </summary>
    public static bool isLogoEnd=false;

	// Use this for initialization
	IEnumerator Start ()
    {
        isLogoEnd = false;
        logoSprite = transform.Find("logo").GetComponent<UISprite>();
        logoBSprite = transform.Find("logoB").GetComponent<UISprite>();

        iTween.ValueTo(gameObject, iTween.Hash("from", 0.0f, "to", 1.0f, "time", 1.2f, "onupdate", "setLogoAlpah", "ignoretimescale", true));
        // After the 1.2 s fade-in, the logo stays opaque for about 1.9 s.
        yield return new WaitForSeconds(3.1f);

        iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f, "to", 0.0f, "time", 1.2f, "onupdate", "setLogoAlpah", "ignoretimescale", true));
        yield return new WaitForSeconds(1.7f);

        gameObject.SetActive(false);

        logoSprite = null;

        isLogoEnd = true;
    }

    /// <summary>
    /// iTween calls this by name through "onupdate" with values from 0 to 1, so renaming it
    /// silently stops both fades.
    /// </summary>
    void setLogoAlpah(float value)
    {
        logoSprite.alpha = value;
        logoBSprite.alpha = value;
    }
}
