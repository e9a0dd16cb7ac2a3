// 충전 팝업의 탭
public enum ChargePopupTab { diamond }
