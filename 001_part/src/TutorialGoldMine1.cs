/*
 * Runs the first gold-mine tutorial scene. On enable it makes sure the user has mine data, asking
 * the server for default followers first when the mine list is empty, then loads the mine and
 * fills the tutorial UI. nTutorialStep moves through 0, 10, 20 and 30. A delayed TutorialInvoke
 * plays an unlock effect on a bottom button, InvokeEffectCheck polls until that animation ends and
 * places a guide arrow, and TutorialTouch advances the last step. GoTerritoryTouch loads the
 * second tutorial scene once mine data exists, and the helper methods instantiate hero, follower
 * and tower prefabs into empty slot transforms, replacing their battle and state-machine
 * components with tutorial ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorroRo;
using JsonFx.Json;

public class TutorialGoldMine1 : MonoBehaviour
{
    // 튜토리얼 스탭.
    int nTutorialStep;

    // UI들.
    Transform mainUI;
    Transform tutorialUI;

    // 이펙트.
    Transform guideEffect;
    /// <summary>
    /// Shared between UnLockEffect, which places and starts it, and InvokeEffectCheck, which polls
    /// its animation, so UnLockEffect must run before the polling starts.
    /// </summary>
    Transform lockEffect;

    // 튜토리얼 라벨.
    Transform tutorialLabel;

    /// <summary>
    /// Filled by CreateFollowers, one entry per follower instance placed into a slot.
    /// </summary>
    public List<Transform> listFollowers = new List<Transform>();
    /// <summary>
    /// Filled by CreateHero, one entry per hero instance, in creation order.
    /// </summary>
    public List<Transform> listHeros = new List<Transform>();
    #region IEnumerator Start()
    IEnumerator Start()
    {
        // The short wait lets the scene settle before the music is chosen.
        yield return new WaitForSeconds(0.1f);

        // The territory level picks one of six town tracks cycling from 1: level 8 gives (8 - 1) %
        // 6 + 1 = 2, so "town_2" plays looped; the ilevel attribute must parse as an integer or
        // int.Parse throws.
        SoundManager.my.bgmSoundPlay(
            "town_" + ((int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ilevel")) - 1) % 6 + 1).ToString
                (),
            true);
    }
    #endregion IEnumerator Start()

    #region void OnEnable()
    void OnEnable()
    {
        try
        {
            // A NullReferenceException while closing windows is swallowed so the rest of OnEnable
            // still runs.
            DelegateWizard.uiAllWindowClose();
        }
        catch (System.NullReferenceException) { }

        SelsaTra.setTutorialListUpdate("230001", () => { });

        // With no mines yet, the server is first asked to create default followers, and the mine
        // is loaded only after that request succeeds; on failure nothing is loaded and the
        // tutorial never starts.
        if (UserData.userInfo.mineList.Count <= 0)
            LWClientApi.api(
                "user/mine/follower/default/" + UserData.UserSaveData.Uuid,
                REST.HTTPMethod.POST,
                new Dictionary<string, string>(),
                (code, text) =>
                {
                    RestClientApiMineLoad();
                },
                (code, text) =>
                {

                    Debug.Log("TutorialGoldMine1.cs 48 user/mine/follower/default failed!!");
                });
        else
            RestClientApiMineLoad();
    }
    #endregion void OnEnable()

    #region void RestClientApiMineLoad()
    /// <summary>
    /// 광산 경계지 입장했을때, 정보를 읽어오도록 한다.
    /// </summary>
    public void RestClientApiMineLoad()
    {
        UserData.my.restClientApiMineLoad(
            () =>
            {
                // 가장 처음 나오는 GameScene카메라.(메뉴화면 카메라다.)
                GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);
                // Hiding the menu scene's main UI leaves the tutorial UI as the only visible
                // interface.
                GameObject.Find("GameScene").transform.FindChild("UI Root/MainUI").gameObject.SetActive(false);
                
                SoundManager.my.bgmSoundPlay("territory", true);

                tutorialUI = GameObject.Find("TutorialGoldMine1UI").transform;

                tutorialLabel = tutorialUI.FindChild("TutorialLabel");
                // The dialogue text is looked up by row key in the sheet column for the current
                // language.
                tutorialLabel.GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("88010011", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), 0);

                // mainUI is assigned here and is needed by TutorialInvoke and InvokeEffectCheck,
                // which is why TutorialInvoke is only scheduled at the end of this success
                // callback.
                mainUI = GameObject.Find("TutorialGoldMine1UI").transform.FindChild("TutorialMainUI");
                mainUI.gameObject.SetActive(true);
                mainUI.FindChild("Sprite/Tutorial_User_Info/Anchor_TopLeft/UserInfo/NickName").GetComponent<UILabel>().text = UserData.userInfo.player_name;
                mainUI.FindChild("Sprite/Tutorial_User_Info/Anchor_TopLeft/UserInfo/Fame").GetComponent<UILabel>().text = UserData.userInfo.fameRatings.ToString();

                for (int i = 0; i < UserData.userInfo.charList.Count; i++)
                {
                    Char charInfo = UserData.userInfo.charList[i];

                    // Only the character with CharIndex 1 sets the level label, shown one higher
                    // than stored (Level 4 shows "5"); if several match, the last one in the list
                    // wins.
                    if (charInfo.CharIndex == 1)
                    {
                        mainUI.FindChild("Sprite/Tutorial_User_Info/Anchor_TopLeft/UserInfo_L/LevelLabel").GetComponent<UILabel>().text = (charInfo.Level + 1).ToString();
                    }
                }

                // 1.5초 후에, 튜토리얼 start함수 실행.
                Invoke("TutorialInvoke", 1.5f);
            },
            () => { Debug.Log("TutorialGoldMine1.cs 42 restClientApiMineLoad failed!!"); });
    }
    #endregion void RestClientApiMineLoad()

    #region void TutorialInvoke()
    public void TutorialInvoke()
    {
        // Only step 0 has work here, so a second call after the step has moved to 10 does nothing.
        switch (nTutorialStep)
        {
            case 0:
                // Unlocks ButtonB under the bottom UI; the rest of the sequence continues from
                // InvokeEffectCheck once the lock animation finishes.
                UnLockEffect(mainUI.FindChild("Sprite/Bottom_Ui/Bottom/ButtonB/Tutorial_ButtonB"));
                nTutorialStep = 10;
                break;
        }
    }
    #endregion void TutorialInvoke()

    #region void InvokeEffectCheck()
    /// <summary>
    /// Called every 0.05 seconds by the InvokeRepeating set up in UnLockEffect, and does nothing
    /// while the lock animation is still playing.
    /// </summary>
    private void InvokeEffectCheck()
    {
        // 덜컹 사라지는 효과때문에.
        if (lockEffect.animation.isPlaying == false)
        {
            switch (nTutorialStep)
            {
                case 10:
                    // The arrow goes onto the button the lock effect was attached to, at full
                    // scale.
                    setGuideEffect(lockEffect.parent, 1.0f);

                    // Putting the effect back under mainUI detaches it from the button before it
                    // is hidden, ready for another UnLockEffect call.
                    lockEffect.parent = mainUI;
                    lockEffect.gameObject.SetActive(false);

                    tutorialLabel.gameObject.SetActive(false);
                    nTutorialStep = 20;
                    break;
            }
            // CancelInvoke with no arguments stops every pending Invoke on this behaviour,
            // including the repeating poll; it runs as soon as the animation stops, whatever the
            // step.
            CancelInvoke();
        }
    }
    #endregion private void InvokeEffectCheck()

    #region void UnLockEffect(Transform parent)
    public void UnLockEffect(Transform parent)
    {
        // The button's own "Lock" sprite is hidden at once, and the animated effect takes its
        // place.
        parent.FindChild("Lock").gameObject.SetActive(false);

        lockEffect = tutorialUI.FindChild("Lock Effect1");
        // The effect is inactive while it is reparented and reset so it only appears, and its
        // animation only starts, once it sits at the button's origin.
        lockEffect.gameObject.SetActive(false);

        lockEffect.parent = parent;
        // WrapMode.Once lets the animation stop by itself, which is what InvokeEffectCheck waits
        // for.
        lockEffect.GetComponent<Animation>().wrapMode = WrapMode.Once;

        // garbage.
        lockEffect.localEulerAngles = Vector3.zero;
        lockEffect.localPosition = Vector3.zero;
        lockEffect.localScale = Vector3.one;

        // Instantiate. (설정 끝나고 Set Active = true 하자.)
        lockEffect.gameObject.SetActive(true);
        
        InvokeRepeating("InvokeEffectCheck", 0f, 0.05f);

        SoundManager.my.effectSoundPlay("lockopen");
    }
    #endregion void UnLockEffect(Transform parent)

    #region void setGuideEffect(Transform parent, float fScale)
    public void setGuideEffect(Transform parent, float fScale)
    {
        // Reuses the single "Arrow1" object, so each call moves the arrow away from where it was
        // before.
        guideEffect = tutorialUI.FindChild("Arrow1");
        guideEffect.gameObject.SetActive(false);

        guideEffect.parent = parent;

        guideEffect.localEulerAngles = Vector3.zero;
        guideEffect.localPosition = Vector3.zero;
        // Scale multiplies the unit vector, so 1.0 keeps the prefab size and 0.5 halves it.
        guideEffect.localScale = Vector3.one * fScale;

        guideEffect.gameObject.SetActive(true);
    }
    #endregion void setGuideEffect(Transform parent, float fScale)

    // user의 hero를 생성한다.
    #region void CreateHeroes(Transform charPos)
    private void CreateHeroes(Transform charPos)
    {
        List<Char> charList = UserData.userInfo.charList;
        int setCount = 0;
        // The number of children under "My" caps how many heroes can be placed.
        Transform myParent = transform.FindChild("Arrangement/Arrangement/Pos/My");

        for (int i = 0; i < charList.Count; i++)
        {
            // Characters past that cap are not created, and their four defensePosition entries
            // (indexes i*4 to i*4+3) are set to "-1"; for i = 5 that is entries 20 to 23.
            if (i < myParent.childCount)
            {
                Char character = charList[i];
                if (character != null)
                {
                    // Slot numbers passed on are 1-based: the first character gets slot 1.
                    CreateHero(charPos, i + 1, character);
                }
            }
            else
            {
                for (int j = 0; j < 4; j++)
                {
                    UserData.userInfo.defensePosition[(i * 4) + j] = "-1";
                }
            }
        }
    }
    #endregion void CreateHeroes(Transform charPos)

    #region Transform CreateHero(Transform charPos, int nPosIndex, Char hasHero)
    public Transform CreateHero(Transform charPos, int nPosIndex, Char hasHero)
    {
        // Prefab keys are the DefIndex padded to eight digits, so 1001 becomes "00001001".
        string charName = hasHero.DefIndex.ToString("00000000");
        
        Transform charObj = ((GameObject)Instantiate(YMManager.my.prefabDic[charName])).transform;
        charObj.gameObject.SetActive(false);
        charObj.parent = getCharPosEmpty(charPos, true);
        charObj.localPosition = Vector3.zero;
        charObj.localEulerAngles = Vector3.zero;
        charObj.localScale = Vector3.one;
        // Dropping Unity's "(Clone)" suffix leaves the instance with the same name as its prefab.
        charObj.name = charObj.name.Replace("(Clone)", string.Empty);

        // Destroy takes effect at the end of the frame, so these components still exist until
        // then.
        Destroy(charObj.gameObject.GetComponent<CharBattle>());
        Destroy(charObj.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());

        charObj.gameObject.SetActive(true);
        
        // The key is the name of the slot's parent group, because the hero sits in an empty slot
        // whose own parent is that group.
        charObj.gameObject.AddComponent<TutorialDefenceNavMove>().key = charObj.transform.parent.parent.name;

        // The weapon comes from the first character in charList whose padded DefIndex matches this
        // hero's.
        string weaponName = UserData.userInfo.charList.Find(
            x => { return x.DefIndex.ToString("00000000") == charName; }
        ).WeaponIndex.ToString("00000000");
        charObj.gameObject.GetComponent<SevenChar>().weaponSet(weaponName);

        SelsaTra.setLayer(charObj, LayerMask.NameToLayer("Default"));
        charObj.gameObject.GetComponent<Animation>().Play(YMManager.my.aniDic["Idle01"]);

        // 각각 히어로에 충돌 박스 컴포넌트를 설정한다.
        BoxCollider box = charObj.gameObject.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.center = Vector3.up * 0.5f;
        // The collider starts disabled, so it takes no touches or trigger events until something
        // enables it.
        box.enabled = false;

        // 덱 정보를 설정한다.
        charObj.gameObject.AddComponent<CharDeck>().TargetDefSlot = nPosIndex;

        // 히어로들의 기본 정보(플레이어블 캐릭터)
        listHeros.Add(charObj);

        return charObj;
    }
    #endregion Transform CreateHero(Transform charPos, int nPosIndex, Char hasHero)

    #region Transform getCharPosEmpty(Transform charPos, bool bIsHero)
    /// <summary>
    /// Returns the first child-less grandchild of charPos found in child order, or null when every
    /// slot is filled.
    /// </summary>
    public Transform getCharPosEmpty(Transform charPos, bool bIsHero)
    {
        int ter = SelsaTra.getTerritoryIndex();

        // Heroes inside a CPos area are limited to children named like "CPos" plus three
        // characters.
        if (SelsaTra.isInCPos(charPos) && bIsHero)
        {
                for (int z = 0; z < charPos.childCount; z++)
                {
                    Transform charPosPoint = charPos.GetChild(z);

                    // Remove(4, 3) drops characters 4 to 6, so "CPos001" becomes "CPos"; names
                    // shorter than seven characters make Remove throw.
                    if (charPosPoint.name.Remove(4, 3) == "CPos")
                    {
                        int nMaxCount = charPosPoint.childCount;

                        for (int t = 0; t < nMaxCount; t++)
                        {
                            Transform charPosEmpty = charPosPoint.GetChild(t);

                            if (charPosEmpty.childCount <= 0)
                            {
                                return charPosEmpty;
                            }
                        }
                    }
                }
        }
        else
        {
            // Followers, and heroes outside a CPos area, may take any empty slot under any child.
            for (int charPoints = 0; charPoints < charPos.childCount; charPoints++)
            {
                Transform charPosPoint = charPos.GetChild(charPoints);

                int maxChildCount = charPosPoint.childCount;
                for (int z = 0; z < maxChildCount; z++)
                {
                    Transform charPosEmpty = charPosPoint.GetChild(z);

                    if (charPosEmpty.childCount <= 0)
                    {
                        return charPosEmpty;
                    }
                }
            }
        }

        return null;
    }
    #endregion Transform getCharPosEmpty(Transform charPos, bool bIsHero)

    // user의 follower를 생성한다.
    #region void CreateFollowers(Transform charPos)
    private void CreateFollowers(Transform charPos)
    {
        List<Monster> monsters = UserData.userInfo.hasMonster;
        int setCount = 0;

        // Null entries in hasMonster are skipped and take no slot.
        for (int i = 0; i < monsters.Count; i++)
        {
            Monster monster = UserData.userInfo.hasMonster[i];
            if (monster != null)
            {
                Monster character = monsters[i];
                Transform trans = getCharPosEmpty(charPos, false);
                if (trans == null)
                {
                    // When no empty slot is left, the remaining followers are not placed at all.
                    return;
                }
                setCount++;

                string monsterDataIndex = monster.Dataindex.ToString();
                // Followers use the image index from the follower table as their prefab key, not
                // their data index.
                string monsterImageIndex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monsterDataIndex, "iimageindex");

                Transform charObj = ((GameObject)Instantiate(YMManager.my.prefabDic[monsterImageIndex])).transform;
                charObj.gameObject.SetActive(false);
                charObj.transform.parent = trans;
                charObj.transform.localPosition = Vector3.zero;
                charObj.transform.localScale = Vector3.one;
                charObj.transform.localEulerAngles = Vector3.zero;

                Destroy(charObj.gameObject.GetComponent<CharBattle>());
                Destroy(charObj.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());

                charObj.gameObject.SetActive(true);

                charObj.gameObject.AddComponent<TutorialDefenceNavMove>().key = trans.parent.name;
                listFollowers.Add(charObj);
            }
        }
    }
    #endregion void CreateFollowers(Transform charPos)

    // 보유한 타워를 생성한다.
    #region void CreateTowers(Transform weapon)
    private void CreateTowers(Transform weapon)
    {
        string[] defPosArray = UserData.userInfo.defensePosition;
        // Only entries from index 40 on are towers, and tile names are the 1-based index padded to
        // three digits: index 40 looks for tile "041".
        for (int i = 40; i < defPosArray.Length; i++)
        {
            Transform tile = weapon.FindChild((i + 1).ToString("000"));
            if (tile != null)
            {
                string towerIndex = defPosArray[i];
                // Only eight-character entries are built: "15090003" drops its first four
                // characters to "0003", giving type 2.
                if (towerIndex.Length == 8)
                {
                    int nType = int.Parse(towerIndex.Remove(0, 4)) - 1;
                    bool bSuccess = CreateTower(tile, nType);
                }
            }
        }
    }
    #endregion void CreateTowers(Transform weapon)

    #region bool CreateTower(Transform tile, int nType)
    public bool CreateTower(Transform tile, int nType)
    {
        // Type 2 gives prefab "15090003", the reverse of the parsing in CreateTowers.
        string towerIndex = (15090001 + nType).ToString();
        int numTag = int.Parse(tile.name);

        Transform tileTrans = tile;

        Transform towerTrans = ((GameObject)Instantiate(YMManager.my.prefabDic[towerIndex])).transform;
        towerTrans.gameObject.SetActive(false);

        Destroy(towerTrans.gameObject.GetComponent<CharBattle>());
        Destroy(towerTrans.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
        // The NavMeshAgent is also removed, since towers stay on their tile.
        Destroy(towerTrans.gameObject.GetComponent<NavMeshAgent>());
        towerTrans.gameObject.SetActive(true);

        towerTrans.parent = tileTrans;
        towerTrans.localPosition = Vector3.zero;
        // Every tower is turned 270 degrees about Y and shown at half size relative to its tile.
        towerTrans.localEulerAngles = new Vector3(0f, 270f, 0f);
        towerTrans.localScale = Vector3.one * 0.5f;
        towerTrans.name = "Tower_Obj";

        TowerObject towerScripts = (TowerObject)towerTrans.gameObject.AddComponent("TowerObject");
        towerScripts.TowerType = nType;
        // Price and cost come from the ecastleweapon row 99090001 + type; a missing or non-numeric
        // value makes int.Parse throw.
        towerScripts.BuildPrice = int.Parse(AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex", string.Empty + (99090001 + nType).ToString(), "igold"));
        towerScripts.BuildCost = int.Parse(AutoXmlParser.Instance.getAttributeFind("ecastleweapon", "idataindex", string.Empty + (99090001 + nType).ToString(), "icost"));

        BoxCollider towerBox = (BoxCollider)towerTrans.gameObject.AddComponent("BoxCollider");
        towerBox.center = Vector3.up * 1f;
        towerBox.size = Vector3.one * 2f;

        UIButtonMessage towerButtonMsg = (UIButtonMessage)towerTrans.gameObject.AddComponent("UIButtonMessage");
        // Touching the tower sends a "TowerTouch" message to this tutorial object.
        towerButtonMsg.target = gameObject;
        towerButtonMsg.functionName = "TowerTouch";

        SelsaTra.setLayer(towerTrans, LayerMask.NameToLayer("Default"));
        towerTrans.gameObject.animation.Play("01");

        // Returns true whenever it gets this far.
        return true;
    }
    #endregion bool CreateTower(Transform tile, int nType)

    #region void TutorialTouch()
    public void TutorialTouch()
    {
        switch (nTutorialStep)
        {
            // Only step 20, reached after the guide arrow is placed, reacts to a touch; it moves
            // the tutorial to step 30.
            case 20:
                tutorialLabel.gameObject.SetActive(false);
                nTutorialStep = 30;
                break;
        }
    }
    #endregion void TutorialTouch()

    #region void GoTerritoryTouch(GameObject go)
    public void GoTerritoryTouch(GameObject go)
    {
        // The next tutorial scene loads only when mine data exists; otherwise the touch is
        // ignored.
        if (UserData.userInfo.mineList.Count > 0)
        {
            BlackScreenLoad.levelLoad("TutorialGoldMine2");
        }
    }
    #endregion void GoTerritoryTouch(GameObject go)

    #region delegate apiDelegate
    static CustomDelegate apiDelegate;
    #endregion delegate apiDelegate

    #region delegate apiSuccessDelegate
    static ApiDelegate apiSuccessDelegate;
    #endregion delegate apiSuccessDelegate

    #region delegate apiFailDelegate
    static CustomDelegate apiFailDelegate;
    #endregion delegate apiFailDelegate
}
