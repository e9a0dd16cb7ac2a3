/*
 * Spawns four characters. At talk index 0 the first three walk to MovPos 0001 to 0003, while the
 * fourth is held in Lose02. At index 3 the fourth character's _bEndMove is set, and at 6 the
 * third's, each together with _bMoveEndTalk. At 6 ReplaceCharDic is also called for the current
 * speaker id.
 */
using UnityEngine;

public class D_88020009 : Direction_3DBase 
{
	void Start () 
	{
		_bEndBegaviour = true;
		Init();
		AddCharacter(new int[] {46,46,46,46});
		
		_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove = false;
		_lstCharTra[1].GetComponent<Dir_NavMove>()._bEndMove = false;
		CharDefaultStand();
		
		// The fourth character may lack KingdomCharacters; if so, Lose02 is played through its
		// Animation component by a clip lookup.
		if(null != _lstCharTra[3].GetComponent<KingdomCharacters>())
			_lstCharTra[3].GetComponent<KingdomCharacters>().animationPlay("Lose02");
		else 
			_lstCharTra[3].animation.Play(TorroRo.YMManager.my.aniDic["Lose02"]);

		AddNpc("Idle01");

		for(int i = 0; i < _lstMonTra.Count; ++i)
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove = false;
		StartDirection(); 
	
	}
	
	protected override void CharBehaviour()
	{
		// Read on every call, but only case 6 uses it.
		string strName = GetCharIdx();
		switch(_nCurTalkIdx)
		{
		case 0:
			Vector3 vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0001").transform.position;			
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0002").transform.position;			
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0003").transform.position;			
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			break;
		case 3:
			_lstCharTra[3].GetComponent<Dir_NavMove>()._bEndMove = true;
			_bMoveEndTalk =true;
			break;
		case 6:
			_lstCharTra[2].GetComponent<Dir_NavMove>()._bEndMove = true;
			_bMoveEndTalk =true;
			Dir_Mgr._Instance.ReplaceCharDic(strName, true);
			break;
		}
		
	}
}
