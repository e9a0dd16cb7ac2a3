using System.Threading;
using UnityEngine;
using Xunit;

public class NoticeTests
{
    [Fact]
    public void NoticeSentThroughNoticeManagerIsReceived()
    {
        Engine.Reset();
        MqttBroker.Start(Settings.Instance.MqttPort);
        UserData.LoginDateInit("uuid", "notice-test", "g", "token");
        new GameObject("NoticeManager").AddComponent<NoticeManager>();
        NoticeManager.init();
        Engine.RunFrames(3);
        Assert.NotNull(NoticeManager.listMqttMsg);

        NoticeManager.MQTTSend("점검 공지");
        for (int i = 0; i < 250 && !NoticeManager.listMqttMsg.Contains("점검 공지"); i++)
        {
            Thread.Sleep(20);
            Engine.Frame();
        }
        Assert.Contains("점검 공지", NoticeManager.listMqttMsg);
    }
}
