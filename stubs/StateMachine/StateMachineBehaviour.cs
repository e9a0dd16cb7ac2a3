// Stand-in for the StateMachine asset's StateMachineBehaviour: the component that holds a unit's running state machine.
using UnityEngine;

namespace StateMachine
{
    public class StateMachineBehaviour : MonoBehaviour
    {
        public bool isPaused;
        StateMachine machine;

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
    }
}
