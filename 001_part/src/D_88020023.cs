/*
 * Stages a scripted scene with six party characters and three monsters. Start places both groups,
 * sets their idle poses and starts the direction, after which CharBehaviour and BeforeBubble act
 * on particular values of _nCurTalkIdx with walks, turns and the Disappear coroutine.
 * DirEndBehaviour then sends everyone walking off and hands over to EndAni. All movement goes
 * through each actor's Dir_NavMove, and most move cases raise _bMoveEndTalk together with one
 * mover's _bEndMove flag.
 */
using UnityEngine;
using System.Collections;
using TorroRo;

public class D_88020023 : Direction_2DBase
{
	void Start ()
	{
		base._bEndBegaviour = true;
		
		// _fCharScale is 1.2 while Init and AddCharacter run, and changes to 1.4 only before
		// AddNpc, so any use of it by those calls sees a different value for each group.
		_fCharScale = 1.2f;		
		base.Init();
		
		int nCount = 6;
		
		_tCharInfo = new T_CHAR_INFO[nCount];
		_tCharInfo[0].strIdx	= "13010001";
		_tCharInfo[0].vecPos	= new Vector3(-2.5f,0.175f,-3.0f);
		_tCharInfo[0].nAniCnt	= 46;		
		_tCharInfo[1].strIdx	= "13020001";
		_tCharInfo[1].vecPos	= new Vector3(-2.3f,0.175f,-1.5f);
		_tCharInfo[1].nAniCnt	= 46;	
		_tCharInfo[2].strIdx	= "13030001";
		_tCharInfo[2].vecPos	= new Vector3(-3.3f,0.175f,-4.5f);
		_tCharInfo[2].nAniCnt	= 46;		
		_tCharInfo[3].strIdx	= "13040001";
		_tCharInfo[3].vecPos	= new Vector3(-3.1f,0.175f,-0.0f);
		_tCharInfo[3].nAniCnt	= 46;	
		_tCharInfo[4].strIdx	= "13050001";
		_tCharInfo[4].vecPos	= new Vector3(-4.2f,0.175f,-3.0f);
		_tCharInfo[4].nAniCnt	= 46;		
		_tCharInfo[5].strIdx	= "13060001";
		_tCharInfo[5].vecPos	= new Vector3(-4.0f,0.175f,-1.5f);
		_tCharInfo[5].nAniCnt	= 46;
		// AddCharacter reads the _tCharInfo table filled above, so every entry must be set before
		// this call; CharBattleStand then acts on the six spawned characters.
		base.AddCharacter();
		CharBattleStand();
		
		nCount = 3;
		
		_fCharScale = 1.4f;
		
		_tMonInfo = new T_CHAR_INFO[nCount];
		_tMonInfo[0].strIdx	= "14030003";
		_tMonInfo[0].vecPos	= new Vector3(1.7f,0.175f,-3.0f);
		_tMonInfo[0].nAniCnt	= 0;
		_tMonInfo[1].strIdx	= "14030001";
		_tMonInfo[1].vecPos	= new Vector3(6.5f,0.175f,-1.5f);
		_tMonInfo[1].nAniCnt	= 0;
		_tMonInfo[2].strIdx	= "14030008";
		_tMonInfo[2].vecPos	= new Vector3(7.5f,0.175f,-3.0f);
		_tMonInfo[2].nAniCnt	= 0;

		// AddNpc builds the monsters from _tMonInfo with Idle01. The loop below replaces that clip
		// with Idle03 and clears each monster's _bEndMove, leaving later cases to set it on the
		// one mover they track.
		base.AddNpc("Idle01");		
		
		for (int i = 0; i < _lstMonTra.Count; ++i) 
		{
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove = false;
			_lstMonTra[i].animation.Play(YMManager.my.aniDic["Idle03"]);
		}
		
		StartDirection();
	}
	
