// 추종자 인벤토리 정렬 기준 (값 0~10은 정렬 버튼 Fallow_xx 번호)
public enum invenSortMonType { Class, Element, Cost, Type, Evo, Hp, Att, Def, Mdef, Heal, Exp }
