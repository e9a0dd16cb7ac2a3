using UnityEngine;
using Xunit;

public class ManagerTests
{
    const string Tip = "GameScene/UI Root/SI_UI/LoadingTip";

    // 영지와 월드 맵 사이를 오간다(ConQuest, 월드 맵의 Button_Town: 둘 다 SI_Mgr.LoadLevel); 팁이 뜨면 그 자리에서 멈춘다
    static int TravelUntilATip(int loads)
    {
        // Returns the 1-based trip on which a tip appeared, or 0 if none of the trips showed one.
        for (int i = 0; i < loads; i++)
        {
            TestGame.Run(Application.loadedLevelName == "World Map_Re" ? "send GameScene/UI Root/StageSelectMapUI/Button_Town OnClick"
                : "send GameScene/UI Root/MainUI/Sprite/temp/ConQuest OnClick", "frames 40");
            if (TestGame.Find(Tip).activeSelf)
            {
                return i + 1;
            }
        }
        return 0;
    }

    // 방어 튜토리얼(210001) 전에는 팁 없이 바로 씬을 읽고, 그 뒤로는 열에 셋꼴(loading 시트의 iposition 0.3)로 팁을 보이며 터치해야 씬을 읽는다
    [Fact]
    public void LevelLoadsShowALoadingTipOnlyAfterTheDefenceTutorial()
    {
        TestGame.Join("manager1", u => { });
        // Starting in the kingdom, nine trips without a tip end on the world map because nine is
        // odd.
        Assert.Equal(0, TravelUntilATip(9));
        Assert.Equal("World Map_Re", Application.loadedLevelName);

        TestGame.Join("manager2", u => u.tutorials.Add(210001));
        string kingdom = Application.loadedLevelName;
        Assert.NotEqual(0, TravelUntilATip(40));
        string from = Application.loadedLevelName;
        Assert.Contains(TestGame.Label(Tip + "/TitleLabel"), AutoXmlParser.Instance.getSheetAttributeList("loading", "stitle"));
        TestGame.Run("send " + Tip + " OnTouch", "frames 40");
        // The tip holds the scene it appeared over, so touching it finishes the load into the
        // other scene.
        Assert.Equal(from == kingdom ? "World Map_Re" : kingdom, Application.loadedLevelName);
        Assert.False(TestGame.Find(Tip).activeSelf);
    }
}
