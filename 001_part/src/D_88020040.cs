/*
 * Sets up another scripted scene. Start adds six party members and three monsters that share one
 * data index, gives every party member an absolute yaw, turns and mirrors the first monster, and
 * calls StartDirection. During dialogue, CharBehaviour fades the scene's dark filter away at talk
 * 3 and calls CharBattleStand at talk 4. The filter is looked up by name under the scene root when
 * talk 3 is reached, so that object path must exist by then.
 */
using UnityEngine;

public class D_88020040 : Direction_2DBase
{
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
        _tCharInfo[0].vecPos      = new Vector3(5.3f, 0.175f, 1f);
        _tCharInfo[0].nAniCnt     = 46;

        _tCharInfo[1].strIdx      = "13020001";
        _tCharInfo[1].vecPos      = new Vector3(5.2f, 0.175f, 4f);
        _tCharInfo[1].nAniCnt     = 46;

        _tCharInfo[2].strIdx      = "13030001";
        _tCharInfo[2].vecPos      = new Vector3(2.3f, 0.175f, 1f);
        _tCharInfo[2].nAniCnt     = 46;

        _tCharInfo[3].strIdx      = "13040001";
        _tCharInfo[3].vecPos      = new Vector3(2.8f, 0.175f, 4f);
        _tCharInfo[3].nAniCnt     = 46;

        _tCharInfo[4].strIdx      = "13050001";
        _tCharInfo[4].vecPos      = new Vector3(3.65f, 0.175f, 5.4f);
        _tCharInfo[4].nAniCnt     = 46;

        _tCharInfo[5].strIdx      = "13060001";
        _tCharInfo[5].vecPos      = new Vector3(4f, 0.175f, 1f);
        _tCharInfo[5].nAniCnt     = 46;

        AddCharacter();
        CharDefaultStand();

        // Each yaw is an absolute angle in degrees about the vertical axis; the copy, edit and
        // assign pattern is needed because localEulerAngles returns a copy.
        Vector3 vRotate = _lstCharTra[0].transform.localEulerAngles;
        vRotate.y = 93;
        _lstCharTra[0].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[1].transform.localEulerAngles;
        vRotate.y = 80;
        _lstCharTra[1].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[2].transform.localEulerAngles;
        vRotate.y = 296;
        _lstCharTra[2].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[3].transform.localEulerAngles;
        vRotate.y = 250;
        _lstCharTra[3].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[4].transform.localEulerAngles;
        vRotate.y = 105;
        _lstCharTra[4].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[5].transform.localEulerAngles;
        vRotate.y = 105;
        _lstCharTra[5].transform.localEulerAngles = vRotate;


        // Monster Character set
        _tMonInfo = new T_CHAR_INFO[3];
        nCnt = 3;
        // The 1.4 scale is assigned after the party was added, so the party was set up with 1.3.
        _fCharScale = 1.4f;

        // All three monsters use the same data index and differ only in position; only the first
        // is turned and mirrored below, and the other two keep the orientation AddNpc gave them.
        _tMonInfo[0].strIdx = "15011003";
        _tMonInfo[0].vecPos = new Vector3(0f, 0.175f, 2.9f);
        _tMonInfo[0].nAniCnt = 0;

        _tMonInfo[1].strIdx = "15011003";
        _tMonInfo[1].vecPos = new Vector3(8.5f, 0.175f, 0.6f);
        _tMonInfo[1].nAniCnt = 0;

        _tMonInfo[2].strIdx = "15011003";
        _tMonInfo[2].vecPos = new Vector3(7.5f, 0.175f, 5.5f);
        _tMonInfo[2].nAniCnt = 0;

        AddNpc("Idle01");
        vRotate = _lstMonTra[0].transform.localEulerAngles;
        vRotate.y = 110.0f;
        _lstMonTra[0].transform.localEulerAngles = vRotate;

        // vRotate is reused to hold the scale. Negating x mirrors the first monster, so a local
        // scale x of 1 becomes -1, while y and z stay unchanged.
        vRotate = _lstMonTra[0].transform.localScale;
        vRotate.x *= -1;
        _lstMonTra[0].transform.localScale = vRotate;

        StartDirection();
    }

    protected override void CharBehaviour()
    {
        string strCharIndex = GetCharIdx();

        switch( _nCurTalkIdx )
        {
            case 3: // 카메라 천천히 밝아지게.
                // GameObject.Find returns null when no object named _strSceneName exists, and the
                // chained access would then throw. TweenAlpha.Begin fades the filter to alpha 0
                // over 2.5 seconds, and the switch returns without waiting for it.
                TweenAlpha.Begin( GameObject.Find( _strSceneName ).transform.FindChild( "UI Root/Dark_Filter" ).gameObject, 2.5f, 0.0f );
                break;
            case 4: // 뒤에 있는 녀석들도 서있는 모션으로.
                CharBattleStand();
                break;
        }
    }
}
