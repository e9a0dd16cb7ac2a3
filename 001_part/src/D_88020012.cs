/*
 * Runs a set of scripted 3D cutscenes. Each class builds its cast in Start (Init, AddCharacter,
 * AddNpc), clears `_bEndMove` on every mover, poses them, and only then calls StartDirection. It
 * then reacts to the base class through CharBehaviour, BeforeBubble or DirEndBehaviour, switching
 * on `_nCurTalkIdx` to walk characters to waypoints under the scene's "Pos/MovPos" node. Some
 * steps instead start coroutines or spawn monsters. The classes share the base lists `_lstCharTra`
 * and `_lstMonTra` and the `_bMoveEndTalk` flag. Coroutines are started and stopped by string
 * name, so the name-based StopCoroutine calls can reach them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using TorroRo;
using StateMachine;
public class D_88020012 : Direction_3DBase
{
    void Start()
    {
        // Set before Init. This class keeps the base DirEndBehaviour, while D_88020013, D_88020015
        // and D_88020017 set the same flag and override it.
        _bEndBegaviour = true;
        Init();
        // One argument per character. The three arguments match the indices 0 to 2 used on
        // `_lstCharTra` below.
        AddCharacter (46,46,46);//유니티짱(W),정령술사(M),김남일(M)

        // Every mover starts with `_bEndMove` false. Later steps set it to true on one chosen
        // mover at specific talk indices.
        _lstCharTra [0].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [1].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [2].GetComponent<Dir_NavMove> ()._bEndMove = false;
        CharDefaultStand ();

        //NPC
        AddNpc ("Idle01");

        // Covers however many NPCs AddNpc put into `_lstMonTra`, including none.
        for (int i = 0; i < _lstMonTra.Count; ++i) {
            _lstMonTra[i].GetComponent<Dir_NavMove> ()._bEndMove = false;
        }
        // Needs at least two NPC entries; with fewer, the List indexer throws
        // ArgumentOutOfRangeException.
        _lstMonTra[0].gameObject.animation.Play( YMManager.my.aniDic["Lose02"]);
        _lstMonTra[1].gameObject.animation.Play( YMManager.my.aniDic["Lose02"]);

        // Called last, so every actor already exists and is posed when the direction starts.
        StartDirection ();
    }
}

public class D_88020013 : Direction_3DBase
{
    void Start()
    {
        _bEndBegaviour = true;
        Init();
        AddCharacter (46,46,46);//유니티짱(W),정령술사(M),김남일(M)

        _lstCharTra [0].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [1].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [2].GetComponent<Dir_NavMove> ()._bEndMove = false;
        CharDefaultStand ();

        //NPC
        AddNpc ("Idle01");

        for (int i = 0; i < _lstMonTra.Count; ++i) {
            _lstMonTra[i].GetComponent<Dir_NavMove> ()._bEndMove = false;
        }

        _lstMonTra[0].gameObject.animation.Play(TorroRo.YMManager.my.aniDic["Lose01"]);
        // PlayQueued starts Lose02 only after Lose01 finishes, so the NPC chains the two clips
        // without a coroutine.
        _lstMonTra[0].gameObject.animation.PlayQueued(TorroRo.YMManager.my.aniDic["Lose02"]);

        StartDirection ();
    }

    /// <summary>
    /// Sends all three characters to the same waypoint, swaps the camera coroutine for EndAni, and
    /// returns true.
    /// </summary>
    protected override bool DirEndBehaviour()
    {
        // If the scene object or the "Pos/MovPos/0001" child is missing, Find or FindChild returns
        // null and the `.transform` access throws.
        Vector3 vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0001").transform.position;
        // The three targetRun calls differ only in the last argument: 1.2f, 0.8f, and the overload
        // without it for the third character.
        _lstCharTra [0].GetComponent<Dir_NavMove> ().targetRun (vecPos,"Walk01",1.2f);

        vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0001").transform.position;
        _lstCharTra [1].GetComponent<Dir_NavMove> ().targetRun (vecPos,"Walk01",0.8f);

        vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0001").transform.position;
        _lstCharTra [2].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

        // StopCoroutine with a string stops only coroutines started with the same string, which is
        // how CameraAni must have been started for this to halt it.
        StopCoroutine ("CameraAni");
        StartCoroutine ("EndAni");

        return true;
    }
}

public class D_88020014 : Direction_3DBase
{
    void Start()
    {
        _bEndBegaviour = true;
        Init();
        // Four arguments, matching indices 0 to 3 used below.
        AddCharacter (46,46,46,46);//유니티짱(W),정령술사(M),김남일(M),군인(M)

        _lstCharTra [0].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [1].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [2].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [3].GetComponent<Dir_NavMove> ()._bEndMove = false;
        CharDefaultStand ();

        //NPC
        AddNpc ("Idle01");

        for (int i = 0; i < _lstMonTra.Count; ++i) {
            _lstMonTra[i].GetComponent<Dir_NavMove> ()._bEndMove = false;
        }

        StartDirection ();
    }

    protected override void CharBehaviour()
    {
        // Only talk indices 0, 3, 12 and 14 do anything; every other step falls through the switch
        // untouched.
        switch (_nCurTalkIdx) {
        case 0:
            // vecPos is declared in this case section, but C# scopes it to the whole switch block,
            // so case 3 reuses it and assigns it before use.
            Vector3 vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0001").transform.position;
            _lstCharTra [0].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0002").transform.position;
            _lstCharTra [1].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0003").transform.position;
            _lstCharTra [2].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");
            break;
        // Sends characters 0 to 2 to waypoints 0004 to 0006 with "Move01" instead of "Walk01".
        // Only the third mover is marked with `_bEndMove`.
        case 3:
            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0004").transform.position;
            _lstCharTra [0].GetComponent<Dir_NavMove> ().targetRun (vecPos,"Move01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0005").transform.position;
            _lstCharTra [1].GetComponent<Dir_NavMove> ().targetRun (vecPos,"Move01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0006").transform.position;
            Dir_NavMove compChara3Nav = _lstCharTra [2].GetComponent<Dir_NavMove> ();
            compChara3Nav.targetRun (vecPos,"Move01");
            // Only this mover's `_bEndMove` is set to true, together with `_bMoveEndTalk`, so the
            // step is tied to the third character's move.
            compChara3Nav._bEndMove = true;
            _bMoveEndTalk = true;
            break;
        // No move is issued here; the first NPC is only marked with `_bEndMove` alongside
        // `_bMoveEndTalk`.
        case 12:
            _lstMonTra [0].GetComponent<Dir_NavMove>()._bEndMove = true;
            _bMoveEndTalk = true;
            break;
        case 14:
            // Index 3 exists only because this class adds four characters.
            _lstCharTra [3].GetComponent<Dir_NavMove>()._bEndMove = true;
            _bMoveEndTalk = true;
            break;
        }
    }
}

public class D_88020015 : Direction_3DBase
{
    void Start()
    {
        _bEndBegaviour = true;
        Init();
        AddCharacter (46,46,46,46);//유니티짱(W),정령술사(M),김남일(M),군인(M)

        _lstCharTra [0].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [1].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [2].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [3].GetComponent<Dir_NavMove> ()._bEndMove = false;
        CharDefaultStand ();

        //NPC
        AddNpc ("Idle01");

        for (int i = 0; i < _lstMonTra.Count; ++i) {
            _lstMonTra[i].GetComponent<Dir_NavMove> ()._bEndMove = false;
        }

        StartDirection ();
    }

    protected override bool DirEndBehaviour()
    {
        // Rotates only the first three characters, not index 3, by adding 180 degrees: a y of 30
        // becomes 210.
        for (int i = 0; i < 3; ++i) {
            Vector3 vecPos = _lstCharTra [i].transform.localEulerAngles;
            vecPos.y += 180;
            _lstCharTra [i].transform.localEulerAngles = vecPos;
        }

        // All four characters head to the same waypoint 0001 before EndAni starts.
        Vector3 vecGoPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0001").transform.position;
        _lstCharTra [0].GetComponent<Dir_NavMove> ().targetRun (vecGoPos, "Walk01");

        vecGoPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0001").transform.position;
        _lstCharTra [1].GetComponent<Dir_NavMove> ().targetRun (vecGoPos, "Walk01");

        vecGoPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0001").transform.position;
        _lstCharTra [2].GetComponent<Dir_NavMove> ().targetRun (vecGoPos, "Walk01");

        vecGoPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0001").transform.position;
        _lstCharTra [3].GetComponent<Dir_NavMove> ().targetRun (vecGoPos, "Walk01");

        StopCoroutine ("CameraAni");
        StartCoroutine ("EndAni");

        return true;
    }
}

public class D_88020016 : Direction_3DBase
{
    /// <summary>
    /// Base child index under "Pos/MovPos" for spawning. CreateMonster adds `_nMonCnt` to it to
    /// pick each spawn point.
    /// </summary>
    private int _nMonAppearStartIdx;//몬스터 나오는 포인트 시작위치
    /// <summary>
    /// Counts spawned monsters up to 10. It is never reset, so a second AppearMonster run goes
    /// straight to the bubble.
    /// </summary>
    private int _nMonCnt;//나온 몬스터 수

    void Start()
    {
        Init();
        AddCharacter (46,46,46,46);//유니티짱(W),정령술사(M),김남일(M),군인(M)

        _lstCharTra [0].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [1].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [2].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [3].GetComponent<Dir_NavMove> ()._bEndMove = false;
        CharDefaultStand ();

        //NPC
        AddNpc ("Idle01");

        for (int i = 0; i < _lstMonTra.Count; ++i) {
            _lstMonTra[i].GetComponent<Dir_NavMove> ()._bEndMove = false;
        }

        StartDirection ();
    }

    protected override void CharBehaviour()
    {
        // Read on every call, though only case 10 uses it.
        string sFlagIdx = GetCharIdx();
        switch (_nCurTalkIdx) {
        // Cases 1 and 2 share this path. MonsterWalk decides what to do by reading `_nCurTalkIdx`
        // again after its one-second wait.
        case 1:
        case 2:
            _bMoveEndTalk = true;
            StopCoroutine ("CameraAni");
            StartCoroutine ("MonsterWalk");
            break;
        case 10:
            // The idle state is looked up after ReplaceCharDic, so the lookup sees whatever the
            // replace changed for this flag index.
            Dir_Mgr._Instance.ReplaceCharDic (sFlagIdx, false);
            _lstCharTra [1].GetComponent<KingdomCharacters> ().animationPlay (Dir_Mgr._Instance.GetCharDicIdleState (sFlagIdx));
            break;
        case 13:
            _lstCharTra [0].GetComponent<Dir_NavMove> ()._bEndMove = true;
            _bMoveEndTalk = true;
            break;
        case 17:
            StopCoroutine ("CameraAni");
            _bMoveEndTalk = true;
            // With a start of 8 and ten spawns, the spawn points are children 8 through 17 of
            // "Pos/MovPos".
            _nMonAppearStartIdx = 8;
            StartCoroutine ("AppearMonster");
            break;
        }
    }

    /// <summary>
    /// Runs before the bubble of step 13 and applies the same replace-then-idle sequence as case
    /// 10, but with true and on character 0.
    /// </summary>
    protected override void BeforeBubble()
    {
        string sFlagIdx = GetCharIdx ();
        switch (_nCurTalkIdx) {
        case 13:
            Dir_Mgr._Instance.ReplaceCharDic (sFlagIdx, true);
            _lstCharTra [0].GetComponent<KingdomCharacters> ().animationPlay (Dir_Mgr._Instance.GetCharDicIdleState (sFlagIdx));
            break;
        }
    }

    IEnumerator MonsterWalk()
    {
        // `_nCurTalkIdx` is read only after this wait, so the branch follows its value at that
        // moment.
        yield return new WaitForSeconds(1);

        Vector3 vecPos;
        switch (_nCurTalkIdx) {
        case 1:
            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0003").transform.position;
            _lstCharTra [0].GetComponent<Dir_NavMove> ().targetRun (vecPos,"Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0004").transform.position;
            _lstCharTra [1].GetComponent<Dir_NavMove> ().targetRun (vecPos,"Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0005").transform.position;
            _lstCharTra [2].GetComponent<Dir_NavMove> ().targetRun (vecPos,"Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0006").transform.position;
            _lstCharTra [3].GetComponent<Dir_NavMove> ().targetRun (vecPos,"Walk01");

            // Case 1 turns the first NPC relative to its current facing (+180), while case 2 sets
            // an absolute y of 90.
            vecPos = _lstMonTra [0].transform.localEulerAngles;
            vecPos.y += 180;
            _lstMonTra[0].transform.localEulerAngles = vecPos;
            break;
        case 2:
            vecPos = _lstMonTra [0].transform.localEulerAngles;
            vecPos.y = 90;
            _lstMonTra[0].transform.localEulerAngles = vecPos;
            break;
        }

        // Clears the flag CharBehaviour set for steps 1 and 2, then starts the bubble fade-in.
        _bMoveEndTalk = false;
        StartCoroutine ("BubbleFadeIn");
    }

    IEnumerator AppearMonster()
    {
        // Spawns one monster per pass, waits 0.2 seconds, increments the count and restarts
        // itself. Ten passes take about 2 seconds before the else branch runs.
        if (_nMonCnt < 10) {
            CreateMonster ();
            yield return new WaitForSeconds (0.2f);
            _nMonCnt++;
            // The coroutine restarts itself by string name instead of looping, so
            // StopCoroutine("AppearMonster") from elsewhere could end the chain.
            StopCoroutine ("AppearMonster");
            StartCoroutine ("AppearMonster");
            yield return null;
        } else {
            _bMoveEndTalk = false;
            StartCoroutine ("BubbleFadeIn");
            yield return null;
        }
    }

    private void CreateMonster()
    {
        // Example: with start 8 and `_nMonCnt` 3, child 11 is used. That child's name is the key
        // into `prefabDic`, so a name with no prefab throws KeyNotFoundException.
        GameObject objAppearPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos").transform.GetChild (_nMonAppearStartIdx + _nMonCnt).gameObject;
        string strCharIdx = objAppearPos.transform.name;

        Transform charTra = ((GameObject)Instantiate (YMManager.my.prefabDic[strCharIdx.ToString()])).transform;
        _lstMonTra.Add (charTra);
        // Kept inactive while it is reparented and its components are stripped, then reactivated
        // once setup is done.
        charTra.gameObject.SetActive (false);
        charTra.parent = objAppearPos.transform;
        charTra.localPosition = Vector3.zero;
        charTra.localEulerAngles = Vector3.zero;
        charTra.localScale = Vector3.one;
        // Copies the spawn point's scale but forces x to -1 to mirror the monster; a point scaled
        // (1,1,1) gives (-1,1,1). This overwrites the Vector3.one set just above.
        Vector3 f = objAppearPos.transform.localScale;
        f.x = -1;
        charTra.localScale = f;
        // Unity's Destroy removes components at the end of the frame, not immediately.
        Destroy (charTra.gameObject.GetComponent<CharBattle> ());
        Destroy (charTra.gameObject.GetComponent<StateMachineBehaviour> ());
        // Unity adds "(Clone)" to instantiated names; removing it restores the prefab name.
        charTra.name = charTra.name.Replace ("(Clone)", string.Empty);
        charTra.gameObject.SetActive (true);
        charTra.gameObject.AddComponent<Dir_NavMove> ();
        // init is called right after AddComponent, before `_bEndMove` is set and before any
        // animation plays.
        charTra.gameObject.GetComponent<Dir_NavMove> ().init();
        charTra.gameObject.GetComponent<Dir_NavMove> ()._bEndMove = false;
        charTra.GetComponent<KingdomCharacters> ().animationPlay ("Summon01");
        // Queues Idle01 on every child animation, so each part returns to idle after Summon01.
        for (int i = 0; i < charTra.GetComponent<KingdomCharacters> ().animationgroup.childCount; ++i) {
            charTra.GetComponent<KingdomCharacters> ().animationgroup.GetChild (i).animation.PlayQueued (YMManager.my.aniDic["Idle01"]);
        }
    }
}

public class D_88020017 : Direction_3DBase
{
    void Start()
    {
        _bEndBegaviour = true;
        Init();
        AddCharacter (46,46,46,46);//유니티짱(W),정령술사(M),김남일(M),군인(M)

        _lstCharTra [0].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [1].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [2].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [3].GetComponent<Dir_NavMove> ()._bEndMove = false;
        CharDefaultStand ();

        //NPC
        AddNpc ("Idle01");

        for (int i = 0; i < _lstMonTra.Count; ++i) {
            _lstMonTra[i].GetComponent<Dir_NavMove> ()._bEndMove = false;
        }

        StartDirection ();
    }

    protected override bool DirEndBehaviour()
    {
        StopCoroutine ("CameraAni");
        StartCoroutine ("AppearHideMonster");

        return true;
    }

    /// <summary>
    /// Waits 1 second and spawns one monster at waypoint 0001. After 3 seconds it plays Summon01 in
    /// reverse, waits the state's time, hides the monster and starts EndAni.
    /// </summary>
    protected IEnumerator AppearHideMonster()
    {
        yield return new WaitForSeconds(1);
        Transform traMonster = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0001").transform;
        // Fixed `prefabDic` key; the monster comes from this entry, not from a spawn point name.
        string strCharIdx = "15011034";
        Transform charTra = ((GameObject)Instantiate (YMManager.my.prefabDic[strCharIdx.ToString()])).transform;
        _lstMonTra.Add (charTra);
        charTra.gameObject.SetActive (false);
        // Parents the monster under the scene's "Monster" node but copies the waypoint's local
        // values, not its world position.
        charTra.parent = GameObject.Find (_strSceneName).transform.FindChild ("Monster").transform;
        charTra.localPosition = traMonster.localPosition;
        charTra.localEulerAngles = traMonster.localEulerAngles;
        charTra.localScale = traMonster.localScale;
        Destroy (charTra.gameObject.GetComponent<CharBattle> ());
        Destroy (charTra.gameObject.GetComponent<StateMachineBehaviour> ());
        charTra.name = charTra.name.Replace ("(Clone)", string.Empty);
        charTra.gameObject.SetActive (true);
        charTra.gameObject.AddComponent<Dir_NavMove> ();
        charTra.gameObject.GetComponent<Dir_NavMove> ().init();
        // Uses SevenChar for the summon clip and KingdomCharacters for the animation group, so the
        // prefab needs both components.
        charTra.GetComponent<SevenChar> ().animationPlay ("Summon01");
        for (int i = 0; i < charTra.GetComponent<KingdomCharacters> ().animationgroup.childCount; ++i) {
            charTra.GetComponent<KingdomCharacters> ().animationgroup.GetChild (i).animation.PlayQueued (YMManager.my.aniDic["Idle01"]);
        }
        yield return new WaitForSeconds (3);
        // Setting normalizedTime to 1 and speed to -1 before Play runs Summon01 backwards from its
        // last frame.
        charTra.GetComponent<SevenChar> ().animation [YMManager.my.aniDic["Summon01"]].normalizedTime = 1f;
        charTra.GetComponent<SevenChar> ().animation [YMManager.my.aniDic["Summon01"]].speed = -1;
        charTra.GetComponent<SevenChar> ().animation.Play (YMManager.my.aniDic["Summon01"]);
        // Waits the number of seconds held in the state's time just after Play.
        yield return new WaitForSeconds(charTra.GetComponent<SevenChar> ().animation [YMManager.my.aniDic["Summon01"]].time);
        // Deactivates rather than destroys the monster; it stays in `_lstMonTra`.
        charTra.gameObject.SetActive (false);
        StopCoroutine ("AppearHideMonster");
        StartCoroutine ("EndAni");
        yield return null;
    }
}

public class D_88020020 : Direction_3DBase
{
    /// <summary>
    /// Scene props that Start stops and step 3 plays.
    /// </summary>
    private GameObject _objBloom;
    private GameObject _objStone;

    void Start()
    {
        Init();
        AddCharacter (46,46,46,46,46,46);//유니티짱(W),정령술사(M),김남일(M),군인(M),서큐버스(M),킹(W)

        _lstCharTra [0].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [1].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [2].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [3].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [4].GetComponent<Dir_NavMove> ()._bEndMove = false;
        _lstCharTra [5].GetComponent<Dir_NavMove> ()._bEndMove = false;
        CharDefaultStand ();

        //NPC
        AddNpc ("Idle01");

        for (int i = 0; i < _lstMonTra.Count; ++i) {
            _lstMonTra[i].GetComponent<Dir_NavMove> ()._bEndMove = false;
        }

        // Needs at least two NPC entries; the second is posed in Dead01.
        _lstMonTra[1].GetComponent<KingdomCharacters>().animationPlay("Dead01");

        _objBloom = GameObject.Find (_strSceneName).transform.FindChild ("Pos/Bloom02").gameObject;
        // Both prop animations are stopped at setup, so they play only when step 3 starts them.
        _objBloom.animation.Stop ();

        _objStone = GameObject.Find (_strSceneName).transform.FindChild ("Pos/StoneD").gameObject;
        _objStone.animation.Stop ();

        StartDirection ();
    }

    protected override void CharBehaviour()
    {
        string sFlagIdx = GetCharIdx ();
        switch (_nCurTalkIdx) {
        case 0:
            Vector3 vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0001").transform.position;
            // Kept in a local so `_bEndMove` is set on character 0 only after all six moves are
            // issued.
            Dir_NavMove compChara0Nav = _lstCharTra [0].GetComponent<Dir_NavMove> ();
            compChara0Nav.targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0002").transform.position;
            _lstCharTra [1].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0003").transform.position;
            _lstCharTra [2].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0004").transform.position;
            _lstCharTra [3].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0014").transform.position;
            _lstCharTra [4].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0015").transform.position;
            _lstCharTra [5].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");
            compChara0Nav._bEndMove = true;
            _bMoveEndTalk = true;
            break;
        case 2:
            // The changed flag index picks the idle clip queued after "15" on each animation child
            // of character 1.
            string sChangeFlagIdx = ChangeCharIdx (sFlagIdx);
            for (int i = 0; i < _lstCharTra [1].GetComponent<KingdomCharacters> ().animationgroup.childCount; ++i) {
                _lstCharTra [1].GetComponent<KingdomCharacters> ().animationgroup.GetChild (i).animation.Play ("15");
                _lstCharTra [1].GetComponent<KingdomCharacters> ().animationgroup.GetChild (i).animation.PlayQueued (YMManager.my.aniDic[Dir_Mgr._Instance.GetCharDicIdleState(sChangeFlagIdx)]);
            }
            // Cleared after the clip swap on character 1.
            _lstCharTra [1].gameObject.GetComponent<KingdomCharacters> ().isBattleChar = false;
            break;
        case 3:
            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0005").transform.position;
            _lstCharTra [0].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0006").transform.position;
            _lstCharTra [1].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0007").transform.position;
            _lstCharTra [2].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0008").transform.position;
            _lstCharTra [3].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0016").transform.position;
            _lstCharTra [4].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0017").transform.position;
            _lstCharTra [5].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            // Activated before Play so the bloom object is visible when its clip starts.
            _objBloom.SetActive (true);
            _objBloom.animation.Play ("Blooom02_001");

            _objStone.animation.Play ("StoneD_001");
            break;
        case 6:
            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0009").transform.position;
            Dir_NavMove compChara1Nav = _lstCharTra [1].GetComponent<Dir_NavMove> ();
            compChara1Nav.targetRun (vecPos, "Walk01");
            compChara1Nav._bEndMove = true;
            _bMoveEndTalk = true;
            break;
        case 8:
            // Absolute facing of 335, unlike the relative turn in step 12.
            vecPos = _lstCharTra [1].transform.localEulerAngles;
            vecPos.y = 335;
            _lstCharTra [1].transform.localEulerAngles = vecPos;
            break;
        case 11:
            _lstMonTra [0].GetComponent<Dir_NavMove>()._bEndMove = true;
            _bMoveEndTalk = true;
            break;
        case 12:
            // Relative turn: a y of 10 becomes 60.
            vecPos = _lstCharTra [2].transform.localEulerAngles;
            vecPos.y += 50;
            _lstCharTra [2].transform.localEulerAngles = vecPos;

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0012").transform.position;
            _lstCharTra [0].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01");

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0013").transform.position;
            // The variable named for character 1 now holds character 3's mover, and it is this
            // mover that gets `_bEndMove` at the end of the step.
            compChara1Nav = _lstCharTra [3].GetComponent<Dir_NavMove> ();
            compChara1Nav.targetRun (vecPos, "Walk01");
            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0018").transform.position;
            // Keeps the current x and z angles and sets only y, giving targetRun a facing for the
            // end of the walk.
            Vector3 f = _lstCharTra [4].localEulerAngles;
            f.y = 360;
            _lstCharTra [4].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01",f);

            vecPos = GameObject.Find (_strSceneName).transform.FindChild ("Pos/MovPos/0019").transform.position;
            f = _lstCharTra [5].localEulerAngles;
            f.y = 340;
            _lstCharTra [5].GetComponent<Dir_NavMove> ().targetRun (vecPos, "Walk01",f);

            compChara1Nav._bEndMove = true;
            _bMoveEndTalk = true;
            break;
        }
    }

    protected override void BeforeBubble()
    {
        string sFlagIdx = GetCharIdx ();
        switch (_nCurTalkIdx) {
        case 12:
            // Invoke by method name delays CharWaitBattle by 1 second after the step-12 bubble
            // begins.
            Invoke("CharWaitBattle",1);
            break;
        }
    }

    void CharWaitBattle()
    {
        // Sets fixed y facings, 0 for character 0 and 340 for character 3, before CharBattleStand.
        Vector3 f = _lstCharTra [0].transform.localEulerAngles;
        f.y = 0;
        _lstCharTra [0].transform.localEulerAngles = f;
        f = _lstCharTra [3].transform.localEulerAngles;
        f.y = 340;
        _lstCharTra [3].transform.localEulerAngles = f;
        CharBattleStand();
    }
}
