using UnityEngine;

public class GoldMineCameraControl : MonoBehaviour {

	public float Speed;
	public float defaultZoomSize = 3.5f;
	public float minZoomSize = 3.0f;
	public float maxZoomSize = 4.3f;
	private Vector2 nowPos = new Vector2(0, 0); //현재프레임 터치좌표
	private Vector2 prePos = new Vector2(0, 0); //직전프레임 터치좌표
	private Vector3 movePos; //움직인거리 변수
	private float dragLimit = 0.0f;

	public float DragLimit {
		get { return dragLimit; }
		set { this.dragLimit = value; }
	}
	
	// Update is called once per frame
	void Update () {
		// No panning while the mine popup is open.
		if ( isPopupIn() )
			return;
		if(Input.touchCount == 1) //한손가락 터치이고
		{
			Touch touch = Input.GetTouch(0);
			if( touch.phase == TouchPhase.Began)
			{
				//처음 터치한곳으로 이전 좌표 초기화
				prePos = touch.position - touch.deltaPosition;
			}
			else if( touch.phase == TouchPhase.Moved)
			{
				nowPos = touch.position - touch.deltaPosition;
				// Only the horizontal part is used below; a 100-pixel difference moves z by 0.6.
				movePos = (Vector3)(prePos - nowPos) * 0.006f; //방향을 구한다
				Transform transform = GetComponent<Transform>();
				Vector3 trans = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
				// Screen x drives the local z axis, so the view pans along z.
				trans.z += movePos.x; //현재 메트릭스좌표에 더해준다
				this.transform.localPosition = new Vector3(trans.x, trans.y, trans.z);
				LimitPos();
				prePos = touch.position - touch.deltaPosition;
			}
			else if (touch.phase == TouchPhase.Ended)
			{
				prePos = touch.position - touch.deltaPosition;	
			}
		}
		else if(Input.GetMouseButton(0)) //마우스 클릭했을 때
		{	
			float MoveX= Input.GetAxis("Mouse X") * 1;

			float MoveY= Input.GetAxis("Mouse Y") * 1;

			movePos.x= (MoveX);
	   
			Transform transform = GetComponent<Transform>();
			Vector3 trans = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
			// Mouse drags use the raw axis times 100 rather than the touch factor.
			trans.z += movePos.x * 100;
			this.transform.localPosition = new Vector3(trans.x, trans.y, trans.z);
		}
		// Clamped every frame, so mouse drags and a changed DragLimit are also kept in range.
		LimitPos();
	}

	bool isPopupIn() {
		Transform popup = GameObject.Find("GameScene")
			.transform.FindChild("UI Root/BrisaDex/GoldMineUI/GoldMinePopup");
		if (popup.gameObject.activeInHierarchy) {
				return true;
		}
		return false;
	}

	/// <summary>
	/// Keeps z within [-(targetHeight + dragLimit), -targetHeight]. Example: wide screen, dragLimit
	/// 200 gives z from -600 to -400; with dragLimit 0, z is pinned at -400.
	/// </summary>
	void LimitPos() {
		// 씬을 표시해주는 카메라 사이즈와 실제 해상도로 
		// 해당 씬의 보여지는 범위를 계산하여 alignment를 설정해야 함
		// 이 값은 카메라의 zoom에 의존해서 설정된 값이므로
		// zoom 이 변경되면 이 값도 같이 변경시켜줘야 함
		float ScrWidth = Screen.width;
		float ScrHeight = Screen.height;
		float targetHeight = 400;
		// 16:9 is about 1.778, so an exact 16:9 screen counts as wide and keeps 400.
		if ( (ScrWidth/ScrHeight) < 1.77 ) { // less than 16:9
			targetHeight = 150;
		}
		Transform transform = GetComponent<Transform>();
		Vector3 trans = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);
		float minZAlignment = -(targetHeight + dragLimit); // 보이는 범위로 계산한 제한
		if ( trans.z < minZAlignment ) {
			trans.z = minZAlignment;
		}
		if ( trans.z > -(targetHeight + 0) ) {
			trans.z = -(targetHeight + 0);
		}
		this.transform.localPosition = 
			new Vector3(trans.x, trans.y, trans.z);
	}
}
