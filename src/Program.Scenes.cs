/*
 * Registers one builder per scene name with SceneRegistry, and each builder grows its scene's
 * object tree by path. Node reaches a child path, Off reaches it and deactivates it, and Button
 * puts a UIButtonMessage on it that is aimed at a target object and a method name. RegisterScenes
 * maps fixed names to builders, adds the names read from the territory, kingdomround and bossround
 * sheets, and generates one registration per story script through Story<T>. BuildGameScene makes
 * the shared GameScene root only when Engine.Lookup finds none, and BuildLoginScene calls it
 * first. Several builders create children before they add the script on the parent, as Story<T>
 * and the forge mix popup do.
 */
using System.Linq;
using UnityEngine;
using TorroRo;

// 씬 빌더: 씬 파일 대신 각 씬의 루트 오브젝트와 게임 스크립트를, 스크립트가 Find로 찾는 자리에 만든다.
// 나중에 켜지는(SetActive(true)) 오브젝트는 꺼진 채로 만들고, 그 밖의 자리는 Find가 만드는 빈 오브젝트에 맡긴다.
public static partial class Program
{
    // TutorialManager의 인스펙터 값: 확인 순서대로 튜토리얼 번호와 씬 이름.
    // '_'로 시작하면 이어하기: 그 번호는 마쳤고 번호-1은 못 마쳤을 때 그 씬으로 간다.
    static readonly string[] TutorialIndex = { "1000", "10000", "11000", "100000", "150000", "220001", "220000", "230001", "230000", "210000" };
    /// <summary>
    /// Paired with TutorialIndex by position, so both arrays must keep the same length and order.
    /// Entry 5 pairs "220001" with "_TutorialTerritory2", while the scene registered for it below
    /// is "TutorialTerritory2", without the leading underscore.
    /// </summary>
    static readonly string[] TutorialScene = { "LoginScene", "QuestionScene", "QuestionScene", "Tutorial_001", "TutorialBattleScene",
        "_TutorialTerritory2", "TutorialTerritory1", "_TutorialGoldMine2", "TutorialGoldMine1", "TutorialDefence" };

    // MainUI.iconTouch가 이름으로 가르는 버튼: 앞의 것들은 튜토리얼 잠금 아이콘(TutorialLockIcon의 표)이 붙는다.
    static readonly string[] LockedButtons = { "Bottom_Ui/Bottom/ButtonA", "Bottom_Ui/Bottom/ButtonB", "Bottom_Ui/Bottom/ButtonC",
        "Bottom_Ui/Bottom/ButtonD", "Bottom_Ui/Bottom/ButtonE", "User_Info", "temp/ConQuest", "temp/Button_Plunder", "temp/Button_VIP",
        "temp/Button_Mail", "temp/Button_Quest", "temp/Button_Record", "temp/Button_Guild", "temp/Button_Boss", "temp/OptionL",
        "temp/Button_Defence", "temp/Button_Charge" };
    /// <summary>
    /// These paths reach MainUI.iconTouch exactly like LockedButtons, but BuildMainUI gives them no
    /// Tutorial_IconLock child. Moving a path between the two arrays therefore only changes whether
    /// a TutorialLockIcon is attached.
    /// </summary>
    static readonly string[] PlainButtons = { "Chat/ChatA/ChatA_Button", "Chat/ChatB/ChatB_Button", "temp/Button_Slaver", "temp/Merchant", "temp/Button_Coupon" };

    /// <summary>
    /// Each entry passes a delegate, so no scene object is created in this method. Only the sheet
    /// loops read data now, so AutoXmlParser.Instance must already be able to answer
    /// getSheetAttributeList when this runs.
    /// </summary>
    static void RegisterScenes()
    {
        SceneRegistry.Register("GameScene", BuildGameScene);
        SceneRegistry.Register("LoginScene", BuildLoginScene);
        SceneRegistry.Register("QuestionScene", BuildQuestionScene);
        SceneRegistry.Register("Tutorial_001", BuildTutorial001);
        // Inspect sets the field by reflection, so "textBox" must match a field on
        // BattleTutorialControll exactly. Otherwise GetField yields null and SetValue throws.
        SceneRegistry.Register("TutorialBattleScene", () => Inspect(new GameObject("BattleTutorial").AddComponent<BattleTutorialControll>(), "textBox", Resources.Load("UI/TextBox")));
        SceneRegistry.Register("TutorialTerritory1", () => new GameObject("TutorialTerritory1").AddComponent<TutorialTerritory1>());
        SceneRegistry.Register("TutorialTerritory2", BuildTutorialTerritory2);
        SceneRegistry.Register("TutorialGoldMine1", () => new GameObject("TutorialGoldMine1").AddComponent<TutorialGoldMine1>());
        SceneRegistry.Register("TutorialGoldMine2", BuildTutorialGoldMine2);
        SceneRegistry.Register("TutorialDefence", BuildTutorialDefence);
        SceneRegistry.Register("Castle", BuildCastle);
        SceneRegistry.Register("Gold", BuildGold);
        SceneRegistry.Register("Forge", BuildForge);
        SceneRegistry.Register("Hero_Altar", BuildAltar);
        SceneRegistry.Register("SK_Plunder_AA", BuildPlunder);
        SceneRegistry.Register("SK_Bar", () => new GameObject("SK_Bar").AddComponent<SK_Bar>());
        SceneRegistry.Register("Posmap", BuildPosmap);
        SceneRegistry.Register("World Map_Re", BuildWorldMap);
        SceneRegistry.Register("RaidMap", BuildRaidMap);
        SceneRegistry.Register("Raid Room", BuildRaidRoom);
        SceneRegistry.Register("runViewScene", () => new GameObject("RunView").AddComponent<RunView>());
        SceneRegistry.Register("Temp", () => new GameObject("Temp").AddComponent<TempScene>());
        SceneRegistry.Register("testBattleMap", BuildTestBattleMap);

        // 데이터 시트가 이름을 주는 씬: 영지(iterritoryindex), 전투 라운드 맵, 약탈 전투 맵(ibattlemapindex)
        AutoXmlParser data = AutoXmlParser.Instance;
        // Every territory index becomes its own scene name, and all of those scenes share one
        // builder. The builder tells territories apart only through Application.loadedLevelName.
        foreach (string name in data.getSheetAttributeList("territory", "iterritoryindex"))
        {
            SceneRegistry.Register(name, BuildKingdom);
        }
        // The two flags become BattleStage.isPlunderMap and isBossMap. Round maps get (false,
        // false), boss rounds (false, true) and territory battle maps (true, false); none of these
        // loops passes both as true.
        foreach (string name in data.getSheetAttributeList("kingdomround", "iroundindex"))
        {
            SceneRegistry.Register(name, () => BuildBattleMap(false, false));
        }
        foreach (string name in data.getSheetAttributeList("bossround", "iroundindex"))
        {
            SceneRegistry.Register(name, () => BuildBattleMap(false, true));
        }
        foreach (string name in data.getSheetAttributeList("territory", "ibattlemapindex"))
        {
            SceneRegistry.Register(name, () => BuildBattleMap(true, false));
        }

        // 연출 씬 D_880200xx: 루트 이름이 씬 이름이고, 같은 이름의 스크립트가 붙는다.
        Story<D_88020004>(); Story<D_88020005>(); Story<D_88020006>(); Story<D_88020007>(); Story<D_88020008>(); Story<D_88020009>();
        // A type without a StoryCast line still gets a scene. The lookup falls back to the bare
        // type name, whose cast list is empty, so no Pos children are made for it.
        Story<D_88020010>(); Story<D_88020011>(); Story<D_88020012>(); Story<D_88020013>(); Story<D_88020014>(); Story<D_88020015>();
        Story<D_88020016>(); Story<D_88020017>(); Story<D_88020018>(); Story<D_88020019>(); Story<D_88020020>(); Story<D_88020021>();
        Story<D_88020022>(); Story<D_88020023>(); Story<D_88020024>(); Story<D_88020025>(); Story<D_88020026>(); Story<D_88020027>();
        Story<D_88020028>(); Story<D_88020029>(); Story<D_88020030>(); Story<D_88020031>(); Story<D_88020032>(); Story<D_88020033>();
        Story<D_88020034>(); Story<D_88020035>(); Story<D_88020036>(); Story<D_88020037>(); Story<D_88020038>(); Story<D_88020039>();
        Story<D_88020040>(); Story<D_88020041>(); Story<D_88020042>(); Story<D_88020043>(); Story<D_88020044>(); Story<D_88020045>();
        Story<D_88020046>(); Story<D_88020047>(); Story<D_88020048>();
    }

