// 리더보드 종류: 명성 랭킹, 약탈 랭킹
public enum E_LEADERBOARD_TYPE { LT_RANKING, LT_PLUNDER_RANKING }
