// Stand-in for NGUI's UIPanel: nothing is drawn, so a refresh has nothing to redo.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public void Refresh() { }
}
