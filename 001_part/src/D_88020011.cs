/*
 * Spawns three characters and the NPCs with _bEndMove cleared on all of them. At talk indices 0
 * and 10 the characters walk to three MovPos points (0006 to 0008, then 0001 to 0003), and the
 * first character's _bEndMove is set together with _bMoveEndTalk. At 11 the first two monsters
 * walk to 0004 and 0005 and the first monster's flag is set. At 18 ReplaceCharDic runs for the
 * current speaker and character 1 switches to the idle state looked up afterwards.
 */
using UnityEngine;

public class D_88020011 : Direction_3DBase 
{
	void Start () 
	{
		_bEndBegaviour = true;
		Init();
		AddCharacter(new int[] {46,46,46});
		
		_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove = false;
		_lstCharTra[1].GetComponent<Dir_NavMove>()._bEndMove = false;
		_lstCharTra[2].GetComponent<Dir_NavMove>()._bEndMove = false;
		CharDefaultStand();
		AddNpc("Idle01");
		
		for(int i = 0; i < _lstMonTra.Count; ++i)
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove = false;
		StartDirection(); 
	
	}
	
	protected override void CharBehaviour()
	{
		string strName = GetCharIdx();
		switch(_nCurTalkIdx)
		{
		case 0:
			Vector3 vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0006").transform.position;			
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0007").transform.position;			
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0008").transform.position;			
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");

			// Both flags are set in the same call right after the move orders, so they are in
			// place before CharBehaviour returns.
			_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove = true;
			_bMoveEndTalk =true;

			break;
		case 10:
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0001").transform.position;			
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0002").transform.position;			
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0003").transform.position;			
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");

			_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove = true;
			_bMoveEndTalk =true;
			break;
		case 11:
			// Only monsters 0 and 1 are moved here, so _lstMonTra needs at least two entries.
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0004").transform.position;			
			_lstMonTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0005").transform.position;			
			_lstMonTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");

			_lstMonTra[0].GetComponent<Dir_NavMove>()._bEndMove = true;
			_bMoveEndTalk =true;
			break;
		case 18:
			Dir_Mgr._Instance.ReplaceCharDic(strName, true);
			// When KingdomCharacters is missing, the idle clip is played through the Animation
			// component by name lookup.
			if(null != _lstCharTra[1].GetComponent<KingdomCharacters>())
				_lstCharTra[1].GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strName));
			else
				_lstCharTra[1].gameObject.animation.Play(TorroRo.YMManager.my.aniDic[Dir_Mgr._Instance.GetCharDicIdleState(strName)]);
			break;
		}
		
	}
}
