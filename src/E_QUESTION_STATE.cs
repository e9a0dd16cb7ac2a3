// 질문 씬의 진행 상태
public enum E_QUESTION_STATE { QS_EFFECT, QS_TALK, QS_QUETION }
