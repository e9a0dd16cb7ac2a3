// 리더보드 한 줄: 순위, 닉네임, 점수(명예), 리그(0부터)
public class LeaderboardInfo
{
    public int Rank;
    public string UserId;
    public int Score;
    public int League;
}
