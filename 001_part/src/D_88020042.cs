/*
 * Plays a flashback. Awake gathers three child groups and hides them, and Start adds the party but
 * keeps it hidden. The Remembrance coroutine then shows one group at a time behind a fading "UI
 * Root/Filter" overlay. CharBehaviour changes _eDR_State at set talk indices, and after each line
 * the overridden BubbleFadeOut compares it with _eDR_preState to choose between a cross-fade and
 * the next bubble. Once the state reaches DR_END, the party reappears and dialogue continues
 * through the base BubbleFadeIn and CameraAni.
 */
using System.Collections;
using UnityEngine;
using TorroRo;

public class D_88020042 : Direction_2DBase
{
    /// <summary>
    /// The groups are indexed by the flashback state cast to int, so every state used as an index
    /// must map to 0, 1 or 2.
    /// </summary>
    private GameObject[] _objarrRemember;
    /// <summary>
    /// _eDR_preState tracks the group on screen and _eDR_State the one requested; both start at
    /// DR_END and are set to DR_1 in Start.
    /// </summary>
    private E_DIR_REMEMBRANCE _eDR_preState = E_DIR_REMEMBRANCE.DR_END;
    private E_DIR_REMEMBRANCE _eDR_State    = E_DIR_REMEMBRANCE.DR_END;

    void Awake()
    {
        // Awake runs before Start, so the groups are hidden before the party is added or any fade
        // begins. A missing child name would make the .gameObject access throw.
        _objarrRemember = new GameObject[3];
        _objarrRemember[0] = transform.FindChild( "SK_InnerSide_42_001" ).gameObject;
        _objarrRemember[1] = transform.FindChild( "SK_InnerSide_42_002" ).gameObject;
        _objarrRemember[2] = transform.FindChild( "SK_InnerSide_42_003" ).gameObject;

        _objarrRemember[0].SetActive( false );
        _objarrRemember[1].SetActive( false );
        _objarrRemember[2].SetActive( false );
    }

    void Start()
    {
        _bEndBegaviour = true;
        _fCharScale = 1.3f;

        // Init
        Init();

        // Character set
        int nCnt = 6;
        _tCharInfo = new T_CHAR_INFO[nCnt];


        _tCharInfo[0].strIdx      = "13010001";
        _tCharInfo[0].vecPos      = new Vector3(0.7f, 0.175f, -4.5f);
        // Member 0 gets a count of 53 here, while the other members keep 46.
        _tCharInfo[0].nAniCnt     = 53;

        _tCharInfo[1].strIdx      = "13020001";
        _tCharInfo[1].vecPos      = new Vector3(0.2f, 0.175f, -0.7f);
        _tCharInfo[1].nAniCnt     = 46;

        _tCharInfo[2].strIdx      = "13030001";
        _tCharInfo[2].vecPos      = new Vector3(-2.2f, 0.175f, 0.3f);
        _tCharInfo[2].nAniCnt     = 46;

        _tCharInfo[3].strIdx      = "13040001";
        _tCharInfo[3].vecPos      = new Vector3(-2.5f, 0.175f, -4.8f);
        _tCharInfo[3].nAniCnt     = 46;

        _tCharInfo[4].strIdx      = "13050001";
        _tCharInfo[4].vecPos      = new Vector3(-1f, 0.175f, -0.2f);
        _tCharInfo[4].nAniCnt     = 46;

        _tCharInfo[5].strIdx      = "13060001";
        _tCharInfo[5].vecPos      = new Vector3(-2.9f, 0.175f, -2.5f);
        _tCharInfo[5].nAniCnt     = 46;

        AddCharacter();

        // The party is added but deactivated at once; Remembrance reactivates all of them only on
        // its DR_END path.
        for(int i = 0; i < _lstCharTra.Count; i++)
            _lstCharTra[i].gameObject.SetActive( false );

        Vector3 vRotate = _lstCharTra[0].transform.localEulerAngles;
        vRotate.y = 320;
        _lstCharTra[0].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[1].transform.localEulerAngles;
        vRotate.y = 185;
        _lstCharTra[1].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[2].transform.localEulerAngles;
        vRotate.y = 148;
        _lstCharTra[2].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[3].transform.localEulerAngles;
        vRotate.y = 100;
        _lstCharTra[3].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[4].transform.localEulerAngles;
        vRotate.y = 149;
        _lstCharTra[4].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[5].transform.localEulerAngles;
        vRotate.y = 127;
        _lstCharTra[5].transform.localEulerAngles = vRotate;

        
        // With both states equal to DR_1, the first Remembrance run skips the cross-fade branch
        // and shows the DR_1 group directly; Remembrance is started here in place of
        // StartDirection.
        _eDR_preState = E_DIR_REMEMBRANCE.DR_1;
        _eDR_State    = E_DIR_REMEMBRANCE.DR_1;

        StartCoroutine( "Remembrance" );
    }

