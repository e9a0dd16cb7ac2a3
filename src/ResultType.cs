// 전투 결과 종류
public enum ResultType { Victory, Defeat, PillageVictory, PillageDefeat }
