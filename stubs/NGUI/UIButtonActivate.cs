// Stand-in for NGUI's UIButtonActivate: a click turns its target on (or off), as a scene's button opens a window.
using UnityEngine;

public class UIButtonActivate : MonoBehaviour
{
    public GameObject target;
    public bool state = true;

    void OnClick()
    {
        if (target != null) target.SetActive(state);
    }
}
