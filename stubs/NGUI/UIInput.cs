// Stand-in for NGUI's UIInput: the typed value (set by the `type` command, printed by `show`).
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public string value = "";
}
