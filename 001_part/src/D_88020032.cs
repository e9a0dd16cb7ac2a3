/*
 * Stages a cutscene with six party characters at negative x positions and no monsters. At talk
 * index 0 every character walks to a target from MovePos; only character 1's Dir_NavMove gets
 * _bEndMove set, and _bMoveEndTalk is raised. Index 3 turns character 1 by +160 degrees on Y.
 * DirEndBehaviour subtracts that angle again before switching to battle stand, stopping CameraAni
 * and starting EndAni. Index 9 applies ReplaceCharDic to character 0.
 */
using UnityEngine;

using TorroRo;

public class D_88020032 : Direction_2DBase {

	// Use this for initialization
	void Start()
	{
		// 연출이 끝나는 동작을 하는지..
		_bEndBegaviour = true;
		_fCharScale = 1.3f;

		Init();

		int _nCharNum = 6;

		_tCharInfo = new T_CHAR_INFO[_nCharNum];
		
		_tCharInfo[0].strIdx = "13010001";
		_tCharInfo[0].vecPos = new Vector3(-7.8f, 0.175f, -2f);
		_tCharInfo[0].nAniCnt = 46;
		
		_tCharInfo[1].strIdx = "13020001";
		_tCharInfo[1].vecPos = new Vector3(-5.3f, 0.175f, -2f);
		_tCharInfo[1].nAniCnt = 46;
		
		_tCharInfo[2].strIdx = "13030001";
		_tCharInfo[2].vecPos = new Vector3(-9.2f, 0.175f, -4.5f);
		_tCharInfo[2].nAniCnt = 46;
		
		_tCharInfo[3].strIdx = "13040001";
		_tCharInfo[3].vecPos = new Vector3(-8.6f, 0.175f, -0.0f);
		_tCharInfo[3].nAniCnt = 46;
		
		_tCharInfo[4].strIdx = "13050001";
		_tCharInfo[4].vecPos = new Vector3(-10.8f, 0.175f, -4.5f);
		_tCharInfo[4].nAniCnt = 46;
		
		_tCharInfo[5].strIdx = "13060001";
		_tCharInfo[5].vecPos = new Vector3(-10.1f, 0.175f, -0f);
		_tCharInfo[5].nAniCnt = 46;

		AddCharacter();

		CharDefaultStand();

		StartDirection();
	}

	protected override void CharBehaviour()
	{
		string strCharIdx = GetCharIdx();

		int nCurIdx = _nCurTalkIdx;

		switch(nCurIdx)
		{
		case 0:
		{
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(MovePos(0, -0.8f, -999), "Walk01");
            Dir_NavMove navScript = _lstCharTra[1].GetComponent<Dir_NavMove>();            
            // Each target X is the start X plus 7.0 (for example, character 1 moves from -5.3 to
            // 1.7), so the formation keeps its spacing while it shifts right.
            navScript.targetRun(MovePos(1, 1.7f, -999), "Walk01");			
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(MovePos(2, -2.2f, -999), "Walk01");			
            _lstCharTra[3].GetComponent<Dir_NavMove>().targetRun(MovePos(3, -1.6f, -999), "Walk01");			
            _lstCharTra[4].GetComponent<Dir_NavMove>().targetRun(MovePos(4, -3.8f, -999), "Walk01");			
            _lstCharTra[5].GetComponent<Dir_NavMove>().targetRun(MovePos(5, -3.1f, -999), "Walk01");

            // Only character 1's mover has _bEndMove set, and only after its targetRun call.
            navScript._bEndMove = true;
            _bMoveEndTalk = true;
		}
			break;

		case 3:
		{
			Vector3 vecRot = _lstCharTra[1].transform.localEulerAngles;
			vecRot.y += 160f;
			_lstCharTra[1].transform.localEulerAngles = vecRot;
		}
			break;

		case 9:
		{
			Dir_Mgr._Instance.ReplaceCharDic(strCharIdx, true);
			_lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic[Dir_Mgr._Instance.GetCharDicIdleState(strCharIdx)]);
		}
			break;
			
		default:
			break;

		}
	}

	protected override bool DirEndBehaviour()
	{
		// Subtracting 160 degrees returns character 1 to its angle from before index 3.
		Vector3 vecRot = _lstCharTra[1].transform.localEulerAngles;
		vecRot.y -= 160f;
		_lstCharTra[1].transform.localEulerAngles = vecRot;

		CharBattleStand();

		StopCoroutine("CameraAni");
		StartCoroutine("EndAni");

		return true;
	}
}
