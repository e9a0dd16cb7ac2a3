/*
 * Sets up five characters and the NPCs. Every NPC's _bEndMove is set true and the first NPC idles
 * on Idle03. At talk index 12, all five characters and the first NPC walk to MovPos/0002 and
 * EndAni starts.
 */
using UnityEngine;
using TorroRo;

public class D_88020046 : Direction_3DBase {
	#region Unity_CallBack
	void Start() {
		_bEndBegaviour=true;
		Init();
		int[] narrAni = new int[5]{46, 46, 46, 46, 46} ;	//캐릭터 액션모션을 배열로 순서대로 넘기고 대화내용에서 해당 캐릭터의 AnimationIdx 는 배열 순서입니다.
		AddCharacter(narrAni);
		_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[1].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[2].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[3].GetComponent<Dir_NavMove>()._bEndMove=false;
		_lstCharTra[4].GetComponent<Dir_NavMove>()._bEndMove=false;
		CharDefaultStand();
		AddNpc("Idle01");
		
		for (int i=0;i<_lstMonTra.Count;i++) {
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove=true;
		}
		// This plays through the legacy Animation component only, so _lstMonTra[0] needs the clip
		// that aniDic maps Idle03 to.
		_lstMonTra[0].gameObject.animation.Play(YMManager.my.aniDic["Idle03"]);
		StartDirection();
	}
	#endregion
	#region User_Method
	protected override void CharBehaviour() {
		string strIdx = GetCharIdx();
		switch (_nCurTalkIdx) {
		case 1:	
			_bMoveEndTalk = true;
			break;
		//캐릭들 다같이 출발
		case 12:
			// GameObject.Find looks up the scene root by _strSceneName; if no object has that
			// name, the FindChild call throws.
			Vector3 movPos = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0002").transform.position;
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01", 0.5f);
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01", 0.5f);
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01", 0.5f);
			_lstCharTra[3].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01", 0.5f);
			_lstCharTra[4].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01", 0.5f);
			_lstMonTra[0].GetComponent<Dir_NavMove>().targetRun(movPos,"Walk01");
			// The NPC's flag is set true again after targetRun; the five characters keep the false
			// set in Start.
			_lstMonTra[0].GetComponent<Dir_NavMove>()._bEndMove=true;
			_bMoveEndTalk = true;
			StartCoroutine("EndAni");
			break;
		}
	}
	#endregion
}
