// 공용 팝업 종류
public enum PublicPopUpType { non, item, monster, etc, text }
