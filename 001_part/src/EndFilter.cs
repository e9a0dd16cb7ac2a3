/*
 * Fades the endFilter sprite with iTween on unscaled time. setFilter shows it at alpha 1, waits
 * one second, fades it to 0 over 1.1 seconds and then hides it. end shows it and, after one
 * second, fades it from 0 to 1 and leaves it visible. OnDisable sets alpha to 0 and stops tweens,
 * so end starts from zero.
 */
using UnityEngine;

public class EndFilter : UIBase {
	static EndFilter my;

	UISprite mySprite;

	public static EndFilter My {
		get {
			if(my == null) {
				my = GameObject.Find("GameScene").transform.FindChild("UI Root/BattleUI/endFilter").gameObject.GetComponent<EndFilter>();
				my.mySprite = my.gameObject.GetComponent<UISprite>();
			}
			return my;
		}
	}

	public void setFilter() {
		// Any call made while the object is active is ignored.
		if(gameObject.activeSelf) {
			return;
		}
		gameObject.SetActive(true);
		setLogoAlpah(1);
		Invoke("startFilter", 1f);
	}

	public void startFilter() {
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 1f, "to", 0f, "time", 1.1f, 
			"onupdate", "setLogoAlpah", "ignoretimescale", true,
			"oncomplete", "startEnd"));
	}

	public void startEnd() {
		gameObject.SetActive(false);
	}

	public void end() {
		if(gameObject.activeSelf) {
			return;
		}
		gameObject.SetActive(true);
		Invoke("endTween", 1f);
	}

	public void endTween() {
		iTween.ValueTo(gameObject, iTween.Hash(
			"from", 0f, "to", 1f, "time", 1.1f, 
			"onupdate", "setLogoAlpah", "ignoretimescale", true));
	}

	private void OnDisable() {
		setLogoAlpah(0);
		iTween.Stop(gameObject);
	}

	private void setLogoAlpah(float value) {
		this.mySprite.alpha = value;
	}
}
