// 캐릭터 행동 종류
public enum CharActionType { Attack, MagicAttack, heal, CastleWeaponAttack }
