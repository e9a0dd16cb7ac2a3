/*
 * Sets up a cutscene with six characters and the NPCs. At talk index 1 the first monster plays
 * Summon01 and is hidden, and at index 3 all six characters walk to one shared point. Start spawns
 * everyone through the base class, clears each mover's _bEndMove flag and puts the first monster
 * in Idle03 before calling StartDirection. Disappear keeps _bMoveEndTalk true for the length of
 * the summon clip, then clears it and starts BubbleFadeIn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorroRo;

public class D_88020021 : Direction_3DBase {
	#region Unity_CallBack
	void Start() {
		Init();
		int[] narrAni = new int[6]{46, 46, 46, 46, 46, 46} ;	//캐릭터 액션모션을 배열로 순서대로 넘기고 대화내용에서 해당 캐릭터의 AnimationIdx 는 배열 순서입니다.
		AddCharacter(narrAni);
		
		// Indexes 0 to 5 need AddCharacter to have created at least six characters; with fewer,
		// the List indexer throws.
		_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[1].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[2].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[3].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[4].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[5].GetComponent<Dir_NavMove>()._bEndMove=false;
		CharDefaultStand();
		AddNpc("Idle01");
		
		for (int i=0;i<_lstMonTra.Count;i++) {
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove=false;
		}
		// Uses the KingdomCharacters player when the component exists; otherwise it plays the
		// legacy clip whose name is looked up in aniDic.
		if(_lstMonTra[0].GetComponent<KingdomCharacters>()!=null) {
			_lstMonTra[0].GetComponent<KingdomCharacters>().animationPlay("Idle03");
		} else {
			_lstMonTra[0].animation.Play(YMManager.my.aniDic["Idle03"]);
		}
		StartDirection();
	}
	#endregion
	#region User_Method
	protected override void CharBehaviour() {
		string strIdx = GetCharIdx();
		
		switch (_nCurTalkIdx) {
		//몬스터 사라지면서 캐릭들의 움직임
		case 1:	
			// _bMoveEndTalk is set true here and is only set back to false by Disappear once the
			// summon clip has finished.
			StopCoroutine("CameraAni");
			_bMoveEndTalk = true;
			StartCoroutine("Disappear");
			break;
		//캐릭들 다같이 출발
		case 3:
			Vector3 movPos = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0001").transform.position;
			// All six use the same target from Pos/MovPos/0001; only the optional third argument
			// differs (0.5, none, or 0.8).
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01", 0.5f);
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01");
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01", 0.5f);
			_lstCharTra[3].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01", 0.8f);
			_lstCharTra[4].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01", 0.8f);
			_lstCharTra[5].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01", 0.8f);
			break;
		}
	}
	
	//몬스터 사라짐
	IEnumerator Disappear() {
		if(_lstMonTra[0].GetComponent<KingdomCharacters>()!=null) {
			_lstMonTra[0].GetComponent<KingdomCharacters>().animationPlay("Summon01");
		} else {
			_lstMonTra[0].animation.Play(YMManager.my.aniDic["Summon01"]);
		}
		// The wait always reads the legacy clip length, even when KingdomCharacters played the
		// animation, so _lstMonTra[0] needs a Summon01 clip in its own Animation component.
		yield return new WaitForSeconds(_lstMonTra[0].animation[YMManager.my.aniDic["Summon01"]].length);
		_lstMonTra[0].gameObject.SetActive(false);
		_bMoveEndTalk = false;
		StartCoroutine("BubbleFadeIn");
	}
	#endregion
}
