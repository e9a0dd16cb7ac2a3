/*
 * Pops the gold icon by growing it from 0.6 to its current scale in 0.1 seconds, and ignores calls
 * while a pop is running.
 */
using UnityEngine;

public class GoldIconScale : MonoBehaviour {
	bool isDuringEffect;

	public void setScaleEffect() {
		if (isDuringEffect)
				return;
		iTween.Stop(gameObject);
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", new Vector3 (0.6f, 0.6f, 0.6f),
		                                          "time", 0.1,
		                                         "oncomplete", "end"));
		isDuringEffect = true;
	}

	void end() {
		// Sets a fixed resting scale and lets setScaleEffect run again.
		transform.localScale = new Vector3 (0.4f, 0.4f, 1.0f);
		isDuringEffect = false;
	}
}
