/*
 * Continues with the same six entries and monster, now already at local y 1.7, and closes the
 * scene with a walk-off and a filter change. Start builds all six in battle stand facing yaw 115,
 * then adds the monster at scale 0.1 through the local AddNpc. CharBehaviour turns entry 1 around
 * at talk 7 and sets the bubble offset by speaker. DirEndBehaviour walks five entries, makes the
 * filter sprite transparent white and starts EndAni. EndDirection then turns that filter black
 * before handing over to the base class.
 */
using UnityEngine;
using System;
using TorroRo;

public class D_88020037 : Direction_2DBase
{
    void Start()
    {
        _bEndBegaviour = true;
        _fCharScale = 1.3f;

        Init();

        int nLength = 6;
        _tCharInfo = new T_CHAR_INFO[nLength];

        _tCharInfo[0].strIdx = "13010001";
        _tCharInfo[0].vecPos.x = -3.2f;
        _tCharInfo[0].vecPos.y = 0.175f;
        _tCharInfo[0].vecPos.z = -2.0f;
        _tCharInfo[0].nAniCnt = 46;

        _tCharInfo[1].strIdx = "13020001";
        _tCharInfo[1].vecPos.x = -1.1f;
        _tCharInfo[1].vecPos.y = 0.175f;
        _tCharInfo[1].vecPos.z = -2.0f;
        _tCharInfo[1].nAniCnt = 46;

        _tCharInfo[2].strIdx = "13030001";
        _tCharInfo[2].vecPos.x = -2.5f;
        _tCharInfo[2].vecPos.y = 0.175f;
        _tCharInfo[2].vecPos.z = -4.5f;
        _tCharInfo[2].nAniCnt = 46;

        _tCharInfo[3].strIdx = "13040001";
        _tCharInfo[3].vecPos.x = -2.1f;
        _tCharInfo[3].vecPos.y = 0.175f;
        _tCharInfo[3].vecPos.z = -0.0f;
        _tCharInfo[3].nAniCnt = 46;

        _tCharInfo[4].strIdx = "13050001";
        _tCharInfo[4].vecPos.x = -4.5f;
        _tCharInfo[4].vecPos.y = 0.175f;
        _tCharInfo[4].vecPos.z = -4.5f;
        _tCharInfo[4].nAniCnt = 46;

        _tCharInfo[5].strIdx = "13060001";
        _tCharInfo[5].vecPos.x = -4.1f;
        _tCharInfo[5].vecPos.y = 0.175f;
        _tCharInfo[5].vecPos.z = -0.0f;
        _tCharInfo[5].nAniCnt = 46;

        AddCharacter();

        CharBattleStand();

        Vector3 vecOri;
        vecOri = _lstCharTra[0].transform.localEulerAngles;
        vecOri.y = 115.0f;
        _lstCharTra[0].transform.localEulerAngles = vecOri;

        vecOri = _lstCharTra[1].transform.localEulerAngles;
        vecOri.y = 115.0f;
        _lstCharTra[1].transform.localEulerAngles = vecOri;

        vecOri = _lstCharTra[2].transform.localEulerAngles;
        vecOri.y = 115.0f;
        _lstCharTra[2].transform.localEulerAngles = vecOri;

        vecOri = _lstCharTra[3].transform.localEulerAngles;
        vecOri.y = 115.0f;
        _lstCharTra[3].transform.localEulerAngles = vecOri;

        vecOri = _lstCharTra[4].transform.localEulerAngles;
        vecOri.y = 115.0f;
        _lstCharTra[4].transform.localEulerAngles = vecOri;

        vecOri = _lstCharTra[5].transform.localEulerAngles;
        vecOri.y = 115.0f;
        _lstCharTra[5].transform.localEulerAngles = vecOri;


        nLength = 1;
        // The 0.1 scale applies only to the monster; the six characters were already added with
        // 1.3.
        _fCharScale = 0.1f;
        _tMonInfo = new T_CHAR_INFO[nLength];

        _tMonInfo[0].strIdx = "15991001";
        _tMonInfo[0].vecPos.x = 2.1f;
        // Placed at the height the descent in D_88020036 ends on, so it appears already in
        // position.
        _tMonInfo[0].vecPos.y = 1.7f;
        _tMonInfo[0].vecPos.z = -2.0f;
        _tMonInfo[0].nAniCnt = 0;

        AddNpc();

        StartDirection();
    }

