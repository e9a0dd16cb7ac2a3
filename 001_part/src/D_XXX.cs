/*
 * Three cutscene scripts built on Direction_2DBase, each placing a fixed cast and reacting to the
 * current talk index. Each Start sets flags and a character scale, calls Init, fills _tCharInfo
 * with an index string, position and animation count per actor, spawns the actors with
 * AddCharacter and CharDefaultStand, applies per-scene turns, then calls StartDirection. The
 * overrides switch on _nCurTalkIdx to move, rotate or re-animate actors, and to play music or move
 * the camera. Talk indices not listed in a switch do nothing. Actors are addressed by slot in
 * _lstCharTra and, for spawned monsters, in _lstMonTra.
 */
using UnityEngine;

/// <summary>
/// Five-actor scene in which slot 4 is mirrored to face the others, and actors move or turn at talk
/// indices 0, 1, 2, 12, 13, 15, 16 and 25.
/// </summary>
public class D_88020018 : Direction_2DBase {

	void Start()
	{
		_bEndBegaviour = true;

		// The scale is assigned before the spawn calls that follow; D_88020022 reassigns it
		// between its character and monster spawns.
		_fCharScale = 1.2f;

		Init();

		int charSize = 5;

		// Fields are set directly on array slots with no constructor call, which only works
		// because T_CHAR_INFO is a value type; the length of 5 allows slots 0 to 4 here and in the
		// switches.
		_tCharInfo = new T_CHAR_INFO[charSize];
		_tCharInfo[0].strIdx = "13010001";
		_tCharInfo[0].vecPos = new Vector3(-8f, 0.175f, -4f);
		_tCharInfo[0].nAniCnt = 46;
		
		_tCharInfo[1].strIdx = "13020001";
		_tCharInfo[1].vecPos = new Vector3(-6.5f, 0.175f, -2f);
		_tCharInfo[1].nAniCnt = 46;
		
		_tCharInfo[2].strIdx = "13030001";
		_tCharInfo[2].vecPos = new Vector3(-8f, 0.175f, 0f);
		_tCharInfo[2].nAniCnt = 46;
		
		_tCharInfo[3].strIdx = "13040001";
		_tCharInfo[3].vecPos = new Vector3(-6.5f, 0.175f, -2f);
		_tCharInfo[3].nAniCnt = 46;

		_tCharInfo[4].strIdx = "13050001";
		_tCharInfo[4].vecPos = new Vector3(8f, 0.175f, -2f);
		_tCharInfo[4].nAniCnt = 46;

		AddCharacter();

		CharDefaultStand();

		// Mirrors slot 4 once the actors are spawned: a scale x of s becomes -s, and a Y angle of
		// 0 becomes 180. The variable rot holds the scale first and then the angles.
		Vector3 rot = _lstCharTra[4].localScale;
		rot.x *= -1.0f;
		_lstCharTra[4].localScale = rot;
		rot = _lstCharTra[4].localEulerAngles;
		rot.y += 180;
		_lstCharTra[4].localEulerAngles = rot;

		StartDirection();
	}
	
	protected override void CharBehaviour()
	{
		// Used only at talks 16 and 25 to swap the dictionary entry and fetch that entry's idle
		// state.
		string strUiIdx = GetCharIdx();
		
		switch( _nCurTalkIdx )
		{
		case 0 :
			// MovePos takes a slot and an offset. Only actor 0 gets _bEndMove together with
			// _bMoveEndTalk; actors 1 and 2 move without that flag.
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(MovePos(0, -2f));
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(MovePos(1, -1.5f));
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(MovePos(2, -2f));
			_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove = true;
			_bMoveEndTalk = true;
			break;
		case 1 :
			Vector3 rot = _lstCharTra[1].transform.localEulerAngles;
			rot.y = -90.0f;
			_lstCharTra[1].transform.localEulerAngles = rot;
			break;
		case 2 : //걸후세 신전쪽으로 뛰고
			Dir_NavMove mov = _lstCharTra[3].GetComponent<Dir_NavMove>();
			mov.targetRun(MovePos(3, -3.5f));
			mov._bEndMove = true;
			_bMoveEndTalk = true;
			break;
		case 12: //플레이어쪽으로 시선 및 달링 착지
			// rot and mov are declared in earlier case sections. A switch block is a single scope,
			// so they are reused here, and each case assigns them before reading them. Removing
			// the declaring case would stop this from compiling.
			rot = _lstCharTra[0].transform.localEulerAngles;
			rot.y = 90f;
			_lstCharTra[0].transform.localEulerAngles = rot;

			rot = _lstCharTra[1].transform.localEulerAngles;
			rot.y = 90f;
			_lstCharTra[1].transform.localEulerAngles = rot;

			rot = _lstCharTra[2].transform.localEulerAngles;
			rot.y = 90f;
			_lstCharTra[2].transform.localEulerAngles = rot;

			mov = _lstCharTra[0].GetComponent<Dir_NavMove>();
			mov.targetRun(MovePos(0, -1f));
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(MovePos(1, -0.5f));
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(MovePos(2, -1f));
			mov._bEndMove = true;
			_bMoveEndTalk = true;
			break;

		case 13: //달링 착지
			mov = _lstCharTra[3].GetComponent<Dir_NavMove>();
			mov.targetRun(MovePos(3, -2f));
			mov._bEndMove = true;
			_bMoveEndTalk = true;
			break;
		case 15 : //날우세
			mov = _lstCharTra[4].GetComponent<Dir_NavMove>();
			mov.targetRun(MovePos(4, 4f));
			mov._bEndMove = true;
			_bMoveEndTalk = true;
			break;
		case 16 : //나루세 경고 및 날아오르기
			// ReplaceCharDic runs first, so GetCharDicIdleState reads the entry after it has been
			// replaced; the idle state is then played on actor 3.
			Dir_Mgr._Instance.ReplaceCharDic(strUiIdx, true);
			_lstCharTra[3].gameObject.GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strUiIdx));
			//대기 자세 애니메이션
			
