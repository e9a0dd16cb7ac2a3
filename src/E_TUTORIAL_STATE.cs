// 튜토리얼 단계: 값은 서버와 tutorialListInfo에 남는 튜토리얼 인덱스
public enum E_TUTORIAL_STATE { TS_PROVISION = 10000, TS_QUESTION = 11000, TS_PLUNDER = 36000 }
