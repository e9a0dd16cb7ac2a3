using UnityEngine;

// 전투 체력 게이지: 전투가 시작되면 0에서 다시 세고, 적 유닛이 전투에 들어올 때마다 최대 체력을 더한다
public class BattleHpGage : MonoBehaviour
{
    private static BattleHpGage my;
    public static BattleHpGage My
    {
        get
        {
            if (my == null)
                my = GameObject.Find("GameScene").transform.FindChild("UI Root/BattleUI/BattleHpBar/Battle_Gage").GetComponent<BattleHpGage>();
            return my;
        }
    }

    private int nEnumyMaxHp;
    public int AddEnumyMaxHp { set { nEnumyMaxHp += value; } }

    void hpGageStart()
    {
        nEnumyMaxHp = 0;
    }
}
