// 속성: 값은 시트의 iattribute (0 무속성, 1 암흑, 2 화염, 3 바람, 4 대지)
public enum AttributeType { none, darkness, fire, wind, land }
