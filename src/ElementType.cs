// 캐릭터 속성 (값을 쓰는 곳이 없다)
public enum ElementType { }