    /// <summary>
    /// The scene name is the type's own Name, taken once at registration and captured by the
    /// lambda. The root object therefore carries the same name as the scene and as the script on
    /// it. T is added last, after every Pos node already exists under the root.
    /// </summary>
    static void Story<T>() where T : Component
    {
        string name = typeof(T).Name;
        SceneRegistry.Register(name, () =>
        {
            Transform root = new GameObject(name).transform;
            Node(root, "Singleton Object/Dir_Mgr").AddComponent<Dir_Mgr>();
            Node(root, "UI Root/TouchCollider").AddComponent<UIButtonMessage>().functionName = "OnTouch";
            Node(root, "UI Root/Skip").AddComponent<UIButtonMessage>().functionName = "OnSkip";
            // The first token of the line is the scene name and is dropped. For "D_88020004 2
            // 15011040/001/002/003", cast becomes ["2", "15011040/001/002/003"]. The StartsWith
            // match is exact here because every StoryCast key has the same length.
            string[] cast = (StoryCast.FirstOrDefault(c => c.StartsWith(name)) ?? name).Split(' ').Skip(1).ToArray();
            // cast[0] is the hero count and must parse as an integer, or int.Parse throws. With
            // "2", this makes Pos/MyPos/13010001 and Pos/MyPos/13020001; with "6", it goes up to
            // 13060001.
            for (int type = 1; cast.Length > 0 && type <= int.Parse(cast[0]); type++)
            {
                Node(root, "Pos/MyPos/130" + type + "0001");
            }
            // Each later token names one enemy slot plus its followers, separated by '/'.
            // "15011040/001/002/003" makes Pos/EnumyPos/15011040 with children 001, 002 and 003,
            // while "15011040 15011055" makes two slots with no followers.
            foreach (string slot in cast.Skip(1))
            {
                Transform pos = Node(root, "Pos/EnumyPos/" + slot.Split('/')[0]).transform;
                foreach (string follower in slot.Split('/').Skip(1))
                {
                    // Followers are looked up relative to their slot, not to the root, so their
                    // paths nest under that slot's transform.
                    Node(pos, follower);
                }
            }
            root.gameObject.AddComponent<T>();
        });
    }

    // 3D 연출 씬에 놓여 있던 출연진: 영웅 수(Pos/MyPos에 1번 종류부터 차례로; _lstCharTra[종류-1]), Pos/EnumyPos의 몬스터 자리/부하 자리
    static readonly string[] StoryCast = { "D_88020004 2 15011040/001/002/003", "D_88020005 2 15011040/001/002/003", "D_88020006 2",
        "D_88020007 3", "D_88020008 3 15011040 15011055 15011077", "D_88020009 4", "D_88020010 3 15011040 15011055", "D_88020011 3 15011040 15011055",
        "D_88020012 3 15011040 15011055", "D_88020021 6 15011040", "D_88020044 1 15011040 15011055", "D_88020045 1 15991001 15011040",
        "D_88020046 5 15011040", "D_88020047 6", "D_88020048 6" };

    /// <summary>
    /// The builders call this for paths that nothing has created yet, and they dereference the
    /// result at once. Every call therefore depends on Find producing the object. A second call
    /// with the same path is relied on to reach the same object, which is how a Button call and a
    /// later Node call on one path add to a single object.
    /// </summary>
    static GameObject Node(Transform parent, string path)
    {
        return parent.Find(path).gameObject;
    }

    static GameObject Off(Transform parent, string path)
    {
        // Deactivating after the lookup still leaves the object in place for later Node and Button
        // calls that name the same path.
        GameObject go = Node(parent, path);
        go.SetActive(false);
        // The object is returned already inactive, so callers can keep adding components or
        // children to it.
        return go;
    }

    // 연결된 버튼: OnClick이면 target에 function(자기 자신)을 보낸다 (send PATH OnClick).
    static void Button(Transform parent, string path, GameObject target, string function)
    {
        // Each call adds a new UIButtonMessage. Calling this twice on one path leaves two such
        // components on that object, one per target function.
        UIButtonMessage button = Node(parent, path).AddComponent<UIButtonMessage>();
        button.target = target;
        button.functionName = function;
    }

