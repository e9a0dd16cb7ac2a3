/*
 * Plays an intro on one label: each entry of sheet "88020001" fades in with a numbered sound,
 * holds, fades out, and the next follows. CheckText, TextFadeIn and TextFadeOut call one another
 * in a loop driven by _nCurIdx, and touch jumps ahead by cancelling the running coroutines and
 * tween. After the last entry, EndPrologue raises the label and swaps the touch collider for the
 * NickName panel.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class Intro : MonoBehaviour
{
	UILabel _TextLabel;
	
	int _nTextCnt;
	int _nCurIdx;


	void Awake()
	{
		_TextLabel = GameObject.Find("LoginScene").transform.FindChild("UI Root/Intro/Intro_TextLabel").GetComponent<UILabel>();
	}

	void OnEnable()
	{
		UnityEngine.Debug.Log("LoginScene");
		// The number of "sname" attributes sets how many entries play; with zero, CheckText goes
		// straight to EndPrologue.
		_nTextCnt = AutoXmlParser.Instance.getSheetAttributeList("88020001","sname").Count;
		_nCurIdx = 0;
		CheckText();
		
		Resources.LoadAll("YM/seven/Character/Hero/Player/13011004");
		Resources.LoadAll("YM/seven/Character/Hero/Violet/13021004");
		Resources.LoadAll("YM/seven/Character/Hero/Chloe/13082006");
		Resources.LoadAll("YM/seven/Character/Hero/Sansa/13062001");
		
	}

	void OnDestroy()
	{
		_TextLabel = null;
	}
	
	void touch()
	{
		if (_nCurIdx < _nTextCnt) {
			if ( null != _TextLabel.gameObject.GetComponent<TweenAlpha>() )
			{
				Destroy( _TextLabel.gameObject.GetComponent<TweenAlpha>() );
			}
			// Without stopping the pending fade chain, two loops would run at once and entries
			// would be skipped.
			StopAllCoroutines();
			CheckText();
		}
	}

	void CheckText()		//순서에 맞게 텍스트 셋팅
	{		
		if (_nCurIdx < _nTextCnt) {							
			string text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88020001",LanguageMgr._Instance.getSheetLanguageString("sdialogue"),_nCurIdx);
			_TextLabel.text = text;
			_TextLabel.alpha = 0f;
			StartCoroutine("TextFadeIn");
			_nCurIdx++;
		}else{			
			StartCoroutine("EndPrologue");
		}		
	}
	
	IEnumerator TextFadeIn()
	{
		yield return new WaitForSeconds(1f);	
		StringBuilder sb = new StringBuilder ();
		sb.Append("0");
		// _nCurIdx was already incremented in CheckText, so the first entry (index 0) plays
		// "01_intro".
		sb.Append(_nCurIdx);
		sb.Append("_intro");
		SoundManager.my.effectSoundStopPlay(sb.ToString());
		// After the final entry this is false, so that entry is kept on screen by EndPrologue and
		// never faded out.
		if (_nCurIdx < _nTextCnt) {
			TweenAlpha.Begin( _TextLabel.gameObject, 1.5f, 1f );
			yield return new WaitForSeconds(3.5f);
			StartCoroutine("TextFadeOut");
		}else{
			StartCoroutine("EndPrologue");
		}
	}
	
	IEnumerator TextFadeOut()
	{
		TweenAlpha.Begin( _TextLabel.gameObject, 1.5f, 0f );
		yield return new WaitForSeconds(2f);
		
		CheckText();
	}
	
	IEnumerator EndPrologue()		// 로고 뒤로이동 게임명 표출 // touch를 막고 ui가 나오게 한다
	{
		TweenAlpha.Begin( _TextLabel.gameObject, 1.5f, 1f );
		yield return new WaitForSeconds(2.5f);
		// The label rises to local y 150 over 2 seconds, and the panels switch 1.5 seconds into
		// that move.
		iTween.MoveTo(_TextLabel.gameObject,iTween.Hash("y",150f, "time", 2f , "islocal",true , "easetype",iTween.EaseType.easeOutQuad));
		
		yield return new WaitForSeconds(1.5f);
		GameObject.Find("LoginScene").transform.FindChild("UI Root/Intro/TouchCollider").gameObject.SetActive(false);
		GameObject.Find("LoginScene").transform.FindChild("UI Root/NickName").gameObject.SetActive(true);
	}
	

}
