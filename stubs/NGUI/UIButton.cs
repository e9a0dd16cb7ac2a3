// Stand-in for NGUI's UIButton: a click (the "OnClick" message) runs its onClick delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        // Only enabled is checked here; NGUI's UIButton also needs an enabled collider.
        if (enabled) EventDelegate.Execute(onClick);
    }
}