    // 남는 루트 GameScene: 매니저, 공용 UI. 처음 한 번만 만든다 (UserData.Awake가 DontDestroyOnLoad).
    static void BuildGameScene()
    {
        // Returns early when an object named GameScene already exists. Calling this from several
        // builders, as BuildLoginScene does, therefore does not make a second set of managers.
        if (Engine.Lookup("GameScene") != null)
        {
            return;
        }
        Transform scene = new GameObject("GameScene").transform;
        Transform single = Node(scene, "SingletonObject").transform;
        Node(single, "UserData").AddComponent<UserData>();
        Node(single, "SoundManager").AddComponent<SoundManager>();
        Node(single, "UIAtlasManager").AddComponent<UIAtlasManager>();
        TutorialManager tutorial = Node(single, "TutorialManager").AddComponent<TutorialManager>();
        // Cloning gives the manager its own arrays, so nothing it writes into them alters the
        // static tables above.
        tutorial.tutorialIndex = (string[])TutorialIndex.Clone();
        tutorial.tutoriaSceneName = (string[])TutorialScene.Clone();
        Node(single, "TerritoryUnitPoolManager").AddComponent<TerritoryPoolManager>();
        Node(single, "BattleUnitPoolManager").AddComponent<BattleUnitPoolManager>();
        Node(single, "BuffManager").AddComponent<BuffManager>();
        Node(single, "NoticeManager").AddComponent<NoticeManager>();
        Node(single, "YMManager").AddComponent<YMManager>();
        BHManager back = Node(single, "BHManager").AddComponent<BHManager>();
        back.sceneNames = new[] { "BackScreen" };
        back.typeName = new[] { "BackScreen" };
        back.materials = new[] { Resources.Load<Material>("YM/Material/BackScreen"), Resources.Load<Material>("YM/Material/BackScreen") };

        // UI Root itself stays active, and each window under it is switched off individually by
        // Off.
        Transform ui = Node(scene, "UI Root").transform;
        Off(ui, "Logo").AddComponent<Logo>();
        GameObject option = Node(ui, "Option");
        option.AddComponent<Option>();
        // Both option popups start off. All of their buttons target the Option root rather than
        // the popup, so one handler per popup receives every button of that popup.
        Transform optionMain = Off(ui, "Option/Popup_OptionMain").transform;
        Transform optionBattle = Off(ui, "Option/Popup_Option").transform;
        foreach (string button in new[] { "Tlanslation_Kor_", "Tlanslation_Eng_", "Tlanslation_Jpn_", "Button1", "Button2", "Button3", "PushButton", "EffectButton", "BgmButton", "Close" })
        {
            Button(optionMain, "Button/" + button, option, "mainOptionButtonEvent");
        }
        foreach (string button in new[] { "Button1", "Button2", "Button3", "Button4", "SpeedButtonx1", "SpeedButtonx2", "SpeedButtonx3", "EffectButton", "BgmButton" })
        {
            Button(optionBattle, "Button/" + button, option, "battleOptionButtonEvent");
        }
        // Button1 to Button3 already carry battleOptionButtonEvent from the loop above. These
        // calls add a second message to each of them, for backHome, reStart and goLastWorldMap.
        Button(optionBattle, "Button/Button1", option, "backHome");
        Button(optionBattle, "Button/Button2", option, "reStart");
        Button(optionBattle, "Button/Button3", option, "goLastWorldMap");
        // MainUI is handed over already inactive, and BuildMainUI fills in its children.
        BuildMainUI(Off(ui, "MainUI"));

        // PopUpUI and each of its windows start off. The windows are created here so that the
        // button loops below reach existing objects.
        GameObject popup = Off(ui, "PopUpUI");
        popup.AddComponent<PublicPopup>();
        foreach (string window in new[] { "TextPopup21000", "Item_Popup", "Fallower_Popup_Cha", "Mon_Popup_Cha", "Charge", "ResultButton" })
        {
            Off(popup.transform, window);
        }
        // TextPopupButton1 to TextPopupButton3 all send popupButtonEvent to the PopUpUI root, not
        // to the TextPopup21000 window.
        for (int i = 1; i <= 3; i++)
        {
            Button(popup.transform, "TextPopup21000/TextPopupButton" + i, popup, "popupButtonEvent");
        }
        GameObject charge = Node(popup.transform, "Charge");
        charge.AddComponent<Charge_Popup>();
        // The charge buttons are named by number alone, "1" to "12", and all of them send OnTouch
        // to the Charge object.
        for (int i = 1; i <= 12; i++)
        {
            Button(charge.transform, i.ToString(), charge, "OnTouch");
        }
        Button(charge.transform, "Close", charge, "CloseTouch");
        // The five star nodes are only created; no component is attached to them here.
        foreach (string star in new[] { "Star_A", "Star_B", "Star_C", "Star_D", "Star_E" })
        {
            Node(popup.transform, "Fallower_Popup_Cha/Main/Star/" + star);
        }
        // 카드는 바탕(Sprite)을 누르면 닫힌다; 뽑기 결과의 카드는 바탕을 끈다(itemResultItem, monResultItem)
        foreach (string card in new[] { "Item_Popup", "Fallower_Popup_Cha", "Mon_Popup_Cha" })
        {
            // The click goes to PopUpUI's close, not to the card window itself.
            Button(popup.transform, card + "/Sprite", popup, "close");
        }

        // BrisaDex stays active, while each window listed below it starts off.
        Transform dex = Node(ui, "BrisaDex").transform;
        dex.gameObject.AddComponent<BrisaDex>();
        foreach (string window in new[] { "ResourceTap", "ResultPopup", "WaitFilter", "TextPopup21000", "EventGachaPopup" })
        {
            Off(dex, window);
        }
        GameObject armory = Off(dex, "ArmoryUI");
        armory.AddComponent<ArmoryUI>();
        // All eleven paths send the same ArmoryButton, so the handler has only the sender to tell
        // the forge kinds and the back button apart.
        foreach (string path in new[] { "Blacksmith_A/ButtonA/NormalWeaponA", "Blacksmith_A/ButtonB/NormalArmorB", "Blacksmith_A/ButtonC/NormalWeaponC",
            "Blacksmith_A/ButtonD/NormalArmorD", "Blacksmith_C/ButtonA/LegendWeaponA", "Blacksmith_C/ButtonB/LegendArmorB",
            "Blacksmith_C/ButtonC/LegendWeaponC", "Blacksmith_C/ButtonD/LegendArmorD", "BackButton", "Blacksmith_B/A_Menu/MixBS_Weapon", "Blacksmith_B/A_Menu/MixBS_Shield" })
        {
            Button(armory.transform, path, armory, "ArmoryButton");
        }
        // 다섯 개 뽑기의 결과 창: 아이콘 다섯(누르면 그 아이템의 카드), 돌아가기·다시 뽑기
        for (int i = 1; i <= 5; i++)
        {
            // "Icon0" + i gives Icon01 to Icon05. Each icon gets the button and also an IconInfo
            // on its IconInfo child.
            Button(dex, "ResultPopup/PopUpUI/Item5/Icon0" + i, dex.gameObject, "ResultIconTouch");
            Node(dex, "ResultPopup/PopUpUI/Item5/Icon0" + i + "/IconInfo").AddComponent<IconInfo>();
        }
        Button(dex, "ResultPopup/PopUpUI/ResultButton/Back", dex.gameObject, "ForgeResultTouch");
        Button(dex, "ResultPopup/PopUpUI/ResultButton/Reset", dex.gameObject, "ForgeResultTouch");
        // Item_Popup's result buttons sit under PopUpUI but are routed to ArmoryUI. The
        // Fallower_Popup_Cha result buttons are routed to AltarUI in BuildAltarUI instead.
        Button(popup.transform, "Item_Popup/ResultButton/Back", armory, "ResultBackTouch");
        Button(popup.transform, "Item_Popup/ResultButton/Reset", armory, "ResultRetryTouch");
        // The mix popup starts off. Its buttons, the ButtonMix sprite and the GLabel text are all
        // set before B_Popup is attached below.
        GameObject smithMix = Off(dex, "ArmoryUI/Blacksmith_B/B_Popup");
        Button(smithMix.transform, "TargetItemA", smithMix, "B_PopupMixTargetTouch");
        Button(smithMix.transform, "TargetItemB", smithMix, "B_PopupMixTargetTouch");
        Button(smithMix.transform, "ButtonMix", smithMix, "B_PopupMixEvoButtonTouch");
        // 처음 열 때 씬이 가진 값 (initSelected가 돌려놓는 값): 빈 합성 버튼, 비용 0
        Node(smithMix.transform, "ButtonMix").AddComponent<UISprite>().spriteName = "BSButton_A";
        Node(smithMix.transform, "Gold/GLabel").AddComponent<UILabel>().text = "0";
        for (int i = 1; i <= 5; i++)
        {
            // One row of five slots is created, ItemSlot1 to ItemSlot5, and every slot sends
            // B_PopupItemTouch.
            Button(smithMix.transform, "Scroll View/Scroll ItemParent/itemRow1/ItemSlot" + i, smithMix, "B_PopupItemTouch");
        }
        smithMix.AddComponent<B_Popup>();
        // The AltarUI object is made inactive and given AltarUI before BuildAltarUI wires it.
        // PopUpUI is passed along because some altar buttons live there.
        BuildAltarUI(Off(dex, "AltarUI").AddComponent<AltarUI>().gameObject, popup.transform);
        GameObject defence = Off(dex, "DefenseDeckUI");
        defence.AddComponent<DefenceDeckUI>();
        Node(defence.transform, "HeroIcon/Hero1/Icon");
        Node(defence.transform, "HeroIcon/Hero1/Token");
        Button(defence.transform, "HeroIcon/Hero1", defence, "HeroIconTouch");
        Button(defence.transform, "BackButton", defence, "BackButtonTouch");
        // The message name is the button name plus "Touch", so BuildConfirmButton sends
        // BuildConfirmButtonTouch.
        foreach (string button in new[] { "BuildConfirmButton", "CancelButton", "MoveConfirmButton" })
        {
            Button(defence.transform, button, defence, button + "Touch");
        }
        // 성 무기 창 (DefenceIcon.PopupButtonTouch가 연다): 무기 아이콘 한 줄은 Tower_Icon1을 본떠 만든다
        GameObject tower = Off(dex, "DefenseDeckUI/Tower_Popup");
        Node(tower.transform, "Tower_Icon/Tower_Icon1/Label");
        Button(tower.transform, "Tower_Icon/Tower_Icon1", tower, "TowerButtonTouch");
        Button(tower.transform, "BuildButton", tower, "BuildButtonTouch");
        Button(tower.transform, "BackButton", tower, "BackButtonTouch");
        tower.AddComponent<Tower_Popup>();
        Off(dex, "GoldMineUI").AddComponent<GoldMineUI>();
        GameObject minePopup = Off(dex, "GoldMineUI/GoldMinePopup");
        // The second lookup of GoldMineUI reaches the object that was switched off just above, so
        // the back button targets the inactive GoldMineUI itself.
        Button(dex, "GoldMineUI/BackButton", Node(dex, "GoldMineUI"), "ButtonTouch");
        Off(dex, "GoldMineUI/Toast");
        Button(minePopup.transform, "BackButton", minePopup, "ButtonTouch");
        // Each of the five indices wires two slots: the scroll row itemSlotN, which sends
        // ItemSlotTouch, and PopupBottom/BottomItemSlotN, which sends BottomItemSlotTouch. Both
        // kinds get a GoldMinePopupItemSlot.
        for (int i = 1; i <= 5; i++)
        {
            Button(minePopup.transform, "Scroll View/Scroll ItemParent/itemRow1/itemSlot" + i, minePopup, "ItemSlotTouch");
            Node(minePopup.transform, "Scroll View/Scroll ItemParent/itemRow1/itemSlot" + i).AddComponent<GoldMinePopupItemSlot>();
            Button(minePopup.transform, "PopupBottom/BottomItemSlot" + i, minePopup, "BottomItemSlotTouch");
            Node(minePopup.transform, "PopupBottom/BottomItemSlot" + i).AddComponent<GoldMinePopupItemSlot>();
        }
        // GoldMinePopup is added only after all ten of its slots have their components.
        minePopup.AddComponent<GoldMinePopup>();
        GameObject tutoMine = Off(dex, "TutorialGoldMineUI");
        tutoMine.AddComponent<TutorialGoldMineUI>();
        Button(tutoMine.transform, "BackButton", tutoMine, "ButtonTouch");
        GameObject tutoMinePopup = Off(dex, "TutorialGoldMineUI/TutorialGoldMinePopup");
        tutoMinePopup.AddComponent<TutorialGoldMinePopup>();
        Button(tutoMinePopup.transform, "Filter", tutoMinePopup, "ButtonTouch");
        // Only the row node is created here; no slots are made under it.
        Node(tutoMinePopup.transform, "Scroll View/Scroll ItemParent/itemRow1");
        GameObject bar = Off(dex, "SlavelyUI");
        bar.AddComponent<SlavelyUI>();
        Button(bar.transform, "BackButton", bar, "BackButtonTouch");

        // CharRoomUI starts off, and its Lodge child is switched off separately before BuildLodge
        // wires it.
        Off(ui, "CharRoomUI").AddComponent<CharRoomUI>();
        BuildLodge(Off(ui, "CharRoomUI/Lodge"));
        GameObject battleUI = Off(ui, "BattleUI");
        battleUI.AddComponent<BattleUI>();
        Button(ui, "BattleUI/Option", battleUI, "optionTouch");
        for (int i = 1; i <= 6; i++)   // 전투 위치의 영웅 셋, 하나에 스킬 칸 둘: 칸의 Skill 버튼
        {
            // Each Skill button targets its parent SkillIconN object, not BattleUI, so the skill
            // handler runs on the icon that owns the button.
            Button(ui, "BattleUI/SkillInfoIcon1300/SkillIcon" + i + "/Skill", Node(ui, "BattleUI/SkillInfoIcon1300/SkillIcon" + i), "skillTouch");
        }
        Node(ui, "BattleUI/X_Label/GoldPointLabel").AddComponent<UILabel>().text = "0";
        // 결과 화면: 승리 화면 터치, 보상 상자 셋, 약탈 승리 화면 터치, 보상 뒤의 버튼(홈, 다시 하기, 다음 스테이지)
        GameObject result = Off(ui, "BattleUI/BattleResult5100");
        result.AddComponent<BattleResult>();
        Button(result.transform, "Victory", result, "touchChack");
        for (int i = 1; i <= 3; i++)
        {
            // Box1 to Box3 send itmeOpen1 to itmeOpen3 respectively.
            Button(result.transform, "Victory/Box" + i, result, "itmeOpen" + i);
        }
        Button(result.transform, "PillageVictory", result, "pillageTouchChack");
        // The ResultButton group is a PopUpUI window, but its three buttons are routed to
        // BattleResult.
        Button(popup.transform, "ResultButton/Button1", result, "backHome");
        Button(popup.transform, "ResultButton/Button2", result, "rePlay");
        Button(popup.transform, "ResultButton/Button3", result, "nextStage");
        Off(ui, "BattleUI/endFilter").AddComponent<EndFilter>();
        GameObject mapUI = Off(ui, "StageSelectMapUI");
        mapUI.AddComponent<StageSelectMapUI>();
        Button(mapUI.transform, "right", mapUI, "rightMove");
        Button(mapUI.transform, "left", mapUI, "leftMove");
        Button(mapUI.transform, "Button_Town", mapUI, "iconTouch");   // 영지로 돌아간다
        GameObject stageSelect = Off(ui, "StageSelectMapUI/StageSelect");
        stageSelect.AddComponent<StageSelect>();
        // These sprite names are the starting state of both tabs.
        Node(stageSelect.transform, "SelectTap/Story").AddComponent<UISprite>().spriteName = "Button_StoryOff";
        Node(stageSelect.transform, "SelectTap/Mission").AddComponent<UISprite>().spriteName = "Button_MissionOff";
        Button(stageSelect.transform, "ButtonStart", stageSelect, "stagePopupOpen");
        Button(stageSelect.transform, "Stage_Scroll/Button_Story", stageSelect, "touchStage");
        Button(stageSelect.transform, "Stage_Scroll/Button_Mission", stageSelect, "touchStage");
        Button(stageSelect.transform, "SelectTap/Story", stageSelect, "smTapSelect");
        Button(stageSelect.transform, "SelectTap/Mission", stageSelect, "smTapSelect");
        Off(ui, "StageSelectMapUI/StageSelect/StageSelectPopup").AddComponent<StageSelectPopup>();

        // SI_UI stays active, and each window under it starts off.
        Transform si = Node(ui, "SI_UI").transform;
        Off(si, "Popup_Clan");
        // PlunderLog finds Scroll View/Grid and this PlunderLogParts child by path in its own
        // Awake, and it clones the inactive template into the grid for every log row.
        GameObject plunderLog = Off(si, "PlunderLog");
        plunderLog.AddComponent<PlunderLog>();
        Button(si, "PlunderLog/Close", plunderLog, "CloseTouch");
        GameObject logParts = Off(si, "PlunderLog/PlunderLogParts");
        logParts.AddComponent<PlunderLogParts>();
        // Reward first gets its button and is then switched off, so every clone of the template
        // starts with a hidden reward button that still carries onTouch.
        Button(logParts.transform, "Reward", logParts, "onTouch");
        Off(logParts.transform, "Reward");
        Off(logParts.transform, "Coin");
        for (int i = 0; i < 5; i++)
        {
            // Five hero slots, numbered 0 to 4, each with a Sprite child.
            Node(logParts.transform, "Heros/" + i + "/Sprite");
        }
        GameObject mail = Off(si, "MailBox");
        mail.AddComponent<MailBox>();
        Button(si, "MailBox/Close", mail, "CloseTouch");
        Off(si, "MailBox/Popup/MailBoxParts").AddComponent<MailBoxParts>();
        GameObject achievement = Off(si, "Achievement");
        achievement.AddComponent<Achievement>();
        Button(si, "Achievement/Close", achievement, "CloseTouch");
        GameObject medals = Off(si, "Achievement/Scroll View/AchievementParts");
        medals.AddComponent<AchievementParts>();
        // Seven children of the template share the single OnTouch handler.
        foreach (string button in new[] { "Reward", "Reward_Icon", "1", "2", "3", "4", "5" })
        {
            Button(medals.transform, button, medals, "OnTouch");
        }
        Off(si, "DirectionLoading").AddComponent<DirectionLoading>();
        Off(si, "LoadingTip").AddComponent<LoadingTip>();
        // The profile window's script is PopupRanking, and its OK button and five menu buttons all
        // send TouchBtn.
        GameObject profile = Off(si, "Popup_Profile");
        profile.AddComponent<PopupRanking>();
        foreach (string button in new[] { "OK", "Left_Menu/Button1", "Left_Menu/Button2", "Left_Menu/Button3", "Left_Menu/Button4", "Left_Menu/Button5" })
        {
            Button(profile.transform, button, profile, "TouchBtn");
        }
        // Page3 and Page4 each hold a ranking script plus an inactive tab template, the first for
        // user ranking and the second for plunder ranking.
        Off(si, "Popup_Profile/Page3").AddComponent<UserRanking>();
        Off(si, "Popup_Profile/Page3/RankTap").AddComponent<RankingParts>();
        Off(si, "Popup_Profile/Page4").AddComponent<PlunderRanking>();
        Off(si, "Popup_Profile/Page4/PlunderRankTap").AddComponent<PlunderRankingParts>();
        // 순위 보상 창: 명성·약탈 순위 쪽의 결과 버튼이 연다; 계급 탭 다섯, 보상 아이콘 넷, 닫기
        Button(profile.transform, "Page3/ResultButton", profile, "TouchResult");
        Button(profile.transform, "Page4/ResultButton", profile, "TouchResult");
        GameObject rankResult = Off(si, "Popup_Profile/Result_Popup");
        rankResult.AddComponent<PopupRankingResult>();
        // Tap1 to Tap5 send OnTouch, and Icon1 to Icon4 send OnTouchItem; all of them go to the
        // result popup.
        for (int i = 1; i <= 5; i++)
        {
            Button(rankResult.transform, "Tap" + i, rankResult, "OnTouch");
        }
        for (int i = 1; i <= 4; i++)
        {
            Button(rankResult.transform, "Icon" + i, rankResult, "OnTouchItem");
        }
        Button(rankResult.transform, "Close", rankResult, "OnTouchClose");
        // A second, separate PlunderRanking lives on its own window, apart from the one on Page4.
        Off(si, "Popup_PlunderRanking").AddComponent<PlunderRanking>();
        GameObject limited = Off(si, "PopupLimited");
        limited.AddComponent<PopupLimited>();
        Button(si, "PopupLimited/Button_Buy", limited, "onTouch");
        Button(si, "PopupLimited", limited, "onTouch");   // 창 바깥(창 자신)을 누르면 닫힌다
        GameObject attend = Off(si, "Popup_Attend");
        attend.AddComponent<PopupAttend>();
        // The four tab buttons and the four grade pages start out of step: the tabs stay active,
        // while every grade page starts off.
        foreach (string tab in new[] { "KingOff", "Lord_Off", "Knight_Off", "Famer_Off" })
        {
            Button(si, "Popup_Attend/" + tab, attend, "OnTapTouch");
        }
        foreach (string grade in new[] { "1_King", "2_Lord", "3_Knight", "4_Farmer" })
        {
            Off(si, "Popup_Attend/" + grade);
        }
        Button(si, "Popup_Attend/Close", attend, "CloseTouch");
        // 출석부를 여는 코드는 없다: 씬의 영지 화면 버튼(NGUI UIButtonActivate)이 켠다
        Node(ui, "MainUI/Sprite/temp/Button_Attend").AddComponent<UIButtonActivate>().target = attend;
        // Both tutorial windows start off with their scripts attached.
        Off(si, "Tuto_Store").AddComponent<Tuto_Store>();
        Off(si, "Tuto_Plunder").AddComponent<Tuto_Plunder>();
    }

