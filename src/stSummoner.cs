// 제단의 소환사: followergacha 시트 인덱스와 이름
public struct stSummoner
{
    public string strSummonerIndex;
    public string strSummonerName;
}