			break;

		case 25://달링
			Dir_Mgr._Instance.ReplaceCharDic(strUiIdx, true);
			_lstCharTra[1].gameObject.GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strUiIdx));
			//대기 자세 애니메이션
			
			break;
		}
	}

	protected override float DirCameraAni()
	{
		// Reads the ibgm column of the current talk row; "-1" or an empty string leaves the
		// current music playing.
		string strBgmIdx = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "ibgm", _nCurTalkIdx);
		
		if("-1" != strBgmIdx && string.Empty != strBgmIdx)
		{
			SoundManager.my.bgmSoundPlay(strBgmIdx, true);
		}
		
		// Returns 0 when the camera does not move. At talk 15 only x changes, to 2.0 over 1 second
		// linearly with y and z kept, and 1.0 is returned as the animation time.
		float fCameraAniTime = 0f;
		Vector3 tr = _objMainCamera.transform.localPosition;
		
		switch( _nCurTalkIdx )
		{
		case 15 : //날우세 나옴
			fCameraAniTime = 1.0f;
			tr.x = 2.0f;
			
			iTween.MoveTo(_objMainCamera, iTween.Hash("position", tr, "time", fCameraAniTime, "easetype", iTween.EaseType.linear));
			break;
		}
		
		return fCameraAniTime;
	}
	
	protected override void BeforeBubble()
	{
		switch( _nCurTalkIdx )
		{
		// At talk 2, actors 0 and 2 are given absolute Y angles of -60 and -120 rather than angles
		// relative to their current heading.
		case 2 : //걸후세 신전쪽으로 뛰고
			Vector3 rot = _lstCharTra[0].transform.localEulerAngles;
			rot.y = -60.0f;
			_lstCharTra[0].transform.localEulerAngles = rot;

			rot = _lstCharTra[2].transform.localEulerAngles;
			rot.y = -120.0f;
			_lstCharTra[2].transform.localEulerAngles = rot;
			break;
		}
	}

}

/// <summary>
/// Same cast as D_88020018 in other positions; slot 4 is turned by 110 degrees instead of 180, and
/// only talk 9 has a behaviour.
/// </summary>
public class D_88020019 : Direction_2DBase {
	
	void Start()
	{
		_bEndBegaviour = true;
		
		_fCharScale = 1.2f;
		
		Init();
		
		int charSize = 5;
		
		_tCharInfo = new T_CHAR_INFO[charSize];
		_tCharInfo[0].strIdx = "13010001";
		_tCharInfo[0].vecPos = new Vector3(-2.5f, 0.175f, -1.5f);
		_tCharInfo[0].nAniCnt = 46;
		
		_tCharInfo[1].strIdx = "13020001";
		_tCharInfo[1].vecPos = new Vector3(-2.5f, 0.175f, -3f);
		_tCharInfo[1].nAniCnt = 46;
		
		_tCharInfo[2].strIdx = "13030001";
		_tCharInfo[2].vecPos = new Vector3(-3.3f, 0.175f, -4.5f);
		_tCharInfo[2].nAniCnt = 46;
		
		_tCharInfo[3].strIdx = "13040001";
		_tCharInfo[3].vecPos = new Vector3(-3.3f, 0.175f, 0f);
		_tCharInfo[3].nAniCnt = 46;
		
		_tCharInfo[4].strIdx = "13050001";
		_tCharInfo[4].vecPos = new Vector3(2f, 0.175f, -1f);
		_tCharInfo[4].nAniCnt = 46;
		
		AddCharacter();
		
		CharDefaultStand();
		
		Vector3 rot = _lstCharTra[4].localScale;
		rot.x *= -1.0f;
		_lstCharTra[4].localScale = rot;
		rot = _lstCharTra[4].localEulerAngles;
		rot.y += 110;
		_lstCharTra[4].localEulerAngles = rot;
		
		StartDirection();
	}
	
