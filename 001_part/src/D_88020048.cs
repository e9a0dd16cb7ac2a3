/*
 * Spawns six characters and the NPCs, all with _bEndMove false. At talk index 12 the sixth
 * character plays Victory01; no other index changes anything.
 */
using UnityEngine;
using TorroRo;

public class D_88020048 : Direction_3DBase {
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
		_lstCharTra[5].GetComponent<Dir_NavMove>()._bEndMove=false;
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
		//주인공 승리포즈 취하기
		case 12:
			// _lstCharTra[5] is the sixth spawned character. It uses KingdomCharacters when that
			// component exists, and otherwise plays the legacy clip mapped through aniDic.
			if(_lstCharTra[5].GetComponent<KingdomCharacters>()!=null) {
				_lstCharTra[5].GetComponent<KingdomCharacters>().animationPlay("Victory01");
			} else {
				_lstCharTra[5].animation.Play(YMManager.my.aniDic["Victory01"]);
			}
			break;
		}
	}
	#endregion
}
