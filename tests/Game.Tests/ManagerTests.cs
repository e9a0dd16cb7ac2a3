using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ManagerTests
{
    [Fact]
    public void JsonParserGivesTheTypesItsCallersCastTo()
    {
        // 스테이지 승리 응답(BattleResult.openVictory)과 유저 정보(UserData)의 모양
        Dictionary<string, object> reply = JsonParser.jsonReader("{\"gold\":120,\"herosExp\":[{\"heroIndex\":0,\"obtainExp\":30}]," +
            "\"battlePosition\":[0,-1],\"tutorialInfos\":[],\"equipItemInfo\":[\"item:1\",\"\"],\"territoryUpgradeTime\":1700000000000," +
            "\"isReview\":false,\"rewardKey\":null}");
        Dictionary<string, object>[] heroExp = (Dictionary<string, object>[])reply["herosExp"];
        Assert.Equal(30, (int)heroExp[0]["obtainExp"]);
        Assert.Equal(new[] { 0, -1 }, (int[])reply["battlePosition"]);
        Assert.Equal("System.Object[]", reply["tutorialInfos"].ToString());
        Assert.Equal("item:1", ((string[])reply["equipItemInfo"])[0]);
        Assert.Equal(1700000000000L, (long)reply["territoryUpgradeTime"]);
        Assert.False((bool)reply["isReview"]);
        Assert.Null(reply["rewardKey"]);

        Assert.Equal(2, JsonParser.jsonArrayReader("[{\"rank\":1},{\"rank\":2}]").Length);
        Assert.Equal("120", JsonParser.jsonStringReader("{\"gold\":120}")["gold"]);
        Assert.Null(JsonParser.jsonReader("거절"));
    }

    [Fact]
    public void LoadLevelShowsALoadingTipOnlyAfterTheDefenceTutorial()
    {
        TestGame.Join("manager1", u => { });
        string kingdom = Application.loadedLevelName;
        GameObject tip = TestGame.Find("GameScene/UI Root/SI_UI/LoadingTip");

        // 방어 튜토리얼(210001) 전에는 팁 없이 바로 씬을 읽는다
        SI_Mgr.LoadLevel("Castle");
        TestGame.Run("frames 2");
        Assert.Equal("Castle", Application.loadedLevelName);
        Assert.False(tip.activeSelf);

        // 그 뒤로는 확률(loading 시트 첫 행 iposition 0.3)로 팁을 보이고, 터치해야 씬을 읽는다
        UserData.userInfo.tutorialListInfo.Add("210001");
        Random.seed = 1;
        SI_Mgr.LoadLevel(kingdom);
        TestGame.Run("frames 2");
        Assert.True(tip.activeSelf);
        Assert.Equal("Castle", Application.loadedLevelName);
        Assert.Contains(TestGame.Find("GameScene/UI Root/SI_UI/LoadingTip/TitleLabel").GetComponent<UILabel>().text,
            AutoXmlParser.Instance.getSheetAttributeList("loading", "stitle"));
        TestGame.Run("send GameScene/UI Root/SI_UI/LoadingTip OnTouch", "frames 2");
        Assert.Equal(kingdom, Application.loadedLevelName);
        Assert.False(tip.activeSelf);
    }
}
