// Stand-in for NGUI's UIGrid: lays its active children out in one column.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    const float cellHeight = 100f;

    public bool repositionNow;

    void Update()
    {
        if (!repositionNow) return;
        repositionNow = false;
        Reposition();
    }

    public void Reposition()
    {
        int row = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(0f, -cellHeight * row++, child.localPosition.z);
        }
    }
}
