// 스킬 종류: 액티브, 패시브
public enum SkillType { Active, Passive }