	protected override void CharBehaviour()
	{
		string strUiIdx = GetCharIdx();
		
		switch( _nCurTalkIdx )
		{
		case 9: //달링 턱 괴고 나코스 보기
			Vector3 rot = _lstCharTra[3].transform.localEulerAngles;
			rot.y = 135.0f;
			_lstCharTra[3].transform.localEulerAngles = rot;
			break;
		}
	}
}

/// <summary>
/// Six actors plus one monster, which is spawned through _tMonInfo and AddNpc with the "Idle01"
/// argument.
/// </summary>
public class D_88020022 : Direction_2DBase {
	
	void Start()
	{
		_bEndBegaviour = true;

		_fCharScale = 1.2f;

		Init();
		
		int charSize = 6;
		
		_tCharInfo = new T_CHAR_INFO[charSize];
		_tCharInfo[0].strIdx = "13010001";
		_tCharInfo[0].vecPos = new Vector3(-6.5f, 0.175f, -3f);
		_tCharInfo[0].nAniCnt = 46;
		
		_tCharInfo[1].strIdx = "13020001";
		_tCharInfo[1].vecPos = new Vector3(-6.5f, 0.175f, -1.5f);
		_tCharInfo[1].nAniCnt = 46;
		
		_tCharInfo[2].strIdx = "13030001";
		_tCharInfo[2].vecPos = new Vector3(-8f, 0.175f, -4.5f);
		_tCharInfo[2].nAniCnt = 46;
		
		_tCharInfo[3].strIdx = "13040001";
		_tCharInfo[3].vecPos = new Vector3(-8.5f, 0.175f, 0f);
		_tCharInfo[3].nAniCnt = 46;
		
		_tCharInfo[4].strIdx = "13050001";
		_tCharInfo[4].vecPos = new Vector3(-9.1f, 0.175f, -3f);
		_tCharInfo[4].nAniCnt = 46;

		_tCharInfo[5].strIdx = "13060001";
		_tCharInfo[5].vecPos = new Vector3(-9.1f, 0.175f, -1.5f);
		_tCharInfo[5].nAniCnt = 46;
		
		AddCharacter();

		CharDefaultStand();

		int monSize = 1;
		// Changed after the six actors are spawned, so 1.4 is the value in place for the AddNpc
		// call only.
		_fCharScale = 1.4f;
		
		_tMonInfo = new T_CHAR_INFO[monSize];
		_tMonInfo[0].strIdx = "14030003";
		_tMonInfo[0].vecPos = new Vector3(1.7f, 0.175f, -3f);
		_tMonInfo[0].nAniCnt = 0;
		
		AddNpc("Idle01");

		// Iterates _lstMonTra.Count rather than monSize, so every monster transform in the list
		// has its _bEndMove cleared.
		for (int i = 0; i < _lstMonTra.Count; i++)
		{
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove = false;
		}

		
		Vector3 rot = _lstMonTra[0].transform.localEulerAngles;
		rot.y = 220f;
		_lstMonTra[0].transform.localEulerAngles = rot;

		//나코스 기지개
		_lstMonTra[0].animation.Play(TorroRo.YMManager.my.aniDic["Idle03"]);
		StartDirection();
	}
	
	protected override void CharBehaviour()
	{
		string strUiIdx = GetCharIdx();
		
		switch( _nCurTalkIdx )
		{
		case 1:
			// All six actors move at talk 1, with only actor 0 given _bEndMove. CharBattleStand is
			// then called in the same step.
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(MovePos(0, -2.5f));
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(MovePos(1, -2.3f));
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(MovePos(2, -3.3f));
			_lstCharTra[3].GetComponent<Dir_NavMove>().targetRun(MovePos(3, -3.1f));
			_lstCharTra[4].GetComponent<Dir_NavMove>().targetRun(MovePos(0, -4.2f));
			_lstCharTra[5].GetComponent<Dir_NavMove>().targetRun(MovePos(1, -4f));
			_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove = true;
			_bMoveEndTalk = true;
			CharBattleStand();
			break;
		}
	}

	protected override void BeforeBubble()
	{
		switch( _nCurTalkIdx )
		{
		case 2 : //나코스 돌아봄
			// Sets an absolute Y angle of -90 on the monster, replacing the 220 set in Start.
			Vector3 rot = _lstMonTra[0].transform.localEulerAngles;
			rot.y = -90.00f;
			_lstMonTra[0].transform.localEulerAngles = rot;
			break;
		}
	}

}