    // 영지 화면의 UI: MainScene.OnEnable이 켠다.
    static void BuildMainUI(GameObject mainUI)
    {
        // MainUI's script goes on first, and every button below targets this object.
        mainUI.AddComponent<MainUI>();
        Transform sprite = Node(mainUI.transform, "Sprite").transform;
        // Each locked button also gets a Tutorial_IconLock child carrying TutorialLockIcon.
        foreach (string path in LockedButtons)
        {
            Button(sprite, path, mainUI, "iconTouch");
            Node(sprite, path + "/Tutorial_IconLock").AddComponent<TutorialLockIcon>();
        }
        foreach (string path in PlainButtons)
        {
            Button(sprite, path, mainUI, "iconTouch");
        }
        // 이벤트 가챠: 열린 이벤트가 있으면 MainUI가 켜는 상자 버튼, 받은 상자(Item/1..3)와 다 보면 닫는 Filter2
        Off(sprite, "temp/Button_EventGacha");
        Button(sprite, "temp/Button_EventGacha", mainUI, "CreateEventGachaPopup");
        // In the gacha box, Item/1 to Item/3 and Filter2 start off while Filter stays active. Only
        // Filter2 gets the CloseGachaBox button.
        Transform gachaBox = Off(mainUI.transform, "GachaBox").transform;
        for (int i = 1; i <= 3; i++)
        {
            Off(gachaBox, "Item/" + i);
        }
        Node(gachaBox, "Filter");
        Off(gachaBox, "Filter2");
        Button(gachaBox, "Filter2", mainUI, "CloseGachaBox");
        Node(sprite, "Chat").AddComponent<Notice>();
        Off(sprite, "Chat/ChatB");
        // Both LimitedParts children exist before LimitedEdition is added on their parent.
        Node(sprite, "LimitedEdition/Limited_1").AddComponent<LimitedParts>();
        Node(sprite, "LimitedEdition/Limited_2").AddComponent<LimitedParts>();
        Node(sprite, "LimitedEdition").AddComponent<LimitedEdition>();
        Node(sprite, "User_Info/Anchor_TopLeft/UserInfo_L/LeadHero").AddComponent<MainUserLeadHeroIcon>();
        ResourceTap(sprite);
    }

