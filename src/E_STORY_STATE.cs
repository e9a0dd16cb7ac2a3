// 연출 대사 진행 상태
public enum E_STORY_STATE { QS_NONE, QS_EFFECT, QS_TALKING, QS_TALK }
