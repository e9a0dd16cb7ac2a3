/*
 * Makes the attached object pulse by fading its alpha down to 0.2 and back up to 1, starting each
 * time it is enabled.
 */
using UnityEngine;
using System.Collections;

public class NewMark : MonoBehaviour {

	void OnEnable(){
		StartCoroutine ("TextFadeOut");
	}

	IEnumerator TextFadeOut(){
		TweenAlpha.Begin (this.gameObject, 0.8f, 0.2f);	
		yield return new WaitForSeconds(1.2f);
		// Each coroutine starts the other when it finishes, so the pulse repeats with no end
		// condition.
		StartCoroutine("TextFadeIn");
	}
	IEnumerator TextFadeIn(){
		TweenAlpha.Begin(this.gameObject, 0.8f, 1f);
		yield return new WaitForSeconds(1.2f);
		StartCoroutine("TextFadeOut");
	}
}
