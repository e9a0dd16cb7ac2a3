using System.Collections.Generic;
using UnityEngine;

// 연출 씬의 캐릭터 상태: 캐릭터마다 전투 자세인지 기억해 대기 동작 이름을 알려 준다.
// 연출 씬이 "Singleton Object/Dir_Mgr"에 붙인다.
public class Dir_Mgr : MonoBehaviour
{
    public static Dir_Mgr _Instance;

    // 캐릭터 인덱스 → 전투 자세 여부
    private Dictionary<string, bool> _dicCharBattle = new Dictionary<string, bool>();

    void Awake()
    {
        _Instance = this;
    }

    void OnDestroy()
    {
        if (_Instance == this)
            _Instance = null;
    }

    public void AddCharDic(string strCharIdx, bool bBattle)
    {
        _dicCharBattle[strCharIdx] = bBattle;
    }

    public void ReplaceCharDic(string strCharIdx, bool bBattle)
    {
        _dicCharBattle[strCharIdx] = bBattle;
    }

    // 전투 자세면 Idle01, 평상시(또는 모르는 캐릭터)는 Idle03
    public string GetCharDicIdleState(string strCharIdx)
    {
        bool bBattle;
        if (_dicCharBattle.TryGetValue(strCharIdx, out bBattle) && bBattle)
            return "Idle01";
        return "Idle03";
    }

    // 연출 캐릭터가 유저가 가진 영웅이면 charList의 위치, 아니면 -1
    public int GetContainCharIdx(string strCharIdx)
    {
        return UserData.userInfo.charList.FindIndex(x => x.DefIndex.ToString("00000000") == strCharIdx);
    }

    // 시트 iaction 값 → 이동 동작: 01 걷기, 02 달리기
    public string XmlToAni(string strAction)
    {
        switch (strAction)
        {
            case "01":
                return "Walk01";
            case "02":
                return "Move01";
        }
        return "Idle03";
    }
}
