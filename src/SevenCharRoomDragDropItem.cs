using UnityEngine;

// 숙소 아이템 슬롯 끌어 놓기: 오래 누르면 켜지고, 켜져 있는 동안 끌면 슬롯이 손가락을 따라간다
public class SevenCharRoomDragDropItem : MonoBehaviour
{
    void OnDrag(Vector2 delta)
    {
        if (enabled)
            transform.localPosition += new Vector3(delta.x, delta.y, 0f);
    }
}
