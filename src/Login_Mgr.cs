// 외부 로그인(구글 플레이 게임즈, 페이스북) 대신: 이 기기에는 로그인 서비스가 없어 늘 실패 콜백으로 "로그인 안 됨"을 알린다
public class Login_Mgr
{
    private static Login_Mgr _instance;
    public static Login_Mgr _Instance
    {
        get
        {
            if (_instance == null)
                _instance = new Login_Mgr();
            return _instance;
        }
    }

    public string Key = string.Empty;
    public string UserID = string.Empty;
    public string LoginType = string.Empty;
    public string AccessToken = string.Empty;

    public void GooglePlayGamesLogin(CustomDelegate success, CustomDelegate fail, bool bUserTouch)
    {
        fail();
    }

    public void FacebookInit(CustomDelegate success, CustomDelegate fail, bool bUserTouch)
    {
        fail();
    }
}
