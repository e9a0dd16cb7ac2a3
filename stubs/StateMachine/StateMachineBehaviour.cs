// Stand-in for the StateMachine asset's StateMachineBehaviour: the component that runs a unit's AI graph.
using UnityEngine;

namespace StateMachine
{
    public class StateMachineBehaviour : MonoBehaviour
    {
        public bool isPaused;
        StateMachine machine;
        float nextAttack;

        public StateMachine executingStateMachine
        {
            get
            {
                if (machine == null) machine = new StateMachine(this);
                return machine;
            }
        }

        // 상태 그래프(에셋)가 없으니 기본 상태 하나뿐: 멈춤을 풀고 기본 상태로 돌아간다.
        public void SetDefaultState() { isPaused = false; }

        public void DisableStateMachine(bool disable)
        {
            isPaused = disable;
            enabled = !disable;
        }

        T Get<T>(string name, T otherwise)
        {
            ObjectParameter p = executingStateMachine.GetPrameter(name);
            return p != null && p.Value is T ? (T)p.Value : otherwise;
        }

        // 전투 그래프: 전투 중(isBattle)이면 TargetTag의 가장 가까운 상대(치유형은 주어진 Target)를 Target으로 잡아 AttackRange까지 다가가고,
        // attackCool(보스는 attCoolTime)마다 공격 동작(aniAttack)과 타격(sendDamage)을 보낸다.
        // 걷지 않는 유닛(NavMeshAgent가 없는 레이드 보스)은 선 자리에서 친다. 성 무기(포대 rotTra)는 걷지 않고 사거리 안의 상대만 쏜다.
        void Update()
        {
            if (isPaused || !Get("isBattle", false)) return;
            string tag = Get("TargetTag", "").Replace("HeroHeal", "");
            // 치유형(isHealType: 치유 추종자)은 게임이 정한 Target(제 영웅)을 따라가 치유하고, 그가 쓰러지면 선다
            GameObject target = null;
            if (Get("isHealType", false))
            {
                target = Get<GameObject>("Target", null);
                if (target != null && target.tag != gameObject.tag) return;
            }
            else
            {
                foreach (GameObject other in GameObject.FindGameObjectsWithTag(tag))
                {
                    if (target == null || Distance(other) < Distance(target)) target = other;
                }
            }
            if (target == null) return;
            executingStateMachine.SetParameter("Target", target);
            NavMeshAgent agent = GetComponent<NavMeshAgent>();
            bool turret = Get<GameObject>("rotTra", null) != null;
            if ((agent != null || turret) && Distance(target) > Get("AttackRange", 2f))
            {
                if (agent != null && agent.enabled && !turret)
                {
                    agent.speed = Get("MoveSpeed", 3.5f);
                    agent.SetDestination(target.transform.position);
                }
                return;
            }
            if (agent != null) agent.Stop();
            if (Time.time < nextAttack) return;
            nextAttack = Time.time + Get("attackCool", Get("attCoolTime", 1f));
            SendMessage("aniAttack", SendMessageOptions.DontRequireReceiver);
            SendMessage("sendDamage", SendMessageOptions.DontRequireReceiver);
        }

        float Distance(GameObject go) { return Vector3.Distance(transform.position, go.transform.position); }
    }
}
