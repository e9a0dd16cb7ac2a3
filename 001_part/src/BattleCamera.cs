/*
 * Plays the post-battle sequence as a coroutine Start: stop the timer, turn the first active My
 * character to 90 degrees, wait 1.5 s, make the active My characters run, wait 2.5 s, disable all
 * active characters, clear units, hide the Start UI and load the next map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleCamera : MonoBehaviour {
	
	private Transform targetChar;
	
	//카메라의 Start
	private IEnumerator Start () {
		//전투가 끝났기 때문에 타임을 멈춤
		BattleUI.My.timerStop();
		//내 캐릭터를 찾음.
		targetChar = SevenBehaviourScript.sevenScriptList.Find (delegate (SevenBehaviourScript x){
			return x.tag.Equals("My") && x.gameObject.activeSelf;
		}).transform;
		//회전 중지
		targetChar.transform.localEulerAngles = Vector3.up * 90f;
		//대기...
		yield return new WaitForSeconds(1.5f);
		
		// Rebuilt after the wait, so only characters still active then run.
		List<SevenBehaviourScript> tempSevenCharList = SevenBehaviourScript.sevenScriptList.FindAll(delegate(SevenBehaviourScript x){ return x.tag.Equals("My") && x.gameObject.activeSelf; });
		//내 캐릭들 런을 합니다 (내가 이겼기 때문이죠..)
		for(int i=0;i<tempSevenCharList.Count;i++)
			tempSevenCharList[i].SendMessage("battleEndRun");
		
		//대기...
		yield return new WaitForSeconds(2.5f);
		
		// Every active script, whatever its tag, gets disable.
		for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++) {
			if (!SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
				continue;
			SevenBehaviourScript.sevenScriptList[i].SendMessage ("disable");
		}
		//모든 유닛 초기화 요청
		CharUnit.charUnitClear ();
		GameObject.Find("GameScene").transform.FindChild("UI Root/UI Camera/Start").gameObject.SetActive(false);
		BattleUI.My.nextMapLoad();
	}
	
	private void OnDestroy () {
		targetChar = null;
	}
}
