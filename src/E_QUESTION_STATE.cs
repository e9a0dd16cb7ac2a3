// 질문 씬의 진행 상태 (처음은 대화)
public enum E_QUESTION_STATE { QS_TALK, QS_QUETION, QS_EFFECT }