    // 자원 표시 넷(ResLabel): ResLabel.labelUpdate가 고친다
    static void ResourceTap(Transform sprite)
    {
        // Node names come from the enum value's ToString. For example, ResourcesName.famePoind
        // makes ResourceTap/famePoind, whose ResLabel type is famePoind. BuildTutorialDefence
        // calls this as well, so renaming an enum value renames the node in both scenes.
        foreach (ResourcesName res in new[] { ResourcesName.gold, ResourcesName.famePoind, ResourcesName.diamond, ResourcesName.plunderTicket })
        {
            Node(sprite, "ResourceTap/" + res).AddComponent<ResLabel>().type = res;
        }
    }

    static void BuildLoginScene()
    {
        // The shared GameScene and its managers are made before the login root, or are skipped if
        // they already exist.
        BuildGameScene();
        GameObject root = new GameObject("LoginScene");
        root.AddComponent<LoginScene>();
        Transform ui = Node(root.transform, "UI Root").transform;
        // The Login window and its account subpanels start off, while the Nonmember child stays
        // active under the inactive Login.
        Off(ui, "Login").AddComponent<LoginBtn>();
        Off(ui, "Login/B_Creat_Account");
        Off(ui, "Login/C_Login");
        Node(ui, "Login/Nonmember").AddComponent<Nonmember>();
        Off(ui, "Intro").AddComponent<Intro>();
        Off(ui, "NickName");
    }

    // 영지(메인 화면): MainUI가 태그 "Territory"로 찾는 루트에 MainScene과 DefenceDeckMap.
    static void BuildKingdom()
    {
        // Every territory scene gets this same root, whichever territory name was registered.
        GameObject root = new GameObject("Territory");
        root.tag = "Territory";
        root.AddComponent<MainScene>();
        root.AddComponent<DefenceDeckMap>();
        GameObject camera = Node(root.transform, "Main Camera");
        camera.AddComponent<MainSceneCameraControl>();
        // 방어 모드로 들어가고(DC_001) 나오는(DC_002) 카메라 이동: 이름은 "<영지 씬>_" 뒤에 번호
        foreach (string move in new[] { "DC_001", "DC_002" })
        {
            // Clip names take the level name that is current when the builder runs. A level named
            // X gets the clips X_DC_001 and X_DC_002, and each holds an empty AnimationClip.
            camera.GetComponent<Animation>().AddClip(new AnimationClip(), Application.loadedLevelName + "_" + move);
        }
        Node(root.transform, "HeroStatue").AddComponent<HeroStatue>();
        // 영웅 전술대 자리 1..9 (발판 001..009): 누르면 DefenceDeckMap.HeroTileTouch
        for (int i = 1; i <= 9; i++)
        {
            // "00" + i gives 001 to 009, since i stays below 10. For example, i = 3 reaches
            // Arrangement/Arrangement/Pos/My/3/003.
            Button(root.transform, "Arrangement/Arrangement/Pos/My/" + i + "/00" + i, root, "HeroTileTouch");
        }
        // 성 무기 자리 041..096: 누르면 Arrangement.tileTouch; 위치로 번호를 찾고(getTileIndex), 타워 없는 자리의 Tower_Obj는 null.
        GameObject arrangement = Node(root.transform, "Arrangement");
        arrangement.AddComponent<Arrangement>();
        // The weapon tiles run from 041 to 096, 56 tiles in all, laid on a grid eight wide. i = 41
        // sits at (0, 0, 0), i = 50 at ((9 % 8) = 1, 0, (9 / 8) = 1), and i = 96 at (7, 0, 6).
        for (int i = 41; i <= 96; i++)
        {
            Button(root.transform, "Arrangement/SelectBox/Weapon/0" + i, arrangement, "tileTouch");
            Transform tile = Node(root.transform, "Arrangement/SelectBox/Weapon/0" + i).transform;
            tile.localPosition = new Vector3((i - 41) % 8, 0, (i - 41) / 8);
            tile.complete = true;
        }
        Node(root.transform, "Arrangement/SelectBox/Weapon").transform.complete = true;
        // 영지를 걷는 자리: 영웅은 CPos001, 추종자는 남은 자리 (MainScene.getCharPosEmpty)
        for (int i = 1; i <= 5; i++)
        {
            // Five walking slots are made under CPos001 and five under MPos001, numbered 1 to 5.
            Node(root.transform, "Char Pos/CPos001/" + i);
            Node(root.transform, "Char Pos/MPos001/" + i);
        }
    }

    static void BuildPosmap()
    {
        // Posmap shares the Territory tag with the territory root but carries only DefenceDeckMap,
        // without MainScene, a camera or tiles.
        GameObject root = new GameObject("Posmap");
        root.tag = "Territory";
        root.AddComponent<DefenceDeckMap>();
    }

    // 성 화면과 성 튜토리얼이 ButtonTouch로 받는 버튼: 건물 넷, 영지 레벨업, 업그레이드 안내
    static readonly string[] CastleButtons = { "Castle/Tap_A/Tap_A_Button_ON", "Castle/Tap_B/Tap_B_Button_ON", "Castle/Tap_C/Tap_C_Button_ON",
        "Castle/Tap_D/Tap_D_Button_ON", "Castle/Info/Button_Up_ON", "Title/UpgradeInfo" };

