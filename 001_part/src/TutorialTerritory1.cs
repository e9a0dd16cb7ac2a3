/*
 * Runs the first step of a territory tutorial: when enabled it hides the normal game UI, fills the
 * tutorial UI with the player's name, fame and level, and after 1.5 seconds plays an unlock effect
 * on a bottom button. A small step counter ties the timed callbacks and touch handlers together: 0
 * starts the unlock, 10 waits for the effect animation to end and then shows a guide arrow, 20
 * waits for a touch, and 30 follows. Helper methods can also spawn heroes, followers and towers
 * into empty slots under a position root. These use the user's saved data and remove the battle
 * components from each spawned object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorroRo;

public class TutorialTerritory1 : MonoBehaviour {
    /// <summary>
    /// Holds 0 until the unlock starts, then 10, 20 and 30. OnEnable does not reset it.
    /// </summary>
    private int nTutorialStep; // 튜토리얼 진행 컨트롤

    private Transform mainUI; // 메인 UI
    private Transform tutorialUI; // 튜토리얼 UI
    private Transform guideEffect, tutorialLabel;
    private Transform lockEffect; // 해금버튼
    public List<Transform> listFollowers = new List<Transform>(); // 팔로워 리스트
    public List<Transform> listHeros = new List<Transform>(); // 영웅 리스트
    private static CustomDelegate aao;

    /// <summary>
    /// Unity runs Start after the first OnEnable, so this music request comes 0.1 seconds after the
    /// "territory" request made there.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(0.1f);
        // The track number cycles through 1 to 6 by level: level 3 gives "town_3", and level 7
        // gives (6 % 6) + 1, which is "town_1".
        SoundManager.my.bgmSoundPlay("town_" + ((int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ilevel")) - 1) % 6 + 1), true);
    }
    private void OnEnable()
    {
        // A null reference during the window close is swallowed so the rest of setup still runs.
        try { DelegateWizard.uiAllWindowClose(); }
        catch (System.NullReferenceException) { }

        Transform battleUI = GameObject.Find("GameScene").transform.FindChild("UI Root/MainUI");
        // Hides the ButtonA and ButtonB lock icons only when the dictionary exists and has
        // entries.
        if (TutorialManager.My.tutorialLockIconDic != null && TutorialManager.My.tutorialLockIconDic.Count > 0)
        {
            if (TutorialManager.My.tutorialLockIconDic["ButtonA"] != null)
            {
                TutorialManager.My.tutorialLockIconSetActive(false, "ButtonA");
            }
            if (TutorialManager.My.tutorialLockIconDic["ButtonB"] != null)
            {
                TutorialManager.My.tutorialLockIconSetActive(false, "ButtonB");
            }
        }

        //리스트 정보 초기화
        GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);
        GameObject.Find("GameScene").transform.FindChild("UI Root/MainUI").gameObject.SetActive(false);

        SoundManager.my.bgmSoundPlay("territory", true);

        tutorialUI = GameObject.Find("TutorialTerritory1UI").transform;

        tutorialLabel = tutorialUI.FindChild("TutorialLabel");
        tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010010", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 0);
        tutorialLabel.gameObject.SetActive(true);

        mainUI = GameObject.Find("TutorialTerritory1UI").transform.FindChild("TutorialMainUI");
        mainUI.gameObject.SetActive(true);

        mainUI.FindChild("Sprite/Tutorial_User_Info/Anchor_TopLeft/UserInfo/NickName").GetComponent<UILabel>().text = UserData.userInfo.player_name;
        mainUI.FindChild("Sprite/Tutorial_User_Info/Anchor_TopLeft/UserInfo/Fame").GetComponent<UILabel>().text = UserData.userInfo.fameRatings.ToString();

        // If more than one character has CharIndex 1, the last one found sets the label. The
        // stored level is shown plus one, so a Level of 4 displays as 5.
        foreach (Char ch in UserData.userInfo.charList)
        {
            if (ch.CharIndex == 1)
            {
                mainUI.FindChild("Sprite/Tutorial_User_Info/Anchor_TopLeft/UserInfo_L/LevelLabel").GetComponent<UILabel>().text = (ch.Level + 1).ToString();
            }
        }

        SelsaTra.setTutorialListUpdate("220001", delegate
        {
            return;
        });

        // The delay lets the tutorial screen appear before the unlock effect starts.
        Invoke("TutorialInvoke", 1.5f);
    }

    // 튜토리얼 진행
    void TutorialInvoke()
    {
        // Only step 0 is handled, so a later call after the step has moved on does nothing.
        switch (nTutorialStep)
        {
            case (0):
                UnLockEffect(mainUI.FindChild("Sprite/Bottom_Ui/Bottom/ButtonA/Tutorial_ButtonA"));
                nTutorialStep = 10;
                break;
        }
    }

    // 이펙트 체크
    private void InvokeEffectCheck()
    {
        // Polled every 0.05 seconds by UnLockEffect's InvokeRepeating. While the lock animation
        // plays, nothing happens and the poll repeats.
        if (!lockEffect.animation.isPlaying)
        {
            switch (nTutorialStep)
            {
                case (10):
                    // The arrow is attached to the lock effect's current parent, the unlocked
                    // button, so this must come before the effect is moved back under mainUI.
                    setGuideEffect(lockEffect.parent, 1f);
                    lockEffect.parent = mainUI;
                    lockEffect.gameObject.SetActive(false);
                    tutorialLabel.gameObject.SetActive(false);

                    nTutorialStep = 20; //액션 활성화
                    break;
            }
            // Cancels every pending Invoke on this behaviour once the animation has stopped,
            // whatever the step, which ends the polling.
            CancelInvoke();
        }
    }

    #region  =-=-=-=-=-=-=-=-=-=-=-=-= 튜토리얼 컨트롤 =-=-=-=-=-=-=-=-=-=-=-=-=

    // 해금버튼
    public void UnLockEffect(Transform parent)
    {
        parent.FindChild("Lock").gameObject.SetActive(false);

        // The effect object is reused. It is deactivated, moved and reset, then reactivated so its
        // animation starts again at the new parent.
        lockEffect = tutorialUI.FindChild("Lock Effect1");
        lockEffect.gameObject.SetActive(false);

        lockEffect.parent = parent;
        // With WrapMode.Once the animation stops at its end, which is what lets InvokeEffectCheck
        // see isPlaying turn false.
        lockEffect.animation.wrapMode = WrapMode.Once;

        lockEffect.localEulerAngles = Vector3.zero;
        lockEffect.localPosition = Vector3.zero;
        lockEffect.localScale = Vector3.one;

        lockEffect.gameObject.SetActive(true);

        InvokeRepeating("InvokeEffectCheck", 0f, 0.05f); // 이펙트 체크 느리게 실행

        SoundManager.my.effectSoundPlay("lockopen");
    }

    // 이펙트 설정 
    public void setGuideEffect(Transform parent, float fScale)
    {
        // Reuses the single "Arrow1" object, so each call moves the one arrow rather than creating
        // another.
        guideEffect = tutorialUI.FindChild("Arrow1");
        guideEffect.gameObject.SetActive(false);

        guideEffect.parent = parent;
        guideEffect.localEulerAngles = Vector3.zero;
        guideEffect.localPosition = Vector3.zero;
        guideEffect.localScale = Vector3.one * fScale;

        guideEffect.gameObject.SetActive(true);
    }

    #endregion

    // 영웅 생성
    private void CreateHeroes(Transform charPos)
    {
        List<Char> Chars = UserData.userInfo.charList;
        int sortIndex = 0;
        Transform hero_parent = transform.FindChild("Arrangement/Arrangement/Pos/My");
        // Each character index i is matched to the i-th slot under Pos/My. A null character is
        // skipped but still uses up its index, and its position number is i + 1.
        for (int i = 0; i < Chars.Count; i++)
        {
            if (i < hero_parent.childCount)
            {
                Char Hero = Chars[i];
                if (Hero != null)
                {
                    CreateHero(charPos, i + 1, Hero);
                }
            }
            else
            {
                // Characters beyond the slot count have their four defensePosition entries set to
                // "-1". For example, with 3 slots and 5 characters, entries 12–15 and 16–19 are
                // cleared.
                for (int j = 0; j < 4; j++)
                {
                    UserData.userInfo.defensePosition[i * 4 + j] = "-1";
                }
            }
        }
    }
    public Transform CreateHero(Transform charPos, int nPosIndex, Char hasHero)
    {
        // The prefab key is the definition index padded to eight digits, so 1234 becomes
        // "00001234".
        string charName = hasHero.DefIndex.ToString("00000000");
        Transform spawnChar = ((GameObject)Instantiate(YMManager.my.prefabDic[charName])).transform;
        spawnChar.gameObject.SetActive(false);

        // The hero goes into the first empty slot found. It is inactive while it is placed and
        // stripped of components.
        spawnChar.parent = getCharPosEmpty(charPos, true);
        spawnChar.localPosition = Vector3.zero;
        spawnChar.localEulerAngles = Vector3.zero;
        spawnChar.localScale = Vector3.one;
        spawnChar.name = spawnChar.name.Replace("(Clone)", string.Empty);
        
        // Removing CharBattle and the state machine keeps the battle logic from running on this
        // display copy. Unity destroys components at the end of the frame.
        Object.Destroy(spawnChar.gameObject.GetComponent<CharBattle>());
        Object.Destroy(spawnChar.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());

        spawnChar.gameObject.SetActive(true);
        // The movement key is the name of the slot's parent group.
        spawnChar.gameObject.AddComponent<TutorialDefenceNavMove>().key = spawnChar.parent.parent.name;

        // Finds the first character whose padded index matches, which is the same kind of lookup
        // used to pick the prefab.
        string WeaponIdx = UserData.userInfo.charList.Find(x => x.DefIndex.ToString("00000000") == charName).WeaponIndex.ToString("00000000");
        spawnChar.gameObject.GetComponent<SevenChar>().weaponSet(WeaponIdx);
        SelsaTra.setLayer(spawnChar, LayerMask.NameToLayer("Default"));
        spawnChar.gameObject.animation.Play(YMManager.my.aniDic["Idle01"]);
        //값 보정
        BoxCollider boxColider = spawnChar.gameObject.AddComponent<BoxCollider>();
        boxColider.isTrigger = true;
        boxColider.center = Vector3.up * 0.5f;
        // The trigger collider is added disabled, with its centre raised half a unit.
        boxColider.enabled = false;

        spawnChar.gameObject.AddComponent<CharDeck>().TargetDefSlot = nPosIndex;
        listHeros.Add(spawnChar);

        return spawnChar;
    }

    // 캐릭터 우선순위 설정
    public Transform getCharPosEmpty(Transform charPos, bool bIsHero)
    {
        int nterritoryIndex = SelsaTra.getTerritoryIndex();
        //                      세팅영수           지참한 영웅
        if (SelsaTra.isInCPos(charPos) && bIsHero)
        {
            // Searches only groups whose name, with characters 4 to 6 removed, is "CPos". For
            // example, "CPos001" becomes "CPos". This requires each group name to be at least
            // seven characters long.
            int max = charPos.childCount;
            for (int i = 0; i < max; i++)
            {
                Transform group = charPos.GetChild(i);
                if (group.name.Remove(4, 3) == "CPos")
                {
                    int kMax = group.childCount;
                    for (int k = 0; k < kMax; k++)
                    {
                        Transform Pos2 = group.GetChild(k);
                        if (Pos2.childCount <= 0)
                        {
                            return Pos2;
                        }
                    }
                }
            }
        }
        else
        {
            // Any group qualifies here. Groups are scanned in child order, and slots within each
            // group in child order.
            int groupMax = charPos.childCount;
            for (int i = 0; i < groupMax; i++)
            {
                Transform group = charPos.GetChild(i);
                int kMax = group.childCount;
                for (int k = 0; k < kMax; k++)
                {
                    Transform Pos2 = group.GetChild(k);
                    if (Pos2.childCount <= 0)
                    {
                        return Pos2;
                    }
                }
            }
        }
        // Returned when every slot already holds a child. CreateFollowers stops on this, while
        // CreateHero would parent to the root.
        return null;
    }

    // 팔로워 생성
    private void CreateFollowers(Transform charPos)
    {
        List<Monster> Followers = UserData.userInfo.hasMonster;
        int sortIndex = 0;
        for (int i = 0; i < Followers.Count; i++)
        {
            Monster equipFollower = UserData.userInfo.hasMonster[i];
            if (equipFollower != null)
            {
                Monster followers = Followers[i];

                Transform pos = getCharPosEmpty(charPos, false);
                // Once no slot is free, the remaining followers are not spawned at all.
                if (pos == null)
                {
                    return;
                }
                sortIndex++;

                string followerDefIdx = equipFollower.Dataindex.ToString();
                // The follower's prefab is chosen by its image index from the follower table, not
                // by its data index.
                string imageIndex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", followerDefIdx, "iimageindex");

                Transform spawnFollowers = ((GameObject)Instantiate(YMManager.my.prefabDic[imageIndex])).transform;
                spawnFollowers.gameObject.SetActive(false);

                spawnFollowers.transform.parent = pos;
                spawnFollowers.transform.localPosition = Vector3.zero;
                spawnFollowers.transform.localScale = Vector3.one;
                spawnFollowers.transform.localEulerAngles = Vector3.zero;

                Destroy(spawnFollowers.gameObject.GetComponent<CharBattle>());
                Destroy(spawnFollowers.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());

                spawnFollowers.gameObject.SetActive(true);

                spawnFollowers.gameObject.AddComponent<TutorialDefenceNavMove>().key = pos.parent.name;
                listFollowers.Add(spawnFollowers);
            }
        }

    }

    // 타워 만들기 Picking Throw, New
    private void CreateTowers(Transform weapon)
    {
        string[] defPos = UserData.userInfo.defensePosition;

        // Tower entries start at index 40. Tile names are the index plus one, padded to three
        // digits, so i = 40 looks for "041".
        for (int i = 40; i < defPos.Length; i++)
        {
            Transform tile = weapon.FindChild((i + 1).ToString("000"));
            if (tile != null)
            {
                string data = defPos[i];
                if (data.Length == 8)
                {
                    // Only 8-character entries are towers. The last four digits minus one give the
                    // type, so "12340003" yields 2.
                    int nTowerIndex = int.Parse(data.Remove(0, 4)) - 1;

                    bool flag = CreateTower(tile, nTowerIndex);
                }
            }
        }
    }
    /// <summary>
    /// The prefab and the cost rows are offset from fixed bases by nType. For example, nType 2
    /// loads prefab "15090003" and reads gold and cost from row 99090003.
    /// </summary>
    public bool CreateTower(Transform tile, int nType)
    {
        string prefabName = (15090001 + nType).ToString();
        int nGameDefPos = int.Parse(tile.name);

        Transform tilePos = tile;
        Transform towerTr = ((GameObject)Instantiate(YMManager.my.prefabDic[prefabName])).transform;
        towerTr.gameObject.SetActive(false);

        Destroy(towerTr.gameObject.GetComponent<CharBattle>());
        Destroy(towerTr.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
        // The NavMeshAgent is also removed, so the tower stays on its tile. This is done while the
        // object is inactive, before it is reparented.
        Destroy(towerTr.gameObject.GetComponent<NavMeshAgent>());

        towerTr.gameObject.SetActive(true);

        towerTr.parent = tilePos;
        towerTr.localPosition = Vector3.zero;
        towerTr.localEulerAngles = new Vector3(0f, 270f, 0f);
        towerTr.localScale = Vector3.one * 0.5f;

        towerTr.name = "Tower_Obj";

        TowerObject towerObject = towerTr.gameObject.AddComponent("TowerObject") as TowerObject;
        towerObject.TowerType = nType;

        towerObject.BuildPrice = int.Parse(AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex", "" + (99090001 + nType).ToString(), "igold"));
        towerObject.BuildCost = int.Parse(AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex", "" + (99090001 + nType).ToString(), "icost"));

        BoxCollider bc = towerTr.gameObject.AddComponent("BoxCollider") as BoxCollider;
        bc.center = Vector3.up;
        bc.size = Vector3.one * 2f;

        // Touching the tower sends "TowerTouch" to this object's components.
        UIButtonMessage button = towerTr.gameObject.AddComponent("UIButtonMessage") as UIButtonMessage;
        button.target = this.gameObject;
        button.functionName = "TowerTouch";

        SelsaTra.setLayer(towerTr, LayerMask.NameToLayer("Default"));
        towerTr.gameObject.animation.Play("01");

        // Returns true on every path that reaches the end.
        return true;
    }
    public void TutorialTouch()
    {
        switch (nTutorialStep)
        {
            // A touch only matters at step 20, after the guide arrow is shown. It hides the label
            // and moves the step on to 30.
            case (20):
                tutorialLabel.gameObject.SetActive(false);
                nTutorialStep = 30;
                break;
        }
    }

    public void GoTerritoryTouch(GameObject go)
    {
        BlackScreenLoad.levelLoad("TutorialTerritory2");
    }

}
