using UnityEngine;

// 전투 화면의 스킬 아이콘: 영웅의 장착 스킬 칸(1, 2; 음수는 빈 칸)을 들고, 그 Skill 버튼이 눌리면 살아 있는 첫 적에게 그 스킬을 쓴다.
// curSkillRangeTargetName은 지금 쓰는 스킬의 발사체(activeskill iimageindex) 이름.
public class BattleSkillIcon : MonoBehaviour
{
    public static string curSkillRangeTargetName = string.Empty;

    private CharBattle charBattle;
    private Char charInfo;
    private int nSkillSlot;

    public void setSkillUnit(CharBattle charBattle, Char charInfo, int nSkillSlot, int nCharCnt, int nIconIndex)
    {
        this.charBattle = charBattle;
        this.charInfo = charInfo;
        this.nSkillSlot = nSkillSlot;
        gameObject.SetActive(nSkillSlot > 0);
        // 영웅마다 두 칸: 이번 전투의 영웅 수(nCharCnt)보다 뒤의 칸은 끈다
        BattleCharIcon.hideAfter(transform.parent, "SkillIcon", nCharCnt * 2);
    }

    void skillTouch()
    {
        if (nSkillSlot <= 0 || charBattle == null || !charBattle.gameObject.activeSelf)
            return;

        SevenBehaviourScript target = SevenBehaviourScript.sevenScriptList.Find(x => x.tag.Equals("Enumy") && x.gameObject.activeSelf);
        if (target == null)
            return;

        curSkillRangeTargetName = AutoXmlParser.Instance.getAttributeFind("activeskill", "idataindex",
            charInfo.SkillSet[nSkillSlot - 1].ToString("00000000"), "iimageindex");
        charBattle.skillUse(nSkillSlot - 1, target.transform.position);
    }
}
