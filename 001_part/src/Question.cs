/*
 * Runs the intro questionnaire from sheet 88020003. Rows are read in order and grouped by their
 * iindex column, and the groups alternate between talk lines shown one per tap and a four-answer
 * question. _eQuestion gates input: QS_TALK accepts taps, QS_QUETION accepts answers, and
 * QS_EFFECT blocks both while the fade coroutines run and hand control back. Each answer adds its
 * row's iscore to one of four attribute totals chosen by ireward, and after the last row the
 * highest total is sent to Question Scene.
 */
using UnityEngine;
using System.Collections;

public class Question : MonoBehaviour
{
    private GameObject _objStandard;
    private GameObject _objSelected;

    /// <summary>
    /// _nTalkCurIdx is the next sheet row to read. _nStartIidx is the current group's iindex,
    /// compared as a string with each row's iindex.
    /// </summary>
    private int _nTalkTotalCnt;
    private int _nTalkCurIdx;
    private int _nStartIidx;
    private int _nAnswerStartIdx;
    E_QUESTION_STATE   _eQuestion;

    private UILabel _lbCount;
    private int _nQuestionCnt;
    private int _nEffectCnt;

    /// <summary>
    /// One total per attribute; ireward values 1–4 map to indexes 0–3.
    /// </summary>
    private int[] _arrAttributeScore = new int[4];        
    private bool _bEnd;

    private void Awake()
    {
        _objStandard = GameObject.Find("Question Scene").transform.FindChild("UI Root/Question").gameObject;
        _lbCount = transform.FindChild("CountLabel").GetComponent<UILabel>();
        // The row count is taken from the iindex column and bounds every read below.
        _nTalkTotalCnt = AutoXmlParser.Instance.getSheetAttributeList( "88020003", "iindex" ).Count;
    }

    private void OnEnable()
    {
        checkQuestion();
    }

    private void OnDestroy()
    {
        _objStandard = null;
        _objSelected = null;
        _lbCount = null;
    }

    private void onClickQuestion()
    {
        if (_eQuestion == E_QUESTION_STATE.QS_TALK)
        {
            checkQuestion();
        }
    }

