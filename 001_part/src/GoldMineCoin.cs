/*
 * Flies a coin to the point under the on-screen gold icon, then pops that icon and hides itself.
 * OnEnable turns the icon's position into a UI-camera viewport point and maps that point into the
 * mine camera's world space, so the coin lands where the icon appears. end restores the saved
 * local position for the next enable.
 */
using UnityEngine;

public class GoldMineCoin : MonoBehaviour {
	static string sceneName = string.Empty;
	static GameObject bag;
	Vector3 orgPos;

	void OnEnable() {
		GameObject gold = GameObject.Find("GameScene").transform.
			FindChild("UI Root/BrisaDex/ResourceTap/ResourceTap/Gold").gameObject;
		Vector3 goldPos = GameObject.Find("GameScene").transform.FindChild("UI Root/UI Camera").camera.WorldToViewportPoint(gold.transform.position);
		Vector3 endPos = GameObject.Find("GoldMine").transform.FindChild("Camera").gameObject.camera.ViewportToWorldPoint(goldPos);
		orgPos = transform.localPosition;
		iTween.Stop(gameObject);
		iTween.MoveTo(gameObject,
		              iTween.Hash("position", endPos,
		            "time", 0.45f,
		            "easetype", iTween.EaseType.easeInCubic,
		            "oncomplete", "end"));
	}
	
	void end() { 
		GameObject.Find("GameScene").transform.
			FindChild("UI Root/BrisaDex/ResourceTap/ResourceTap/Gold").GetComponent<GoldIconScale>().setScaleEffect();
		transform.localPosition = orgPos;
		this.gameObject.SetActive(false);
	}
}
