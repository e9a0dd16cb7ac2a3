using UnityEngine;

// 캐릭터 nIdx의 지금 자리
public partial class Direction_2DBase
{
    protected Vector3 MovePos(int nIdx)
    {
        return _lstCharTra[nIdx].localPosition;
    }
}
