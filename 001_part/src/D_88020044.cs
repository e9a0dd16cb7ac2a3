/*
 * Runs a one-character cutscene in which the first two NPCs are mirrored on X. CharBehaviour
 * changes movement flags, speed, facing and bubble height according to the talk index.
 */
using UnityEngine;

public class D_88020044 : Direction_3DBase {
	#region Unity_CallBack
	void Start() {
		_bEndBegaviour=true;
		Init();
		int[] narrAni = new int[1]{46};	//캐릭터 액션모션을 배열로 순서대로 넘기고 대화내용에서 해당 캐릭터의 AnimationIdx 는 배열 순서입니다.
		AddCharacter(narrAni);
		_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove=false;
		CharDefaultStand();
		
		// Set before AddNpc is called.
		_fCharScale = 1.4f;
		AddNpc("Idle01");
		Vector3 vecTemp = _lstMonTra[0].transform.localScale;
		// Negating X mirrors the model; the same is done for _lstMonTra[1] below.
		vecTemp.x *= -1f;
		_lstMonTra[0].transform.localScale = vecTemp;
		vecTemp = _lstMonTra[1].transform.localScale;
		vecTemp.x *= -1f;
		_lstMonTra[1].transform.localScale = vecTemp;
		
		for (int i=0;i<_lstMonTra.Count;i++) {
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove=false;
		}
		StartDirection();
	}
	#endregion
	#region User_Method
	protected override void CharBehaviour() {
		string strIdx = GetCharIdx();
		
		switch (_nCurTalkIdx) {
		case 2:
			_lstMonTra[1].GetComponent<Dir_NavMove>()._bEndMove=true;
			_bMoveEndTalk = true;
			break;
		case 9:
			_lstCharTra[0].GetComponent<Dir_NavMove>().MoveSpd=4.5f;
			break;
		case 10:
			// Index 10 raises the bubble like the grouped cases, and also stops the character's
			// move.
			_fRevisionBubbleY = 100;
			_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove=true;
			_bMoveEndTalk = true;
			break;
		case 22:
			// Adding 180 degrees to Y turns the character to face the other way.
			Vector3 vecTemp = _lstCharTra[0].localEulerAngles;
			vecTemp.y += 180f;
			_lstCharTra[0].localEulerAngles=vecTemp;
			break;
		case 12:
		case 16:
		case 17:
		case 19:
		case 21:
			_fRevisionBubbleY = 100;
			break;
		// Any index not listed above, for example 11, sets the offset back to 50.
		default:
			_fRevisionBubbleY = 50f;
			break;
		}
	}
	#endregion
}
