using PathologicalGames;
using UnityEngine;

// 대미지 숫자 (풀 프리팹 DamageLabel): CharBattle, BossChar가 보낸 대미지, 회복량, 글자를 맞은 유닛의 자리(barGageTra)에
// BattleUIParent 아래 잠시 보이고 풀로 돌아간다.
public class DamageLabel : MonoBehaviour
{
    private UILabel label;

    private UILabel Label
    {
        get
        {
            if (label == null)
            {
                label = transform.FindChild("Label").GetComponent<UILabel>();
            }
            return label;
        }
    }

    // 전투 카메라에 보이는 자리를 UI 카메라의 자리로 (BattleCoin.BagPos의 반대)
    public static Vector3 UIPos(Vector3 worldPos)
    {
        Vector3 viewPos = BattleStage.battleStage.transform.FindChild("Mapinfo/Camera/Game Camera/UI Camera").camera.WorldToViewportPoint(worldPos);
        viewPos.z = 0;
        return GameObject.Find("GameScene").transform.FindChild("UI Root/UI Camera").camera.ViewportToWorldPoint(viewPos);
    }

    // 아군이 맞으면 빨간 숫자
    void damageMessage(DamageMessage dm)
    {
        labelView(dm.TargetPos, dm.Damage.ToString(), dm.IsEnumy ? Color.white : Color.red);
    }

    void healMessage(DamageMessage dm)
    {
        labelView(dm.TargetPos, "+" + dm.Damage, Color.white);
    }

    void labelSetMessage(LabelMessage msg)
    {
        labelView(msg.TargetPos, msg.Text, Color.white);
    }

    void labelView(Vector3 targetPos, string text, Color color)
    {
        transform.parent = GameObject.Find("GameScene").transform.FindChild("UI Root/BattleUIParent");
        transform.position = UIPos(targetPos);
        transform.localScale = Vector3.one;
        Label.text = text;
        Label.color = color;
        Invoke("despawn", 1f);
    }

    void despawn()
    {
        PoolManager.Pools["PoolManager"].Despawn(transform);
    }
}
