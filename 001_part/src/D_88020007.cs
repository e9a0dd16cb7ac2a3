/*
 * Spawns three characters. At talk index 0 the first two walk to MovPos 0001 and 0002 while the
 * third stays on Lose02. At index 4 the first character's _bEndMove is set together with
 * _bMoveEndTalk.
 */
using UnityEngine;

public class D_88020007 : Direction_3DBase 
{
	void Start () 
	{
		Init();
		AddCharacter(new int[] {46,46,46});
		
		_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove = false;
		_lstCharTra[1].GetComponent<Dir_NavMove>()._bEndMove = false;
		CharDefaultStand();
		AddNpc("Idle01");
		// This runs after CharDefaultStand, so Lose02 is the last animation started on the third
		// character.
		_lstCharTra[2].GetComponent<KingdomCharacters>().animationPlay("Lose02");
		StartDirection(); 
		
	}
	
	protected override void CharBehaviour()
	{
		switch(_nCurTalkIdx)
		{
		case 0:
			Vector3 vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0001").transform.position;			
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0002").transform.position;			
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			break;
		case 4:
			_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove = true;
			_bMoveEndTalk =true;
			break;
		}
		
	}
}
