/*
 * Places six party members at fixed positions and yaws, with no monsters, and starts the
 * direction. CharBehaviour only re-aims characters: members 0 and 3 turn at talk 3, and member 2
 * turns at talk 5. The positions, and the yaws that members 0 and 2 reach here (320 and 148), are
 * the same values D_88020042 starts its party with.
 */
using UnityEngine;

public class D_88020041 : Direction_2DBase
{
    void Start()
    {
        _bEndBegaviour = true;
        _fCharScale = 1.3f;

        // Init
        Init();
        
        // Character set
        int nCnt = 6;
        // Six slots, filled by index 0 to 5; AddCharacter is called only after all of them are
        // set.
        _tCharInfo = new T_CHAR_INFO[nCnt];


        _tCharInfo[0].strIdx      = "13010001";
        _tCharInfo[0].vecPos      = new Vector3(0.7f, 0.175f, -4.5f);
        _tCharInfo[0].nAniCnt     = 46;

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
        CharDefaultStand();

        // Each angle is an absolute yaw in degrees; it is copied out, edited and written back
        // because localEulerAngles returns a copy.
        Vector3 vRotate = _lstCharTra[0].transform.localEulerAngles;
        vRotate.y = 32;
        _lstCharTra[0].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[1].transform.localEulerAngles;
        vRotate.y = 223;
        _lstCharTra[1].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[2].transform.localEulerAngles;
        vRotate.y = 60;
        _lstCharTra[2].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[3].transform.localEulerAngles;
        vRotate.y = 120;
        _lstCharTra[3].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[4].transform.localEulerAngles;
        vRotate.y = 149;
        _lstCharTra[4].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[5].transform.localEulerAngles;
        vRotate.y = 127;
        _lstCharTra[5].transform.localEulerAngles = vRotate;

        // No monster array is built in this scene, and StartDirection runs right after the party
        // is placed and turned.
        StartDirection();
    }

    protected override void CharBehaviour()
    {
        string strCharIndex = GetCharIdx();

        switch( _nCurTalkIdx )
        {
            case 3: //커트씬 트리거
                // Both turns happen in the same step as absolute angles: member 0 goes from 32 to
                // 320, and member 3 goes from 120 to 55.
                Vector3 vRotate = _lstCharTra[0].transform.localEulerAngles;
                vRotate.y = 320;
                _lstCharTra[0].transform.localEulerAngles = vRotate;

                vRotate = _lstCharTra[3].transform.localEulerAngles;
                vRotate.y = 55;
                _lstCharTra[3].transform.localEulerAngles = vRotate;
                break;

            case 5: //커트씬 트리거
                // Member 2 goes from 60 to 148. A new local name is used because C# switch
                // sections share one scope, and vRotate is already declared in case 3.
                Vector3 vRotate2 = _lstCharTra[2].transform.localEulerAngles;
                vRotate2.y = 148;
                _lstCharTra[2].transform.localEulerAngles = vRotate2;
                break;
        }
    }
}
