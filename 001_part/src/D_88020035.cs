/*
 * Sets up six entries and plays two kinds of reaction by dialogue step. Start fills _tCharInfo,
 * adds and stands the characters, then gives each its own yaw. CharBehaviour plays a two-clip
 * sequence on entry 0 at talks 6, 11 and 13 and walks entry 1 at talk 8.
 */
using UnityEngine;
using TorroRo;

public class D_88020035 : Direction_2DBase
{
    void Start()
    {
        _bEndBegaviour = true;
        _fCharScale = 1.3f;

        Init();

        int nLength = 6;
        _tCharInfo = new T_CHAR_INFO[nLength];

        _tCharInfo[0].strIdx = "13010001";
        _tCharInfo[0].vecPos.x = 2.0f;
        _tCharInfo[0].vecPos.y = 0.175f;
        _tCharInfo[0].vecPos.z = -2.0f;
        // Entry 0 uses 52 here, while every other entry uses 46.
        _tCharInfo[0].nAniCnt = 52;

        _tCharInfo[1].strIdx = "13020001";
        _tCharInfo[1].vecPos.x = -2.2f;
        _tCharInfo[1].vecPos.y = 0.175f;
        _tCharInfo[1].vecPos.z = -2.0f;
        _tCharInfo[1].nAniCnt = 46;

        _tCharInfo[2].strIdx = "13030001";
        _tCharInfo[2].vecPos.x = 0.0f;
        _tCharInfo[2].vecPos.y = 0.175f;
        _tCharInfo[2].vecPos.z = -4.5f;
        _tCharInfo[2].nAniCnt = 46;

        _tCharInfo[3].strIdx = "13040001";
        _tCharInfo[3].vecPos.x = 0.2f;
        _tCharInfo[3].vecPos.y = 0.175f;
        _tCharInfo[3].vecPos.z = -0.0f;
        _tCharInfo[3].nAniCnt = 46;

        _tCharInfo[4].strIdx = "13050001";
        _tCharInfo[4].vecPos.x = -1.3f;
        _tCharInfo[4].vecPos.y = 0.175f;
        _tCharInfo[4].vecPos.z = -4.5f;
        _tCharInfo[4].nAniCnt = 46;

        _tCharInfo[5].strIdx = "13060001";
        _tCharInfo[5].vecPos.x = -1.23f;
        _tCharInfo[5].vecPos.y = 0.175f;
        _tCharInfo[5].vecPos.z = -0.0f;
        _tCharInfo[5].nAniCnt = 46;

        AddCharacter();

        CharDefaultStand();

        // 버니스 셀팅
        Vector3 vecOri;
        // Entry 0 gets 235 and entry 1 gets 115, 120 degrees apart; entries 2 and 4 share 45 and
        // entries 3 and 5 share 155.
        vecOri = _lstCharTra[0].transform.localEulerAngles;
        vecOri.y = 235.0f;
        _lstCharTra[0].transform.localEulerAngles = vecOri;
       

        // 세븐나이츠 캐릭터들 셀팅
        vecOri = _lstCharTra[1].transform.localEulerAngles;
        vecOri.y = 115.0f;
        _lstCharTra[1].transform.localEulerAngles = vecOri;

        vecOri = _lstCharTra[2].transform.localEulerAngles;
        vecOri.y = 45.0f;
        _lstCharTra[2].transform.localEulerAngles = vecOri;

        vecOri = _lstCharTra[3].transform.localEulerAngles;
        vecOri.y = 155.0f;
        _lstCharTra[3].transform.localEulerAngles = vecOri;

        vecOri = _lstCharTra[4].transform.localEulerAngles;
        vecOri.y = 45.0f;
        _lstCharTra[4].transform.localEulerAngles = vecOri;

        vecOri = _lstCharTra[5].transform.localEulerAngles;
        vecOri.y = 155.0f;
        _lstCharTra[5].transform.localEulerAngles = vecOri;

        StartDirection();
    }

    protected override void CharBehaviour()
    {
        string strCharIdx = GetCharIdx();
        switch (_nCurTalkIdx)
        {
            // Three talk indexes share one body, so each of them replays the same pair of clips
            // from the start.
            case 6:
            case 11:
            case 13:
            {
                _lstCharTra[0].animation.Play(YMManager.my.aniDic["DirA05"]);
                // PlayQueued starts DirA06 only after DirA05 ends, so the two play back to back
                // without further calls.
                _lstCharTra[0].animation.PlayQueued(YMManager.my.aniDic["DirA06"]);
            }
            break;


            case 8:
            {
                // Entry 1 needs a Dir_NavMove; GetComponent returns null otherwise and the next
                // line throws.
                Dir_NavMove script = _lstCharTra[1].GetComponent<Dir_NavMove>();
                script.targetRun(MovePos(1, 0.0f), "Walk01");
                // _bEndMove is set on the mover and _bMoveEndTalk on this object in the same step,
                // after targetRun has been issued.
                script._bEndMove = true;
                _bMoveEndTalk = true;
            }
            break;
        }
    }     
}
