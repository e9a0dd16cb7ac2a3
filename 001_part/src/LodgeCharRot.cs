/*
 * While pressed, turns the target around its up axis by 0.3 degrees per pixel of horizontal touch
 * movement each frame, the coroutine restarting itself every frame until release stops it.
 */
using UnityEngine;
using System.Collections;

public class LodgeCharRot : MonoBehaviour {
	[SerializeField]
	private Transform targetCharParent;

	Vector2 curPressPos;

	private void OnPress(bool isDown){
		if(isDown){
			curPressPos = UICamera.lastTouchPosition;
			StartCoroutine("rotCoroutine");
		}else{
			StopCoroutine("rotCoroutine");
		}
	}
	
	IEnumerator rotCoroutine(){
		yield return null;
		// A touch that moved 10 pixels left since the last frame gives 10 × 0.3 = 3 degrees added.
		targetCharParent.localEulerAngles += Vector3.up * (curPressPos.x - UICamera.lastTouchPosition.x) * 0.3f;
		curPressPos = UICamera.lastTouchPosition;
		StartCoroutine("rotCoroutine");
	}
}
