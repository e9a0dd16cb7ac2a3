// 안드로이드 기기 기능 대신: 푸시 등록과 광고(NAS)는 할 일이 없고, 패키지 이름은 비어 있다
public class Android_Native_Mgr
{
    private static Android_Native_Mgr _instance;
    public static Android_Native_Mgr Instance
    {
        get
        {
            if (_instance == null)
                _instance = new Android_Native_Mgr();
            return _instance;
        }
    }

    public string Package = string.Empty;

    // 푸시 등록: 기기가 등록을 마치고 게임에 알리면 공지(MQTT)를 받기 시작하고, 로그인 중이었을 때 게임을 이어 간다
    public static void RegstrationId(bool bLogin)
    {
        NoticeManager.init();
        if (bLogin)
        {
            UserData.LoginSuccess();
        }
    }

    public static void NAS_Run()
    {
    }
}
