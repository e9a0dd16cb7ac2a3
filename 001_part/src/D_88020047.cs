/*
 * Spawns six characters and the NPCs. At talk 0 the first five walk to their own points,
 * MovPos/0001 to 0005, and the sixth stays where it is. Talk 1 sets _bMoveEndTalk, and talk 17
 * raises the bubble offset to 120.
 */
using UnityEngine;

public class D_88020047 : Direction_3DBase {
	#region Unity_CallBack
	void Start() {
		_bEndBegaviour=true;
		Init();
		int[] narrAni = new int[6]{46, 46, 46, 46, 46, 46} ;	//캐릭터 액션모션을 배열로 순서대로 넘기고 대화내용에서 해당 캐릭터의 AnimationIdx 는 배열 순서입니다.
		AddCharacter(narrAni);
		_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[1].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[2].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[3].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[4].GetComponent<Dir_NavMove>()._bEndMove=false;
		// Only the sixth character starts with _bEndMove true, and it gets no targetRun call
		// below.
		_lstCharTra[5].GetComponent<Dir_NavMove>()._bEndMove=true;
		CharDefaultStand();
		AddNpc("Idle01");
		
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
		//캐릭들 출발
		case 0:
			Vector3 movPos = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0001").transform.position;
			// Kept in a local so that its _bEndMove can be set true after all five targetRun
			// calls; the other four keep false.
			Dir_NavMove dirNavMove = _lstCharTra[0].GetComponent<Dir_NavMove>();
			dirNavMove.targetRun(movPos,"Walk01");
			// movPos is reused, so each character gets the next MovPos child in turn.
			movPos = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0002").transform.position;
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01");
			movPos = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0003").transform.position;
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01");
			movPos = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0004").transform.position;
			_lstCharTra[3].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01");
			movPos = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0005").transform.position;
			_lstCharTra[4].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01");
			dirNavMove._bEndMove=true;
			_bMoveEndTalk = true;
			break;
		case 1:
			_bMoveEndTalk = true;
			break;
		case 17:
			_fRevisionBubbleY = 120;
			break;
		}
	}
	#endregion
}
