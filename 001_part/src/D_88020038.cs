/*
 * Sets up six characters and two monsters, then walks the monsters in at talk 3. Start adds and
 * stands the characters and turns entries 0 and 2. It then switches _fCharScale to 1.4 for the
 * monsters added by AddNpc and clears _bEndMove on every monster mover. CharBehaviour sends both
 * monsters with MovePos and marks only the first mover with _bEndMove.
 */
using UnityEngine;

public class D_88020038 : Direction_2DBase
{
    void Start()
    {
        _bEndBegaviour = true;
        _fCharScale = 1.3f;

        Init();

        int nLength = 6;
        _tCharInfo = new T_CHAR_INFO[nLength];

        //-8.9f가 기본
        _tCharInfo[0].strIdx = "13010001";
        _tCharInfo[0].vecPos.x = -8.9f;
        _tCharInfo[0].vecPos.y = 0.175f;
        _tCharInfo[0].vecPos.z = -3.0f;
        _tCharInfo[0].nAniCnt = 46;


        _tCharInfo[1].strIdx = "13020001";
        _tCharInfo[1].vecPos.x = -8.5f;
        _tCharInfo[1].vecPos.y = 0.175f;
        _tCharInfo[1].vecPos.z = -1.5f;
        _tCharInfo[1].nAniCnt = 46;

        _tCharInfo[2].strIdx = "13030001";
        _tCharInfo[2].vecPos.x = -10.2f;
        _tCharInfo[2].vecPos.y = 0.175f;
        _tCharInfo[2].vecPos.z = -4.5f;
        _tCharInfo[2].nAniCnt = 46;

        _tCharInfo[3].strIdx = "13040001";
        _tCharInfo[3].vecPos.x = -8.8f;
        _tCharInfo[3].vecPos.y = 0.175f;
        _tCharInfo[3].vecPos.z = 0.0f;
        _tCharInfo[3].nAniCnt = 46;

        _tCharInfo[4].strIdx = "13050001";
        _tCharInfo[4].vecPos.x = -10.2f;
        _tCharInfo[4].vecPos.y = 0.175f;
        _tCharInfo[4].vecPos.z = -3.0f;
        _tCharInfo[4].nAniCnt = 46;

        _tCharInfo[5].strIdx = "13060001";
        _tCharInfo[5].vecPos.x = -10.5f;
        _tCharInfo[5].vecPos.y = 0.175f;
        _tCharInfo[5].vecPos.z = -1.5f;
        _tCharInfo[5].nAniCnt = 46;

        AddCharacter();

        CharDefaultStand();

        Vector3 vecOri;
        vecOri = _lstCharTra[0].transform.localEulerAngles;
        vecOri.y = 65.0f;
        _lstCharTra[0].transform.localEulerAngles = vecOri;

        vecOri = _lstCharTra[2].transform.localEulerAngles;
        vecOri.y = 60.0f;
        _lstCharTra[2].transform.localEulerAngles = vecOri;

        nLength = 2;
        // Changed after AddCharacter, so only the monsters added below see 1.4.
        _fCharScale = 1.4f;
        _tMonInfo = new T_CHAR_INFO[nLength];

        _tMonInfo[0].strIdx = "14030001";
        _tMonInfo[0].vecPos.x = 1.0f;
        _tMonInfo[0].vecPos.y = 0.175f;
        _tMonInfo[0].vecPos.z = -0.64f;
        _tMonInfo[0].nAniCnt = 0;

        _tMonInfo[1].strIdx = "14030008";
        _tMonInfo[1].vecPos.x = 1.7f;
        _tMonInfo[1].vecPos.y = 0.175f;
        _tMonInfo[1].vecPos.z = -2.1f;
        _tMonInfo[1].nAniCnt = 0;

        AddNpc();

        // Every monster must carry a Dir_NavMove; GetComponent returns null otherwise and the
        // assignment throws.
        for (int i = 0; i < _lstMonTra.Count; i++)
            _lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove = false;

        StartDirection();
    }

    protected override void CharBehaviour()
    {
        string strCharIdx = GetCharIdx();

        switch (_nCurTalkIdx)
        {
            case 3:
                {
                    Dir_NavMove mon_move = _lstMonTra[0].GetComponent<Dir_NavMove>();
                    // This MovePos form takes a bool before the offset; monster 0 gets -6 and
                    // monster 1 gets -5.7.
                    mon_move.targetRun(MovePos(0, false, -6f), "Walk01");

                    Dir_NavMove mon_move2 = _lstMonTra[1].GetComponent<Dir_NavMove>();
                    mon_move2.targetRun(MovePos(1, false, -5.7f), "Walk01");

                    // Only the first monster's mover is set; the second keeps the false it was
                    // given in Start.
                    mon_move._bEndMove = true;
                    _bMoveEndTalk = true;
                }
                break;
        }
    }
}
