/*
 * Stages a scene in which the six-member party and two monsters walk into place, and then reacts
 * to talk indices with turns, a character swap and a forward advance. Start spawns both groups,
 * turns the monsters to 120 degrees and calls StartDirection; CharBehaviour then drives each
 * actor's Dir_NavMove according to _nCurTalkIdx. The walk targets in cases 0 and 1 equal the spawn
 * x coordinates used in D_88020025, so that scene opens with the actors where this one leaves
 * them.
 */
using UnityEngine;
using TorroRo;

public class D_88020024 : Direction_2DBase
{
	void Start ()
	{
		base._bEndBegaviour = true;
		
		_fCharScale = 1.2f;		
		base.Init();
		
		int nCount = 6;
		
		_tCharInfo = new T_CHAR_INFO[nCount];
		_tCharInfo[0].strIdx	= "13010001";
		_tCharInfo[0].vecPos	= new Vector3(-19.5f,0.175f,-3.0f);
		_tCharInfo[0].nAniCnt	= 46;		
		_tCharInfo[1].strIdx	= "13020001";
		_tCharInfo[1].vecPos	= new Vector3(-19.1f,0.175f,-1.5f);
		_tCharInfo[1].nAniCnt	= 46;	
		_tCharInfo[2].strIdx	= "13030001";
		_tCharInfo[2].vecPos	= new Vector3(-20.8f,0.175f,-4.5f);
		_tCharInfo[2].nAniCnt	= 46;		
		_tCharInfo[3].strIdx	= "13040001";
		_tCharInfo[3].vecPos	= new Vector3(-19.4f,0.175f,-0.0f);
		_tCharInfo[3].nAniCnt	= 46;	
		_tCharInfo[4].strIdx	= "13050001";
		_tCharInfo[4].vecPos	= new Vector3(-21.75f,0.175f,-3.0f);
		_tCharInfo[4].nAniCnt	= 46;		
		_tCharInfo[5].strIdx	= "13060001";
		_tCharInfo[5].vecPos	= new Vector3(-21.75f,0.175f,-1.5f);
		_tCharInfo[5].nAniCnt	= 46;
		base.AddCharacter();
		CharDefaultStand();
		
		nCount = 2;
		
		_fCharScale = 1.4f;
		
		_tMonInfo = new T_CHAR_INFO[nCount];
		_tMonInfo[0].strIdx	= "14030001";
		_tMonInfo[0].vecPos	= new Vector3(-13.9f,0.175f,-0.64f);
		_tMonInfo[0].nAniCnt	= 0;
		_tMonInfo[1].strIdx	= "14030008";
		_tMonInfo[1].vecPos	= new Vector3(-14.6f,0.175f,-2.1f);
		_tMonInfo[1].nAniCnt	= 0;

		base.AddNpc("Idle01");
		
		// Both monsters start at y 120; case 1 later adds 180 to this, which turns them to 300.
		Vector3 v = _lstMonTra[0].transform.localEulerAngles;
		v.y = 120;
		_lstMonTra[0].transform.localEulerAngles = v;
		v = _lstMonTra[1].transform.localEulerAngles;
		v.y = 120;
		_lstMonTra[1].transform.localEulerAngles = v;
		
		for (int i = 0; i < _lstMonTra.Count; ++i) 
		{
			// Clearing _bEndMove on every monster leaves cases 0 and 1 to set it on monster 0
			// only.
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove = false;
		}
		
		StartDirection();
	}
	
	// 캐릭터 연출
	protected override void CharBehaviour()
	{
		string strIdx = GetCharIdx();
		
		switch(_nCurTalkIdx)
		{
			case 0:
			// The targets -8.9, -8.5, -10.2, -8.8, -10.75 and -10.75 are the x positions that
			// D_88020025 gives to characters 0 through 5.
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(MovePos(0,-8.9f),"Walk01");
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(MovePos(1,-8.5f),"Walk01");
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(MovePos(2,-10.2f),"Walk01");
			_lstCharTra[3].GetComponent<Dir_NavMove>().targetRun(MovePos(3,-8.8f),"Walk01");
			_lstCharTra[4].GetComponent<Dir_NavMove>().targetRun(MovePos(4,-10.75f),"Walk01");
			_lstCharTra[5].GetComponent<Dir_NavMove>().targetRun(MovePos(5,-10.75f),"Walk01");
		
			Dir_NavMove npc = _lstMonTra[0].GetComponent<Dir_NavMove>();
			npc.targetRun(MovePos(0,false,-5.0f),"Walk01");
			_lstMonTra[1].GetComponent<Dir_NavMove>().targetRun(MovePos(1,false,-5.7f),"Walk01");
			// Only monster 0 has _bEndMove raised, even though both monsters and all six
			// characters are moving.
			npc._bEndMove = true;	
			_bMoveEndTalk = true;	
			break;
		
			case 1:
			Vector3 v = _lstMonTra[0].transform.localEulerAngles;
			v.y += 180;
			_lstMonTra[0].transform.localEulerAngles = v;
			
			v = _lstMonTra[1].transform.localEulerAngles;
			v.y += 180;
			_lstMonTra[1].transform.localEulerAngles = v;
			
			npc = _lstMonTra[0].GetComponent<Dir_NavMove>();
			// Monster 0 walks on to -6.3, which is its spawn x in D_88020025; monster 1 stays at
			// the -5.7 it reached in case 0.
			npc.targetRun(MovePos(0,false,-6.3f),"Walk01");
			npc._bEndMove = true;
			_bMoveEndTalk = true;
			break;
		
			case 7:
			// strIdx is the speaker returned by GetCharIdx. Once that entry is replaced, character
			// 1 plays the idle clip that GetCharDicIdleState now returns for strIdx.
			Dir_Mgr._Instance.ReplaceCharDic(strIdx, true);
			_lstCharTra[1].gameObject.animation.Play( YMManager.my.aniDic[Dir_Mgr._Instance.GetCharDicIdleState(strIdx)] );
			break;
			
			case 8:
			CharBattleStand();
			break;
			
			case 9:
			// Cases 9 and 10 first turn character 1 to y 0 and then to y 90.
			v = _lstCharTra[1].transform.localEulerAngles;
			v.y = 0;
			_lstCharTra[1].transform.localEulerAngles = v;
			break;
			
			case 10:
			v = _lstCharTra[1].transform.localEulerAngles;
			v.y = 90;
			_lstCharTra[1].transform.localEulerAngles = v;
			break;

			case 12:			
			npc = _lstCharTra[0].GetComponent<Dir_NavMove>();
			// All six characters advance with Move01 by the same 2.0, and only character 0 gets
			// _bEndMove.
			npc.targetRun(MovePos(0,2),"Move01");	
			npc._bEndMove = true;

			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(MovePos(1,2.0f),"Move01");
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(MovePos(2,2.0f),"Move01");
			_lstCharTra[3].GetComponent<Dir_NavMove>().targetRun(MovePos(3,2.0f),"Move01");
			_lstCharTra[4].GetComponent<Dir_NavMove>().targetRun(MovePos(4,2.0f),"Move01");
			_lstCharTra[5].GetComponent<Dir_NavMove>().targetRun(MovePos(5,2.0f),"Move01");	
			
			_bMoveEndTalk = true;				
			break;
		}	
	}
}
