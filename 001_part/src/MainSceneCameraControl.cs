/*
 * Pans and zooms the camera this component sits on, using touch or mouse input, and does nothing
 * while any child of the popup UI node is active. Two touches pinch-zoom, one touch drags, and
 * with no touches a held left mouse button drags. Each orthographic path ends in LimitPos, which
 * clamps position to bounds that shrink as orthographicSize grows. prePos and isPinching carry
 * state between frames so that the finger left after a pinch starts a fresh drag.
 */
using UnityEngine;

public class MainSceneCameraControl : MonoBehaviour {

	/// <summary>
	/// 변수
	/// </summary>
	public	float	Speed;

	/// <summary>
	/// 이동값
	/// </summary>
	private	Vector2 nowPos;  //현재위치
	private	Vector2 prePos;  //터치 선행위치
	private	Vector3 movePos; // 움직일 포지션값
	/// <summary>
	/// Set during a two-finger frame and read by the one-finger branch, so a lifted finger resets
	/// prePos instead of producing a jump.
	/// </summary>
	private	bool	isPinching; // 두 손가락 줌 진행 여부
	
	/// <summary>
	/// popupui
	/// </summary>
	private	Transform popupUI;

	/// <summary>
	/// Pinch zoom keeps orthographicSize between minZoomSize and maxZoomSize.
	/// </summary>
	public	float defaultZoomSize = 3.5f;
	public	float minZoomSize = 3.0f;
	public	float maxZoomSize = 4.3f;

	/// <summary>
	/// start!
	/// </summary>
	void Start () {
		// If the child path is missing, FindChild gives null and isPopupIn then reports no popup.
		popupUI = GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI");
	}
	
	/// <summary>
	/// update!
	/// </summary>
	void Update () {


		if( isPopupIn() ) return;

		//줌인, 줌아웃

		if(Input.touchCount == 2 )
		{

			// First Finger
			var touches_a	= Input.GetTouch(0);
			var preTouchAPos = touches_a.position - touches_a.deltaPosition;

			// Second Finger
			var touches_b 	= Input.GetTouch(1);
			var preTouchBPos = touches_b.position - touches_b.deltaPosition;

			// get difference Between Previous Frame And Current Frame

			var prevDist	= (preTouchAPos - preTouchBPos).magnitude;
			var curDist		= (touches_a.position - touches_b.position).magnitude;
			// Positive when the fingers move closer. For example, a previous distance of 300 and a
			// current distance of 250 give +50, adding 5 to the size, which then clamps to 4.3.
			var distDelta	= prevDist - curDist;
			isPinching = true;

			// Zoom Camera State
			if(camera.isOrthoGraphic)
			{



				camera.orthographicSize += distDelta * 0.1f;

				if(camera.orthographicSize > maxZoomSize) camera.orthographicSize = maxZoomSize;

				if(camera.orthographicSize < minZoomSize) camera.orthographicSize = minZoomSize;

				camera.orthographicSize = Mathf.Max(camera.orthographicSize, 0.1f);
				// Bounds depend on orthographicSize, so they are reapplied after every zoom
				// change.
				LimitPos();
			}
			else
			{
				// In perspective mode the same delta changes field of view instead, and LimitPos
				// is not called.
				camera.fieldOfView += distDelta * 0.1f;
				camera.fieldOfView = Mathf.Clamp(camera.fieldOfView, 0.1f, 179.9f);
			}




		}
		else if( Input.touchCount == 1 )
		{
			Touch firstTouch = Input.GetTouch(0);
			if(firstTouch.phase== TouchPhase.Began || isPinching)
			{
				prePos =firstTouch.position - firstTouch.deltaPosition;
				isPinching = false;
			}
			else if(firstTouch.phase==TouchPhase.Moved)
			{
				// nowPos is this frame's previous position while prePos is the value stored last
				// frame. The camera therefore moves opposite the finger by the prior frame's
				// delta: a 10-pixel step to the right gives -0.06 in x.
				nowPos=firstTouch.position- firstTouch.deltaPosition;
				
				movePos = (Vector3)(prePos - nowPos) * 0.006f;

				Transform carmeraPos = GetComponent<Transform>();
				
				Vector3 movePos2 = new Vector3(carmeraPos.localPosition.x, carmeraPos.localPosition.y, carmeraPos.localPosition.z);
				
				movePos2.x += movePos.x;
				movePos2.y += movePos.y;
				
				transform.localPosition = new Vector3(movePos2.x,movePos2.y,movePos2.z);
				
				LimitPos();
				
				prePos=firstTouch.position-firstTouch.deltaPosition;
			}
			else if (firstTouch.phase==TouchPhase.Ended)
			{
				prePos=firstTouch.position-firstTouch.deltaPosition;
			}
		}
		else
		{
			// The mouse drag subtracts the raw axis values, so the camera moves opposite the
			// pointer, and only x and y change.
			if( Input.GetMouseButton(0) == true )
			{
				var _deltaX_mouse = Input.GetAxis("Mouse X") * 1f;
				var _deltaY_mouse = Input.GetAxis("Mouse Y") * 1f;
				
				movePos.x = _deltaX_mouse;
				movePos.y = _deltaY_mouse;
				
				Transform carmeraPos = GetComponent<Transform>();
				
				Vector3 movePos2 = new Vector3(carmeraPos.localPosition.x, carmeraPos.localPosition.y, carmeraPos.localPosition.z);
				
				movePos2.x -= movePos.x;
				movePos2.y -= movePos.y;
				
				transform.localPosition = new Vector3(movePos2.x,movePos2.y,movePos2.z);
				
				LimitPos();
			}

		}
	}

	/// <summary>
	/// True as soon as one child of popupUI is active in the hierarchy.
	/// </summary>
	bool isPopupIn()
	{
		if (popupUI == null) return false;
		for (int i = 0; i < popupUI.childCount; ++i)
		{
			Transform tra = popupUI.GetChild(i);
			if (tra != null && tra.gameObject.activeInHierarchy == true)
				return true;
		}

		return false;
	}

	public void LimitPos()
	{
		
		Transform carmeraPos = GetComponent<Transform>();
		
		Vector3 movePos2 = new Vector3(carmeraPos.localPosition.x, carmeraPos.localPosition.y, carmeraPos.localPosition.z);

		// Bounds come from orthographicSize: at 3.0 x is (1.3 * 2.3) / 1.3 = 2.3; at 4.3 it is 0,
		// which pins x to the centre.
		float x_value = (1.3f - (camera.orthographicSize - 3f))*2.3f;

		if(x_value > 0)
		{
			x_value /= 1.3f;
		}
		
		if(movePos2.x < -x_value )
		{
			movePos2.x = -x_value ;
		}
		if(movePos2.x > x_value )
		{
			movePos2.x = x_value ;
		}
		
		// Same formula plus 2.3: at size 3.0 y is 5.29 / 1.3 ≈ 4.07; at 4.3 it is 2.3 / 1.3 ≈
		// 1.77.
		float y_value = (1.3f - (camera.orthographicSize - 3f))*2.3f+2.3f;

		if(y_value > 0)
		{
			y_value /= 1.3f;
		}
		
		if(movePos2.y < -y_value)
		{
			movePos2.y = -y_value;
		}
		if(movePos2.y > y_value)
		{
			movePos2.y = y_value;
		}
		
		transform.localPosition = new Vector3(movePos2.x,movePos2.y,movePos2.z);
	}
	
}
