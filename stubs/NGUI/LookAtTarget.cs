// Stand-in for NGUI's example script LookAtTarget: turns its object toward the target every frame.
using UnityEngine;

public class LookAtTarget : MonoBehaviour
{
    public Transform target;

    void LateUpdate()
    {
        if (target != null)
        {
            transform.LookAt(target);
        }
    }
}
