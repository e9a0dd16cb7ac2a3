// 출석 보상 신분 탭 (값은 버튼 배열의 인덱스)
public enum eATTEND_STANDING { AS_KING, AS_LORD, AS_KNIGHT, AS_FAMER, AS_END }
