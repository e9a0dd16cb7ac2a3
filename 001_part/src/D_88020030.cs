/*
 * Stages a cutscene with six party characters and three monsters at fixed positions, then starts
 * the direction. After the default stand, characters 1 to 5 are switched through Dir_Mgr's
 * ReplaceCharDic and play the idle state it returns. Character 0 keeps its own animation until
 * talk index 3 applies the same switch to the index from GetCharIdx. Index 0 plays DirA05 with
 * DirA06 queued on character 0.
 */
using UnityEngine;

using TorroRo;

public class D_88020030 : Direction_2DBase {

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
		_tCharInfo[0].vecPos = new Vector3(-3.6f, 0.175f, -2f);
		_tCharInfo[0].nAniCnt = 52;
		
		_tCharInfo[1].strIdx = "13020001";
		_tCharInfo[1].vecPos = new Vector3(-1.2f, 0.175f, -2f);
		_tCharInfo[1].nAniCnt = 46;
		
		_tCharInfo[2].strIdx = "13030001";
		_tCharInfo[2].vecPos = new Vector3(-2.7f, 0.175f, -4.5f);
		_tCharInfo[2].nAniCnt = 46;
		
		_tCharInfo[3].strIdx = "13040001";
		_tCharInfo[3].vecPos = new Vector3(-2.2f, 0.175f, -0.0f);
		_tCharInfo[3].nAniCnt = 46;
		
		_tCharInfo[4].strIdx = "13050001";
		_tCharInfo[4].vecPos = new Vector3(-4.4f, 0.175f, -4.5f);
		_tCharInfo[4].nAniCnt = 46;
		
		_tCharInfo[5].strIdx = "13060001";
		_tCharInfo[5].vecPos = new Vector3(-4.4f, 0.175f, -0f);
		_tCharInfo[5].nAniCnt = 46;

		AddCharacter();

		CharDefaultStand();

		for(int i=1; i < 6; ++i)
		{
			// The key passed to ReplaceCharDic and GetCharDicIdleState is the ChangeCharIdx
			// result, not strIdx itself.
			string strCharIdx = ChangeCharIdx(_tCharInfo[i].strIdx);
			Dir_Mgr._Instance.ReplaceCharDic(strCharIdx, true);
			_lstCharTra[i].gameObject.animation.Play(YMManager.my.aniDic[Dir_Mgr._Instance.GetCharDicIdleState(strCharIdx)]);
		}

		// The local count is reused to size _tMonInfo for three monsters, which are added at scale
		// 1.4 after the party's 1.3.
		_nCharNum = 3;
	
		_fCharScale = 1.4f;
		
		_tMonInfo = new T_CHAR_INFO[_nCharNum];
		
		_tMonInfo[0].strIdx = "15011080";
		_tMonInfo[0].vecPos = new Vector3(1.4f, 0.175f, -2.8f);
		_tMonInfo[0].nAniCnt = 0;

        _tMonInfo[1].strIdx = "15011055";
        _tMonInfo[1].vecPos = new Vector3(2.2f, 0.175f, -0.3f);
        _tMonInfo[1].nAniCnt = 0;

        // Entries 1 and 2 share the same index string at different positions.
        _tMonInfo[2].strIdx = "15011055";
        _tMonInfo[2].vecPos = new Vector3(3.2f, 0.175f, -4.3f);
        _tMonInfo[2].nAniCnt = 0;
		
		AddNpc("Idle01");

		for(int i=0; i < _lstMonTra.Count; ++i)
		{
			// Clears _bEndMove on each added monster's Dir_NavMove.
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove = false;
		}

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
			// 라일라 라피 쳐다보기..
			_lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic["DirA05"]);
			_lstCharTra[0].gameObject.animation.PlayQueued(YMManager.my.aniDic["DirA06"]);
		}
			break;

		case 3:
		{
			Dir_Mgr._Instance.ReplaceCharDic(strCharIdx, true);
			_lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic[Dir_Mgr._Instance.GetCharDicIdleState(strCharIdx)]);
		}
			break;
			
		default:
			break;

		}
	}
}