    /// <summary>
    /// Builds each _tMonInfo entry into _lstMonTra. Each is instantiated from prefabDic, parented
    /// under Monster, given a mirrored scale from _fCharScale and stripped of its battle and state
    /// machine components. It is then activated with an idle clip.
    /// </summary>
    protected void AddNpc(string strAni = "Idle01")
    {
        if (_tMonInfo == null)
            return;

        int nCnt = _tMonInfo.Length;
        for (int i = 0; i < nCnt; i++)
        {
            string strNpcIdx = _tMonInfo[i].strIdx;
            strNpcIdx = ChangeCharIdx(strNpcIdx);

            Transform tra = ((GameObject)Instantiate(YMManager.my.prefabDic[strNpcIdx.ToString()])).transform;
            _lstMonTra.Add(tra);

            tra.gameObject.SetActive(false);
            tra.parent = GameObject.Find(_strSceneName).transform.FindChild("Monster");
            tra.localPosition = _tMonInfo[i].vecPos;
            tra.localEulerAngles = new Vector3(0.0f, -120.0f, 0.0f);
            tra.localScale = new Vector3(-_fCharScale, _fCharScale, _fCharScale);


            Destroy(tra.gameObject.GetComponent<CharBattle>());
            Destroy(tra.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());

            tra.name = tra.name.Replace("(Clone)", string.Empty);

            tra.gameObject.SetActive(true);
            // 15991001 / 1000000 = 15, so this monster plays "Idle01"; only ids that divide to 14
            // get "Idle03".
            if (int.Parse(strNpcIdx) / 1000000 == 14)
                strAni = "Idle03";

            tra.animation.Play(YMManager.my.aniDic[strAni]);
        }
    }


    protected override void CharBehaviour()
    {
        string strCharIdx = GetCharIdx();
        if ("15991001" == strCharIdx)
            _fRevisionBubbleY = 40f;
        else
            _fRevisionBubbleY = 10f;

        switch (_nCurTalkIdx)
        {
            case 7:
                {
                    Vector3 vecOri;
                    vecOri = _lstCharTra[1].transform.localEulerAngles;
                    // Adds 180 to entry 1's current yaw; from 115 this gives 295, facing away from
                    // the others.
                    vecOri.y += 180.0f;
                    _lstCharTra[1].transform.localEulerAngles = vecOri;
                }
                break;
        }
    }

    /// <summary>
    /// Returns true after issuing the moves. Entry 1 is the only character not sent anywhere.
    /// </summary>
    protected override bool DirEndBehaviour()
    {
        // This MovePos form takes two offsets after the index, and each targetRun uses the
        // "Walk01" clip.
        _lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(MovePos(0, -2.0f, -2.0f), "Walk01");
        _lstCharTra[2].GetComponent<Dir_NavMove>().targetRun(MovePos(2, -2.0f, -3.5f), "Walk01");
        _lstCharTra[3].GetComponent<Dir_NavMove>().targetRun(MovePos(3, -2.0f, -0.5f), "Walk01");
        _lstCharTra[4].GetComponent<Dir_NavMove>().targetRun(MovePos(4, -2.0f, -3.5f), "Walk01");
        _lstCharTra[5].GetComponent<Dir_NavMove>().targetRun(MovePos(5, -2.0f, -0.5f), "Walk01");
        CharDefaultStand();

        UISprite spt = GameObject.Find(_strSceneName).transform.FindChild("UI Root/Filter").GetComponent<UISprite>();
        // The three-argument Color has alpha 1, so alpha is zeroed on the next line to start the
        // filter fully transparent.
        spt.color = new Color(1.0f, 1.0f, 1.0f);
        spt.alpha = 0f;

        // The name-started CameraAni is stopped before EndAni begins, so the two never run at
        // once.
        StopCoroutine("CameraAni");
        StartCoroutine("EndAni");
            
        return true;
    }

    protected override void EndDirection()
    {
        UISprite spt = GameObject.Find(_strSceneName).transform.FindChild("UI Root/Filter").GetComponent<UISprite>();
        // Black with the three-argument Color's alpha of 1, set before base.EndDirection runs.
        spt.color = new Color(0f, 0f, 0f);

        base.EndDirection();
    }
}
