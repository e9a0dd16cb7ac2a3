/*
 * On each enable, floats the object 1.5 world units up over two seconds, then end restores its
 * saved local position and hides it.
 */
using UnityEngine;

public class GoldFontEffect : MonoBehaviour {

	Vector3 orgPos = Vector3.zero;
	void OnEnable() {
		orgPos = transform.localPosition;
		iTween.Stop(gameObject);
		Vector3 targetPos = transform.position + Vector3.up * 1.5f;
		iTween.MoveTo(gameObject,
		              iTween.Hash("position", targetPos,
		            "time", 2f,
		            "oncomplete", "end"));
	}

	void end() { 
		this.transform.localPosition = orgPos;
		this.gameObject.SetActive(false);
	}
}
