using UnityEngine;

// 씬 이동과 연출(D_880200xx) 관리: 로딩 팁/연출 로딩을 거쳐 씬을 읽고,
// 전투 위에 연출 씬을 겹쳐 열었다가 끝나면 닫고 이어서 할 일을 부른다.
public class SI_Mgr
{
    private static SI_Mgr _instance;
    public static SI_Mgr _Instance
    {
        get
        {
            if (_instance == null)
                _instance = new SI_Mgr();
            return _instance;
        }
    }

    public delegate void DirEnd();

    public string NickName = string.Empty;
    public string SceneName = string.Empty;
    public E_TUTORIAL_STATE TS_State = E_TUTORIAL_STATE.TS_PROVISION;

    private DirEnd _dirEnd;

    public static void SystemLog(string strLog)
    {
        Debug.Log(strLog);
    }

    // 로딩 팁을 보여 주며 씬을 읽는다
    public static void LoadLevel(string strSceneName)
    {
        GameObject objTip = GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/LoadingTip").gameObject;
        objTip.SetActive(true);
        objTip.GetComponent<LoadingTip>().StartLoadingTip(strSceneName);
    }

    // 연출 로딩 화면(게이지)을 보여 주며 씬을 읽는다
    public static void DirectionLoading_NextScene(string strSceneName)
    {
        GameObject objLoading = GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/DirectionLoading").gameObject;
        objLoading.SetActive(true);
        objLoading.GetComponent<DirectionLoading>().StartLoading(strSceneName);
    }

    public static void SetLayer(Transform tra, int nLayer)
    {
        tra.gameObject.layer = nLayer;
        for (int i = 0; i < tra.childCount; i++)
            SetLayer(tra.GetChild(i), nLayer);
    }

    // 약탈 튜토리얼을 마치지 않았으면 연다
    public static void Start_TutoPlunder()
    {
        if (!UserData.userInfo.tutorialListInfo.Contains(((int)E_TUTORIAL_STATE.TS_PLUNDER).ToString()))
            GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Tuto_Plunder").gameObject.SetActive(true);
    }

    // 상점(우편, 기록, 충전) 튜토리얼을 마치지 않았으면 연다
    public static void Start_TutoStore()
    {
        if (!UserData.userInfo.tutorialListInfo.Contains("33000"))
            GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Tuto_Store").gameObject.SetActive(true);
    }

    // 약관 동의 → 질문 순서로 아직 하지 않은 단계를 고른다
    public void Chk_TS_State()
    {
        if (!UserData.userInfo.tutorialListInfo.Contains(((int)E_TUTORIAL_STATE.TS_PROVISION).ToString()))
            TS_State = E_TUTORIAL_STATE.TS_PROVISION;
        else
            TS_State = E_TUTORIAL_STATE.TS_QUESTION;
    }

    // 연출 씬을 지금 씬 위에 겹쳐 연다. 끝나면 delEnd를 부른다.
    // 전투 위의 연출이면 전투(BattleStage)를 꺼 두었다가 연출이 끝나면 켠다: BattleStage.OnEnable이 BattleUI를 다시 연다.
    public void OpenDirScene(string strSceneName, DirEnd delEnd)
    {
        if (BattleStage.battleStage != null)
            BattleStage.battleStage.enabled = false;
        SceneName = strSceneName;
        _dirEnd = delEnd;
        Application.LoadLevelAdditive(strSceneName);
    }

    // 연출이 끝났다: 연출 씬을 닫고 이어서 할 일을 부른다
    public void DirNextScene()
    {
        GameObject objDir = GameObject.Find(SceneName);
        if (objDir != null)
            Object.Destroy(objDir);

        if (BattleStage.battleStage != null)
            BattleStage.battleStage.enabled = true;
        DirEnd delEnd = _dirEnd;
        _dirEnd = null;
        if (delEnd != null)
            delEnd();
    }
}