	// 캐릭터 연출
	protected override void CharBehaviour()
	{
		string strIdx = GetCharIdx();
		
		switch(_nCurTalkIdx)
		{
			case 2:
			// At talk 2 the camera coroutine is halted and control passes to Disappear, which runs
			// over several frames.
			StopCoroutine("CameraAni");
			_bMoveEndTalk = true;
			StartCoroutine("Disappear");
			break;
			
			case 13:
			Dir_NavMove npc = _lstCharTra[1].GetComponent<Dir_NavMove>();
			npc.targetRun(MovePos(1),"Walk01");
			npc._bEndMove = true;	
			_bMoveEndTalk = true;
			break;
			
			case 16:
			npc = _lstMonTra[1].GetComponent<Dir_NavMove>();
			npc.targetRun(MovePos(1,true,0),"Walk01");
			npc._bEndMove = true;                             
			_bMoveEndTalk = true;
			break;
			
			case 29:
			npc = _lstCharTra[0].GetComponent<Dir_NavMove>();
			npc.targetRun(MovePos(0,-1.5f),"Walk01");
			npc._bEndMove = true;	
			_bMoveEndTalk = true;		
			break;
			
			case 30:
			npc = _lstMonTra[2].GetComponent<Dir_NavMove>();
			npc.targetRun(MovePos(2,false,1f),"Walk01");
			npc._bEndMove = true;	
			_bMoveEndTalk = true;			
			break;
			
			case 35:
			// localEulerAngles returns a copy, so the angle is edited in a local and written back;
			// only y is replaced, and x and z keep their values.
			Vector3 v = _lstCharTra[0].transform.localEulerAngles;
			v.y = 45;
			_lstCharTra[0].transform.localEulerAngles = v;
			break;
			
			case 36:
			v = _lstCharTra[1].transform.localEulerAngles;
			v.y = 135;
			_lstCharTra[1].transform.localEulerAngles = v;
			break;
			
			case 40:
			v = _lstCharTra[1].transform.localEulerAngles;
			v.y = 105;
			_lstCharTra[1].transform.localEulerAngles = v;
			break;
		}	
	}
	
	IEnumerator Disappear()
	{
		_lstMonTra[0].animation.Play(YMManager.my.aniDic["Summon01"]);
			
		// Waits exactly the length of monster 0's Summon01 clip, so the monster is hidden only
		// after the summon has played through.
		yield return new WaitForSeconds(_lstMonTra[0].animation[YMManager.my.aniDic["Summon01"]].length);
		
		_lstMonTra[0].gameObject.SetActive(false);
		
		Dir_NavMove monNpc = _lstMonTra[1].GetComponent<Dir_NavMove>();
		// With monster 0 gone, monsters 1 and 2 walk forward, but only monster 1 gets _bEndMove
		// set.
		monNpc.targetRun(MovePos(1,false,1f),"Walk01");
			
		_lstMonTra[2].GetComponent<Dir_NavMove>().targetRun(MovePos(2,false,2f),"Walk01");	
		monNpc._bEndMove = true;				
		_bMoveEndTalk = true;	
	}
	
	protected override void BeforeBubble ()
	{
		// At talk 2 the party is reset to its default stance; this is the same index at which
		// CharBehaviour starts Disappear.
		switch(_nCurTalkIdx)
		{
			case 2:
			CharDefaultStand();
			break;
		}
	}
	
	protected override bool DirEndBehaviour()
	{
		// 이동
		Dir_NavMove npc = _lstCharTra[0].GetComponent<Dir_NavMove>();
		// Each exit walk passes an extra 0.8 argument to targetRun; monster 1's walk further down
		// is the only call here without it.
		npc.targetRun(MovePos(0,6.0f),"Walk01",0.8f);
		
		npc = _lstCharTra[1].GetComponent<Dir_NavMove>();
		npc.targetRun(MovePos(1,6.0f),"Walk01",0.8f);
		
		npc = _lstCharTra[2].GetComponent<Dir_NavMove>();
		npc.targetRun(MovePos(2,6.0f),"Walk01",0.8f);
		
		npc = _lstCharTra[3].GetComponent<Dir_NavMove>();
		npc.targetRun(MovePos(3,6.0f),"Walk01",0.8f);
		
		npc = _lstCharTra[4].GetComponent<Dir_NavMove>();
		npc.targetRun(MovePos(3,6.0f),"Walk01",0.8f);
		
		npc = _lstCharTra[5].GetComponent<Dir_NavMove>();
		npc.targetRun(MovePos(3,6.0f),"Walk01",0.8f);
				
		Vector3 v = _lstMonTra[1].transform.localEulerAngles;
		// Adding 180 turns each monster to face the opposite way from its current heading, so 90
		// becomes 270.
		v.y += 180;
		_lstMonTra[1].transform.localEulerAngles = v;
		
		v = _lstMonTra[2].transform.localEulerAngles;
		v.y += 180;
		_lstMonTra[2].transform.localEulerAngles = v;
					
		npc = _lstMonTra[1].GetComponent<Dir_NavMove>();
		npc.targetRun(MovePos(1,false,6.0f),"Walk01");
					
		npc = _lstMonTra[2].GetComponent<Dir_NavMove>();
		npc.targetRun(MovePos(2,false,6.0f),"Walk01",0.8f);
			
		// The camera coroutine is stopped before EndAni starts, and the method returns true after
		// the exit moves are issued.
		StopCoroutine("CameraAni");
		StartCoroutine("EndAni");
		
		return true;
	}
}
