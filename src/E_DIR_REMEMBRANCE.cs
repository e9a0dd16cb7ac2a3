// 회상 연출의 단계
public enum E_DIR_REMEMBRANCE { DR_1, DR_2, DR_3, DR_END }