    /// <summary>
    /// CastleButtons is shared with BuildTutorialTerritory2, so editing that array changes both
    /// scenes. The repair, back and DEF buttons are added here only.
    /// </summary>
    static void BuildCastle()
    {
        Transform root = new GameObject("Castle UI Root").transform;
        GameObject castle = Node(root, "Castle");
        Off(root, "CastleUpdatePopup");
        Off(root, "WaitFilter");
        castle.AddComponent<Castle>();
        // All nine paths send the one ButtonTouch handler, while QuickBuildDia and Button_Complite
        // get their own handlers below.
        foreach (string path in CastleButtons.Concat(new[] { "Castle/Bar_Back/Button_Repair", "Castle/Button_Back", "Castle/Button_DEF" }))
        {
            Button(root, path, castle, "ButtonTouch");
        }
        Button(root, "Castle/Castle_InfoFrame/QuickBuildDia", castle, "QuickBuildTouch");
        Button(root, "Castle/Castle_InfoFrame/Button_Complite", castle, "UpgradeCompliteTouch");
    }

    // 광산: 첫 라인의 수레(수확)·집(광부 팝업)·확장 버튼, 라인 추가 아이콘. 라인 2부터는 Gold가 첫 라인을 복제한다.
    static void BuildGold()
    {
        // Only the first mine line, Production Mine_AA_1, is built here.
        GameObject mine = new GameObject("GoldMine");
        Transform line = Node(mine.transform, "Production Mine_AA_1").transform;
        Button(line, "Cart", mine, "touchItem");
        Button(line, "House", mine, "touchItem");
        Button(line, "Cart/Extention", mine, "ExtendButtonTouch");
        Button(line, "House/Popup", mine, "PopupButtonTouch");
        Button(mine.transform, "Addition", mine, "touchLineExtentionIcon");
        // 수확 연출: 자원 탭의 골드로 날아가는 코인(Gold가 캔 만큼 복제한다)과 떠올랐다 사라지는 "+N"
        Off(line, "Coin01").AddComponent<GoldMineCoin>();
        // The label and GoldFontEffect share one inactive object.
        Off(line, "GoldGuage/GoldFontEffect").AddComponent<UILabel>().gameObject.AddComponent<GoldFontEffect>();
        // Gold goes on the GoldMine root, and Mine then reaches the Camera under that same root
        // through the component.
        Mine(mine.AddComponent<Gold>());
    }

    /// <summary>
    /// Only the component's transform is used, so any component on the scene root works as the
    /// argument.
    /// </summary>
    static void Mine(Component mine)
    {
        Node(mine.transform, "Camera").AddComponent<GoldMineCameraControl>();
    }

    static void BuildForge()
    {
        GameObject root = new GameObject("Forge");
        root.AddComponent<Animation>();
        root.AddComponent<Forge>();
        root.AddComponent<Smithy>();
        // Forge01 to Forge03 send OnForge1Touch to OnForge3Touch respectively, all to the Forge
        // root.
        for (int i = 1; i <= 3; i++)
        {
            Button(root.transform, "Char/Forge0" + i, root, "OnForge" + i + "Touch");
        }
    }

    // 영웅 제단: 세 소환사(합성·명예·다이아)를 누르면 HeroAltar.SummonerTouch.
    static void BuildAltar()
    {
        GameObject root = new GameObject("HeroAltar");
        root.AddComponent<Animation>();
        root.AddComponent<HeroAltar>();
        for (int i = 1; i <= 3; i++)
        {
            // All three summoners send the one SummonerTouch, so the sender is what tells them
            // apart.
            Button(root.transform, "Summoner0" + i, root, "SummonerTouch");
        }
    }

    // 제단 UI: 소환 버튼, 결과 버튼(추종자 창의 다시 뽑기·돌아가기), 합성 창의 슬롯 한 줄(행은 스크립트가 복제한다).
    static void BuildAltarUI(GameObject altar, Transform popup)
    {
        // The back button, the three summoner tabs and the four summon buttons all send
        // ButtonTouch to AltarUI.
        foreach (string path in new[] { "BackButton", "Button_SummonerA", "Button_SummonerB", "Button_SummonerC", "Summoner_B/ButtonA/HonorSummonA",
            "Summoner_B/ButtonB/HonorSummonB", "Summoner_C/ButtonA/DiaSummonA", "Summoner_C/ButtonB/DiaSummonB" })
        {
            Button(altar.transform, path, altar, "ButtonTouch");
        }
        // The first pass wires ResultButton/Back and ResultButton/Reset under AltarUI. The second
        // wires Fallower_Popup_Cha/ResultButton/Back and Reset under PopUpUI. All four go to
        // AltarUI.
        foreach (string result in new[] { "ResultButton", "Fallower_Popup_Cha/ResultButton" })
        {
            Transform parent = result == "ResultButton" ? altar.transform : popup;
            Button(parent, result + "/Back", altar, "ResultBackTouch");
            Button(parent, result + "/Reset", altar, "ResultRetryTouch");
        }
        Off(altar.transform, "Summoner_B");
        Off(altar.transform, "Summoner_C");
        // Summoner_A is switched off, while AltarMixPopup inside it stays active itself and gets
        // its script before its buttons.
        GameObject mix = Node(Off(altar.transform, "Summoner_A").transform, "AltarMixPopup");
        mix.AddComponent<AltarMixPopup>();
        Button(mix.transform, "TargetItemA", mix, "AltarMixTargetTouch");
        Button(mix.transform, "TargetItemB", mix, "AltarMixTargetTouch");
        Button(mix.transform, "ButtonMix", mix, "AltarPopupMixEvoButtonTouch");
        // 처음 열 때 씬이 가진 값 (initSelected가 돌려놓는 값): 빈 합성 버튼
        Node(mix.transform, "ButtonMix").AddComponent<UISprite>().spriteName = "FButton_A";
        for (int i = 1; i <= 5; i++)
        {
            // One row of five mix slots, itemSlot1 to itemSlot5, all sending MixPopupItemTouch.
            Button(mix.transform, "Scroll View/Scroll ItemParent/itemRow1/itemSlot" + i, mix, "MixPopupItemTouch");
        }
    }

