/*
 * Runs a two-character walking scene with its own speech bubble placement. Start spawns two
 * characters, clears _bEndMove on both, and sets default stands and NPCs. CharBehaviour moves the
 * pair to consecutive MovPos points at talk indices 0, 4, 8, 11 and 15, from 0001/0002 up to
 * 0009/0010. At 19 it sets the second character's _bEndMove together with _bMoveEndTalk.
 * BubbleFadeIn reads the speaker and dialogue for the current row, skips empty rows, picks a
 * center, short or long bubble, places it over the speaker in a 1136×640 UI space, fades it in and
 * starts ViewTalk.
 */
using UnityEngine;
using System.Collections;
using System.Text;

public class D_88020006 : Direction_3DBase 
{
	void Start () 
	{
		Init();
		AddCharacter(new int[] {46,46});

		_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove = false;
		_lstCharTra[1].GetComponent<Dir_NavMove>()._bEndMove = false;
		CharDefaultStand();
		AddNpc("Idle01");
		StartDirection(); 
	
	}

	protected override void CharBehaviour()
	{
		// vecTmp is declared in case 0 but used by the later cases too, because all switch
		// sections share one scope; it is reassigned before each use.
		switch(_nCurTalkIdx)
		{
		case 0:
			Vector3 vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0001").transform.position;			
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0002").transform.position;			
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			break;
		case 4:
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0003").transform.position;			
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0004").transform.position;			
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			break;
		case 8:
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0005").transform.position;			
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0006").transform.position;			
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			break;
		case 11:
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0007").transform.position;			
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0008").transform.position;			
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			break;
		case 15:
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0009").transform.position;			
			_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0010").transform.position;			
			_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			break;
		case 19:
			_lstCharTra[1].GetComponent<Dir_NavMove>()._bEndMove = true;
			_bMoveEndTalk =true;
			break;
		}
	}


	protected override IEnumerator BubbleFadeIn()
	{
		// The column names come from LanguageMgr, so name and dialogue are read from the
		// language-specific columns of the current row.
		string strName = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sname"), _nCurTalkIdx);
		_strTalk = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sdialogue"), _nCurTalkIdx);
		// The per-line text counters are reset before a new line is shown.
		_nTalkCnt = 1;
		_strCurTalkText = string.Empty;
		_nDelTalkText = 0;
		
		// An empty or -1 dialogue row is skipped: the index advances, and after one second either
		// CameraAni resumes or, once past the last row, EndAni starts.
		if(string.Empty == _strTalk || "-1" == _strTalk)
		{
			_nCurTalkIdx++;
			yield return new WaitForSeconds(1f);
			
			StopCoroutine("BubbleFadeIn");
			if(_nCurTalkIdx < _nTalkTotalCnt)
				_corCameraAni = StartCoroutine("CameraAni");
			else
				StartCoroutine("EndAni");
			yield return null;
		}
		
		// A value of -1 selects the centered bubble; any other value is used as a numeric
		// character id.
		string strCharacter = GetCharIdx();
		if("-1" == strCharacter)
		{	// 가운데 중앙에 있는거
			_objBubble = _objParentBubble.transform.FindChild("BubbleSpriteScream").gameObject;
			_lbBubbleTalk = _objBubble.transform.FindChild("TalkLabel").GetComponent<UILabel>();	
		}
		else
		{	// 어떤 움직이는 케릭터 머리 위에 붙어 있는거
			// The name #$ is replaced by the player's nickname from SI_Mgr.
			if("#$" == strName)
				strName = SI_Mgr._Instance.NickName;
			
			// Dialogue shorter than 25 characters uses the regular bubble; 25 characters or more
			// uses the large one.
			if(_strTalk.Length < 25)
				_objBubble = _objParentBubble.transform.FindChild("BubbleSprite").gameObject;
			else
				_objBubble = _objParentBubble.transform.FindChild("BubbleSpriteL").gameObject;
			
			_lbBubbleTalk = _objBubble.transform.FindChild("TalkLabel").GetComponent<UILabel>();	
			_objBubble.transform.FindChild("NameLabel").GetComponent<UILabel>().text = strName;
			
			StringBuilder sb = new StringBuilder();
			// Ids whose integer division by 1,000,000 gives 13 (13000000 to 13999999) are found
			// under Character/<id>; all other ids are found under Pos/EnumyPos/<id>/<id>.
			// int.Parse throws if the id is not numeric.
			if(int.Parse(strCharacter) / 1000000 == 13)
				sb.Append("Character/");
			else
			{
				sb.Append("Pos/EnumyPos/");
				sb.Append(strCharacter);
				sb.Append("/");
			}
			
							        
			sb.Append(strCharacter);
			Vector3 vecTmp = GameObject.Find(_strSceneName).transform.FindChild(sb.ToString()).transform.position;			
			
			// The screen point is scaled to a 1136×640 reference and raised by 150. For example,
			// on a 2272×1280 screen, point (1136, 640) becomes (568, 470).
			Vector3 tmpVec = _cameraDir.WorldToScreenPoint(vecTmp);
			tmpVec.x = tmpVec.x * (1136f / Screen.width);
			tmpVec.y = tmpVec.y * (640f / Screen.height) + 150f;
							        
			_objBubble.transform.localPosition = tmpVec;
		}
		
		_lbBubbleTalk.text = string.Empty;
		// The alpha fades to 1 over 0.3s, and the 0.4s wait lets the fade finish before the state
		// switches to talking.
		TweenAlpha.Begin(_objBubble, 0.3f, 1f);
		yield return new WaitForSeconds(0.4f);
		_eState = E_STORY_STATE.QS_TALKING;
		
		StartCoroutine("ViewTalk");
	}

}
