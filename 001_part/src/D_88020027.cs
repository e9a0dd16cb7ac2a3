/*
 * Stages a cutscene with six party characters and one monster at fixed positions, then reacts to
 * each talk index in CharBehaviour by playing animations, setting a character's Y rotation or
 * starting a coroutine. Remembrance fades the Filter sprite up, swaps the party and monster for
 * the hidden _objRemember object or back, fades down, then clears _bMoveEndTalk and starts
 * BubbleFadeIn. Index 2 or 4 enters that view, indices 3, 5 and 8 play clips on its Char child,
 * and index 9 leaves it.
 */
using UnityEngine;
using System.Collections;

using TorroRo;

public class D_88020027 : Direction_2DBase
{	
	private GameObject _objRemember;
	
	// Use this for initialization
	void Awake()
	{
		// Found and hidden in Awake, which Unity runs before Start, so the object already exists
		// and is off before any remembrance coroutine toggles it.
		_objRemember = this.transform.FindChild("SK_Remember_27").gameObject;
		_objRemember.SetActive(false);
	}
	
	// Use this for initialization
	void Start()
	{
		// 연출이 끝나는 동작을 하는지..
		_bEndBegaviour = true;
		_fCharScale = 1.2f;
		
		Init();

		// The local count sizes _tCharInfo here and is reused as the monster count (1) before
		// _tMonInfo is built.
		int _nCharNum = 6;

		_tCharInfo = new T_CHAR_INFO[_nCharNum];
		
		_tCharInfo[0].strIdx = "13010001";
		_tCharInfo[0].vecPos = new Vector3(-2.5f, 0.175f, -3.0f);
		_tCharInfo[0].nAniCnt = 52;
		
		_tCharInfo[1].strIdx = "13020001";
		_tCharInfo[1].vecPos = new Vector3(-2.3f, 0.175f, -1.5f);
		_tCharInfo[1].nAniCnt = 46;
		
		_tCharInfo[2].strIdx = "13030001";
		_tCharInfo[2].vecPos = new Vector3(-3.3f, 0.175f, -4.5f);
		_tCharInfo[2].nAniCnt = 46;
		
		_tCharInfo[3].strIdx = "13040001";
		_tCharInfo[3].vecPos = new Vector3(-3.1f, 0.175f, -0.0f);
		_tCharInfo[3].nAniCnt = 46;
		
		_tCharInfo[4].strIdx = "13050001";
		_tCharInfo[4].vecPos = new Vector3(-4.25f, 0.175f, -3f);
		_tCharInfo[4].nAniCnt = 46;
		
		_tCharInfo[5].strIdx = "13060001";
		_tCharInfo[5].vecPos = new Vector3(-4.25f, 0.175f, -1.5f);
		_tCharInfo[5].nAniCnt = 46;

		 AddCharacter();

		CharDefaultStand();

		// 라일라 각도 앞을 쳐다보게..
		_lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic["DirA06"]);

		_nCharNum = 1;

		_fCharScale = 1.4f;

		_tMonInfo = new T_CHAR_INFO[_nCharNum];
		
		_tMonInfo[0].strIdx = "15011077";
		_tMonInfo[0].vecPos = new Vector3(1.7f, 0.175f, -3.0f);
		_tMonInfo[0].nAniCnt = 0;

		AddNpc("Idle01");

		for(int i=0; i < _lstMonTra.Count; ++i)
		{
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove = false;
		}

		// Lose02 is queued behind Lose01; leaving the remembrance view plays Lose02 directly, so
		// the monster returns to this end pose.
		_lstMonTra[0].gameObject.animation.Play(YMManager.my.aniDic["Lose01"]);
		_lstMonTra[0].gameObject.animation.PlayQueued(YMManager.my.aniDic["Lose02"]);

