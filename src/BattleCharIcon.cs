using UnityEngine;

// 전투 화면의 영웅 아이콘: 유닛과 이어 두고 체력 비율(0~1)을 게이지로 보여 준다
public class BattleCharIcon : MonoBehaviour
{
    private CharUnit charUnit;

    public void setCharUnit(CharUnit unit, Char charInfo, int nCharCnt, int nIconIndex)
    {
        charUnit = unit;
        gameObject.SetActive(true);
        transform.FindChild("Level").GetComponent<UILabel>().text = charInfo.Level.ToString();
        unit.Char.setCharIcon(this);
        hpSet(1f);
        // 이번 전투의 영웅 수(nCharCnt)보다 뒤의 아이콘은 끈다
        foreach (Transform icon in transform.parent)
        {
            if (icon.name.StartsWith("CharIcon") && int.Parse(icon.name.Substring("CharIcon".Length)) > nCharCnt)
                icon.gameObject.SetActive(false);
        }
    }

    void hpSet(float fHp)
    {
        transform.FindChild("HpBar").GetComponent<UISprite>().fillAmount = fHp;
    }
}
