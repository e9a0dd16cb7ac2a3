using System.Collections.Generic;
using UnityEngine;

// 전투 UI: 라운드 목록과 현재 라운드, 라운드별 코인, 보스 여부, 전투 시간(TimerBar1200의 Timer)을 들고
// 다음 라운드 맵(라운드 인덱스 이름의 씬)을 읽고, 마지막 라운드를 이기면 서버에 결과를 보내 승리 화면을 연다.
// UI 창이므로 전투를 떠나 다른 씬이 창을 모두 닫을 때(uiAllWindowClose) 결과 화면과 함께 닫힌다.
public class BattleUI : UIBase
{
    private static BattleUI my;
    public static BattleUI My
    {
        get
        {
            if (my == null)
                my = GameObject.Find("GameScene").transform.FindChild("UI Root/BattleUI").gameObject.GetComponent<BattleUI>();
            return my;
        }
    }

    public int CurRound;
    public bool isBoss;
    public int[] roundCoin;

    private List<string> roundIndexList = new List<string>();
    public List<string> RoundIndexList { get { return roundIndexList; } }

    private Timer timer;
    private Timer BattleTimer
    {
        get
        {
            if (timer == null)
                timer = transform.FindChild("TimerBar1200").gameObject.GetComponent<Timer>();
            return timer;
        }
    }

    public void setRoundList(string[] rounds)
    {
        roundIndexList = new List<string>(rounds);
        CurRound = 0;
    }

    public void addRoundList(string round)
    {
        roundIndexList.Add(round);
    }

    // 다음 라운드 맵으로
    public void nextMapLoad()
    {
        CurRound++;
        BlackScreenLoad.levelLoad(roundIndexList[CurRound - 1].Replace(" ", string.Empty));
    }

    public void timeReset(float maxTime) { BattleTimer.timerSet(maxTime); }
    public void timerStart() { BattleTimer.timerStart(); }
    public void timerStop() { BattleTimer.timerStop(); }
    public float getTime() { return BattleTimer.curTime; }

    // 전투 화면의 옵션 버튼(Option): 전투 옵션 창(속도, 효과, 나가기, 다시 하기, 월드맵)을 연다
    void optionTouch()
    {
        Option.my.open(OptionType.Battle);
    }

    // 전투 시간이 다 차면 라운드를 끝낸다: BattleStage.stageEnd가 남은 유닛으로 승패와 다음 라운드를 가른다
    void Update()
    {
        BattleStage stage = BattleStage.battleStage;
        if (stage != null && stage.isBattleStart && BattleTimer.curTime >= BattleTimer.maxTime)
        {
            stage.isBattleStart = false;
            stage.stageEnd();
        }
    }

    // 마지막 라운드 승리: 약탈이면 약탈 결과, 아니면 스테이지(미션) 결과를 보내고 승리 화면을 연다
    public void end()
    {
        timerStop();
        string uuid = UserData.UserSaveData.Uuid;
        if (BattleStage.IsPlunderMap)
        {
            LWClientApi.api("user/plunder/result/" + uuid, REST.HTTPMethod.PUT, new Dictionary<string, string> {
                { "isSuccess", "0" }, { "cGateHp", "0" }, { "type", Pillage.PlunderMathchType },
                { "t_key", Pillage.DicPlunderMatchUser["key"].ToString() }, { "pTime", ((int)getTime()).ToString() } },
                (code, json) => { Pillage.PlunderSuccess(); BattleResult.My.openPillageVictory(json); });
            return;
        }

        Dictionary<string, string> form = new Dictionary<string, string>(StageSelect.TempMapForm);
        form["time"] = ((int)getTime()).ToString();
        LWClientApi.api("user/kingdom/stage/clear/" + uuid, REST.HTTPMethod.POST, form,
            (code, json) => BattleResult.My.openVictory(json));
    }
}
