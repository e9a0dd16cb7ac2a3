// Stand-in for NGUI's UICamera: the UI event camera and the touch state it reads from Input.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    static UICamera current;

    public static Camera currentCamera { get { return current != null ? current.camera : Camera.main; } }

    public static Vector2 lastTouchPosition
    {
        get
        {
            // This is where the mouse is now; NGUI keeps the position of the last touch.
            Vector3 p = Input.mousePosition;
            return new Vector2(p.x, p.y);
        }
    }

    public static int touchCount { get { return Input.touchCount; } }

    void OnEnable() { current = this; }
}
