/*
 * Plays a scripted tutorial scene driven row by row from dialogue sheet "88020002", with
 * _nCurTalkIdx as the current row. Each row goes through CameraAni, which applies BGM, camera and
 * character actions. BubbleFadeIn then positions a speech bubble over the row's character, and
 * ViewTalk types out the line. Touches finish or dismiss it, and BubbleFadeOut advances to the
 * next row. When a row starts a Dir_NavMove walk, progress waits until the walk ends and runStop
 * sends EndMove. After the last row, EndAni fades the screen and ends the tutorial.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class Tutorial_001 : MonoBehaviour {

	string _strSceneName = "Tutorial_001";
	private Camera _cameraDir;

	/// <summary>
	/// The number of rows is taken as the number of entries in the language-specific name column.
	/// </summary>
	private int _nTalkTotalCnt; // 총 대사 수
	private int _nCurTalkIdx; // 현재 대사 index
	string _strSheetName = "88020002"; // 대사 sheet 이름

	protected int _nTalkCnt; // 말 걸고 있는 글자 수
	protected string _strTalk = string.Empty; // 말 걸 전체 대사
	protected string _strCurTalkText = string.Empty; // 대사 현재 인식 글자
	protected int _nDelTalkText; // 대사 조정용 delete 글자 수
	protected GameObject _objParentBubble; // 말풍선 부모
	protected GameObject _objBubble; // 말풍선 UI
	protected UILabel _lbBubbleTalk; // 말풍선 대사

	/// <summary>
	/// Starts in QS_EFFECT so touches are ignored until the first line begins typing.
	/// </summary>
	private E_STORY_STATE _eState = E_STORY_STATE.QS_EFFECT; // 스토리 현재 상태
	private List<Transform> _lstCharTra = new List<Transform>();
	private List<Transform> _lstMonTra = new List<Transform>();

	private bool _bSkip;

	// Use this for initialization
	void Awake () {
		// A NullReferenceException while closing the UI windows is swallowed, so Awake completes
		// regardless.
		try
		{
			/*모든 UI창 종료*/
			DelegateWizard.uiAllWindowClose();
		}
		catch (System.NullReferenceException) {}
	}

	void Start () {
		// Dir_NavMove.runStop looks up this name to deliver EndMove.
		SI_Mgr._Instance.SceneName = _strSceneName;

		_cameraDir = transform.FindChild("D_Camera_move").GetComponent<Camera>();
		_objParentBubble = transform.FindChild("UI Root/Bubble").gameObject;
		_nTalkTotalCnt = AutoXmlParser.Instance.getSheetAttributeList(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sname")).Count;

		// My Pos
		for(int i=0; i<4; i++) {
			// The first four children of Pos/MyPos supply both the prefab key and the Dir_Mgr key,
			// and their transforms give the spawn pose.
			string strTmpIdx = transform.FindChild("Pos/MyPos").GetChild(i).name;
			Transform tra = ((GameObject)Instantiate(TorroRo.YMManager.my.prefabDic[strTmpIdx.ToString()])).transform;
			_lstCharTra.Add(tra);
			tra.gameObject.SetActive(false);
			GameObject objTmpPos = transform.FindChild("Pos/MyPos/" + strTmpIdx.ToString()).gameObject;
			tra.parent = transform.FindChild("Character");
			tra.localPosition = objTmpPos.transform.localPosition;
			tra.localEulerAngles = objTmpPos.transform.localEulerAngles;
			tra.localScale = objTmpPos.transform.localScale;
			// Battle and state-machine components are removed, so the clone is driven only by
			// Dir_NavMove and direct animationPlay calls.
			Destroy(tra.gameObject.GetComponent<CharBattle>());
			Destroy(tra.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
			tra.name = tra.name.Replace("(Clone)", string.Empty);
			tra.gameObject.SetActive(true);
			// navmSetting
			tra.gameObject.AddComponent<Dir_NavMove>();
			tra.gameObject.GetComponent<Dir_NavMove>().init();
			tra.gameObject.GetComponent<Dir_NavMove>()._strKey = strTmpIdx;
			tra.gameObject.GetComponent<Dir_NavMove>()._bCharacter = true;

			// set weapon
			int nJobIdx = (int.Parse(strTmpIdx) / 10000) % 10;
			switch(nJobIdx) {
			case 1:
				tra.gameObject.GetComponent<KingdomCharacters>().weaponSet("12011001", 46);
				break;
			case 2:
				tra.gameObject.GetComponent<KingdomCharacters>().weaponSet("12081001", 46);
				break;
			case 3:
				tra.gameObject.GetComponent<KingdomCharacters>().weaponSet("12071001", 46);
				break;
			case 4:
				tra.gameObject.GetComponent<KingdomCharacters>().weaponSet("12051001", 46);
				break;
			case 6:
				tra.gameObject.GetComponent<KingdomCharacters>().weaponSet("12081003", 46);
				break;
			case 8:
				tra.gameObject.GetComponent<KingdomCharacters>().weaponSet("12071001", 46);
				break;
			}
			Dir_Mgr._Instance.AddCharDic(strTmpIdx, false);
			if(GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/DirectionLoading").gameObject.activeInHierarchy) {
				GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/DirectionLoading").gameObject.SetActive(false);
			}

			tra.GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strTmpIdx));
		}
		GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);
		GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/DirectionLoading").gameObject.SetActive(false);

		StartCoroutine("CameraAni");
	}
	
	/// <summary>
	/// The first touch while text is typing shows the whole line at once. A second touch fades the
	/// bubble and moves on. Touches during effects do nothing.
	/// </summary>
	void OnTouch() {
		switch(_eState) {
		case E_STORY_STATE.QS_TALKING:
			StopCoroutine("ViewTalk");
			_lbBubbleTalk.text = _strTalk;
			TalkCheck();
			_eState = E_STORY_STATE.QS_TALK;
			break;
		case E_STORY_STATE.QS_TALK:
			_eState = E_STORY_STATE.QS_EFFECT;
			StartCoroutine("BubbleFadeOut");
			break;
		case E_STORY_STATE.QS_EFFECT:
			break;
		}
	}
	
	/// <summary>
	/// If the label shows more than one character less than its text, the text is taken not to fit.
	/// Everything up to and including the first newline is cut off, along with a following 'n', and
	/// the check repeats. It stops when the text fits or when no newline remains.
	/// </summary>
	protected void TalkCheck() {
		string strTotalText = _lbBubbleTalk.text;
		string strProcessed = _lbBubbleTalk.processedText;
		if(strProcessed.Length < strTotalText.Length -1) {
			char chTmp = System.Convert.ToChar ("\n");
			int nIdx = strProcessed.IndexOf (chTmp) +1;
			if(nIdx == 0) {
				return;
			}
			strTotalText = strTotalText.Substring(nIdx);
			if(strTotalText[0] == 'n') {
				strTotalText = strTotalText.Substring(1);
			}
			_lbBubbleTalk.text = strTotalText;
			TalkCheck();
		}
	}

	/// <summary>
	/// StopAllCoroutines cancels any pending bubble, typing or camera step, and _bSkip makes EndAni
	/// skip its 2 s wait.
	/// </summary>
	protected void OnSkip() {
		_bSkip = true;
		_eState = E_STORY_STATE.QS_EFFECT;
		StopAllCoroutines();
		StartCoroutine("EndAni");
	}

	/// <summary>
	/// Reached when a walk started by CharAniMove ends; once all rows are used, EndAni is left to
	/// the other paths.
	/// </summary>
	private void EndMove() {
		// 대화창 띄우기
		if(_nCurTalkIdx < _nTalkTotalCnt) {
			StartCoroutine("BubbleFadeIn");
		}
	}

	private IEnumerator CameraAni() {
		// "-1" or an empty BGM cell leaves the current music playing.
		string strBgm = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "ibgm", _nCurTalkIdx);
		if(strBgm != "-1" && strBgm != string.Empty) {
			SoundManager.my.bgmSoundPlay(strBgm, true);
		}

		string strCameraAni = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "icamera", _nCurTalkIdx);
		if(strCameraAni != "-1") {
			// 카메라 모션
			if(0 < _nCurTalkIdx) { //  처음에는 카메라 모션 생략
				_cameraDir.animation.Play(strCameraAni.ToString());
			}
			// 캐릭터 모션
			CharAniMove();

			// On the last row, characters 0 and 2 walk 35 units toward -x while the ending starts.
			if(_nCurTalkIdx + 1 == _nTalkTotalCnt) {
				// 마지막 카메라 모션
				for(int i=0; i<4; i++) {
					if(i == 1 || i == 3) {
						continue;
					}
					GameObject obj = transform.FindChild("Character").GetChild(i).gameObject;
					Vector3 vecPos = obj.transform.localPosition;
					vecPos.x -= 35.0f;
					obj.GetComponent<Dir_NavMove>().targetRun(vecPos, "Move01");
				}
				StopCoroutine("CameraAni");
				StartCoroutine("EndAni");
			}
			// The bubble waits for the full camera clip. When CharAniMove began a walk on a
			// non-final row, it has already stopped this coroutine, and EndMove opens the bubble
			// instead.
			yield return new WaitForSeconds(_cameraDir.animation[strCameraAni.ToString()].length);
		}
		else {
			// 캐릭터 모션
			CharAniMove();
		}
		StartCoroutine("BubbleFadeIn");
	}

	/// <summary>
	/// Applies one row's character effects. The "idirection" column adds that many degrees of yaw
	/// to the row's character. A move with no action defaults to action "01". Some row indexes
	/// trigger fixed extras. Move "0004" only repositions the enemy group and idles monsters, and
	/// actions "01"/"02" walk the character to Pos/MovPos/&lt;move&gt;.
	/// </summary>
	private void CharAniMove() {
		string strCharacterIdx = GetCharIdx();
		// 회전
		string strCharDir = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "idirection", _nCurTalkIdx);
		if(strCharDir != "-1") {
			Vector3 vecDir = Vector3.zero;
			vecDir.y = float.Parse(strCharDir);
			StringBuilder stbCharPath = new StringBuilder();
			stbCharPath.Append("Character/");
			stbCharPath.Append(strCharacterIdx);
			transform.FindChild(stbCharPath.ToString()).transform.localEulerAngles += vecDir;
		}

		// 액션
		string strCharAni = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "iaction", _nCurTalkIdx);
		// 이동
		string strCharMove = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "imove", _nCurTalkIdx);
		if(strCharAni == "-1" && strCharMove != "-1") { // 이동이 있는데 액션이 없는 경우
			strCharAni = "01";
		}

		// 특수 조건
		int nTalkIdx = _nCurTalkIdx;
		switch(nTalkIdx) {
		case 1: // 몹 등장
			for(int i=0; i<_lstMonTra.Count; i++) {
				_lstMonTra[i].gameObject.SetActive(true);
				// Random.Range(0, 100) on ints yields 0–99, giving speeds from 0.5 to 0.698.
				float fSpeed = Random.Range(0, 100) * 0.002f + 0.5f;
				_lstMonTra[i].gameObject.animation.Play(TorroRo.YMManager.my.aniDic["Victory01"]);
				_lstMonTra[i].gameObject.animation[TorroRo.YMManager.my.aniDic["Victory01"]].speed = fSpeed;
			}
			break;
		case 2: // 몹 idle
			for(int i=0; i<_lstMonTra.Count; i++) {
				_lstMonTra[i].gameObject.animation.Stop();
			}
			break;
		case 4: // 특수 복장 - 데미지가 강함
			Dir_Mgr._Instance.ReplaceCharDic(strCharacterIdx, true);
			_lstCharTra[3].GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strCharacterIdx));
			break;
		case 18: // 4번째 캐릭 둘러보기
			Vector3 vecTmp = _lstCharTra[3].transform.localEulerAngles;
			vecTmp.y += 180.0f;
			_lstCharTra[3].transform.localEulerAngles = vecTmp;
			vecTmp = transform.FindChild("Pos/MovPos/0003").transform.position;
			_lstCharTra[3].GetComponent<Dir_NavMove>().targetRun(vecTmp, "Move01");
			break;
		case 19: // 4명 한방향 바라보게 하기
			for(int i=0; i<4; i++) {
				// Builds keys "03010001" through "03040001" for i = 0 to 3.
				StringBuilder stbTmp = new StringBuilder();
				stbTmp.Append("030");
				stbTmp.Append(i + 1);
				stbTmp.Append("0001");
				Dir_Mgr._Instance.ReplaceCharDic(stbTmp.ToString(), true);
				_lstCharTra[i].GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(stbTmp.ToString()));
			}
			break;
		}

		// 이동, 몬스터는 카메라 이동만 있으면 자리 원위치
		if(strCharMove == "0004") {
			StringBuilder stbTmpChar = new StringBuilder();
			stbTmpChar.Append("Pos/MovPos/");
			stbTmpChar.Append(strCharMove);
			transform.FindChild("Pos/EnumyPos").transform.localPosition = transform.FindChild (stbTmpChar.ToString()).transform.localPosition;
			for(int i=0; i<_lstMonTra.Count; i++) {
				_lstMonTra[i].gameObject.animation.Play(TorroRo.YMManager.my.aniDic["Idle01"]);
			}
			// 함수만 실행하고 빠져나감
			return;
		}
		switch(strCharAni) {
		case "01": // 이동기
		case "02": // 이동기
			strCharAni = Dir_Mgr._Instance.XmlToAni(strCharAni);
			StringBuilder stbTmp = new StringBuilder();
			stbTmp.Append("Pos/MovPos/");
			stbTmp.Append(strCharMove);
			Vector3 vecTargetPos = transform.FindChild(stbTmp.ToString()).transform.localPosition;
			stbTmp = new StringBuilder();
			stbTmp.Append("Character/");
			stbTmp.Append(strCharacterIdx);
			transform.FindChild(stbTmp.ToString()).gameObject.GetComponent<Dir_NavMove>().targetRun(vecTargetPos, strCharAni);
			if(_nCurTalkIdx + 1 != _nTalkTotalCnt) { // 전부 끝났을 때 상황이 아닌 경우
				StopCoroutine("CameraAni"); // 움직이는 거 기다려서 진행
			}
			break;
		}
	}

	/// <summary>
	/// An empty or "-1" dialogue cell skips the bubble, waits 1 s and advances. A name of "#$"
	/// shows the player's nickname. Lines of 25 or more characters use the large bubble.
	/// </summary>
	private IEnumerator BubbleFadeIn() {
		string strName = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sname"), _nCurTalkIdx);

		// 말풍선 띄우기
		_strTalk = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sdialogue"), _nCurTalkIdx);
		_nTalkCnt = 1;
		_strCurTalkText = string.Empty;
		_nDelTalkText = 0;
		if(_strTalk == string.Empty || _strTalk == "-1") { // 대사가 없으면 그냥 다음으로 넘어가자
			_nCurTalkIdx++;
			yield return new WaitForSeconds(1.0f);
			StopCoroutine("BubbleFadeIn");
			if(_nCurTalkIdx < _nTalkTotalCnt) {
				StartCoroutine("CameraAni");
			}
			else {
				StartCoroutine("EndAni");
			}
			yield break;
		}
		// 이름이 주인공 이름인 경우
		if(strName == "#$") {
			strName = SI_Mgr._Instance.NickName;
		}
		// 대사가 긴 경우
		if(_strTalk.Length < 25) {
			_objBubble = _objParentBubble.transform.FindChild("BubbleSprite").gameObject;
		}
		else {
			_objBubble = _objParentBubble.transform.FindChild("BubbleSpriteL").gameObject;
		}

		_lbBubbleTalk = _objBubble.transform.FindChild("TalkLabel").GetComponent<UILabel>();
		_objBubble.transform.FindChild("NameLabel").GetComponent<UILabel>().text = strName;
		_lbBubbleTalk.text = string.Empty;

		string strCharacter = GetCharIdx();
		StringBuilder sb = new StringBuilder();
		sb.Append("Character/");
		sb.Append(strCharacter);
		Vector3 vecTmp = transform.FindChild(sb.ToString()).transform.position;
		Vector3 tmpVec = _cameraDir.WorldToScreenPoint(vecTmp);
		// Screen coordinates are scaled to a 1136×640 UI space and raised 170 units above the
		// character; for example, x = 960 on a 1920-wide screen becomes 568.
		tmpVec.x = tmpVec.x * (1136.0f / Screen.width);
		tmpVec.y = tmpVec.y * (640.0f / Screen.height) + 170.0f;
		_objBubble.transform.localPosition = tmpVec;
		
		TweenAlpha.Begin(_objBubble, 0.3f, 1);
		yield return new WaitForSeconds(0.4f);
		
		// Touches are only acted on after the 0.4 s fade-in, since QS_EFFECT ignores them until
		// now.
		_eState = E_STORY_STATE.QS_TALKING;
		StartCoroutine("ViewTalk");
	}
	
	/// <summary>
	/// Each run shows the first _nTalkCnt characters, minus the first _nDelTalkText characters
	/// already scrolled away. A trailing backslash is hidden and sets bNocheck. If the label's
	/// processed text did not change after a character was added, the label is taken to be full.
	/// The text is then cut past the next newline, and a following 'n', which advances
	/// _nDelTalkText.
	/// </summary>
	protected IEnumerator ViewTalk() {
		// 대사 한 글자씩 띄워주기
		bool bNocheck = false;

		// 줄 바꿈의 순간 딜레이를 주지 않기 위해
		// 현재 진행될 글자를 파악한다.
		// 조사가 들어가는 것을 방지한다.
		// 줄 바꿈이 있으면 nocheck를 실행해 delete 해준다.
		string strTalk = _strTalk;
		if (_nTalkCnt < _strTalk.Length)
			strTalk = strTalk.Remove (_nTalkCnt);
		if (strTalk[strTalk.Length - 1] == '\\') {
			strTalk = strTalk.Remove(strTalk.Length - 1);
			bNocheck = true;
		}
		if (_nDelTalkText > 0)
			strTalk = strTalk.Substring (_nDelTalkText);
		_lbBubbleTalk.text = strTalk;
		
		string strTmp = _lbBubbleTalk.processedText;
		// 현재 글자와 처리된 글자가 일치하거나 nocheck를 실행하고 한 글자 추가하는 경우
		// 단순히 한 글자 표현해주기만 한다.
		if (strTmp != _strCurTalkText || bNocheck == true) {
			_strCurTalkText = strTmp;
		}
		// 처리된 문자열이 표시된 문자열과 일치하지 않는 경우
		else {
			// 개행 문자 체크 및 분리
			char chTmp = System.Convert.ToChar ("\n");
			int nIdx = strTmp.IndexOf (chTmp, _nDelTalkText) + 1;
			_nDelTalkText = nIdx;
			if (strTalk[_nDelTalkText] == 'n') {
				_nDelTalkText++;
			}
			strTalk = strTalk.Substring (_nDelTalkText);
			_lbBubbleTalk.text = strTalk;
			
			_strCurTalkText = strTmp;
		}
		
		yield return new WaitForSeconds(0.02f);
		
		// Restarting by name gives each character its own coroutine run 0.02 s apart, which
		// OnTouch can cancel with a single StopCoroutine("ViewTalk").
		if(_nTalkCnt < _strTalk.Length) { // 한 글자 누락이 발생할 수 있습니다.
			_nTalkCnt++;
			StopCoroutine("ViewTalk");
			StartCoroutine("ViewTalk");
		}
		else {
			_eState = E_STORY_STATE.QS_TALK;
		}
	}
	
	private IEnumerator BubbleFadeOut() {
		TweenAlpha.Begin(_objBubble, 0.3f, 0);
		yield return new WaitForSeconds(0.4f);
		_nCurTalkIdx++;
		
		if(_nCurTalkIdx < _nTalkTotalCnt) {
			StartCoroutine("CameraAni");
		}
		else {
			StartCoroutine("EndAni");
		}
	}
	
	/// <summary>
	/// The Filter overlay fades in over 3 s, and the tutorial ends only after that wait.
	/// </summary>
	private IEnumerator EndAni() {
		if(!_bSkip) {
			yield return new WaitForSeconds(2.0f);
		}
		transform.FindChild("UI Root/Skip").gameObject.SetActive(false);
		TweenAlpha.Begin(transform.FindChild("UI Root/Filter").gameObject, 3.0f, 1);
		yield return new WaitForSeconds(3.0f);

		TutorialManager.My.endTutorial (null);
	}

	// 감독별 캐릭터 예외 처리
	protected string GetCharIdx() {
		string strCharIdx = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "icharacter", _nCurTalkIdx);
		strCharIdx = ChangeCharIdx(strCharIdx);
		return strCharIdx;
	}

	/// <summary>
	/// Both the "03…" and "13…" forms of a base character map to one fixed variant; for example,
	/// "03010001" and "13010001" both become "13011004". Unlisted indexes are returned unchanged.
	/// </summary>
	protected virtual string ChangeCharIdx(string strCharIdx) {
		switch(strCharIdx) {
		case "03010001":
		case "13010001":
			strCharIdx = "13011004";
			break;
		case "03020001":
		case "13020001":
			strCharIdx = "13021004";
			break;
		case "03030001":
		case "13030001":
			strCharIdx = "13031004";
			break;
		case "03040001":
		case "13040001":
			strCharIdx = "13041004";
			break;
		case "03060001":
		case "13060001":
			strCharIdx = "13062001";
			break;
		case "13080001":
			strCharIdx = "13082006";
			break;
		}
		return strCharIdx;
	}
}
