/*
 * Plays the kingdom's altar, forge and lodge screens through TestGame. After each request it
 * checks the client model in UserData.userInfo and the server-side user in
 * CLogicClients.Instance.userinfo. Tests join a user and can shape it in the join callback, for
 * example adding items or followers through CLogicClients.Instance.simulate. They then send clicks
 * and frame counts. Expected names, prices and costs are looked up in the sheets through
 * AutoXmlParser wherever the sheet decides them, and refusal texts pass through Refusal so they
 * match the shown language. Mix, Weapon and SkillTab hold steps that more than one check uses.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// 6 영웅 제단, 7 대장간, 8 숙소: 영지에서 버튼으로 들어가 서버의 답이 화면에 나오는지.
public class HeroTests
{
    const string Altar = "GameScene/UI Root/BrisaDex/AltarUI/";
    const string Popup = "GameScene/UI Root/PopUpUI/";

    /// <summary>
    /// Runs the in-code text through LanguageMgr, so the assertion compares against the same
    /// translation the popup displays.
    /// </summary>
    static string Refusal(string text)
    {
        return LanguageMgr._Instance.getInCodeLanguageString(text);
    }

    [Fact]
    public void AltarSummonsAFollowerForHonorThenRefusesWhenHonorRunsOut()
    {
        // The default 1000 honor pays exactly one summon at the shown price of 1000, leaving 0.
        // The follower's card name must match the follower sheet's localized sname for its
        // Dataindex.
        TestGame.Join("altar1", u => { });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonD OnClick", "frames 120",
            "send HeroAltar/Summoner02 OnClick", "frames 60");
        Assert.Equal("1000", TestGame.Label(Altar + "Summoner_B/ButtonA/FrameA/PriceLabel"));
        TestGame.Run("send " + Altar + "Summoner_B/ButtonA/HonorSummonA OnClick", "frames 300");
        Assert.Equal(0, UserData.userInfo.resourcesGet(ResourcesName.famePoind));
        Monster follower = Assert.Single(UserData.userInfo.hasMonster, m => m != null);
        Assert.Equal(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", follower.Dataindex.ToString(), LanguageMgr._Instance.getSheetLanguageString("sname")),
            TestGame.Label(Popup + "Fallower_Popup_Cha/Main/LabelSet/Name"));

        // Reset asks for another summon. With 0 honor it is refused, and still only one follower
        // exists.
        TestGame.Run("send " + Popup + "Fallower_Popup_Cha/ResultButton/Reset OnClick");
        Assert.Equal(Refusal("명성포인트가 부족합니다."), TestGame.Label(Popup + "TextPopup21000/Label"));
        Assert.Single(UserData.userInfo.hasMonster, m => m != null);
    }

    [Fact]
    public void AltarCombineShowsTheSheetCostAndRefusesWithoutHonor()
    {
        // Two followers are made first, one for honor and one for diamonds. Diamonds fall from the
        // default 50 to 20, so the diamond summon cost 30.
        TestGame.Join("altar2", u => { });
        string mix = Altar + "Summoner_A/AltarMixPopup/";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonD OnClick", "frames 120",
            "send HeroAltar/Summoner02 OnClick", "frames 60", "send " + Altar + "Summoner_B/ButtonA/HonorSummonA OnClick", "frames 300",
            "send " + Popup + "Fallower_Popup_Cha/ResultButton/Back OnClick", "frames 60",
            "send HeroAltar/Summoner03 OnClick", "frames 60", "send " + Altar + "Summoner_C/ButtonA/DiaSummonA OnClick", "frames 300",
            "send " + Popup + "Fallower_Popup_Cha/ResultButton/Back OnClick", "frames 60",
            "send HeroAltar/Summoner01 OnClick", "frames 60");   // 카드를 닫으면 제단의 소환사들이 다시 터치를 받는다
        Assert.Equal(20, UserData.userInfo.resourcesGet(ResourcesName.diamond));
        TestGame.Run("send " + mix + "ButtonMix OnClick");
        Assert.False(TestGame.Find(Popup + "TextPopup21000").activeInHierarchy);   // 아무것도 고르지 않으면 버튼은 잠겨 있다

        // Picks slot 1, switches to the second target, then picks slot 2, so both followers are
        // chosen.
        TestGame.Run("send " + mix + "Scroll View/Scroll ItemParent/itemRow1/itemSlot1 OnClick", "send " + mix + "TargetItemB OnClick",
            "send " + mix + "Scroll View/Scroll ItemParent/itemRow1/itemSlot2 OnClick");
        // Expected cost: add the two followers' iclass grades from the follower sheet and look up
        // imixcost at that sum. For example, two grade 1 followers give imixclass 2.
        int grades = UserData.userInfo.hasMonster.Where(m => m != null)
            .Sum(m => int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", m.Dataindex.ToString(), "iclass")));
        Assert.Equal(AutoXmlParser.Instance.getAttributeFind("followerstrengthen", "imixclass", grades.ToString(), "imixcost"), TestGame.Label(mix + "Gold/GLabel"));
        // Honor was used up by the first summon, so the combine is refused and both followers
        // remain.
        TestGame.Run("send " + mix + "ButtonMix OnClick", "frames 20");
        Assert.Equal(Refusal("명예포인트가 부족합니다."), TestGame.Label(Popup + "TextPopup21000/Label"));
        Assert.Equal(2, UserData.userInfo.hasMonster.Count(m => m != null));
    }

    // 합성 창에서 a와 b를 골라 값을 보고 누른다
    static void Mix(Item a, Item b, string cost, string button)
    {
        // Slot names are 1-based: the item at hasItem index 0 is ItemSlot1. The cost label and the
        // ButtonMix sprite are checked before the press, and the sprite differs between a
        // same-grade mix (BSButton_B) and a strengthen (BSButton_C).
        string mix = "GameScene/UI Root/BrisaDex/ArmoryUI/Blacksmith_B/B_Popup/", row = mix + "Scroll View/Scroll ItemParent/itemRow1/ItemSlot";
        TestGame.Run("send " + row + (UserData.userInfo.hasItem.IndexOf(a) + 1) + " OnClick", "send " + mix + "TargetItemB OnClick",
            "send " + row + (UserData.userInfo.hasItem.IndexOf(b) + 1) + " OnClick");
        Assert.Equal(cost, TestGame.Label(mix + "Gold/GLabel"));
        Assert.Equal(button, TestGame.Find(mix + "ButtonMix").GetComponent<UISprite>().spriteName);
        TestGame.Run("send " + mix + "ButtonMix OnClick", "frames 300");
    }

    static Item Weapon(int index, bool last = false)
    {
        // Unworn items (UseCharIndex 0) of one sheet index, in hasItem order. last takes the
        // latest and otherwise the earliest is taken. First and Last throw when nothing matches.
        List<Item> free = UserData.userInfo.hasItem.Where(i => i != null && i.UseCharIndex == 0 && i.Dataindex == index).ToList();
        return last ? free.Last() : free.First();
    }

    [Fact]
    public void ForgeCombinesTwoWeaponsOfAGradeAndStrengthensTheHigherOfTwoForTheSheetCost()
    {
        TestGame.Join("forge2", u =>
        {
            foreach (string index in new[] { "99020001", "99020001", "99020003", "99020003" })   // 무기 시트의 1, 1, 3, 3등급
            {
                // Each POST adds one weapon of that index to the user before the screen opens.
                CLogicClients.Instance.simulate("user/item/", REST.HTTPMethod.POST, new Dictionary<string, string> { { "index", index } });
            }
        });
        string armory = "GameScene/UI Root/BrisaDex/ArmoryUI/", window = "send " + armory + "Blacksmith_B/A_Menu/MixBS_Weapon OnClick";
        // Costs come from armsstrengthen at the sum of the two grades: 1 + 1 = 2 for the first
        // mix, and 2 + 3 = 5 for the grade 2 product with a grade 3 weapon.
        string cost2 = AutoXmlParser.Instance.getAttributeFind("armsstrengthen", "imixclass", "2", "iarmscost"),
            cost5 = AutoXmlParser.Instance.getAttributeFind("armsstrengthen", "imixclass", "5", "iarmscost");
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonC OnClick", "frames 120", "send Forge/Char/Forge02 OnClick", "frames 60", window, "frames 20");
        Item a = Weapon(99020001), b = Weapon(99020001, true), c;
        Mix(a, b, cost2, "BSButton_B");   // 같은 등급: 합성, 둘 다 사라지고 한 등급 위의 무기 하나
        // Gold starts from the default 5000.
        Assert.Equal(5000 - int.Parse(cost2), UserData.userInfo.resourcesGet(ResourcesName.gold));
        Assert.DoesNotContain(UserData.userInfo.hasItem, i => i == a || i == b);

        TestGame.Run("send " + Popup + "Item_Popup/ResultButton/Back OnClick", "frames 20", window, "frames 20");
        // The first mix's product is taken as the unworn 99020002, and c is the later of the two
        // 99020003.
        Item made = Weapon(99020002);
        c = Weapon(99020003, true);
        Mix(made, c, cost5, "BSButton_C");   // 다른 등급: 높은 쪽이 강화되고 낮은 쪽은 재료로 사라진다 (같은 무기의 앞 것은 그대로)
        Assert.Equal(5000 - int.Parse(cost2) - int.Parse(cost5), UserData.userInfo.resourcesGet(ResourcesName.gold));
        // c is strengthened once while the earlier 99020003 stays at 0, so the strengthen follows
        // the chosen item and not the first of its index.
        Assert.Equal(1, c.EvolutionCount);
        Assert.Equal(0, Weapon(99020003).EvolutionCount);
        Assert.DoesNotContain(made, UserData.userInfo.hasItem);

        int gold = UserData.userInfo.resourcesGet(ResourcesName.gold);
        TestGame.Run("send " + Popup + "Item_Popup/Sprite OnClick", "frames 20", window, "frames 20",
            "send " + armory + "Blacksmith_B/B_Popup/ButtonMix OnClick", "frames 20");   // 합성이 창을 닫는다; 다시 연 창에서 고른 것이 없으면 아무 일도 없다
        Assert.Equal(gold, UserData.userInfo.resourcesGet(ResourcesName.gold));
    }

    [Fact]
    public void LodgeStatPlusSavesToTheServerAndStopsAtTheStatPoints()
    {
        TestGame.Join("lodge2", u => { });
        string status = "GameScene/UI Root/CharRoomUI/Lodge/Lodge_Menu/2_Status/Serve_Status/";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonE OnClick", "frames 40",
            "send GameScene/UI Root/CharRoomUI/Lodge/Lodge_Menu/MenuButton/ON_Button_B OnClick", "frames 10");
        Assert.Equal("5", TestGame.Label(status + "InvenMark/ST"));   // 서버의 스탯 포인트
        for (int i = 0; i < 6; i++)
        {
            TestGame.Run("send " + status + "StatSet/Stat_STR/+ OnClick");
        }
        Assert.Equal("5", TestGame.Label(status + "StatSet/Stat_STR/add"));   // 여섯 번째는 스탯 포인트가 모자라 거절
        // One minus leaves 4 added, and saving spends 4 of the 5 points, leaving 1.
        TestGame.Run("send " + status + "StatSet/Stat_STR/- OnClick", "send " + status + "InvenMark/saveButton OnClick", "frames 40");
        Assert.Equal(1, UserData.userInfo.resourcesGet(ResourcesName.stPoint));
        Assert.Equal("1", TestGame.Label(status + "InvenMark/ST"));
        // The second save sends only the new CON point: STR stays 4, CON becomes 1 and the points
        // reach 0.
        TestGame.Run("send " + status + "StatSet/Stat_CON/+ OnClick", "send " + status + "InvenMark/saveButton OnClick", "frames 40");   // 두 번째 저장은 더한 만큼
        Assert.Equal(new[] { 4, 1, 0, 0 }, CLogicClients.Instance.userinfo.heroes[0].stat);
        Assert.Equal(0, CLogicClients.Instance.userinfo.res["statePoint"]);
        Assert.Equal("0", TestGame.Label(status + "InvenMark/ST"));
    }

    [Fact]
    public void StageClearsLevelTheHeroUpPastItsSheetsTotalExp()
    {
        // 라운드 하나에 100: 111101(1라운드)로 1레벨 itotalexp 100을 넘어 2레벨, 111102(2라운드)로 300 < 2레벨 itotalexp 500
        TestGame.Join("lodge7", u => { TestGame.Clear("111101"); TestGame.Clear("111102"); });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonE OnClick", "frames 40", "send " + Lodge + "MenuButton/ON_Button_B OnClick", "frames 10");
        Assert.Equal("LV.2", TestGame.Label(Lodge + "UserInfo/Info/LV"));
        // The 300 exp total minus the 100 needed for level 2 leaves 200, shown against level 2's
        // span of 500 - 100 = 400.
        Assert.Equal("200/400", TestGame.Label(Lodge + "UserInfo/Info/ExpBarLabel"));
        // With the one level gained, stat points go from the default 5 to 10 and skill points from
        // 5 to 6.
        Assert.Equal("10", TestGame.Label(Lodge + "2_Status/Serve_Status/InvenMark/ST"));
        Assert.Equal(6, UserData.userInfo.resourcesGet(ResourcesName.skPoint));
    }

    [Fact]
    public void ForgeMakesAWeaponForGoldThatTheLodgeSellsForTheSheetPriceButNotAnEquippedOne()
    {
        TestGame.Join("forge1", u => { });
        string armory = "GameScene/UI Root/BrisaDex/ArmoryUI/", inv = "GameScene/UI Root/CharRoomUI/Lodge/Lodge_Menu/1_Inventory/Serve_Inventory/";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonC OnClick", "frames 120", "send Forge/Char/Forge01 OnClick", "frames 60");
        Assert.Equal("1000", TestGame.Label(armory + "Blacksmith_A/ButtonA/Gold/GLabel"));
        List<Item> before = UserData.userInfo.hasItem.Where(i => i != null).ToList();
        TestGame.Run("send " + armory + "Blacksmith_A/ButtonA/NormalWeaponA OnClick", "frames 200");
        // Making the weapon costs the shown 1000, leaving 4000 of 5000. Single then throws unless
        // exactly one new item appeared.
        Assert.Equal(4000, UserData.userInfo.resourcesGet(ResourcesName.gold));
        Item made = UserData.userInfo.hasItem.Single(i => i != null && !before.Contains(i));
        Assert.Equal(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", made.Dataindex.ToString(), LanguageMgr._Instance.getSheetLanguageString("sitemname")), TestGame.Label(Popup + "Item_Popup/LabelSet/name"));
        TestGame.Run("send " + Popup + "Item_Popup/ResultButton/Back OnClick", "frames 100", "send " + armory + "BackButton OnClick", "frames 120", "send " + armory + "BackButton OnClick", "frames 120", "send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonE OnClick", "frames 40",
            "send GameScene/UI Root/CharRoomUI/Lodge/Lodge_Menu/MenuButton/ON_Button_A OnClick", "frames 10", "send " + inv + "Info/sell OnClick");
        Assert.Equal("3/50", TestGame.Label(inv + "Label"));
        // equipped is the first item a hero wears and fresh is the first unworn one. Slots are
        // 1-based, so index i is None_Fllower(i + 1).
        int equipped = UserData.userInfo.hasItem.FindIndex(i => i != null && i.UseCharIndex > 0), fresh = UserData.userInfo.hasItem.FindIndex(i => i != null && i.UseCharIndex == 0);
        Item item = UserData.userInfo.hasItem[fresh];
        TestGame.Run("send " + inv + "Scroll View/Scroll ItemParent/itemRow1/None_Fllower" + (equipped + 1) + " OnClick");
        Assert.Equal("Lodge_CancelButton", TestGame.Find(inv + "Info/sell").GetComponent<UISprite>().spriteName);   // 착용 중인 것은 목록에 들지 않는다
        TestGame.Run("send " + inv + "Scroll View/Scroll ItemParent/itemRow1/None_Fllower" + (fresh + 1) + " OnClick", "send " + inv + "Info/sell OnClick", "frames 20");
        string grade = AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", item.Dataindex.ToString(), "iclass");
        // The sale adds the price sheet's iarms at the item's iclass grade to the 4000 left after
        // making, and the count drops from 3/50 to 2/50.
        Assert.Equal(4000 + int.Parse(AutoXmlParser.Instance.getAttributeFind("price", "iclass", grade, "iarms")), UserData.userInfo.resourcesGet(ResourcesName.gold));
        Assert.DoesNotContain(item, UserData.userInfo.hasItem);
        Assert.Equal("2/50", TestGame.Label(inv + "Label"));
    }

    [Fact]
    public void ForgeFiveItemGachaShowsItsItemsRunsAgainAndGoesBackToTheKingdom()
    {
        // 18000 gold pays for two five-item runs of 9000: 9000 remains after the first and 0 after
        // Reset.
        TestGame.Join("forge5", u => u.res["gold"] = 18000);
        string armory = "GameScene/UI Root/BrisaDex/ArmoryUI/", result = "GameScene/UI Root/BrisaDex/ResultPopup/PopUpUI/";
        int items = UserData.userInfo.hasItem.Count(i => i != null);
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonC OnClick", "frames 120", "send Forge/Char/Forge01 OnClick", "frames 60",
            "send " + armory + "Blacksmith_A/ButtonC/NormalWeaponC OnClick", "frames 200");
        Assert.Equal(9000, UserData.userInfo.resourcesGet(ResourcesName.gold));
        Assert.Equal(items + 5, UserData.userInfo.hasItem.Count(i => i != null));
        // While the result popup is up, the armory's back button is hidden. It returns after Back
        // closes the popup.
        Assert.False(TestGame.Find(armory + "BackButton").activeSelf);

        // 아이콘을 누르면 그 아이템의 카드, 바탕을 누르면 닫힌다
        Item third = TestGame.Find(result + "Item5/Icon03/IconInfo").GetComponent<IconInfo>().TargetItem;
        TestGame.Run("send " + result + "Item5/Icon03 OnClick");
        Assert.Equal(AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", third.Dataindex.ToString(), LanguageMgr._Instance.getSheetLanguageString("sitemname")), TestGame.Label(Popup + "Item_Popup/LabelSet/name"));
        TestGame.Run("send " + Popup + "Item_Popup/Sprite OnClick");
        Assert.False(TestGame.Find(Popup + "Item_Popup").activeSelf);

        TestGame.Run("send " + result + "ResultButton/Reset OnClick", "frames 200");
        Assert.Equal(0, UserData.userInfo.resourcesGet(ResourcesName.gold));
        Assert.Equal(items + 10, UserData.userInfo.hasItem.Count(i => i != null));
        // Reset runs the gacha again and refills the icons with new items, so Icon03 holds a
        // different item.
        Assert.NotSame(third, TestGame.Find(result + "Item5/Icon03/IconInfo").GetComponent<IconInfo>().TargetItem);

        TestGame.Run("send " + result + "ResultButton/Back OnClick", "frames 60");
        Assert.False(TestGame.Find(result).activeInHierarchy);
        Assert.True(TestGame.Find(armory + "BackButton").activeSelf);
        TestGame.Run("send " + armory + "BackButton OnClick", "frames 120", "send " + armory + "BackButton OnClick", "frames 120");
        Assert.True(TestGame.Find("GameScene/UI Root/MainUI").activeSelf);
    }

    const string Lodge = "GameScene/UI Root/CharRoomUI/Lodge/Lodge_Menu/";
    /// <summary>
    /// The first row of the skill tree. Its child 1 is the node that gets learned, and that node's
    /// E and skPointLabel children are checked below.
    /// </summary>
    const string Tree = Lodge + "3_Skill/Serve_Skill/Scroll View/ScrollA/Scroll/skillItemParent/0/";

    static void SkillTab(string id, int skillPoints)
    {
        // Joins with the given skill points, opens the skill tab, selects the first node and
        // presses skillGet. Each caller checks whether the learn went through.
        TestGame.Join(id, u => u.res["skillPoint"] = skillPoints);
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonE OnClick", "frames 40", "send " + Lodge + "MenuButton/ON_Button_C OnClick", "frames 10",
            "send " + Tree + "1 OnClick", "send " + Lodge + "3_Skill/Serve_Skill/scrollForwardUI/Info/skillGet OnClick", "frames 10");
    }

    [Fact]
    public void LodgeLearnsASkillForItsPointsAndEquipsItOnlyInAnActiveSlot()
    {
        SkillTab("lodge4", 5);
        GameServer.Hero hero = CLogicClients.Instance.userinfo.heroes[0];
        Assert.Equal(new[] { 99060101 }, hero.learned);   // skilltree.xml 첫 칸, 1 포인트
        Assert.Equal(4, CLogicClients.Instance.userinfo.res["skillPoint"]);
        Assert.Equal(4, UserData.userInfo.resourcesGet(ResourcesName.skPoint));
        // With the learned skill selected, a Skill2 slot is refused as a passive slot. Skill0
        // accepts it: the server hero saves it in skills[0], the slot shows Skill_0101 and the
        // node's E child turns on.
        TestGame.Run("send " + Tree + "1 OnClick", "send " + Lodge + "UserInfo/BottomSlot/Type2/Skill2 OnClick");
        Assert.Equal(Refusal("액티브 스킬은 패시브 스킬 슬롯에 장착할수 없습니다"), TestGame.Label(Popup + "TextPopup21000/Label"));
        TestGame.Run("send " + Lodge + "UserInfo/BottomSlot/Type2/Skill0 OnClick", "frames 10");
        Assert.Equal(99060101, hero.skills[0]);
        Assert.Equal("Skill_0101", TestGame.Find(Lodge + "UserInfo/BottomSlot/Type2/Skill0").GetComponent<UISprite>().spriteName);
        Assert.True(TestGame.Find(Tree + "1/E").activeSelf);
    }

    [Fact]
    public void LodgeRefusesASkillWithoutSkillPoints()
    {
        // With 0 points the learn is refused, learned stays empty and the node still shows
        // skPointLabel.
        SkillTab("lodge5", 0);
        Assert.Equal(Refusal("스킬 포인트가 부족합니다"), TestGame.Label(Popup + "TextPopup21000/Label"));
        Assert.Empty(CLogicClients.Instance.userinfo.heroes[0].learned);
        Assert.True(TestGame.Find(Tree + "1/skPointLabel").activeSelf);
    }

    [Fact]
    public void AHeroStageGivesASecondHeroThatTheLodgeMakesTheRepresentative()
    {
        TestGame.Join("lodge6", u => TestGame.Clear("111103"));
        string icons = "GameScene/UI Root/CharRoomUI/CharIcon2100/IconParent/";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonE OnClick", "frames 40");
        System.Threading.Thread.Sleep(600);   // RoomCharIcon은 0.5초 안의 두 번째 누름을 무시한다
        TestGame.Run("send " + icons + "RoomCharIcon2 OnClick");
        Assert.Equal("바이올렛", TestGame.Label(Lodge + "UserInfo/Name"));
        // The second hero starts with LeaderMark_Off. Pressing the button saves selectedHero 1 on
        // the server and moves LeadMark from icon 1 to icon 2.
        Assert.Equal("LeaderMark_Off", TestGame.Find(Lodge + "UserInfo/LeadButton").GetComponent<UISprite>().spriteName);
        TestGame.Run("send " + Lodge + "UserInfo/LeadButton OnClick", "frames 10");
        Assert.Equal(1, CLogicClients.Instance.userinfo.selectedHero);
        Assert.True(TestGame.Find(icons + "RoomCharIcon2/LeadMark").activeSelf);
        Assert.False(TestGame.Find(icons + "RoomCharIcon1/LeadMark").activeSelf);
        // 전투 대형(E 탭): 고른 영웅을 2번 자리에 세우면 저장된다
        TestGame.Run("send " + Lodge + "MenuButton/ON_Button_E OnClick", "send " + Lodge + "5_BPosition/Serve_BPosition/Icon1/back1 OnClick", "frames 10");
        // battlePosition starts as 0 followed by -1s, so after placing the chosen hero the first
        // two entries read 0 and 1.
        Assert.Equal(new[] { 0, 1 }, CLogicClients.Instance.userinfo.battlePosition.Take(2));
        TestGame.Run("send " + Lodge + "BackButton OnClick", "frames 10");
        // Back at the main screen, the lead portrait shows the new representative's 17090201
        // sprite.
        Assert.Equal("17090201", TestGame.Find("GameScene/UI Root/MainUI/Sprite/User_Info/Anchor_TopLeft/UserInfo_L/LeadHero").GetComponent<UISprite>().spriteName);
    }

    // 마녀(추종자)의 공격만 마법 대미지(getMagicAttDamage)를 보낸다: 영웅의 칼은 getDamage
    class MagicHits : MonoBehaviour
    {
        /// <summary>
        /// A static total shared by every instance and zeroed by the test before the fight. The
        /// normal and the critical message add to the same sum.
        /// </summary>
        public static int damage;
        void getMagicAttDamage(int d) { damage += d; }
        void getMagicAttDamageCri(int d) { damage += d; }
    }

    [Fact]
    public void AFollowerEquippedInTheLodgeFightsBesideItsHeroInAStageBattleUntilTakenOff()
    {
        // The POST in the join callback gives the user one follower of index 99050006 to equip.
        TestGame.Join("lodge8", u => CLogicClients.Instance.simulate("user/follower/", REST.HTTPMethod.POST, new Dictionary<string, string> { { "index", "99050006" } }));
        string slot = "send " + Lodge + "UserInfo/BottomSlot/Type3/Fllower_";
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonE OnClick", "frames 40",
            "send " + Lodge + "4_Follwer/Serve_Fllower/Scroll View/Scroll FllowerParent/FllowerRow1/None_Fllower1 OnClick", slot + "1 OnClick");
        Assert.Equal(Refusal("현재 사용할 수 없는 슬롯 입니다."), TestGame.Label(Popup + "TextPopup21000/Label"));   // 0번 칸만 열려 있다
        // Closes the refusal, then equips into slot 0. The server hero's followers[0] then holds
        // the witch's key.
        TestGame.Run("send " + Popup + "TextPopup21000/TextPopupButton3 OnClick", slot + "0 OnClick", "frames 10");
        Monster witch = UserData.userInfo.hasMonster.Single(m => m != null);
        Assert.Equal(witch.M_key, CLogicClients.Instance.userinfo.heroes[0].followers[0]);
        TestGame.Run("send " + Lodge + "BackButton OnClick", "frames 10", "send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100",
            "send WorldMap Root/SK_WM_ALL/WM_001/Collider/1 OnClick", "frames 20", "send GameScene/UI Root/StageSelectMapUI/StageSelect/ButtonStart OnClick", "frames 100",
            "send D_88020005/UI Root/Skip OnClick", "frames 100");
        Assert.Equal("15011006", Assert.Single(CharUnit.getCharUnit("U1").PatDic).name);   // 영웅 곁의 마녀
        // Every unit key starting with E gets a MagicHits on each of its PatDic units and on its
        // own Char, which Append places after them.
        foreach (CharUnit enemy in CharUnit.getCharUnitDicKeyList().Where(k => k.StartsWith("E")).Select(CharUnit.getCharUnit))
        {
            foreach (CharBattle unit in enemy.PatDic.Append(enemy.Char))
            {
                unit.gameObject.AddComponent<MagicHits>();
            }
        }
        MagicHits.damage = 0;
        TestGame.Run("frames 2000");
        // At least 200 magic damage within 2000 frames, with the actual total in the failure
        // message.
        Assert.True(MagicHits.damage >= 200, "the follower dealt " + MagicHits.damage);
        Assert.True(TestGame.Find("GameScene/UI Root/BattleUI/BattleResult5100/Victory").activeInHierarchy);

        // Leaves the won battle through options Button1, reopens the lodge and presses the filled
        // slot 0.
        TestGame.Run("send GameScene/UI Root/BattleUI/Option OnClick", "frames 20", "send GameScene/UI Root/Option/Popup_Option/Button/Button1 OnClick", "frames 100",
            "send GameScene/UI Root/MainUI/Sprite/Bottom_Ui/Bottom/ButtonE OnClick", "frames 40", slot + "0 OnClick", "frames 10");   // 찬 칸을 누르면 뗀다
        // The ?? lets either null or an empty string pass as an empty slot, and the slot sprite
        // returns to the empty icon.
        Assert.Equal("", CLogicClients.Instance.userinfo.heroes[0].followers[0] ?? "");
        Assert.Equal("ItemIcon_Fllower", TestGame.Find(Lodge + "UserInfo/BottomSlot/Type3/Fllower_0").GetComponent<UISprite>().spriteName);
    }
}
