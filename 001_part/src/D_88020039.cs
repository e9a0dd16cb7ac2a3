/*
 * Builds a scripted scene. Start fills _tCharInfo with six party entries and _tMonInfo with two
 * monsters, each with a data index, a ground position and a count value, then adds them. It turns
 * some of them to fixed yaw angles and calls StartDirection. As dialogue advances, CharBehaviour
 * sends the second monster running at talk 7 and turns party members 0 and 1 at talks 13 and 14.
 * BeforeBubble turns the first monster around at talk 7. Both hooks key only on _nCurTalkIdx, so
 * renumbering the dialogue rows shifts these actions.
 */
using UnityEngine;

public class D_88020039 : Direction_2DBase
{
    void Start()
    {
        // Both fields are set before Init and before anything is added, so the 1.3 scale is the
        // value in place when AddCharacter runs below.
        _bEndBegaviour = true;
        _fCharScale = 1.3f;

        // Init
        Init();
        
        // Character set
        int nCnt = 6;
        // Indexes 0 to 5 are written directly below, so a shorter array would throw
        // IndexOutOfRangeException.
        _tCharInfo = new T_CHAR_INFO[nCnt];


        _tCharInfo[0].strIdx      = "13010001";
        _tCharInfo[0].vecPos      = new Vector3(-4.9f, 0.175f, -3f);
        _tCharInfo[0].nAniCnt     = 46;

        _tCharInfo[1].strIdx      = "13020001";
        _tCharInfo[1].vecPos      = new Vector3(-4.5f, 0.175f, -1.5f);
        _tCharInfo[1].nAniCnt     = 46;

        _tCharInfo[2].strIdx      = "13030001";
        _tCharInfo[2].vecPos      = new Vector3(-6.2f, 0.175f, -4.5f);
        _tCharInfo[2].nAniCnt     = 46;

        _tCharInfo[3].strIdx      = "13040001";
        _tCharInfo[3].vecPos      = new Vector3(-4.8f, 0.175f, 0);
        _tCharInfo[3].nAniCnt     = 46;

        _tCharInfo[4].strIdx      = "13050001";
        _tCharInfo[4].vecPos      = new Vector3(-6.3f, 0.175f, -3f);
        _tCharInfo[4].nAniCnt     = 46;

        _tCharInfo[5].strIdx      = "13060001";
        _tCharInfo[5].vecPos      = new Vector3(-6.6f, 0.175f, -1.5f);
        _tCharInfo[5].nAniCnt     = 46;

        // The yaw edits right after this index _lstCharTra[0] and [2], so the list must already
        // hold those entries once AddCharacter returns.
        AddCharacter();
        CharDefaultStand();

        // Transform.localEulerAngles returns a copy, so the angles are read into a local, y is
        // changed and the whole vector is assigned back; x and z keep their current values.
        Vector3 vRotate = _lstCharTra[0].transform.localEulerAngles;
        vRotate.y = 65;
        _lstCharTra[0].transform.localEulerAngles = vRotate;

        vRotate = _lstCharTra[2].transform.localEulerAngles;
        vRotate.y = 60;
        _lstCharTra[2].transform.localEulerAngles = vRotate;
		
		

        // Monster Character set
        nCnt = 2;
		// The scale rises to 1.4 only after the party was added, so the party was set up with 1.3.
		_fCharScale = 1.4f;
        _tMonInfo = new T_CHAR_INFO[nCnt];

        _tMonInfo[0].strIdx      = "14030001";
        _tMonInfo[0].vecPos      = new Vector3(-0.9f, 0.175f, -0.64f);
        _tMonInfo[0].nAniCnt     = 0;

        _tMonInfo[1].strIdx      = "14030008";
        _tMonInfo[1].vecPos      = new Vector3(-8.7f, 0.175f, -2.1f);
        _tMonInfo[1].nAniCnt     = 0;

        // The two monsters are turned right after this call to yaw 90 and 120 through _lstMonTra,
        // which must therefore hold at least two entries.
        AddNpc("Idle01");
        vRotate = _lstMonTra[0].transform.localEulerAngles;
        vRotate.y = 90.0f;
        _lstMonTra[0].transform.localEulerAngles = vRotate;

        vRotate = _lstMonTra[1].transform.localEulerAngles;
        vRotate.y = 120.0f;
        _lstMonTra[1].transform.localEulerAngles = vRotate;

        StartDirection();
    }

    protected override void CharBehaviour()
    {
        string strCharIndex = GetCharIdx();

        switch( _nCurTalkIdx )
        {
            case 7: // 고블린이 달아난다.
                // GetComponent returns null when the second monster has no Dir_NavMove, and the
                // next call would then throw.
                Dir_NavMove Namove1 = _lstMonTra[1].GetComponent<Dir_NavMove>();
                Namove1.targetRun(MovePos(0, false, -2.2f, -999f), "Move01");
                // _bEndMove on the mover and _bMoveEndTalk on the scene are raised together right
                // after the run starts, the same pairing D_88020043 uses for its walk at talk 20.
                Namove1._bEndMove = true;
                _bMoveEndTalk = true;
                break;

            case 13: // 카렐 앞으로
                // The yaw is set absolutely to 30, not offset, so the result is the same however
                // the character was turned before.
                Vector3 vecA = _lstCharTra[0].transform.localEulerAngles;
                vecA.y = 30;
                _lstCharTra[0].transform.localEulerAngles = vecA;
                break;

            case 14: // 네로도 앞으로
                Vector3 vecB = _lstCharTra[1].transform.localEulerAngles;
                vecB.y = 165;
                _lstCharTra[1].transform.localEulerAngles = vecB;
                break;
        }
    }

    protected override void BeforeBubble()
    {
        switch( _nCurTalkIdx )
        {
            case 7: // 고블린 방향으로 서기
                Vector3 vecA = _lstMonTra[0].transform.localEulerAngles;
                // Unlike the absolute sets elsewhere, this adds 180 to the current yaw: from the
                // 90 set in Start the monster ends at 270, and a second call for the same talk
                // would turn it back.
                vecA.y += 180.0f;
                _lstMonTra[0].transform.localEulerAngles = vecA;
                break;
        }
    }
}
