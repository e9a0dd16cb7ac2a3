using UnityEngine;

// 연출에 세울 캐릭터: 인덱스, 자리, 무기 애니메이션 수
public struct T_CHAR_INFO
{
    public string strIdx;
    public Vector3 vecPos;
    public int nAniCnt;
}
