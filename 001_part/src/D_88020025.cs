/*
 * Opens a scene with a scrolling narration before the party and two monsters take part in
 * dialogue. Start places and turns both groups, then starts ViewNarration instead of calling
 * StartDirection. ViewNarration hides the characters, fades the screen filter, scrolls the
 * narration label and advances _nCurTalkIdx past the narration entry; only then does it restore
 * the characters and call StartDirection. CharBehaviour afterwards turns and animates actors at
 * particular talk indices.
 */
using UnityEngine;
using System.Collections;
using TorroRo;

public class D_88020025 : Direction_2DBase
{
	void Start ()
	{
		base._bEndBegaviour = true;
		
		_fCharScale = 1.2f;		
		base.Init();
		
		int nCount = 6;
		
		_tCharInfo = new T_CHAR_INFO[nCount];
		_tCharInfo[0].strIdx	= "13010001";
		_tCharInfo[0].vecPos	= new Vector3(-8.9f,0.175f,-3.0f);
		_tCharInfo[0].nAniCnt	= 52;		
		_tCharInfo[1].strIdx	= "13020001";
		_tCharInfo[1].vecPos	= new Vector3(-8.5f,0.175f,-1.5f);
		_tCharInfo[1].nAniCnt	= 46;	
		_tCharInfo[2].strIdx	= "13030001";
		_tCharInfo[2].vecPos	= new Vector3(-10.2f,0.175f,-4.5f);
		_tCharInfo[2].nAniCnt	= 46;		
		_tCharInfo[3].strIdx	= "13040001";
		_tCharInfo[3].vecPos	= new Vector3(-8.8f,0.175f,-0.0f);
		_tCharInfo[3].nAniCnt	= 46;	
		_tCharInfo[4].strIdx	= "13050001";
		_tCharInfo[4].vecPos	= new Vector3(-10.75f,0.175f,-3.0f);
		_tCharInfo[4].nAniCnt	= 46;		
		_tCharInfo[5].strIdx	= "13060001";
		_tCharInfo[5].vecPos	= new Vector3(-10.75f,0.175f,-1.5f);
		_tCharInfo[5].nAniCnt	= 46;
		base.AddCharacter();
		
		// The loop runs while nCount is still 6, before it is reused as the monster count, and
		// turns every character to y 80.
		for (int i = 0; i < nCount; ++i) {
			Vector3 v = _lstCharTra[i].transform.localEulerAngles;
			v.y = 80;
			_lstCharTra[i].transform.localEulerAngles = v;
		}

		
		nCount = 2;
		
		_fCharScale = 1.4f;
		
		_tMonInfo = new T_CHAR_INFO[nCount];
		_tMonInfo[0].strIdx	= "14030001";
		_tMonInfo[0].vecPos	= new Vector3(-6.3f,0.175f,-0.64f);
		_tMonInfo[0].nAniCnt	= 0;
		_tMonInfo[1].strIdx	= "14030008";
		_tMonInfo[1].vecPos	= new Vector3(-5.7f,0.175f,-2.1f);
		_tMonInfo[1].nAniCnt	= 0;

		base.AddNpc("Idle01");
		
		// The monsters face 240 and 300 at the start; case 7 later sets monster 0 to 300 as well.
		Vector3 vv = _lstMonTra[0].transform.localEulerAngles;
		vv.y = 240;
		_lstMonTra[0].transform.localEulerAngles = vv;
		vv = _lstMonTra[1].transform.localEulerAngles;
		vv.y = 300;
		_lstMonTra[1].transform.localEulerAngles = vv;
		for (int i = 0; i < _lstMonTra.Count; ++i) 
		{
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove = false;
		}
		
		// StartDirection is not called here; ViewNarration calls it once the narration sequence
		// has finished.
		StartCoroutine("ViewNarration");
	}
	
