/*
 * Sets up a scene with seven party members and two monsters at fixed positions and yaws, then
 * starts the direction. The seventh member stands apart from the other six and is the only
 * character this class moves: at talk 20, CharBehaviour sends it walking with "Walk01" through its
 * Dir_NavMove. Other talk indices trigger nothing here.
 */
using UnityEngine;

public class D_88020043 : Direction_2DBase
{
    void Start()
    {
        _bEndBegaviour = true;
        _fCharScale = 1.3f;

        // Init
        Init();
        
        // Character set
        int nCnt = 7;
        // Seven slots are written by index 0 to 6, and index 6 is also used below and in
        // CharBehaviour, so _lstCharTra must hold seven entries after AddCharacter.
        _tCharInfo = new T_CHAR_INFO[nCnt];


        
        _tCharInfo[0].strIdx      = "13010001";
        _tCharInfo[0].vecPos      = new Vector3(-9.9f, 0.175f, -3f);
        _tCharInfo[0].nAniCnt     = 46;

        _tCharInfo[1].strIdx      = "13020001";
        _tCharInfo[1].vecPos      = new Vector3(-9.5f, 0.175f, -1.5f);
        _tCharInfo[1].nAniCnt     = 46;

        _tCharInfo[2].strIdx      = "13030001";
        _tCharInfo[2].vecPos      = new Vector3(-10.6f, 0.175f, -4.5f);
        _tCharInfo[2].nAniCnt     = 46;

        _tCharInfo[3].strIdx      = "13040001";
        _tCharInfo[3].vecPos      = new Vector3(-9.9f, 0.175f, 0);
        _tCharInfo[3].nAniCnt     = 46;

        _tCharInfo[4].strIdx      = "13050001";
        _tCharInfo[4].vecPos      = new Vector3(-11.3f, 0.175f, -3f);
        _tCharInfo[4].nAniCnt     = 46;

        _tCharInfo[5].strIdx      = "13060001";
        _tCharInfo[5].vecPos      = new Vector3(-11.2f, 0.175f, -1.5f);
        _tCharInfo[5].nAniCnt     = 46;

        _tCharInfo[6].strIdx      = "13070001";
        // Members 0 to 5 stand between x -11.3 and -9.5, while member 6 at x -1.2 is about eight
        // units away from them.
        _tCharInfo[6].vecPos      = new Vector3(-1.2f, 0.175f, -3.9f);
        _tCharInfo[6].nAniCnt     = 46;

        AddCharacter();
        CharDefaultStand();

        Vector3 vRotate = _lstCharTra[0].transform.localEulerAngles;
        vRotate.y = 72;
        _lstCharTra[0].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[1].transform.localEulerAngles;
        vRotate.y = 97;
        _lstCharTra[1].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[2].transform.localEulerAngles;
        vRotate.y = 67;
        _lstCharTra[2].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[3].transform.localEulerAngles;
        vRotate.y = 126;
        _lstCharTra[3].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[4].transform.localEulerAngles;
        vRotate.y = 72;
        _lstCharTra[4].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[5].transform.localEulerAngles;
        vRotate.y = 97;
        _lstCharTra[5].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[6].transform.localEulerAngles;
        vRotate.y = 250;
        _lstCharTra[6].transform.localEulerAngles = vRotate;

        
        // Monster Character set
        _tMonInfo = new T_CHAR_INFO[2];
        // The scale is raised only after the party was added, so the party was set up with 1.3.
        // The two monsters reuse D_88020039's data indexes and stand at x -6 and -5.3, between the
        // group and member 6.
        _fCharScale = 1.4f;

        _tMonInfo[0].strIdx = "14030001";
        _tMonInfo[0].vecPos = new Vector3(-6f, 0.175f, -2.1f);
        _tMonInfo[0].nAniCnt = 0;

        _tMonInfo[1].strIdx = "14030008";
        _tMonInfo[1].vecPos = new Vector3(-5.3f, 0.175f, 0f);
        _tMonInfo[1].nAniCnt = 0;

        AddNpc("Idle01");
        vRotate = _lstMonTra[0].transform.localEulerAngles;
        vRotate.y = 260.0f;
        _lstMonTra[0].transform.localEulerAngles = vRotate;

        vRotate = _lstMonTra[1].transform.localEulerAngles;
        vRotate.y = 300.0f;
        _lstMonTra[1].transform.localEulerAngles = vRotate;

        StartDirection();
    }

    protected override void CharBehaviour()
    {
        string strCharIndex = GetCharIdx();

        switch( _nCurTalkIdx )
        {
            case 20: // 이동.
                // GetComponent returns null if member 6 has no Dir_NavMove, and targetRun would
                // then throw.
                Dir_NavMove Namove = _lstCharTra[6].GetComponent<Dir_NavMove>();
                Namove.targetRun(MovePos(4, -6.2f, -999f), "Walk01");
                // The flags are raised right after the walk starts, the same pairing D_88020039
                // uses for its monster run at talk 7.
                Namove._bEndMove = true;
                _bMoveEndTalk = true;
                break;
        }
    }
}