    IEnumerator Remembrance()
    {
        GameObject objFilter = GameObject.Find( _strSceneName ).transform.FindChild( "UI Root/Filter" ).gameObject;

        // A group change is a cross-fade: the filter goes opaque over 1.5 s, the 1.6 s wait lets
        // that tween finish, and then the old group is hidden and _eDR_preState catches up.
        if(_eDR_State != E_DIR_REMEMBRANCE.DR_1)
        {
            TweenAlpha.Begin( objFilter, 1.5f, 1.0f );
            yield return new WaitForSeconds(1.6f);
            _objarrRemember[(int)_eDR_preState].SetActive(false);
            _eDR_preState = _eDR_State;
        }

        if( _eDR_State != E_DIR_REMEMBRANCE.DR_END )
        {
            // Before Play is called on the group's "Char" child, the clip's normalized time is set
            // to 1, its end.
            _objarrRemember[(int)_eDR_State].SetActive( true );

            _objarrRemember[(int)_eDR_State].transform.FindChild("Char").gameObject.GetComponent<Animation>()["SK_Remember_72_C_001"].normalizedTime = 1;
            _objarrRemember[(int)_eDR_State].transform.FindChild("Char").gameObject.animation.Play("SK_Remember_72_C_001");
            
            // The bubble routine and the 1.5 s filter fade start together, and the coroutine waits
            // 1.6 s.
            StartCoroutine( "R_BubbleFadeIn" );
            TweenAlpha.Begin( objFilter, 1.5f, 0.0f );
            yield return new WaitForSeconds(1.6f);
        }
        else
        {
            // Example trace: talk 9 sets DR_END, the branch above hides the DR_3 group and sets
            // _eDR_preState to DR_END, and this branch brings the party back. Member 0 plays
            // DirA05 with DirA06 queued, the filter clears over 4.5 s, and the base BubbleFadeIn
            // is kept in _corCameraAni.
            for(int i = 0; i < _lstCharTra.Count; i++)
                _lstCharTra[i].gameObject.SetActive( true );

            CharDefaultStand();

            _lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic["DirA05"]);
            _lstCharTra[0].gameObject.animation.PlayQueued(YMManager.my.aniDic["DirA06"]);
            TweenAlpha.Begin( objFilter, 4.5f, 0.0f );
            _corCameraAni = StartCoroutine( "BubbleFadeIn" );
        }
    }
    
    IEnumerator RemembranceAni(string strAni)
    {
        // Plays the named clip on the current group's "Char", clears _bMoveEndTalk and finishes
        // after one frame. It is started by name, with the clip name as its single argument.
        _objarrRemember[(int)_eDR_State].transform.FindChild("Char").gameObject.GetComponent<Animation>().Play( strAni );
        _bMoveEndTalk = false;

        yield return null;
    }

    protected virtual IEnumerator R_BubbleFadeIn()
    {
        BeforeBubble();

        // Name and dialogue are read from row _nCurTalkIdx, using columns whose names are looked
        // up per language. Every "#$" in the dialogue becomes the player nickname, but the name is
        // replaced only when it is exactly "#$".
        string strName        = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sname"       ), _nCurTalkIdx);
        _strTalk              = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, LanguageMgr._Instance.getSheetLanguageString("sdialogue"   ), _nCurTalkIdx);
        _strTalk              = _strTalk.Replace("#$", SI_Mgr._Instance.NickName);

        // These counters are reset before ViewTalk is started at the end of this routine.
        _nTalkCnt       = 1;
        _strCurTalkText = string.Empty;
        _nDelTalkText   = 0;

        if(strName == "#$")
            strName = SI_Mgr._Instance.NickName;

        // A 24-character line takes BubbleSprite, and a line of 25 or more takes BubbleSpriteL.
        if(_strTalk.Length < 25)
            _objBubble = _objParentBubble.transform.FindChild( "BubbleSprite" ).gameObject;
        else
            _objBubble = _objParentBubble.transform.FindChild( "BubbleSpriteL" ).gameObject;

        _lbBubbleTalk = _objBubble.transform.FindChild("TalkLabel").GetComponent<UILabel>();
        _objBubble.transform.FindChild("NameLabel").GetComponent<UILabel>().text = strName;
        _lbBubbleTalk.text = string.Empty;

        Vector3 tmpVec = _objBubble.transform.localPosition;
        // An "icharacter" value of "1" puts the bubble at x 346, and any other value puts it at x
        // 794; y is 393 in both cases.
        if(AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "icharacter", _nCurTalkIdx) == "1")
        {
            tmpVec.x = 346.0f;
            tmpVec.y = 393.0f;
        }
        else
        {
            tmpVec.x = 794.0f;
            tmpVec.y = 393.0f;
        }
        _objBubble.transform.localPosition = tmpVec;
        
        TweenAlpha.Begin( _objBubble, 0.3f, 1.0f );

        // The 0.4 s wait outlasts the 0.3 s fade before the state switches to talking.
        yield return new WaitForSeconds( 0.4f );

        // 말하는 중.
        _eState = E_STORY_STATE.QS_TALKING;
        StartCoroutine( "ViewTalk" );
    }
    protected override IEnumerator BubbleFadeOut()
    {
        TweenAlpha.Begin( _objBubble, 0.3f, 0.0f );

        yield return new WaitForSeconds( 0.4f );

        // The index advances only after the bubble has faded, and EndAni runs once it reaches
        // _nTalkTotalCnt.
        _nCurTalkIdx++;
        if(_nCurTalkIdx < _nTalkTotalCnt)
        {
            // On the DR_END path, CameraAni takes over and the third group is hidden;
            // CharBehaviour is not called from this branch.
            if(_eDR_State == E_DIR_REMEMBRANCE.DR_END)
            {
                _corCameraAni = StartCoroutine( "CameraAni" );
                _objarrRemember[2].SetActive(false);
            }
            else
            {
                // CharBehaviour must run first because it may change _eDR_State. For example, talk
                // 3 requests DR_2 while DR_1 is showing, which starts a cross-fade; with no
                // change, the next bubble opens after 0.8 s.
                CharBehaviour();

                if(_eDR_preState != _eDR_State)
                    StartCoroutine( "Remembrance" );
                else
                {
                    yield return new WaitForSeconds(0.8f);
                    StartCoroutine( "R_BubbleFadeIn" );
                }
            }
        }
        else
        {
            StartCoroutine( "EndAni" );
        }
    }

    protected override void CharBehaviour()
    {
        switch( _nCurTalkIdx )
        {
            // Talks 1 and 6 play clip 002 and talks 2 and 7 play clip 001, each on whichever group
            // is currently showing.
            case 1:
            case 6:
                StartCoroutine("RemembranceAni", "SK_Remember_72_C_002");
                break;
            case 2:
            case 7:
                StartCoroutine("RemembranceAni", "SK_Remember_72_C_001");
                break;
            case 3: // 소수의 시체 방향 전환.
                _eDR_State = E_DIR_REMEMBRANCE.DR_2;
                break;
            case 5: // 다수의 시체 + 커트씬.
                _eDR_State = E_DIR_REMEMBRANCE.DR_3;
                break;
            case 9: // 현재 기억상황 종료.
                _eDR_State = E_DIR_REMEMBRANCE.DR_END;
                break;

            // This replays on member 0 the same DirA05 and queued DirA06 that the DR_END path of
            // Remembrance plays.
            case 10: // 카렐 각성 연출.
                _eDR_State = E_DIR_REMEMBRANCE.DR_END;
                _lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic["DirA05"]);
                _lstCharTra[0].gameObject.animation.PlayQueued(YMManager.my.aniDic["DirA06"]);
                break;

            case 19: // 화면 깜빡이는 연출.
                // _bMoveEndTalk is raised here and cleared by TwinkleFilter when it finishes, and
                // TwinkleFilter then starts BubbleFadeIn itself.
                _bMoveEndTalk = true;
                _lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic["DirA07"]);
                _lstCharTra[0].gameObject.animation.PlayQueued(YMManager.my.aniDic["Idle03"]);
                StartCoroutine( "TwinkleFilter" );
                break;
        }
    }

    IEnumerator TwinkleFilter()
    {
        UISprite sprFilter = GameObject.Find( _strSceneName ).transform.FindChild( "UI Root/Filter" ).GetComponent<UISprite>();
        // The filter is tinted white and faded in over 1.5 s, held until 2 s, and faded out over 1
        // s. It is reset to black at alpha 0 after 1.5 s, which matters because Remembrance uses
        // the same filter for its dark fades.
        sprFilter.color = new Color(1,1,1);
        sprFilter.alpha = 0;
        TweenAlpha.Begin( sprFilter.gameObject, 1.5f, 1.0f );
        yield return new WaitForSeconds( 2.0f );
        TweenAlpha.Begin( sprFilter.gameObject, 1.0f, 0.0f );
        yield return new WaitForSeconds( 1.5f );
        sprFilter.color = new Color(0,0,0);
        sprFilter.alpha = 0;

        _bMoveEndTalk = false;
        StartCoroutine( "BubbleFadeIn" );
    }
}
