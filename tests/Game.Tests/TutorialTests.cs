/*
 * Plays the tutorial flows end to end through TestGame. A null setup gives a brand-new user who
 * goes through the intro, nickname, question and Tutorial_001. A non-null setup first marks every
 * tutorial done on the server, and a test can then remove one, as with 210000, to reach a single
 * tutorial. Steps are scene-path commands with frame counts that let scene loads and animations
 * finish. Assertions compare against sheet data through AutoXmlParser and against the tutorial
 * lists in UserData and CLogicClients.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
    [Fact]
    public void NicknameQuestionStoryAndTheTutorialsLeadANewUserIntoTheKingdom()
    {
        TestGame.Join("rookie", null);
        TestGame.Run("send LoginScene/UI Root/Intro touch", "send LoginScene/UI Root/Intro touch", "send LoginScene/UI Root/Intro touch", "frames 100",
            "type LoginScene/UI Root/NickName/NickInput rookie", "send LoginScene onClickNickName", "frames 40",
            "send Question Scene/UI Root/Question onClickQuestion", "frames 40");
        Assert.Equal("지혜와 마법", TestGame.Find("Question Scene/UI Root/Question/questionB/QA_Label").GetComponent<UILabel>().text);
        // The follower count is taken before the answer, so the +1 below measures only what
        // choosing questionB adds.
        int followers = UserData.userInfo.hasMonster.Count;
        TestGame.Run("send Question Scene/UI Root/Question/questionB OnClick", "frames 60");
        Assert.Equal("Tutorial_001", Application.loadedLevelName);
        Assert.Equal(followers + 1, UserData.userInfo.hasMonster.Count);

        // Skipping Tutorial_001 must load the battle scene named by mission 511001's
        // icamproundsetup1. By then the tutorial list must hold exactly these four entries in this
        // order.
        TestGame.Run("send Tutorial_001/UI Root/Skip OnClick", "frames 150");
        Assert.Equal(AutoXmlParser.Instance.getAttributeFind("missionstagesetup", "imissionindex", "511001", "icamproundsetup1"), Application.loadedLevelName);
        Assert.True(BattleTutorialControll.isBattleTutorial);
        Assert.Equal(new[] { "1000", "10000", "11000", "100000" }, UserData.userInfo.tutorialListInfo.ToArray());

        // 튜토리얼 전투가 끝나면 마무리 연출 뒤 자기 영웅과 아이템으로 돌아온다
        TestGame.Run("frames 500", "send D_88020004/UI Root/Skip OnClick", "frames 100");
        // After the battle and the skipped D_88020004 scene, the battle-tutorial flag is cleared
        // and TutorialTerritory1 is loaded.
        Assert.False(BattleTutorialControll.isBattleTutorial);
        Assert.Equal("TutorialTerritory1", Application.loadedLevelName);
        // Assert.Single requires exactly one hero, and its first equipped key must match the I_key
        // of the held item at its ItemEquip[0] index.
        Char hero = Assert.Single(UserData.userInfo.charList);
        Assert.Equal(hero.ItemEquip_Key[0], UserData.userInfo.hasItem[hero.ItemEquip[0]].I_key);

        // 영지와 금광 튜토리얼을 지나 영지로
        TestGame.Run("send TutorialTerritory1 GoTerritoryTouch", "frames 250");
        // The castle popup of the territory tutorial must read Lv1/2.
        Assert.Equal("Lv1/2", TestGame.Find("Castle UI Root/Castle/Tap_A/LVLabel").GetComponent<UILabel>().text);
        TestGame.Run("send Castle UI Root/Castle/Button_Back OnClick", "frames 100", "send TutorialGoldMine1 GoTerritoryTouch", "frames 100",
            "send TutorialGoldMine2/Production Mine_AA_1/House/Popup OnClick", "frames 100");
        Assert.Equal("생산 1라인", TestGame.Find("GameScene/UI Root/BrisaDex/TutorialGoldMineUI/TutorialGoldMinePopup/MineLineName/Label").GetComponent<UILabel>().text);
        Assert.Equal("Follower_04", TestGame.Find("GameScene/UI Root/BrisaDex/TutorialGoldMineUI/TutorialGoldMinePopup/PopupBottom/BottomItemSlot1/None_FllowerA").GetComponent<UISprite>().spriteName);   // 첫 광산의 기본 광부
        TestGame.Run("send GameScene/UI Root/BrisaDex/TutorialGoldMineUI/TutorialGoldMinePopup/Filter OnClick", "frames 100",
            "send GameScene/UI Root/BrisaDex/TutorialGoldMineUI/BackButton OnClick", "frames 100");
        // The run ends in the scene of territory index 0, with both 220000 and 230000 recorded.
        Assert.Equal(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", 0), Application.loadedLevelName);
        Assert.True(TestGame.Find("GameScene/UI Root/MainUI").activeSelf);
        Assert.Contains("220000", UserData.userInfo.tutorialListInfo);
        Assert.Contains("230000", UserData.userInfo.tutorialListInfo);
    }

    [Fact]
    public void Tutorial001PlaysLineByLineIntoTheBattleTutorial()
    {
        TestGame.Join("lines", null);
        TestGame.Run("send LoginScene/UI Root/Intro touch", "send LoginScene/UI Root/Intro touch", "send LoginScene/UI Root/Intro touch", "frames 100",
            "type LoginScene/UI Root/NickName/NickInput lines", "send LoginScene onClickNickName",
            "frames 40", "send Question Scene/UI Root/Question onClickQuestion", "send Question Scene/UI Root/Question/questionB OnClick", "frames 60");
        List<string> speakers = new List<string>();
        // At most 12 lines are read while Skip stays active, with a TouchCollider click and 40
        // frames between them. Each speaker name is kept once, in first-appearance order, so
        // speakers A, B, A give [A, B], matched against sheet 88020002's sname list.
        for (int i = 0; i < 12 && TestGame.Find("Tutorial_001/UI Root/Skip").activeSelf; i++)
        {
            string name = TestGame.Find("Tutorial_001/UI Root/Bubble/BubbleSprite/NameLabel").GetComponent<UILabel>().text;
            if (!speakers.Contains(name))
            {
                speakers.Add(name);
            }
            TestGame.Run("send Tutorial_001/UI Root/TouchCollider OnClick", "frames 40");
        }
        Assert.Equal(AutoXmlParser.Instance.getSheetAttributeList("88020002", "sname"), speakers);
        TestGame.Run("frames 200");
        Assert.Equal(AutoXmlParser.Instance.getAttributeFind("missionstagesetup", "imissionindex", "511001", "icamproundsetup1"), Application.loadedLevelName);
        // The static flag is cleared by hand because the test stops inside the battle tutorial,
        // and the flag would otherwise stay true for later tests in the same process.
        BattleTutorialControll.isBattleTutorial = false;
    }

    [Fact]
    public void FirstStageStoryPlaysLineByLineThenTheBattleLoads()
    {
        TestGame.Join("story", u => { });
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 100", "send WorldMap Root/SK_WM_ALL/WM_001/Collider/1 OnClick",
            "send GameScene/UI Root/StageSelectMapUI/StageSelect/ButtonStart OnClick", "frames 100");
        // The story scene D_88020005 must hold two characters and open on the first line of the
        // stage story.
        Assert.Equal(2, TestGame.Find("D_88020005/Character").transform.childCount);
        Assert.Equal("숲 속에서 이상한 기척이 느껴져요.", TestGame.Find("D_88020005/UI Root/Bubble/BubbleSprite/TalkLabel").GetComponent<UILabel>().text);
        TestGame.Run("send D_88020005/UI Root/TouchCollider OnClick", "frames 40", "send D_88020005/UI Root/TouchCollider OnClick", "frames 100");
        // Two touches end the story, the story scene object is gone, and the battle scene of stage
        // 111101 is loaded.
        Assert.Null(TestGame.Find("D_88020005"));
        Assert.Equal(AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup", "istageindex", "111101", "icamproundsetup1"), Application.loadedLevelName);
    }

    // 다음 로그인: 230000까지 마친 사용자의 첫 방문은 210001만 쓰고 영지로 간다; 다시 시작해 로그인하면 방어 튜토리얼이 돌아
    // 영웅을 화살표의 발판으로 옮기고 덱을 저장한다(210000)
    [Fact]
    public void DefenceTutorialRunsAtTheLoginAfterItsFirstVisitAndSavesTheDeck()
    {
        // Only 210000 is removed from the server's finished tutorials, and the first visit records
        // 210001 but not 210000.
        TestGame.Join("keeper", u => u.tutorials.Remove(210000));
        Assert.Contains(210001, CLogicClients.Instance.userinfo.tutorials);
        // Boot(true) keeps the server's saved users, so keeper can log in again from a fresh game.
        TestGame.Boot(true);
        TestGame.Run("send LoginScene/UI Root/Login CheckJoin", "send LoginScene/UI Root/Login onClickCancle",   // 가입 창의 취소: 로그인 창
            "type LoginScene/UI Root/Login/A_Login/LoginLabel/IDInput keeper", "type LoginScene/UI Root/Login/A_Login/LoginLabel/PWInput pass1234",
            "send LoginScene Login", "frames 160");
        Assert.Equal("TutorialDefence", Application.loadedLevelName);
        const string Filter = "send TutorialUIRoot/TutorialLabel(Clone)/TutorialFilter OnClick", Deck = "TutorialUIRoot/DefenseDeckUI/",
            My = "TutorialDefence/Arrangement/Arrangement/Pos/My/";
        // Each Filter click advances one tutorial label, so the count and order of these clicks
        // matter. Hero1 is picked and moved, and then pads 3 and 2 are clicked in turn.
        TestGame.Run(Filter, "frames 20", "send TutorialUIRoot/TutorialMainUI/Sprite/temp/Tutorial_Button_Defence OnClick", "frames 20",
            Filter, Filter, Filter, Filter, Filter, Filter, "send " + Deck + "HeroIcon/Hero1 OnClick", "frames 10",
            "send " + My + "1/MoveHeroIcon(Clone)/Sprite OnClick", "frames 10", "send " + My + "3/003 OnClick", "send " + My + "2/002 OnClick", "frames 40");
        Assert.Equal(1, TestGame.Find(My + "3").transform.childCount);   // 화살표가 없는 발판은 받지 않는다
        // Pad 2 has an arrow, so it takes the hero and goes from one child to two.
        Assert.Equal(2, TestGame.Find(My + "2").transform.childCount);
        TestGame.Run(Filter, Filter, "send " + Deck + "Back OnClick", "frames 160");
        Assert.Equal(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", 0), Application.loadedLevelName);
        Assert.Contains(210000, CLogicClients.Instance.userinfo.tutorials);
        // The saved deck's first eight slots must be four -1 followed by four 1.
        Assert.Equal(new[] { -1, -1, -1, -1, 1, 1, 1, 1 }, CLogicClients.Instance.userinfo.deck.Take(8));
    }

    // 방어 튜토리얼을 마친 사용자의 영지: 약탈 튜토리얼이 약탈 버튼을 풀고, 약탈 탐색이 끝난 뒤의 안내로 끝난다(36000)
    [Fact]
    public void PlunderTutorialUnlocksThePlunderButtonAndEndsAfterTheSearch()
    {
        TestGame.Join("looter", u => { });
        const string Tuto = "GameScene/UI Root/SI_UI/Tuto_Plunder";
        // The first touch on the plunder tutorial unlocks the plunder button, but 36000 is not
        // recorded yet.
        TestGame.Run("send " + Tuto + " Touch", "frames 40");
        Assert.False(TestGame.Find("GameScene/UI Root/MainUI/Sprite/temp/Button_Plunder/Tutorial_IconLock").activeSelf);
        Assert.DoesNotContain(36000, CLogicClients.Instance.userinfo.tutorials);
        // After 300 frames of plunder search, three touches 5 frames apart finish the guidance;
        // 36000 is then recorded and the tutorial overlay is inactive.
        TestGame.Run("send GameScene/UI Root/MainUI/Sprite/temp/Button_Plunder OnClick", "frames 300", "send " + Tuto + " Touch", "frames 5",
            "send " + Tuto + " Touch", "frames 5", "send " + Tuto + " Touch", "frames 100");
        Assert.Contains(36000, CLogicClients.Instance.userinfo.tutorials);
        Assert.False(TestGame.Find(Tuto).activeSelf);
    }
}
