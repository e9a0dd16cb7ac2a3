using System.Collections.Generic;
using UnityEngine;

// 스테이지 선택의 미션 팝업: StageSelect가 고른 스테이지와 출발 요청 폼을 같이 쓴다
public class StageSelectPopup : MonoBehaviour
{
    public static Dictionary<string, string> TempMapForm
    {
        get { return StageSelect.TempMapForm; }
        set { StageSelect.TempMapForm = value; }
    }

    public string missionName { get { return StageSelect.StageName; } }
}