	IEnumerator ViewNarration ()
	{
		Vector3 vecPostion = new Vector3( -17.73f, 18.41f, -25.82f );	
		// The camera moves to the narration viewpoint, and the characters are hidden for the
		// duration of the narration.
		_objMainCamera.transform.localPosition = vecPostion;
		
		for( int i=0; i<_lstCharTra.Count ; ++i )
		{
			_lstCharTra[i].gameObject.SetActive( false );
		}
		
		// The filter fades to alpha 0 over 4.5 s, and the narration starts after 3 s while that
		// fade is still running.
		TweenAlpha.Begin( GameObject.Find( _strSceneName ).transform.FindChild( "UI Root/Filter" ).gameObject, 4.5f, 0.0f );
		yield return new WaitForSeconds( 3f );
		
		float fTime = 30.0f;
		
		GameObject objNarration = GameObject.Find( _strSceneName ).transform.FindChild( "UI Root/SK_Slate_AA/Panel/Narration" ).gameObject;
		// The text is read from _strSheetName in the language-specific column at the current
		// _nCurTalkIdx, so the narration uses that entry before the index is incremented below.
		objNarration.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sdialogue"), _nCurTalkIdx );
		
		GameObject.Find( _strSceneName ).transform.FindChild( "UI Root/SK_Slate_AA/Panel" ).GetComponent<UIPanel>().Refresh();
		// The label moves linearly to local y 495 over fTime seconds, and the wait below uses the
		// same fTime, so the scroll finishes before the code continues.
		iTween.MoveTo( objNarration, iTween.Hash( "y", 495.0f, "time", fTime, "islocal", true, "easetype", iTween.EaseType.linear ) );
		
		yield return new WaitForSeconds( fTime );
		
		// Advancing the index here makes StartDirection begin with the entry that follows the
		// narration.
		++_nCurTalkIdx;
		
		// The filter returns to alpha 1 over 1.5 s, which matches the wait, so the slate is hidden
		// and the camera is moved while the screen is covered.
		TweenAlpha.Begin( GameObject.Find( _strSceneName ).transform.FindChild( "UI Root/Filter" ).gameObject, 1.5f, 1.0f );
		yield return new WaitForSeconds( 1.5f );
		
		GameObject.Find( _strSceneName ).transform.FindChild( "UI Root/SK_Slate_AA" ).gameObject.SetActive(false);
		
		vecPostion = new Vector3( -20.46f, 16.79f, -25.33f );
		_objMainCamera.transform.localPosition = vecPostion;
		
		for( int i=0; i<_lstCharTra.Count ; ++i )
		{
			_lstCharTra[i].gameObject.SetActive( true );
		}	
		
		// The characters are reactivated and set to their default stance before StartDirection
		// runs.
		CharDefaultStand();
		
		StartDirection();
	}
	
	// 캐릭터 연출
	protected override void CharBehaviour()
	{
		string strIdx = GetCharIdx();
		
		switch(_nCurTalkIdx)
		{
			case 0:
			// Only characters 0 to 3 receive targets here; characters 4 and 5 stay at their spawn
			// spots.
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(MovePos(0,-8.9f),"Walk01");
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(MovePos(1,-8.5f),"Walk01");
			_lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(MovePos(2,-10.2f),"Walk01");
			_lstCharTra[3].GetComponent<Dir_NavMove>().targetRun(MovePos(3,-8.8f),"Walk01");
		
			Dir_NavMove npc = _lstMonTra[0].GetComponent<Dir_NavMove>();
			npc.targetRun(MovePos(0,false,-5.0f),"Walk01");
			_lstMonTra[1].GetComponent<Dir_NavMove>().targetRun(MovePos(1,false,-5.7f),"Walk01");
			npc._bEndMove = true;	
			_bMoveEndTalk = true;	
			break;
			
			case 7:
			Vector3 v = _lstMonTra[0].transform.localEulerAngles;
			v.y = 300;
			_lstMonTra[0].transform.localEulerAngles = v;
			break;
			
			case 8:
			v = _lstCharTra[3].transform.localEulerAngles;
			v.y = 135;
			_lstCharTra[3].transform.localEulerAngles = v;
			break;
			
			case 13:
			v = _lstCharTra[2].transform.localEulerAngles;
			v.y = 40;
			_lstCharTra[2].transform.localEulerAngles = v;
			break;
			
			case 14:
			v = _lstCharTra[3].transform.localEulerAngles;
			v.y = 185;
			_lstCharTra[3].transform.localEulerAngles = v;
			break;
			
			case 15:
			// DirA05 plays at once, and DirA06 is queued to follow it on character 0.
			_lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic["DirA05"]);
			_lstCharTra[0].gameObject.animation.PlayQueued(YMManager.my.aniDic["DirA06"]);
			break;
			
			case 17:
			// Cases 17 and 21 set the angle on the Transform stored in _lstCharTra directly, which
			// has the same effect as going through .transform.
			v = _lstCharTra[0].localEulerAngles;
			v.y = 220;
			_lstCharTra[0].localEulerAngles = v;
			break;
			
			case 21:
			v = _lstCharTra[1].localEulerAngles;
			v.y = 220;
			_lstCharTra[1].localEulerAngles = v;
			break;
		}	
	}
}
