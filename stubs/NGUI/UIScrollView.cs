// Stand-in for NGUI's UIScrollView: moves its content and puts it back where it started.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    Vector3 startPos;

    void Awake() { startPos = transform.localPosition; }

    public void ResetPosition() { transform.localPosition = startPos; }

    /// <summary>
    /// Only the transform moves here; NGUI's MoveAbsolute also shifts the panel's clip offset.
    /// </summary>
    public void MoveAbsolute(Vector3 absolute) { transform.position += absolute; }
}
