using System.Collections.Generic;

// 캐릭터마다 무기 애니메이션 수를 나열해 세운다: AddCharacter(46, 46, 46)
public partial class Direction_3DBase
{
    protected void AddCharacter(int nAniCnt, params int[] narrAniCnt)
    {
        List<int> lstAniCnt = new List<int>();
        lstAniCnt.Add(nAniCnt);
        lstAniCnt.AddRange(narrAniCnt);
        AddCharacter(lstAniCnt.ToArray());
    }
}
