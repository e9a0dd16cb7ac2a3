/*
 * Builds leaderboard request URLs from the configured host and turns the replies into
 * LeaderboardInfo values kept in public fields. Each setter parses one reply, single-user replies
 * through ReadInfo and list replies through ReadList, and replaces the previous value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 리더보드: 랭킹 주소를 만들고 받은 JSON을 순위 정보로 읽어 둔다.
// 주소: {Host}leaderboard/{ranking|plunder}/user?userId=닉네임&past=0|1  → {"rank","userId","score","league"}
//       {Host}leaderboard/{ranking|plunder}/list?start=1&count=100   → [{"rank","userId","score","league"}, ...]
public class Leaderboard_Mgr
{
    private static Leaderboard_Mgr _instance;
    public static Leaderboard_Mgr _Instance
    {
        get
        {
            if (_instance == null)
                _instance = new Leaderboard_Mgr();
            return _instance;
        }
    }

    public LeaderboardInfo _UserRanking = new LeaderboardInfo();
    public LeaderboardInfo _UserPlunderRanking = new LeaderboardInfo();
    public LeaderboardInfo _PlunderInfo = new LeaderboardInfo();
    public List<LeaderboardInfo> _lstRanking = new List<LeaderboardInfo>();
    public List<LeaderboardInfo> _lstPlunderRanking = new List<LeaderboardInfo>();

    // 한 유저의 순위 주소 (userId가 비면 나), bPast면 지난 시즌
    public string Ranking(E_LEADERBOARD_TYPE eType, string userId, bool bPast)
    {
        if (string.IsNullOrEmpty(userId))
            userId = UserData.userInfo.player_name;
        // The name is percent-escaped, so a name with spaces or & stays one query value; for
        // example "a b" becomes a%20b.
        return Board(eType) + "/user?userId=" + Uri.EscapeDataString(userId) + "&past=" + (bPast ? "1" : "0");
    }

    // 순위 목록 주소: nStart위부터 nCount명
    public string Ranking(E_LEADERBOARD_TYPE eType, int nStart, int nCount)
    {
        // Example: LT_RANKING, 1, 100 yields {Host}leaderboard/ranking/list?start=1&count=100.
        return Board(eType) + "/list?start=" + nStart + "&count=" + nCount;
    }

    public void setUserRanking(string json) { _UserRanking = ReadInfo(JsonParser.jsonReader(json)); }
    public void setUserPlunderRanking(string json) { _UserPlunderRanking = ReadInfo(JsonParser.jsonReader(json)); }
    public void setPlunderRanking(string json) { _PlunderInfo = ReadInfo(JsonParser.jsonReader(json)); }
    public void setRankingLst(string json) { _lstRanking = ReadList(json); }
    public void setPlunderRankingLst(string json) { _lstPlunderRanking = ReadList(json); }

    string Board(E_LEADERBOARD_TYPE eType)
    {
        // Any type other than LT_RANKING maps to the plunder board.
        return Settings.Instance.Host + "leaderboard/" + (eType == E_LEADERBOARD_TYPE.LT_RANKING ? "ranking" : "plunder");
    }

    static LeaderboardInfo ReadInfo(Dictionary<string, object> dic)
    {
        LeaderboardInfo info = new LeaderboardInfo();
        // A reply that fails to parse yields a blank entry (rank 0, null UserId) instead of null,
        // so callers need no null check.
        if (dic == null)
            return info;
        // A missing key throws KeyNotFoundException; Convert accepts the int, long or double the
        // parser produces.
        info.Rank = Convert.ToInt32(dic["rank"]);
        info.UserId = dic["userId"].ToString();
        info.Score = Convert.ToInt32(dic["score"]);
        info.League = Convert.ToInt32(dic["league"]);
        return info;
    }

    static List<LeaderboardInfo> ReadList(string json)
    {
        List<LeaderboardInfo> list = new List<LeaderboardInfo>();
        Dictionary<string, object>[] rows = JsonParser.jsonArrayReader(json);
        // A reply that is not a JSON array of objects leaves the list empty.
        if (rows != null)
        {
            for (int i = 0; i < rows.Length; i++)
                list.Add(ReadInfo(rows[i]));
        }
        return list;
    }
}
