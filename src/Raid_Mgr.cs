// 레이드 진행 여부: 레이드 방에서 전투를 시작하면 켜지고, 결과/옵션에서 나가면 꺼진다
public class Raid_Mgr
{
    private static Raid_Mgr _instance;
    public static Raid_Mgr _Instance
    {
        get
        {
            if (_instance == null)
                _instance = new Raid_Mgr();
            return _instance;
        }
    }

    public bool Raid;
}
