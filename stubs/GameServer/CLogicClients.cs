// Stand-in for the game server's in-process client: the same users and routes as GameServer.Server, called directly
using System.Collections.Generic;
using GameServer;
using REST;

public class CLogicClients
{
    private static CLogicClients instance;
    public static CLogicClients Instance
    {
        get
        {
            if (instance == null)
                instance = new CLogicClients();
            return instance;
        }
    }

    // 지금 로그인한 사용자 (key 가 사용자 키): 서버가 파일에 두는 마지막 가입 사용자
    public User userinfo { get { return Server.Last; } }

    // 상태는 서버 쪽에 있어 따로 준비할 것이 없다
    public void init()
    {
    }

    // 로그인: 가입한 사용자(없으면 새 사용자)의 토큰 JSON {"access_token", "token_type", "expires_in"}
    public string auth()
    {
        return Server.Token(userinfo ?? Server.Join(null, null));
    }

    // 성공이면 응답 본문, 거절이면 빈 문자열. /member/reg 는 id, password 로 가입하고 그 사용자로 바꾼다
    public string simulate(string route, HTTPMethod method, Dictionary<string, string> param)
    {
        if (route.Trim('/') == "member/reg")
        {
            return Server.Join(param["id"], param["password"]) == null ? string.Empty : "1";
        }
        return Server.Simulate(userinfo ?? Server.Join(null, null), route, param);
    }
}
