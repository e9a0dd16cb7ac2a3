using UnityEngine;

// 원거리 공격 발사체: 목표로 날아가 닿으면 목표에 공격 메시지(대미지)를 보내고 전투 풀로 돌아간다.
public class RangeObjectDespawn : MonoBehaviour
{
    // 보스의 부위(DP 아래)를 노리는지: 부위(BossDamagePoint)가 대미지를 보스 본체에 넘긴다
    public bool isTargetBoss;
    public float speed = 15f;

    private RangeAttackObject attackObject;

    public void attack(RangeAttackObject rangeAttackObject)
    {
        attackObject = rangeAttackObject;
    }

    // 치유 효과로 쓰일 때(치유 추종자가 대상 위에 놓는다): time초 뒤 전투 풀로 돌아간다
    public void autoDespawn(float time)
    {
        Invoke("despawn", time);
    }

    void Update()
    {
        if (attackObject == null)
            return;

        GameObject target = attackObject.TargetObject;
        if (target == null || !target.activeInHierarchy)
        {
            despawn();
            return;
        }

        transform.position = Vector3.MoveTowards(transform.position, target.transform.position, speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, target.transform.position) < 0.1f)
        {
            target.SendMessage(attackObject.AttEventName, attackObject.Damage, SendMessageOptions.DontRequireReceiver);
            despawn();
        }
    }

    void despawn()
    {
        attackObject = null;
        isTargetBoss = false;
        BattleUnitPoolManager.my.Despawn(gameObject);
    }
}
