/*
 * Stages a cutscene with six party characters and no monsters, placing each at a fixed position
 * and then giving each a fixed Y rotation before the direction starts. CharBehaviour reacts to
 * talk indices: index 0 plays DirA05 then DirA06 on character 0, and index 2 switches it to
 * Idle03. Indices 9 and 11 call ReplaceCharDic with true and then false for the GetCharIdx index,
 * and each plays the returned idle state on character 1.
 */
using UnityEngine;

using TorroRo;

public class D_88020031 : Direction_2DBase {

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
		_tCharInfo[0].vecPos = new Vector3(2.0f, 0.175f, -2f);
		_tCharInfo[0].nAniCnt = 52;
		
		_tCharInfo[1].strIdx = "13020001";
		_tCharInfo[1].vecPos = new Vector3(-2.2f, 0.175f, -2f);
		_tCharInfo[1].nAniCnt = 46;
		
		_tCharInfo[2].strIdx = "13030001";
		_tCharInfo[2].vecPos = new Vector3(0.0f, 0.175f, -4.5f);
		_tCharInfo[2].nAniCnt = 46;
		
		_tCharInfo[3].strIdx = "13040001";
		_tCharInfo[3].vecPos = new Vector3(0.2f, 0.175f, -0.0f);
		_tCharInfo[3].nAniCnt = 46;
		
		_tCharInfo[4].strIdx = "13050001";
		_tCharInfo[4].vecPos = new Vector3(-1.3f, 0.175f, -4.5f);
		_tCharInfo[4].nAniCnt = 46;
		
		_tCharInfo[5].strIdx = "13060001";
		_tCharInfo[5].vecPos = new Vector3(-1.23f, 0.175f, -0f);
		_tCharInfo[5].nAniCnt = 46;

        AddCharacter();

		CharDefaultStand();

		// Rotations are set after CharDefaultStand; only the Y angle is replaced, while X and Z
		// keep their current values.
		Vector3 vecRot = _lstCharTra[0].transform.localEulerAngles;
		// Character 0 stands at x = 2.0, to the right of the other five (x from -2.2 to 0.2), and
		// is turned to 235 degrees.
		vecRot.y = 235f;
		_lstCharTra[0].transform.localEulerAngles = vecRot;

		vecRot = _lstCharTra[1].transform.localEulerAngles;
		// Characters 2 and 4 share 45 degrees, and characters 3 and 5 share 155 degrees.
		vecRot.y = 115f;
		_lstCharTra[1].transform.localEulerAngles = vecRot;

		vecRot = _lstCharTra[2].transform.localEulerAngles;
		vecRot.y = 45f;
		_lstCharTra[2].transform.localEulerAngles = vecRot;

		vecRot = _lstCharTra[3].transform.localEulerAngles;
		vecRot.y = 155f;
		_lstCharTra[3].transform.localEulerAngles = vecRot;

		vecRot = _lstCharTra[4].transform.localEulerAngles;
		vecRot.y = 45f;
		_lstCharTra[4].transform.localEulerAngles = vecRot;

		vecRot = _lstCharTra[5].transform.localEulerAngles;
		vecRot.y = 155f;
		_lstCharTra[5].transform.localEulerAngles = vecRot;

		StartDirection();
	}

	protected override void CharBehaviour()
	{
		string strCharIdx = GetCharIdx();

		int nCurIdx = _nCurTalkIdx;

        switch (nCurIdx)
        {
		case 0:
		{
			// 라일라 라피 쳐다보기..
			_lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic["DirA05"]);
			_lstCharTra[0].gameObject.animation.PlayQueued(YMManager.my.aniDic["DirA06"]);
		}
			break;

		case 2:
		{
			// idle 모션으로 변경..
			_lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic["Idle03"]);
		}
			break;

		case 9:
		{
			Dir_Mgr._Instance.ReplaceCharDic(strCharIdx, true);
			_lstCharTra[1].gameObject.animation.Play(YMManager.my.aniDic[Dir_Mgr._Instance.GetCharDicIdleState(strCharIdx)]);
		}
			break;
			
		case 11:
		{
			Dir_Mgr._Instance.ReplaceCharDic(strCharIdx, false);
			_lstCharTra[1].gameObject.animation.Play(YMManager.my.aniDic[Dir_Mgr._Instance.GetCharDicIdleState(strCharIdx)]);
		}
			break;

		default:
			break;

		}
	}
}