		StartDirection();
	}

	protected override void CharBehaviour()
	{
		string strMonIdx = GetCharIdx();

		int nCurIdx = _nCurTalkIdx;

		switch(nCurIdx)
		{
		case 1:
		{
			// 라일라 라피 쳐다보기..
			_lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic["DirA05"]);
			_lstCharTra[0].gameObject.animation.PlayQueued(YMManager.my.aniDic["DirA06"]);
		}
			break;

		case 2:
		case 4:
		{
			// CameraAni is stopped by name before the remembrance view is entered; _bMoveEndTalk
			// stays true until Remembrance finishes its second fade.
			StopCoroutine("CameraAni");
			_bMoveEndTalk = true;
			StartCoroutine("Remembrance", true);
		}
			break;

		case 3:
		case 8:
		{
			StopCoroutine("CameraAni");
			_bMoveEndTalk = true;
			// Indices 3 and 8 play this same clip on the remembrance object; index 5 plays a
			// second one.
			StartCoroutine("RemembranceAni", "SK_Remember_72_C_001");
		}
			break;

		case 5:
		{
			StopCoroutine("CameraAni");
			_bMoveEndTalk = true;
			StartCoroutine("RemembranceAni", "SK_Remember_72_C_002");
		}
			break;

		case 9:
		{
			StopCoroutine("CameraAni");
			_bMoveEndTalk = true;
			StartCoroutine("Remembrance", false);
		}
			break;
				
		case 11:
		{
			// L001 마고 살짝 왼쪽으로 각도..
			Vector3 vecRot = _lstCharTra[1].transform.localEulerAngles;
			vecRot.y = 140f;
			_lstCharTra[1].transform.localEulerAngles = vecRot;
		}
			break;

		case 12:	
		{
			// L001 로즈 마리아 각도 오른쪽으로
			Vector3 vecRot = _lstCharTra[0].transform.localEulerAngles;
			vecRot.y = 40f;
			_lstCharTra[0].transform.localEulerAngles = vecRot;
		}
			break;

		case 13:	
		{
			// L001 메이아 각도 오른쪽으로
			Vector3 vecRot = _lstCharTra[2].transform.localEulerAngles;
			vecRot.y = 40f;
			_lstCharTra[2].transform.localEulerAngles = vecRot;
		}
			break;

		case 14:	
		{
			// 라일라 라피 쳐다보기..
			_lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic["DirA05"]);
			_lstCharTra[0].gameObject.animation.PlayQueued(YMManager.my.aniDic["DirA06"]);
		}
			break;
			
		case 15:	
		{
			// L001 지지  살짝 왼쪽으로 각도..
			Vector3 vecRot = _lstCharTra[3].transform.localEulerAngles;
			vecRot.y = 140f;
			_lstCharTra[3].transform.localEulerAngles = vecRot;
		}
			break;

		default:
			break;

		}
	}

	private IEnumerator Remembrance(bool bFadeIn)
	{
		GameObject _objFilter;			
		
		_objFilter = GameObject.Find(_strSceneName).transform.FindChild("UI Root/Filter").gameObject;
		// Fades the Filter to fully opaque over 1.5 s; the 1.6 s wait lets the fade finish before
		// objects are swapped behind it.
		TweenAlpha.Begin(_objFilter, 1.5f, 1f);
		
		yield return new WaitForSeconds(1.6f);

		_objRemember.SetActive(bFadeIn);

		// The monster and every party character take the opposite active state of _objRemember, so
		// only one of the two views is visible.
		_lstMonTra[0].gameObject.SetActive(!bFadeIn);

		for(int i=0; i < _lstCharTra.Count; ++i)
		{
			_lstCharTra[i].gameObject.SetActive(!bFadeIn);
		}

		if(bFadeIn)
		{
			// Bubble offsets shift to 45/-70 for the remembrance view and return to 0/10 when
			// leaving it.
			_fRevisionBubbleX = 45f;
			_fRevisionBubbleY = -70f;
		}
		else
		{
			// Restores the poses set in Start once the characters are active again.
			CharDefaultStand();

			_lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic["DirA06"]);

			_fRevisionBubbleX = 0f;
			_fRevisionBubbleY = 10f;

			_lstMonTra[0].gameObject.animation.Play(YMManager.my.aniDic["Lose02"]);
		}

		TweenAlpha.Begin(_objFilter, 1.5f, 0f);
		yield return new WaitForSeconds(1.6f);

		_bMoveEndTalk = false;

		StartCoroutine("BubbleFadeIn");
	}

	private IEnumerator RemembranceAni(string strAni)
	{
		_objRemember.transform.FindChild("Char").gameObject.GetComponent<Animation>().Play(strAni);

		// The 0.8 s wait holds _bMoveEndTalk true while the clip starts, before the next bubble
		// fades in.
		yield return new WaitForSeconds(0.8f);
		
		_bMoveEndTalk = false;
		
		StartCoroutine("BubbleFadeIn");
	}
}