    // 숙소: 메뉴 탭, 스탯 네 줄(+, -, 저장, 취소), 대표 영웅 버튼, 가방 한 줄과 판매 버튼.
    static void BuildLodge(GameObject lodge)
    {
        lodge.AddComponent<Lodge>();
        // The tab buttons ON_Button_A to ON_Button_E all send LodgeButton and start with the
        // LodgeMenu_A sprite.
        foreach (string tab in new[] { "A", "B", "C", "D", "E" })
        {
            Button(lodge.transform, "Lodge_Menu/MenuButton/ON_Button_" + tab, lodge, "LodgeButton");
            Node(lodge.transform, "Lodge_Menu/MenuButton/ON_Button_" + tab).AddComponent<UISprite>().spriteName = "LodgeMenu_A";
        }
        Button(lodge.transform, "Lodge_Menu/UserInfo/LeadButton", lodge, "charLeadSet");
        Button(lodge.transform, "Lodge_Menu/1_Inventory/Serve_Inventory/Info/sell", lodge, "itemSell");
        // Each i from 1 to 5 wires one inventory slot and one follower slot, both named
        // None_FllowerN but in different scroll rows.
        for (int i = 1; i <= 5; i++)
        {
            Button(lodge.transform, "Lodge_Menu/1_Inventory/Serve_Inventory/Scroll View/Scroll ItemParent/itemRow1/None_Fllower" + i, lodge, "inventoryItemTouch");
            Button(lodge.transform, "Lodge_Menu/4_Follwer/Serve_Fllower/Scroll View/Scroll FllowerParent/FllowerRow1/None_Fllower" + i, lodge, "follwerMonTouch");
        }
        // 영웅의 장비 칸 ItemSlot0..4(A 탭: 고른 아이템을 입힌다)와 추종자 칸 Fllower_0..4(D 탭: 고른 추종자를 데려간다)
        for (int i = 0; i < 5; i++)
        {
            Button(lodge.transform, "Lodge_Menu/UserInfo/BottomSlot/Type1/ItemSlot" + i, lodge, "itemEquipIconTouch");
            Button(lodge.transform, "Lodge_Menu/UserInfo/BottomSlot/Type3/Fllower_" + i, lodge, "follwerIconTouch");
        }
        Transform status = Node(lodge.transform, "Lodge_Menu/2_Status/Serve_Status").transform;
        foreach (string stat in new[] { "STR", "CON", "CHA", "INT" })
        {
            // Only INT names its plus button "int+". STR gives StatSet/Stat_STR/+ and INT gives
            // StatSet/Stat_INT/int+, while every minus button is "-".
            Button(status, "StatSet/Stat_" + stat + "/" + (stat == "INT" ? "int+" : "+"), lodge, "statUpdate");
            Button(status, "StatSet/Stat_" + stat + "/-", lodge, "statUpdate");
        }
        Button(status, "InvenMark/saveButton", lodge, "saveStat");
        Button(status, "InvenMark/ResetButton", lodge, "statRest");
        // SaveButton_D is the save button's starting sprite.
        Node(status, "InvenMark/saveButton").AddComponent<UISprite>().spriteName = "SaveButton_D";
        // 스킬: 트리의 한 줄(baseItem, 칸 1..4)을 본떠 줄을 만든다; 장착 칸 Skill0..4
        for (int i = 1; i <= 4; i++)
        {
            // Each of the four baseItem cells gets a button, and its eight marker children start
            // off.
            string item = "Lodge_Menu/3_Skill/Serve_Skill/Scroll View/ScrollA/Scroll/baseItem/" + i;
            Button(lodge.transform, item, lodge, "skillIconTouch");
            foreach (string mark in new[] { "Right_Guide", "Left_Guide", "lock", "skPointLabel", "Active", "Passive", "E", "select" })
            {
                Off(lodge.transform, item + "/" + mark);
            }
        }
        Button(lodge.transform, "Lodge_Menu/3_Skill/Serve_Skill/scrollForwardUI/Info/skillGet", lodge, "skillGet");
        for (int i = 0; i < 5; i++)
        {
            Button(lodge.transform, "Lodge_Menu/UserInfo/BottomSlot/Type2/Skill" + i, lodge, "skillsetIconTouch");
        }
        // The back button shares LodgeButton with the five tabs.
        Button(lodge.transform, "Lodge_Menu/BackButton", lodge, "LodgeButton");
        // 전투 대형(E 탭): 자리 Icon0..8을 누르면 고른 영웅을 그 자리에 세우고, 고른 영웅 자리의 강화 안내(Info)를 누르면 강화
        for (int i = 0; i < 9; i++)
        {
            // Icon0 to Icon8 each receive the click on their backN child, for example Icon4/back4.
            Button(lodge.transform, "Lodge_Menu/5_BPosition/Serve_BPosition/Icon" + i + "/back" + i, lodge, "bpIconTouch");
        }
        Button(lodge.transform, "Lodge_Menu/5_BPosition/Serve_BPosition/Info", lodge, "bpUpgradeButtonTouch");
        // 영웅 아이콘: CharRoomUI.charIconSet이 영웅마다 RoomCharIcon을 본떠 RoomCharIcon1..N을 만든다
        GameObject icon = Off(lodge.transform.parent, "CharIcon2100/RoomCharIcon");
        icon.AddComponent<RoomCharIcon>();
        icon.AddComponent<UIButtonMessage>().functionName = "buttonTouch";
    }

    // 약탈: Pillage는 카메라에 붙어 고른 성으로 날아간다(LookAtTarget); 성 14채, 리그마다 깃발 재질 하나.
    static void BuildPlunder()
    {
        Transform root = new GameObject("SK_Plunder_AA").transform;
        GameObject camera = Node(root, "Camera");
        Pillage pillage = camera.AddComponent<Pillage>();
        camera.AddComponent<LookAtTarget>();
        pillage.leftCloud = Node(root, "Camera/Cloud_L");
        pillage.rightCloud = Node(root, "Camera/Cloud_R");
        pillage.searchItem = Node(root, "SearchItem");
        Node(root, "SearchItem/Effect");
        // One blank Material is made per entry in the plunder sheet's imatching column, so the
        // flag's material count follows that sheet.
        Node(root, "UI Root/SW Flag AA2").AddComponent<SkinnedMeshRenderer>().materials =
            AutoXmlParser.Instance.getSheetAttributeList("plunder", "imatching").Select(league => new Material()).ToArray();
        for (int i = 0; i < 14; i++)
        {
            // The fourteen castles sit in a row along x, 30 apart, from Castle0 at 0 to Castle13
            // at 390.
            Node(root, "CastleParent/Castle" + i).transform.position = new Vector3(30f * i, 0f, 0f);
        }
        pillage.castleParent = Node(root, "CastleParent").transform;
        GameObject ui = Node(root, "UI Root/Pillage");
        ui.AddComponent<PillageUI>();
        Button(ui.transform, "reSearch", ui, "touch");
        Button(ui.transform, "back", ui, "touch");
        // The Plunder button targets the camera, where Pillage sits, not the UI object.
        Button(root, "UI Root/PlunderInfo/Plunder", camera, "StartPlunder");
    }

    // 레이드 맵: 보스 자리 Collider/1..3 (1만 들어갈 수 있다)
    static void BuildRaidMap()
    {
        GameObject root = new GameObject("RaidMap");
        root.AddComponent<RaidMapScene>();
        for (int i = 1; i <= 3; i++)
        {
            // All three collider slots are wired the same way.
            Button(root.transform, "Collider/" + i, root, "touchObject");
        }
    }

    // 레이드 방: 파티 자리 1..5의 영웅 아이콘(빈 자리 Raid_Label01, 영웅 Char), 스킬 아이콘 둘, 방의 자리(Collider/Char N)를 누르면
    // 초대 창: 리더 말고 다른 영웅 한 줄씩(Clan_Person을 본떠), 초대(InviteButton)·취소(CancelButton), 닫기(Close)
    static void BuildRaidRoom()
    {
        Transform root = new GameObject("Raid Room").transform;
        root.gameObject.AddComponent<RaidRoomScene>();
        Button(root, "UI Root/RaidRoom_UI/RaidStart", root.gameObject, "RaidStartBtn");
        Button(root, "UI Root/RaidRoom_UI/Town", root.gameObject, "TownBtn");
        Node(root, "UI Root/RaidRoom_UI").AddComponent<RaidRoom_UI>();
        for (int i = 1; i <= 5; i++)
        {
            // Both the empty-slot label and the hero icon of slot i send TouchCharBtn. The hero
            // icon and ID label then start off.
            Button(root, "UI Root/RaidRoom_UI/CharInfoIcon1100/CharIcon" + i + "/Icon/Raid_Label01", root.gameObject, "TouchCharBtn");
            Button(root, "UI Root/RaidRoom_UI/CharInfoIcon1100/CharIcon" + i + "/Icon/Char", root.gameObject, "TouchCharBtn");
            Off(root, "UI Root/RaidRoom_UI/CharInfoIcon1100/CharIcon" + i + "/Icon/Char");
            Off(root, "UI Root/RaidRoom_UI/CharInfoIcon1100/CharIcon" + i + "/ID_Label");
            // Each party slot owns two skill icons, 2i - 1 and 2i: slot 1 has SkillIcon1 and
            // SkillIcon2, and slot 5 has SkillIcon9 and SkillIcon10.
            Button(root, "UI Root/RaidRoom_UI/SkillInfoIcon1300/SkillIcon" + (i * 2 - 1) + "/Skill", root.gameObject, "TouchSkillBtn");
            Button(root, "UI Root/RaidRoom_UI/SkillInfoIcon1300/SkillIcon" + i * 2 + "/Skill", root.gameObject, "TouchSkillBtn");
            Button(root, "Collider/Char" + i, root.gameObject, "TouchCharCollider");
        }
        GameObject invite = Off(root, "UI Root/RaidRoom_UI/Invite_Popup");
        invite.AddComponent<PopupRaidInvite>();
        Button(invite.transform, "Close", invite, "closeBtn");
        // Clan_Person starts off and carries its own invite and cancel buttons, aimed at itself.
        GameObject row = Off(invite.transform, "Clan_Person");
        row.AddComponent<RaidInviteParts>();
        Button(row.transform, "Button/InviteButton", row, "inviteBtn");
        Button(row.transform, "Button/CancelButton", row, "cancelBtn");
    }

    // 월드 맵: 왕국 WM_001, WM_002(kingdominfo 두 줄)의 영토 버튼 일곱 개 (StageMap이 이름, 진행, 잠금을 붙인다).
    // Collider/N을 누르면 StageMap.touchObject; Mark/Fiter는 자식이 Lock 하나뿐 (열리지 않는 영토는 "Lock_"이 된다).
    static void BuildWorldMap()
    {
        GameObject root = new GameObject("WorldMap Root");
        root.AddComponent<StageMap>();
        for (int k = 1; k <= 2; k++)
        {
            for (int i = 1; i <= 7; i++)
            {
                // "WM_00" + k gives WM_001 and WM_002, so 14 territories in all. The Lock node is
                // created so its parent Fiter can be marked, and the parent is what is set.
                Node(root.transform, "SK_WM_ALL/WM_00" + k + "/ButtonParent/" + i + "/Mark/Fiter/Lock").transform.parent.complete = true;
                Button(root.transform, "SK_WM_ALL/WM_00" + k + "/Collider/" + i, root, "touchObject");
            }
        }
    }

