// Stand-in for NGUI's UIWidget: the base of labels and sprites (colour, alpha, depth, size).
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int depth;

    // 위의 오브젝트 (스크롤 뷰 등).
    public Transform parent { get { return transform.parent; } }

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    // 그림이 없으니 크기는 그릴 곳이 없다.
    public void SetDimensions(int w, int h) { }

    /// <summary>
    /// Does nothing here; NGUI's MakePixelPerfect rounds the widget's position and size to whole
    /// pixels.
    /// </summary>
    public void MakePixelPerfect() { }
}
