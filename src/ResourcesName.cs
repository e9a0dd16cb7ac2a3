// 자원 종류: 값은 UserInfo.resources 배열의 인덱스
public enum ResourcesName { gold, famePoind, diamond, stPoint, skPoint, plunderTicket, buildPoint, staminaPosition }
