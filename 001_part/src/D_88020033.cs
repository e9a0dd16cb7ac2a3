/*
 * Stages a scripted scene with six entries from _tCharInfo plus one extra prefab added by AddChar,
 * then reacts to dialogue steps. Start sets base fields, calls Init, fills _tCharInfo and sets
 * facings before StartDirection. CharBehaviour and DirCameraAni both switch on _nCurTalkIdx. At
 * talk 8 one moves entry 0 while the other pans the camera; talks 9 and 12 move entries 1 and 3.
 * Both overrides index _lstCharTra directly, so they depend on the transforms added in Start.
 */
using UnityEngine;
using System;
using TorroRo;

public class D_88020033 : Direction_2DBase
{

    void Start()
    {
        _bEndBegaviour = true;
        _fCharScale = 1.3f;

        Init();

        _fRevisionBubbleY = 50.0f;

        int nLength = 6;
        _tCharInfo = new T_CHAR_INFO[nLength];

        _tCharInfo[0].strIdx = "13010001";
        _tCharInfo[0].vecPos.x = -6.1f;
        _tCharInfo[0].vecPos.y = 0.175f;
        _tCharInfo[0].vecPos.z = -2.0f;
        _tCharInfo[0].nAniCnt = 46;

        _tCharInfo[1].strIdx = "13020001";
        _tCharInfo[1].vecPos.x = -9.5f;
        _tCharInfo[1].vecPos.y = 0.175f;
        _tCharInfo[1].vecPos.z = -2.0f;
        _tCharInfo[1].nAniCnt = 46;

        _tCharInfo[2].strIdx = "13030001";
        _tCharInfo[2].vecPos.x = -6.0f;
        _tCharInfo[2].vecPos.y = 0.175f;
        _tCharInfo[2].vecPos.z = -4.0f;
        _tCharInfo[2].nAniCnt = 46;

        _tCharInfo[3].strIdx = "13040001";
        _tCharInfo[3].vecPos.x = -5.7f;
        _tCharInfo[3].vecPos.y = 0.175f;
        _tCharInfo[3].vecPos.z = -0.0f;
        _tCharInfo[3].nAniCnt = 46;

        _tCharInfo[4].strIdx = "13050001";
        _tCharInfo[4].vecPos.x = -6.0f;
        _tCharInfo[4].vecPos.y = 0.175f;
        _tCharInfo[4].vecPos.z = -5.4f;
        _tCharInfo[4].nAniCnt = 46;

        _tCharInfo[5].strIdx = "13060001";
        _tCharInfo[5].vecPos.x = -5.7f;
        _tCharInfo[5].vecPos.y = 0.175f;
        _tCharInfo[5].vecPos.z = 1.8f;
        _tCharInfo[5].nAniCnt = 46;

        AddCharacter();

        Vector3 vecOri;
        // Every one of the six entries first gets yaw 240. The loop indexes 0 to 5, so _lstCharTra
        // must already hold at least six transforms after AddCharacter.
        for (int i = 0; i < 6; i++)
        {
            vecOri = _lstCharTra[i].transform.localEulerAngles;
            vecOri.y = 240.0f;
            _lstCharTra[i].transform.localEulerAngles = vecOri;
        }

        // Entry 1 is then turned to 60, exactly 180 degrees from the others' 240, so it faces the
        // opposite way until talk 8 turns it again.
        vecOri = _lstCharTra[1].transform.localEulerAngles;
        vecOri.y = 60.0f;
        _lstCharTra[1].transform.localEulerAngles = vecOri;

        CharDefaultStand();

        // AddChar runs after CharDefaultStand, so its transform is not yet in _lstCharTra when
        // that call runs.
        AddChar();

        StartDirection();
    }

    protected override void CharBehaviour()
    {
        string strCharIdx = GetCharIdx();

        switch (_nCurTalkIdx)
        {
            case 8:
                {
                    Vector3 vecRevise;
                    Dir_NavMove script = _lstCharTra[0].GetComponent<Dir_NavMove>();
                    script.targetRun(MovePos(0, -7.7f), "Walk01");
                    script._bEndMove = true;
                    _bMoveEndTalk = true;

                    // Adds 180 to whatever yaw entry 1 holds; from the 60 set in Start this gives
                    // 240, matching the rest of the group.
                    vecRevise = _lstCharTra[1].transform.localEulerAngles;
                    vecRevise.y += 180.0f;
                    _lstCharTra[1].transform.localEulerAngles = vecRevise;
                }
                break;

            case 9:
                {
                    Dir_NavMove script = _lstCharTra[1].GetComponent<Dir_NavMove>();
                    script.targetRun(MovePos(1, -11.8f), "Walk01");
                    script._bEndMove = true;
                    _bMoveEndTalk = true;
                }
                break;

            case 12:
                {
                    Dir_NavMove script = _lstCharTra[3].GetComponent<Dir_NavMove>();
                    script.targetRun(MovePos(3, -6.9f), "Walk01");
                    script._bEndMove = true;
                    _bMoveEndTalk = true;
                }
                break;
        }
    }

    protected override float DirCameraAni()
    {
        // Reads the "ibgm" attribute for the current talk index. Both "-1" and an empty string
        // mean no track change; anything else is played with the true flag.
        string strBgm = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "ibgm", _nCurTalkIdx);
        if (strBgm != "-1" && strBgm != string.Empty)
        {
            SoundManager.my.bgmSoundPlay(strBgm,true);
        }

        float fAniTime = 0.0f;
        // Starts from the camera's current local position so only x is changed; y and z keep their
        // values.
        Vector3 vecRevision = _objMainCamera.transform.localPosition;

        switch (_nCurTalkIdx)
        {
            case 8:
                fAniTime = 1.5f;
                vecRevision.x = -23.8f;

                iTween.MoveTo(_objMainCamera, iTween.Hash("position", vecRevision, "time", fAniTime, "easetype", iTween.EaseType.linear));
                break;
        }

        // The result is 1.5 for talk 8, matching the tween time, and 0.0 for every other talk
        // index.
        return fAniTime;
    }

    private void AddChar()
    {
        string strIdx = "13011004";

        // The key must exist in prefabDic, or the dictionary lookup throws.
        Transform tra = ((GameObject)Instantiate(YMManager.my.prefabDic[strIdx.ToString()])).transform;
        // Appended after the entries from AddCharacter; with six already present it becomes index
        // 6.
        _lstCharTra.Add(tra);

        // Kept inactive while it is reparented, placed and stripped of components, and only
        // activated once that setup is done.
        tra.gameObject.SetActive(false);
        tra.parent = GameObject.Find(_strSceneName).transform.FindChild("Character");
        tra.localPosition = new Vector3(-18.4f, 0.175f, -2.0f);
        tra.localEulerAngles = new Vector3(0.0f, 240.0f, 0.0f);
        // Uses scale 1, not _fCharScale (1.3 here).
        tra.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        // Removes the battle, navigation agent and state machine components. Unity carries out
        // Destroy at the end of the current frame, not immediately.
        Destroy(tra.gameObject.GetComponent<CharBattle>());
        Destroy(tra.gameObject.GetComponent<NavMeshAgent>());
        Destroy(tra.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());

        tra.name = tra.name.Replace("(Clone)", string.Empty);

        tra.gameObject.SetActive(true);

        tra.gameObject.GetComponent<SevenChar>().weaponSet("12011001", 46);
        tra.gameObject.animation.Play(YMManager.my.aniDic["Idle03"]);
    }
}