    // 전투 맵(라운드): BattleStage가 "BattleMapRoot"에, 약탈·보스 맵은 표시가 켜진다.
    // BattlePos/{StartPos,MovePos}/{My,Enumy}/N: 출발점이 곧 도착점이라 아군이 서자마자 전투가 시작된다.
    static void BuildBattleMap(bool plunder, bool boss)
    {
        // The flags are set right after AddComponent, before any position node exists.
        BattleStage stage = new GameObject("BattleMapRoot").AddComponent<BattleStage>();
        stage.isPlunderMap = plunder;
        stage.isBossMap = boss;
        for (int i = 1; i <= 9; i++)
        {
            foreach (string pos in new[] { "StartPos", "MovePos" })
            {
                // Start rows sit 8 from the centre and move rows 4. For i = 2, My gets (-8, 0, 2)
                // and (-4, 0, 2), and Enumy gets (8, 0, 2) and (4, 0, 2).
                float x = pos == "StartPos" ? 8f : 4f;
                Node(stage.transform, "BattlePos/" + pos + "/My/" + i).transform.position = new Vector3(-x, 0f, i);
                Node(stage.transform, "BattlePos/" + pos + "/Enumy/" + i).transform.position = new Vector3(x, 0f, i);
            }
        }
        // 성 무기 자리(라운드의 WP/1..5, 약탈의 WP/041..096)는 적 진영 뒤에
        Node(stage.transform, "BattlePos/WeaponPos/WP").transform.position = new Vector3(10f, 0f, 5f);
        // 보스 자리 둘과 그 앞의 피격 영역(BossChar.bossPosMove가 켠다; 영웅은 이 영역을 친다)
        for (int i = 1; boss && i <= 2; i++)
        {
            Node(stage.transform, "BattlePos/BossPos/" + i).transform.position = new Vector3(6f, 0f, i * 3);
            // Part always creates a new child, named "1" or "2", so each build adds fresh fields
            // rather than reusing existing ones.
            Transform field = Part(Node(stage.transform, "Mapinfo/BossDamageField").transform, i.ToString());
            field.gameObject.SetActive(false);
            field.position = new Vector3(4f, 0f, i * 3);
            field.gameObject.AddComponent<BossDamageField>();
        }
    }

    static void BuildQuestionScene()
    {
        Transform root = new GameObject("Question Scene").transform;
        root.gameObject.AddComponent<QuestionScene>();
        Off(root, "UI Root/Provision").AddComponent<Provision>();
        GameObject question = Off(root, "UI Root/Question");
        question.AddComponent<Question>();
        // All four answers send OnClickAnswer to Question.
        foreach (string answer in new[] { "questionA", "questionB", "questionC", "questionD" })
        {
            Button(question.transform, answer, question, "OnClickAnswer");
        }
    }

    // 성 튜토리얼: 성 화면(Castle)과 같은 자리와 버튼(영지 레벨업은 레벨 3까지 시험 레벨업); 뒤로 버튼이 튜토리얼을 마친다.
    static void BuildTutorialTerritory2()
    {
        // Same layout as BuildCastle, but without WaitFilter and without the repair, DEF, quick
        // build and complete buttons.
        Transform root = new GameObject("Castle UI Root").transform;
        GameObject castle = Node(root, "Castle");
        Off(root, "CastleUpdatePopup");
        castle.AddComponent<TutorialTerritory2>();
        foreach (string path in CastleButtons)
        {
            Button(root, path, castle, "ButtonTouch");
        }
        // Castle/Button_Back is not in CastleButtons, so here it carries only TutorialTouch.
        Button(root, "Castle/Button_Back", castle, "TutorialTouch");
    }

    // 광산 튜토리얼: 첫 라인의 집(Popup)을 누르면 배치 창, 옆 벽의 라인 확장 자리에서 안내가 시작된다.
    static void BuildTutorialGoldMine2()
    {
        Transform root = new GameObject("TutorialGoldMine2").transform;
        Node(root, "Camera").AddComponent<GoldMineCameraControl>();
        Node(root, "Production Mine_Side_All/Side/LineExtention");
        Button(root, "Production Mine_AA_1/House/Popup", root.gameObject, "TutorialTouch");
        // The tutorial script goes on last, after its camera, wall slot and house button exist.
        root.gameObject.AddComponent<TutorialGoldMine2>();
    }

    // 방어 튜토리얼: 튜토리얼 UI 루트(방어 버튼과 그 잠금, 잠금 효과, 안내 화살표, 방어 덱 창)와 영지와 같은 영웅 발판, 걷는 자리.
    // 방어 버튼과 안내 문구(TutorialLabel/TutorialFilter)는 TutorialTouch, 영웅 아이콘은 HeroIconTouch, 발판은 HeroTileTouch, Back은 BackButtonTouch.
    static void BuildTutorialDefence()
    {
        // The UI lives on a root of its own, TutorialUIRoot, but its buttons target the
        // TutorialDefence root.
        Transform ui = new GameObject("TutorialUIRoot").transform;
        GameObject root = new GameObject("TutorialDefence");
        Off(ui, "TutorialMainUI");
        Button(ui, "TutorialMainUI/Sprite/temp/Tutorial_Button_Defence", root, "TutorialTouch");
        // 영지 화면처럼 자원 표시(ResLabel): 방어 덱의 UpdateUI가 ResLabel.labelUpdate를 부른다
        ResourceTap(Node(ui, "TutorialMainUI/Sprite").transform);
        Off(ui, "Lock Effect1");
        Off(ui, "Arrow1");
        Node(ui, "DefenseDeckUI/HeroIcon/Hero1/Icon");
        Node(ui, "DefenseDeckUI/HeroIcon/Hero1/Name");
        Button(ui, "DefenseDeckUI/HeroIcon/Hero1", root, "HeroIconTouch");
        Button(ui, "DefenseDeckUI/Back", root, "BackButtonTouch");
        // 발판 1..9 (001..009): 안내 화살표(Arrow1)가 놓인 발판만 받는다
        for (int i = 1; i <= 9; i++)
        {
            // Each pad gets the HeroTileTouch button and is then marked on the same object. i = 7
            // reaches .../Pos/My/7/007.
            Button(root.transform, "Arrangement/Arrangement/Pos/My/" + i + "/00" + i, root, "HeroTileTouch");
            Node(root.transform, "Arrangement/Arrangement/Pos/My/" + i + "/00" + i).transform.complete = true;
        }
        for (int i = 1; i <= 5; i++)
        {
            Node(root.transform, "Char Pos/CPos001/" + i);
        }
        // 방어 모드로 들어가는 카메라 이동(DC_001): 영지처럼 이름은 "<영지 씬>_" 뒤에 번호
        Node(root.transform, "Main Camera").GetComponent<Animation>().AddClip(new AnimationClip(),
            AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", 0) + "_DC_001");
        // TutorialDefence is added only after its UI, pads, walking slots and camera clip are all
        // in place.
        root.AddComponent<TutorialDefence>();
    }

    // 첫 연출: Pos/MyPos 아래 네 영웅(프리팹 이름)을 세운다.
    static void BuildTutorial001()
    {
        Transform root = new GameObject("Tutorial_001").transform;
        Node(root, "Singleton Object/Dir_Mgr").AddComponent<Dir_Mgr>();
        // Unlike Story<T>, the script goes on before its buttons and hero nodes are created.
        root.gameObject.AddComponent<Tutorial_001>();
        Button(root, "UI Root/Skip", root.gameObject, "OnSkip");
        Button(root, "UI Root/TouchCollider", root.gameObject, "OnTouch");
        // Four hero nodes are created under Pos/MyPos and named by the listed prefab names.
        foreach (string hero in new[] { "13011004", "13021004", "13082006", "13062001" })
        {
            Node(root, "Pos/MyPos/" + hero);
        }
    }

    static void BuildTestBattleMap()
    {
        // The test map has only a Game Camera with TestCamera under BattleMapRoot, and a separate
        // Player root with TestChar.
        Node(new GameObject("BattleMapRoot").transform, "Mapinfo/Game Camera").AddComponent<TestCamera>();
        new GameObject("Player").AddComponent<TestChar>();
    }
}