    private void OnClickAnswer(GameObject go)
    {
        if (_eQuestion != E_QUESTION_STATE.QS_QUETION)
        {
            return;
        }
        string strSelected = string.Empty;
        int   nAnswerIdx = -1;
        switch (go.name)
        {
            case "questionA":
                strSelected = "A";
                nAnswerIdx = 0;
                break;
            case "questionB":
                strSelected = "B";
                nAnswerIdx = 1;
                break;
            case "questionC":
                strSelected = "C";
                nAnswerIdx = 2;
                break;
            case "questionD":
                strSelected = "D";
                nAnswerIdx = 3;
                break;
        }
        if (nAnswerIdx != -1)
        {
            SoundManager.my.effectSoundPlay("select");
            // Answer rows start at _nAnswerStartIdx, so choice C reads row _nAnswerStartIdx + 2.
            // If that row has ireward 3 and iscore 5, 5 is added to _arrAttributeScore[2].
            _arrAttributeScore[int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("88020003", "ireward", _nAnswerStartIdx + nAnswerIdx)) - 1] += int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("88020003", "iscore", _nAnswerStartIdx + nAnswerIdx));
            _nQuestionCnt++;


            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(_nQuestionCnt.ToString());
            // The divisor is the literal 1, so the label reads '1 / 1' after the first answer.
            sb.Append(" / 1");
            _lbCount.text = sb.ToString();
        }
        System.Text.StringBuilder sb2 = new System.Text.StringBuilder();
        sb2.Append("question");
        sb2.Append(strSelected);
        
        _objSelected = _objStandard.transform.FindChild(sb2.ToString()).gameObject;
        // Input stays blocked until SelecteFade and TextFadeOut finish and call checkQuestion
        // again.
        _eQuestion = E_QUESTION_STATE.QS_EFFECT;
        StartCoroutine("SelecteFade");
    }

    private void checkQuestion()
    {
        if (_nTalkCurIdx < _nTalkTotalCnt)
        {
            string strId = AutoXmlParser.Instance.getXmlAttributeIndexItem("88020003", "iindex", _nTalkCurIdx);
            // A row whose iindex differs from the current group starts a new group: talk switches
            // to question, and any other state switches to talk. _nStartIidx rises by only one per
            // change, so the strings keep matching only if group numbers go up by one.
            if (_nStartIidx.ToString() != strId)
            {
                if (_eQuestion == E_QUESTION_STATE.QS_TALK)
                {
                    _eQuestion = E_QUESTION_STATE.QS_QUETION;
                    // Remembers the first answer row so OnClickAnswer can read its ireward and
                    // iscore.
                    _nAnswerStartIdx = _nTalkCurIdx;
                }
                else
                {
                    _eQuestion = E_QUESTION_STATE.QS_TALK;
                }
                _nStartIidx++;
            }

            if (_eQuestion == E_QUESTION_STATE.QS_TALK)
            {
                _objStandard.transform.FindChild("Question/QuestionLabel").GetComponent<UILabel>().text =
                    AutoXmlParser.Instance.getXmlAttributeIndexItem("88020003", "squestion", _nTalkCurIdx);
                _nTalkCurIdx++;
                _nEffectCnt++;
                // When the next row's squestion is "-1", checkQuestion runs again at once through
                // onClickQuestion, so that row is handled in the same tap.
                if (_nTalkCurIdx < _nTalkTotalCnt && "-1" == AutoXmlParser.Instance.getXmlAttributeIndexItem("88020003", "squestion", _nTalkCurIdx))
                {
                    onClickQuestion();
                }
            }
            else if (_eQuestion == E_QUESTION_STATE.QS_QUETION)
            {
                // Four rows in a row fill answers A–D. The state stays QS_EFFECT until TextFadeIn
                // ends.
                _objStandard.transform.FindChild("questionA/QA_Label").GetComponent<UILabel>().text =
                    AutoXmlParser.Instance.getXmlAttributeIndexItem("88020003", "sselect", _nTalkCurIdx);
                _nTalkCurIdx++;

                _objStandard.transform.FindChild("questionB/QA_Label").GetComponent<UILabel>().text =
                    AutoXmlParser.Instance.getXmlAttributeIndexItem("88020003", "sselect", _nTalkCurIdx);
                _nTalkCurIdx++;

                _objStandard.transform.FindChild("questionC/QA_Label").GetComponent<UILabel>().text =
                    AutoXmlParser.Instance.getXmlAttributeIndexItem("88020003", "sselect", _nTalkCurIdx);
                _nTalkCurIdx++;

                _objStandard.transform.FindChild("questionD/QA_Label").GetComponent<UILabel>().text =
                    AutoXmlParser.Instance.getXmlAttributeIndexItem("88020003", "sselect", _nTalkCurIdx);
                _nTalkCurIdx++;

                _eQuestion = E_QUESTION_STATE.QS_EFFECT;
                StartCoroutine("TextFadeIn");
            }
        }else{
            _objStandard.transform.FindChild("Question/QuestionLabel").GetComponent<UILabel>().text = "(Now Loading...)";
            // _bEnd makes sure the result is sent only once, even if checkQuestion runs again
            // after the last row.
            if (_bEnd)
            {
                return;
            }
            _bEnd = true;

            // The strict comparison keeps the first maximum, and starting at -1 means all-zero
            // totals pick index 0. For example, totals {3,5,5,0} pick index 1 and send 2.
            int nMax = -1;
            int nMaxIndex = 0;
            for (int i = 0; i < _arrAttributeScore.Length; ++i)
            {
                if (nMax < _arrAttributeScore[i])
                {
                    nMax = _arrAttributeScore[i];
                    nMaxIndex = i;
                }
            }
            GameObject.Find("Question Scene").SendMessage("Question", nMaxIndex + 1);
        }
        
   }

    /// <summary>
    /// Waits 0.5 s and then fades the answers in 0.3 s apart, so answers are accepted only after
    /// about 1.7 s.
    /// </summary>
    private IEnumerator TextFadeIn()
    {
        yield return new WaitForSeconds(0.5f);
        TweenAlpha.Begin(_objStandard.transform.FindChild("questionA").gameObject, 0.4f, 1);
        yield return new WaitForSeconds(0.3f);
        TweenAlpha.Begin(_objStandard.transform.FindChild("questionB").gameObject, 0.4f, 1);
        yield return new WaitForSeconds(0.3f);
        TweenAlpha.Begin(_objStandard.transform.FindChild("questionC").gameObject, 0.4f, 1);
        yield return new WaitForSeconds(0.3f);
        TweenAlpha.Begin(_objStandard.transform.FindChild("questionD").gameObject, 0.4f, 1);
        yield return new WaitForSeconds(0.3f);
        _eQuestion = E_QUESTION_STATE.QS_QUETION;
    }

    /// <summary>
    /// Blinks the chosen answer four times between half and full opacity over 0.8 s, then starts
    /// TextFadeOut.
    /// </summary>
    private IEnumerator SelecteFade()
    {
        TweenAlpha.Begin(_objSelected, 0.1f, 0.5f);
        yield return new WaitForSeconds(0.1f);
        TweenAlpha.Begin(_objSelected, 0.1f, 1);
        yield return new WaitForSeconds(0.1f);
        TweenAlpha.Begin(_objSelected, 0.1f, 0.5f);
        yield return new WaitForSeconds(0.1f);
        TweenAlpha.Begin(_objSelected, 0.1f, 1);
        yield return new WaitForSeconds(0.1f);
        TweenAlpha.Begin(_objSelected, 0.1f, 0.5f);
        yield return new WaitForSeconds(0.1f);
        TweenAlpha.Begin(_objSelected, 0.1f, 1);
        yield return new WaitForSeconds(0.1f);
        TweenAlpha.Begin(_objSelected, 0.1f, 0.5f);
        yield return new WaitForSeconds(0.1f);
        TweenAlpha.Begin(_objSelected, 0.1f, 1);
        yield return new WaitForSeconds(0.1f);
        StartCoroutine("TextFadeOut");
    }

    /// <summary>
    /// Fades all four answers out over 1 s and then sets QS_QUETION. checkQuestion then either
    /// switches to a new talk group or, on a row in the same group, shows four more answers.
    /// </summary>
    private IEnumerator TextFadeOut()
    {
        TweenAlpha.Begin(_objStandard.transform.FindChild("questionA").gameObject, 1.0f, 0f);
        TweenAlpha.Begin(_objStandard.transform.FindChild("questionB").gameObject, 1.0f, 0f);
        TweenAlpha.Begin(_objStandard.transform.FindChild("questionC").gameObject, 1.0f, 0f);
        TweenAlpha.Begin(_objStandard.transform.FindChild("questionD").gameObject, 1.0f, 0f);
        yield return new WaitForSeconds(1.0f);
        _eQuestion = E_QUESTION_STATE.QS_QUETION;
        checkQuestion();
    }
}
