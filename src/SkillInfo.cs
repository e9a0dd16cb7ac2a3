// 유닛의 스킬 칸: 종류와 activeskill 인덱스 (-1은 빈 칸)
public class SkillInfo
{
    public SkillType Type;
    /// <summary>
    /// Defaults to 0, not -1, so an empty slot must be set explicitly.
    /// </summary>
    public int DataIndex;
}
