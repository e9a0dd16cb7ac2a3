/*
 * Plays a cutscene that shows one dialogue line at a time, read from a sheet named after the scene
 * name minus its first two characters. Start closes open UI windows, starts the background music,
 * looks up the scene's camera, labels, skip button and filter, counts the lines, and shows the
 * first one. Each line fades in and out through a chain of coroutines that calls CheckText again
 * until the lines run out. A touch or the skip button cuts this chain short.
 */
using UnityEngine;
using System.Collections;

public class D_88020029 : MonoBehaviour 
{
	#region Direction Param
	protected string _strSheetName;							// langTable 시트 이름
	protected string _strSceneName;							// Cut Scene Name
	#endregion
	
	UILabel _TextLabel;
	UILabel[] _arrTextLabel;
	int _nTalkTotalCnt;										// 총 대화 수
	int _nCurTalkIdx;					// 현재 대화 수
	// Use this for initialization
	void Start()
	{
		// UI 전체 종료
		try
		{
			DelegateWizard.uiAllWindowClose();
		}
		catch(System.NullReferenceException)
		{
		}

		// BGM 플레이
		SoundManager.my.bgmSoundPlay("direction", true);

		// Cut Scene Name..
		_strSceneName = SI_Mgr._Instance.SceneName;
		
		// 탭 문자열 추출
		_strSheetName = _strSceneName.Substring(2);

		Camera camDir = GameObject.Find(_strSceneName).transform.FindChild("UI Root/Camera").GetComponent<Camera>();
		camDir.depth = 52f;

		_nTalkTotalCnt = AutoXmlParser.Instance.getSheetAttributeList(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sname")).Count;

		// Lines rotate through these three labels, so up to three recent lines can stay on screen
		// together.
		_arrTextLabel = new UILabel[3];

		_arrTextLabel[0] = GameObject.Find(_strSceneName).transform.FindChild("UI Root/Narration_1").GetComponent<UILabel>();
		_arrTextLabel[1] = GameObject.Find(_strSceneName).transform.FindChild("UI Root/Narration_2").GetComponent<UILabel>();
		_arrTextLabel[2] = GameObject.Find(_strSceneName).transform.FindChild("UI Root/Narration_3").GetComponent<UILabel>();

		Transform trDir = GameObject.Find(_strSceneName).transform;
		trDir.FindChild("UI Root/Skip").GetComponent<UIButtonMessage>().target = trDir.gameObject;
		trDir.FindChild("UI Root/Filter").GetComponent<UISprite>().alpha = 1.0f;

		CheckText();
	}

	protected void OnSkip()
	{
		StopAllCoroutines();

		EndDirection();
	}
	
	protected void OnTouch()
	{
		// 진행중일때만 터치 화면으로 넘길수 있다.
		if(_nCurTalkIdx <= _nTalkTotalCnt)
		{
			if(null != _TextLabel.gameObject.GetComponent<TweenAlpha>())
			{
				Destroy(_TextLabel.gameObject.GetComponent<TweenAlpha>());
				// The tween is removed mid-fade, so the label is hidden here rather than left at a
				// partial alpha.
				_TextLabel.alpha = 0f;
			}
			StopAllCoroutines();
			CheckText();
		}
	}

	protected virtual void EndDirection()
	{
		(GameObject.Find(_strSceneName).transform.FindChild("UI Root/Camera")).gameObject.SetActive(false);
		
		SI_Mgr._Instance.DirNextScene();
	}

	private void CheckText()
	{
		// 대사가 남아 있기 때문에 계속 진행
		if(_nCurTalkIdx < _nTalkTotalCnt)
		{
			// 현재 대사의 idx에 해당하는 대사 가져오기.
			string strTalk = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sdialogue"), _nCurTalkIdx);

			// 메시지 박스 출력
			_TextLabel = _arrTextLabel[_nCurTalkIdx%3];
			_TextLabel.text = strTalk;
			_TextLabel.alpha = 0f;

			StartCoroutine("TextFadeIn");

			// 다음 대사 
			_nCurTalkIdx++;
		}
		// 대사가 종료..
		else
		{
			// 연출 종료..
			EndDirection();
		}
	}
	
	private IEnumerator TextFadeIn()
	{
		yield return new WaitForSeconds(1f);
		
		TweenAlpha.Begin(_TextLabel.gameObject, 1.5f, 1f);
		
		// This wait includes the 1.5s fade, so the line stays fully visible for 3s. A whole cycle
		// takes 1 + 4.5 + 2 = 7.5s.
		yield return new WaitForSeconds(4.5f);
		
		StartCoroutine("TextFadeOut");
	}
	
	private IEnumerator TextFadeOut()
	{
		TweenAlpha.Begin(_TextLabel.gameObject, 1.5f, 0f);
		
		yield return new WaitForSeconds(2f);

		// Calling CheckText again here starts the next line, or ends the scene after the last one.
		CheckText();
	}
}
