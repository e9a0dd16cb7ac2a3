/*
 * Places two entries from _tCharInfo, puts them in the battle stand pose, turns entry 1 to yaw 220
 * and starts the direction; no dialogue overrides are defined.
 */
using UnityEngine;

public class D_88020034 : Direction_2DBase
{
    void Start()
    {
        _bEndBegaviour = true;
        _fCharScale = 1.3f;
        _bStanding = true;

        Init();

        int nLength = 2;
        _tCharInfo = new T_CHAR_INFO[nLength];

        _tCharInfo[0].strIdx = "13011004";
        _tCharInfo[0].vecPos.x = -7.0f;
        _tCharInfo[0].vecPos.y = 0.175f;
        _tCharInfo[0].vecPos.z = 3.6f;
        _tCharInfo[0].nAniCnt = 46;

        _tCharInfo[1].strIdx = "13020001";
        _tCharInfo[1].vecPos.x = -3.5f;
        _tCharInfo[1].vecPos.y = 0.175f;
        _tCharInfo[1].vecPos.z = 3.6f;
        _tCharInfo[1].nAniCnt = 46;

        AddCharacter();
        CharBattleStand();

        // Only entry 1 is turned; entry 0 keeps whatever yaw it has after AddCharacter and
        // CharBattleStand.
        Vector3 vecOri = _lstCharTra[1].transform.localEulerAngles;
        vecOri.y = 220.0f;
        _lstCharTra[1].transform.localEulerAngles = vecOri;

        StartDirection();
    }
}
