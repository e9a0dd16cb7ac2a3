/*
 * Drives a scripted story scene as a chain of coroutines over the dialogue sheet named after the
 * current scene. InitBase builds the scene objects and counts the rows, and StartDirection runs
 * CameraAni while fading the cover filter away. For each row, EndMove opens BubbleFadeIn, which
 * reads the speaker and line, places the bubble over the anchor named by BubbleChar and starts
 * ViewTalk to type the line out. Touches move _eState from typing to waiting to fading.
 * BubbleFadeOut then advances _nCurTalkIdx and either restarts CameraAni or runs EndAni, which
 * hands off to SI_Mgr for the next scene. Coroutines are started by name so they can be stopped by
 * name, and subclasses fill in the camera, character and bubble hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Base class for scene directions. It never assigns _cameraDir itself, so a subclass must set it
/// before the first bubble is placed, because BubbleFadeIn projects through it.
/// </summary>
public class Direction_Base : MonoBehaviour {
    protected Camera _cameraDir = null;
    protected Camera _cameraUi = null;
    /// <summary>
    /// Handle of the latest CameraAni run. EndMove only opens a bubble when this is non-null or
    /// _bMoveEndTalk is set.
    /// </summary>
    protected Coroutine _corCameraAni = null;
    protected List<Transform> _lstCharTra = new List<Transform>();
    protected List<Transform> _lstMonTra = new List<Transform>();
    /// <summary>
    /// Lets EndMove open a bubble without a camera animation handle. EndMove clears the flag after
    /// using it.
    /// </summary>
    protected bool _bMoveEndTalk = false;
    /// <summary>
    /// The sheet name is the scene name without its first two characters (set in InitBase).
    /// </summary>
    protected string _strSheetName = string.Empty;
    protected string _strSceneName = string.Empty;
    /// <summary>
    /// When true, ChangeCharIdx uses its fixed table instead of the player's own characters.
    /// </summary>
    protected bool _bStanding = false;

    /// <summary>
    /// Number of dialogue rows in the sheet. _nCurTalkIdx counts from 0, and reaching this value
    /// ends the scene.
    /// </summary>
    protected int _nTalkTotalCnt = 0;
    protected int _nCurTalkIdx = 0;

    /// <summary>
    /// _strTalk is the full line of the row. _nTalkCnt counts how many of its characters ViewTalk
    /// has revealed. _strCurTalkText keeps the label's processedText from the previous step.
    /// _nDelTalkText is how many leading characters are cut so the newest lines stay visible.
    /// </summary>
    protected string _strTalk = string.Empty;
    protected int _nTalkCnt = 0;
    protected string _strCurTalkText = string.Empty;
    protected int _nDelTalkText = 0;
    /// <summary>
    /// Starts in QS_EFFECT, which OnTouch ignores, so touches do nothing until the first line
    /// begins typing.
    /// </summary>
    protected E_STORY_STATE _eState = E_STORY_STATE.QS_EFFECT;
    /// <summary>
    /// When set, EndAni covers the screen before ending and DirEndBehaviour returns false.
    /// </summary>
    protected bool _bEndBegaviour = false;
    protected GameObject _objParentBubble = null;
    protected GameObject _objBubble = null;
    protected UILabel _lbBubbleTalk = null;
    /// <summary>
    /// In BubbleFadeIn, these are added to the bubble position when the direction camera is low (y
    /// below 10). When it is high (y above 12), X is added and Y is subtracted.
    /// </summary>
    protected float _fRevisionBubbleX = 0f;
    protected float _fRevisionBubbleY = 30f;

    protected float _fCharScale = 1f;

    /// <summary>
    /// Drops references and empties the list slots. The lists themselves become null, so nothing
    /// may use them after destruction.
    /// </summary>
    private void OnDestroy() {
        _cameraDir = null;
        _cameraUi = null;
        _corCameraAni = null;
        for (int i = 0; i < _lstCharTra.Count; i++) {
            _lstCharTra[i] = null;
        }
        _lstCharTra = null;
        for (int i = 0; i < _lstMonTra.Count; i++) {
            _lstMonTra[i] = null;
        }
        _lstMonTra = null;

        _objParentBubble = null;
        _objBubble = null;
        _lbBubbleTalk = null;
    }

    protected void InitBase() {
        // A NullReferenceException from closing windows is ignored so scene setup still runs.
        try {
            DelegateWizard.uiAllWindowClose();
        } catch (NullReferenceException) { };

        _strSceneName = SI_Mgr._Instance.SceneName;
        // Throws if the scene name has fewer than two characters.
        _strSheetName = _strSceneName.Substring(2);

        // The scene root must be a GameObject named exactly like the scene with these child paths;
        // otherwise the chained access on the null result throws.
        _objParentBubble = GameObject.Find(_strSceneName).transform.FindChild("UI Root/Bubble").gameObject;

        _cameraUi = GameObject.Find(_strSceneName).transform.FindChild("UI Root/Camera").GetComponent<Camera>();
        // Depth 52 draws the UI camera after any camera of lower depth, so bubbles appear over the
        // direction view.
        _cameraUi.depth = 52f;

        // Rows are counted through the localized name column, so the total depends on that column
        // having an entry for each row.
        _nTalkTotalCnt = AutoXmlParser.Instance.getSheetAttributeList(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sname")).Count;

        // An empty player name keeps the previous nickname. The nickname replaces "#$" markers in
        // lines and speaker names.
        if (string.Empty != UserData.userInfo.player_name) {
            SI_Mgr._Instance.NickName = UserData.userInfo.player_name;
        }
        Transform sceneParentPos = GameObject.Find(_strSceneName).transform;
        // Creates empty containers under the scene root: Character, Monster, and Singleton Object
        // holding a new Dir_Mgr component.
        GameObject objCharacter = new GameObject();
        objCharacter.transform.parent = sceneParentPos;
        objCharacter.name = "Character";

        GameObject objMonster = new GameObject();
        objMonster.transform.parent = sceneParentPos;
        objMonster.name = "Monster";

        GameObject singleObj = new GameObject();
        GameObject dirMgr = new GameObject();
        dirMgr.AddComponent<Dir_Mgr>();
        dirMgr.transform.parent = singleObj.transform;
        dirMgr.name = "Dir_Mgr";
        singleObj.transform.parent = sceneParentPos;
        singleObj.name = "Singleton Object";

        // The touch and skip buttons send their messages to the scene root object.
        sceneParentPos.FindChild("UI Root/TouchCollider").GetComponent<UIButtonMessage>().target = sceneParentPos.gameObject;
        sceneParentPos.FindChild("UI Root/Skip").GetComponent<UIButtonMessage>().target = sceneParentPos.gameObject;
        // The filter starts fully opaque. StartDirection fades it to 0 over 4.5 s, and FadeFilter
        // brings it back to 1.
        sceneParentPos.FindChild("UI Root/Filter").GetComponent<UISprite>().alpha = 1f;
    }

    protected void StartDirection() {
        // CameraAni starts together with the 4.5 s filter fade, so the first camera step plays
        // while the screen is still clearing.
        _corCameraAni = StartCoroutine("CameraAni");
        TweenAlpha.Begin(GameObject.Find(_strSceneName).transform.FindChild("UI Root/Filter").gameObject, 4.5f, 0f);
    }

    #region UI EVENT
    protected virtual void OnTouch() {
        // Only QS_TALKING and QS_TALK react. QS_EFFECT, used during fades and camera steps,
        // swallows touches.
        switch (_eState) {
            case E_STORY_STATE.QS_TALKING:
                // A touch while typing stops ViewTalk and shows the whole line at once, trimmed by
                // TalkCheck to what fits.
                StopCoroutine("ViewTalk");
                _lbBubbleTalk.text = _strTalk;

                TalkCheck();

                _eState = E_STORY_STATE.QS_TALK;
                break;
            case E_STORY_STATE.QS_TALK:
                // The state switches before the fade so repeated touches during BubbleFadeOut are
                // ignored.
                _eState = E_STORY_STATE.QS_EFFECT;
                StartCoroutine("BubbleFadeOut");
                break;
        }
    }

    #region Talk Function
    /// <summary>
    /// Trims the label so the end of the line is visible. processedText is what the label actually
    /// shows; if it is more than one character shorter than the full text, everything up to and
    /// including the first line feed (character 10) of the shown text is cut, along with an 'n'
    /// right after it. The check then repeats recursively. Example: a 90-character line with 60
    /// shown loses its first shown line and is tested again until the label displays nearly all of
    /// it.
    /// </summary>
    protected void TalkCheck() {
        string strMessage = _lbBubbleTalk.text;

        string strTestMsg = _lbBubbleTalk.processedText;

        if (strTestMsg.Length < strMessage.Length - 1) {
            char a = Convert.ToChar(10);

            int nIdx = strTestMsg.IndexOf(a) + 1;
            strMessage = strMessage.Substring(nIdx);
            if (strMessage[0] == 'n') {
                strMessage = strMessage.Remove(0, 1);
            }
            _lbBubbleTalk.text = strMessage;
            TalkCheck();
        }
    }
    #endregion
    /// <summary>
    /// StopAllCoroutines ends typing, fades and camera steps before EndAni, so nothing else
    /// advances the dialogue.
    /// </summary>
    protected void OnSkip() {
        StopAllCoroutines();
        StartCoroutine("EndAni");
    }
    #endregion


    /// <summary>
    /// Opens the next bubble only while rows remain, and only when a camera animation was started
    /// or a talk after the move was requested.
    /// </summary>
    protected void EndMove() {
        if (_nCurTalkIdx < _nTalkTotalCnt) {
            if(_corCameraAni != null || _bMoveEndTalk == true) {
                StartCoroutine("BubbleFadeIn");
                _bMoveEndTalk = false;
            }
        }
    }

    /// <summary>
    /// The base camera step only plays the row's ibgm track; "-1" or empty keeps the current music.
    /// </summary>
    protected virtual IEnumerator CameraAni() {
        string strBgm = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "ibgm", _nCurTalkIdx);
        if("-1" != strBgm && string.Empty != strBgm) {
            SoundManager.my.bgmSoundPlay(strBgm, true);
        }
        yield return null;
    }
    /// <summary>
    /// Returns false without acting when _bEndBegaviour is already set. Otherwise it covers the
    /// screen with the filter and returns true; it does not set the flag itself.
    /// </summary>
    protected virtual bool DirEndBehaviour() {
        if(_bEndBegaviour == true) {
            return false;
        }
        FadeFilter();
        return true;
    }

    protected virtual void CharBehaviour() {        
    }

    #region Bubble Function
    /// <summary>
    /// Loads row _nCurTalkIdx and shows its bubble. The speaker and dialogue columns are named
    /// through LanguageMgr, so the current language is read.
    /// </summary>
    protected virtual IEnumerator BubbleFadeIn() {
        BeforeBubble();

        string strEffSound = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "isound", _nCurTalkIdx);
        // "-1" in isound means the row has no effect sound.
        if("-1" != strEffSound) {
            SoundManager.my.effectSoundStopPlay(strEffSound);
        }
        string strName = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sname"), _nCurTalkIdx);
        _strTalk = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sdialogue"), _nCurTalkIdx);
        _strTalk = _strTalk.Replace("#$", SI_Mgr._Instance.NickName);
        // Typing restarts with one revealed character and nothing cut.
        _nTalkCnt = 1;
        _strCurTalkText = string.Empty;
        _nDelTalkText = 0;
        // A row without dialogue is skipped: the index advances, and after one second the next
        // row's CameraAni or EndAni starts.
        if(string.Empty == _strTalk || "-1" == _strTalk) {
            _nCurTalkIdx++;

            yield return new WaitForSeconds(1f);
            StopCoroutine("BubbleFadeIn");
            if(_nCurTalkIdx < _nTalkTotalCnt) {
                _corCameraAni = StartCoroutine("CameraAni");
            } else {
                StartCoroutine("EndAni");
            }
            
            yield return null;
        }
        if("#$" == strName) {
            strName = SI_Mgr._Instance.NickName;
        }
        // Lines under 25 characters use the small bubble; longer lines use the large one.
        if(_strTalk.Length < 25) {
            _objBubble = _objParentBubble.transform.FindChild("BubbleSprite").gameObject;
        } else {
            _objBubble = _objParentBubble.transform.FindChild("BubbleSpriteL").gameObject;
        }
        _lbBubbleTalk = _objBubble.transform.FindChild("TalkLabel").GetComponent<UILabel>();
        _objBubble.transform.FindChild("NameLabel").GetComponent<UILabel>().text = strName;
        _lbBubbleTalk.text = string.Empty;
        // BubbleChar returns the child path, under the scene root, of the speaker's anchor. The
        // base version is empty, so subclasses supply it.
        StringBuilder sb = BubbleChar();
        Vector3 vecTmp = GameObject.Find(_strSceneName).transform.FindChild(sb.ToString()).transform.position;
        Vector3 tmpVec = _cameraDir.WorldToScreenPoint(vecTmp);
        // The screen point is scaled to a 1136 by 640 layout, then raised by 170. Example: on a
        // 2272x1280 screen, (1136, 640) becomes (568, 320), then (568, 490).
        tmpVec.x *= ((float)1136 / (float)Screen.width);
        tmpVec.y *= ((float)640 / (float)Screen.height);
        tmpVec.y += 170;
        
        // Camera heights from 10 to 12 get no offset.
        if(_cameraDir.transform.localPosition.y < 10f) {
            tmpVec.x += _fRevisionBubbleX;
            tmpVec.y += _fRevisionBubbleY;
        } else if(12f < _cameraDir.transform.localPosition.y) {
            tmpVec.x += _fRevisionBubbleX;
            tmpVec.y -= _fRevisionBubbleY;
        }

        _objBubble.transform.localPosition = tmpVec;
        TweenAlpha.Begin(_objBubble, 0.3f, 1f);

        // Waits slightly longer than the 0.3 s fade before typing starts.
        yield return new WaitForSeconds(0.4f);

        _eState = E_STORY_STATE.QS_TALKING;
        StartCoroutine("ViewTalk");
    }
    protected virtual void BeforeBubble() {
    }

    protected virtual StringBuilder BubbleChar() {
        StringBuilder sb = new StringBuilder();
        return sb;
    }

    /// <summary>
    /// Types the line one character per step. Each step shows the first _nTalkCnt characters, hides
    /// a trailing backslash until the next character arrives, drops the first _nDelTalkText
    /// characters, and compares processedText with the previous step. An unchanged processedText
    /// means the label ran out of room, so _nDelTalkText moves past the next line feed of the shown
    /// text (and a following 'n'), dropping the oldest line. Each step waits 0.02 s; after the last
    /// character the state becomes QS_TALK, so a 50-character line takes at least 1 s.
    /// </summary>
    protected IEnumerator ViewTalk() {
        bool bNocheck = false;
        string strTalk = _strTalk;
        if(_nTalkCnt < _strTalk.Length) {
            strTalk = strTalk.Remove(_nTalkCnt);
        }
        // bNocheck accepts this step's text without the overflow comparison, since the backslash
        // was removed.
        if(strTalk[strTalk.Length - 1] == '\\') {
            strTalk = strTalk.Remove(strTalk.Length - 1);
            bNocheck = true;
        }

        if(0 < _nDelTalkText) {
            strTalk = strTalk.Substring(_nDelTalkText);
        }
        _lbBubbleTalk.text = strTalk;

        string strTmp = _lbBubbleTalk.processedText;
        if(strTmp != _strCurTalkText || bNocheck == true) {
            _strCurTalkText = strTmp;
        } else {
            char a = Convert.ToChar(10);
            if(_nDelTalkText < strTmp.Length) {
                int nIdx = strTmp.IndexOf(a, _nDelTalkText) + 1;
                _nDelTalkText = nIdx;
                if(strTalk[_nDelTalkText] == 'n') {
                    _nDelTalkText++;
                }
                strTalk = strTalk.Substring(_nDelTalkText);
            }      
            _lbBubbleTalk.text = strTalk;
            _strCurTalkText = strTmp;
        }
        
        yield return new WaitForSeconds(0.02f);

        if(_nTalkCnt < _strTalk.Length) {
            _nTalkCnt++;
            // Stopping by name before restarting keeps only one ViewTalk running.
            StopCoroutine("ViewTalk");
            StartCoroutine("ViewTalk");
        } else {
            _eState = E_STORY_STATE.QS_TALK;
        }
        yield return null;
    }

    /// <summary>
    /// Fades the bubble over 0.3 s, waits 0.4 s, then moves to the next row or ends the scene.
    /// </summary>
    protected virtual IEnumerator BubbleFadeOut() {
        TweenAlpha.Begin(_objBubble, 0.3f, 0f);

        yield return new WaitForSeconds(0.4f);

        _nCurTalkIdx++;
        if(_nCurTalkIdx < _nTalkTotalCnt) {
            _corCameraAni = StartCoroutine("CameraAni");
        } else {
            StartCoroutine("EndAni");
        }
    }
    #endregion

    /// <summary>
    /// With _bEndBegaviour set, the screen is covered first. The 2.6 s wait outlasts the 2.5 s
    /// filter tween, so the scene changes behind an opaque filter.
    /// </summary>
    protected IEnumerator EndAni() {
        if(_bEndBegaviour == true) {
            FadeFilter();
            yield return new WaitForSeconds(2.6f);            
        }
        EndDirection();
        yield return null;
    }

    /// <summary>
    /// Hides Skip so it cannot be pressed during the closing fade, then fades the filter to opaque
    /// over 2.5 s.
    /// </summary>
    protected virtual void FadeFilter() {
        GameObject.Find(_strSceneName).transform.FindChild("UI Root/Skip").gameObject.SetActive(false);
        TweenAlpha.Begin(GameObject.Find(_strSceneName).transform.FindChild("UI Root/Filter").gameObject, 2.5f, 1f);
    }

    /// <summary>
    /// Turns off the direction camera object and the UI camera before SI_Mgr moves to the next
    /// scene.
    /// </summary>
    protected virtual void EndDirection() {
        GameObject.Find(_strSceneName).transform.FindChild("D_Camera_move").gameObject.SetActive(false);
        GameObject.Find(_strSceneName).transform.FindChild("UI Root/Camera").gameObject.SetActive(false);
        SI_Mgr._Instance.DirNextScene();
    }

    /// <summary>
    /// Reads icharacter for the current row and maps it through ChangeCharIdx.
    /// </summary>
    protected string GetCharIdx() {
        string strCharIdx = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "icharacter", _nCurTalkIdx);
        strCharIdx = ChangeCharIdx(strCharIdx);
        return strCharIdx;
    }

    /// <summary>
    /// Maps an eight-digit character id, and "-1" passes through unchanged. Only ids whose value
    /// divided by 1000000 is 13 change, and the ten-thousands digit picks a slot: 13020001 gives
    /// 1302 % 10 = 2. If _bStanding is set or the player owns fewer characters than that slot
    /// number, the table below substitutes a fixed id (13020001 becomes 13021004), and unlisted ids
    /// stay as they are. Otherwise the id becomes the DefIndex of the player's character at index
    /// slot - 1, padded to eight digits.
    /// </summary>
    protected virtual string ChangeCharIdx(string strCharIdx) {
        if("-1" == strCharIdx) {
            return strCharIdx;
        }
        int nCharIdx = int.Parse(strCharIdx);
        int nCharType = nCharIdx / 10000 % 10;

        if(((nCharIdx) / 1000000) == 13) {
            if(true == _bStanding || UserData.userInfo.charList.Count < nCharType) {
                switch(strCharIdx) {
                    case "13010001":
                    case "13010004":
                        strCharIdx = "13012001";
                        break;
                    case "13020001":
                        strCharIdx = "13021004";
                        break;
                    case "13030001":
                    case "13130001":
                        strCharIdx = "13031004";
                        break;
                    case "13040001":
                        strCharIdx = "13041004";
                        break;
                    case "13050001":
                    case "13051004":
                        strCharIdx = "13052001";
                        break;
                    case "13060001":
                    case "13061004":
                        strCharIdx = "13062003";
                        break;
                    case "13070001":
                        strCharIdx = "13072002";
                        break;
                    case "13080001":
                        strCharIdx = "13082001";
                        break;
                    default:
                        break;
                }
            } else {
                strCharIdx = UserData.userInfo.charList[nCharType - 1].DefIndex.ToString("00000000");
            }
        }
        return strCharIdx;
    }

}
