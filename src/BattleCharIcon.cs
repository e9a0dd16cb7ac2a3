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
        hideAfter(transform.parent, "CharIcon", nCharCnt);
    }

    // parent 아래 prefix+번호 아이콘 가운데 번호가 last보다 큰 것을 끈다 (스킬 아이콘도 쓴다)
    public static void hideAfter(Transform parent, string prefix, int last)
    {
        foreach (Transform icon in parent)
        {
            if (icon.name.StartsWith(prefix) && int.Parse(icon.name.Substring(prefix.Length)) > last)
                icon.gameObject.SetActive(false);
        }
    }

    void hpSet(float fHp)
    {
        transform.FindChild("HpBar").GetComponent<UISprite>().fillAmount = fHp;
    }
}
