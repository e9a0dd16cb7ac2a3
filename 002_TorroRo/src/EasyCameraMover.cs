/*
 * Moves the camera by touch each frame: one finger pans, and two fingers pinch to zoom, through
 * orthographic size or by moving along local forward. Touch positions carry over between frames,
 * and a zero vector means none is stored.
 */
using UnityEngine;

namespace TorroRo
{
    [AddComponentMenu("category_LW/EasyTool/EasyCameraMover")]
    public class EasyCameraMover : MonoBehaviour 
    {
        private Vector2 touch2;
        private Vector2 touch1;

        void Update()
        {
            if (Input.touchCount == 2)
            {
                if (touch2 == Vector2.zero)
                {
                    setTouch(2);
                }

                // Change in finger spacing since last frame; spreading 50 pixels gives 50,
                // shrinking an orthographic view by 0.5, never below 1.
                float disXY = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position) - Vector2.Distance(touch1, touch2);
                if (camera.isOrthoGraphic)
                {
                    camera.orthographicSize -= disXY * 0.01f;
                    if (camera.orthographicSize < 1f) camera.orthographicSize = 1f;
                }
                else
                {
                    transform.localPosition += Vector3.forward * disXY * 0.1f;
                }
                setTouch(2);
            }
            else if (Input.touchCount == 1)
            {
                if (touch2 != Vector2.zero)
                {
                    // Going from two fingers to one resets the baseline so the pan does not jump.
                    touch2 = Vector2.zero;
                    setTouch(1);
                }
                else if (touch1 == Vector2.zero)
                {
                    setTouch(1);
                }
                Vector2 v2 = touch1 - Input.GetTouch(0).position;
                transform.localPosition += (Vector3)v2 * 0.01f;
                setTouch(1);
            }
            else
            {
                if (touch1 != Vector2.zero)
                {
                    touch1 = Vector2.zero;
                    touch2 = Vector2.zero;
                }
            }
        }

        private void setTouch(int i)
        {
            if (i == 2)
            {
                touch2 = Input.GetTouch(1).position;
            }
            touch1 = Input.GetTouch(0).position;
        }
    }
}
