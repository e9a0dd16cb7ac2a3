/*
 * Drives a camera from player input and from scripted calls. In FixedUpdate, two touches or the
 * scroll wheel zoom it, and one touch or the left mouse button pans it. Battle cameras on maps 1
 * and 2 are then clamped to bounds that shrink as the orthographic size grows. The scripted moves
 * first set enabled to false, which stops FixedUpdate input, and then run string-named coroutines
 * that ease the camera toward a target and set enabled back to true at the end. temp_touch1 and
 * temp_touch2 carry the previous frame's pointer positions, with Vector2.zero meaning no sample.
 * myTra is assigned in Start, so no movement method works before Start has run.
 */
using UnityEngine;
using System.Collections;

namespace TorroRo {

[AddComponentMenu("category_LW/Camera/LW_CameraZoomMover")]
// 카메라의 줌 기능과 드래그 기능을 내장.
public class LW_CameraZoomMover : MonoBehaviour {
	public bool isZoom = true;
	public float zoomSpeed = 1f;
	public float zoomMin = 0f;
	public float zoomMax = 50f;
	/// <summary>
	/// Height tracker for the perspective zoom limits, starting at 28. In orthographic mode the y
	/// position does not change, so this value stays the same.
	/// </summary>
	private float cur_posY = 28;
	public int mapIndex;
	/// <summary>
	/// Together with temp_touch2, holds the previous frame's finger positions. During a pinch they
	/// briefly hold per-finger displacements instead.
	/// </summary>
	private Vector2 temp_touch1;
	private Vector2 temp_touch2;
	private Vector3 temp_v3;
	
	public bool isMove = true;
	public float moveSpeed_X = 1f;
	public float moveSpeed_Y = 1f;
	
	/// <summary>
	/// Multiplies the orthographic size in the horizontal clamp bounds, so wider screens get
	/// different x limits. Start recomputes it from the aspect ratio.
	/// </summary>
	public float sizeX = 1.58f;
	
	public bool isBattleCamera = false;
	public bool isShake = false;
	
	[HideInInspector]
	public static LW_CameraZoomMover shakeCamera;
	[HideInInspector]
	public float shakeLevel = 0;
	// 스킬 사용 시.
	public bool isSkillUseFocus = false;
    /// <summary>
    /// These anchor fields are fractions of cameraWorldSize that skillFocusStart subtracts from the
    /// followed position. skillFocusEnd resets them to zero.
    /// </summary>
    public static float cameraAnchorX = 0;
    public static float cameraAnchorY = 0;
	/// <summary>
	/// Vector3.zero means no pose is saved. Repeated calls to setStartCameraPosZoomSize keep the
	/// first pose until skillEndReturnCameraPos clears it.
	/// </summary>
	private Vector3 skillStartCameraPos = Vector3.zero;
	public GameObject skillUseFocusGO = null;
	
	private Vector3 cameraWorldSize;
	
	private float skillStartCameraZoomSize;
	public void setStartCameraPosZoomSize(){
		if(skillStartCameraPos != Vector3.zero)return;
		skillStartCameraPos = transform.position;
		skillStartCameraZoomSize = camera.orthographicSize;
	}
	public void skillEndReturnCameraPos(){
		cameraLookMove(skillStartCameraPos);
		StartCoroutine("zoomSet",skillStartCameraZoomSize);
		skillStartCameraPos = Vector3.zero;
	}
	
	/// <summary>
	/// Runs ten equal steps, one per frame, with pinch and scroll zoom disabled, then sets the
	/// exact target to remove float drift. Example: going from size 12 to 8 gives f = -0.4 per
	/// step.
	/// </summary>
	IEnumerator zoomSet(float targetSize){
		isZoom = false;
		float f = (targetSize - camera.orthographicSize)/10;
		for(int i = 0 ; i < 10 ; i++){
			camera.orthographicSize += f;
			cameraPosChack();
			yield return null;
		}
		camera.orthographicSize = targetSize;
		isZoom = true;
	}
	Transform myTra;
	public Camera mCamera;
	public BoxCollider box;
	
	void OnDestroy() {
		StopAllCoroutines();
		myTra = null;
   		mCamera = null;
		box = null;
		skillUseFocusGO = null;
		StopAllCoroutines();
	}
	
	void OnEnable(){
		if(isShake){
			shakeCamera = this;
		}
	}
	/// <summary>
	/// Returns the offset for the given fractions of the view size. It refreshes cameraWorldSize
	/// first, so it stays correct after zooming.
	/// </summary>
	public Vector3 getFocusCameraPosLocalPos(float x , float y){
		cameraSizeInit();
		return new Vector3(cameraWorldSize.x * x,cameraWorldSize.y * y,0);
	}
	[ContextMenu("CameraSizeInit")]
	public void cameraSizeInit(){
		// This is bottom-left minus top-right, so for an unrotated camera both components are
		// negative. They are then scaled by fixed factors.
		cameraWorldSize = camera.ViewportToWorldPoint(new Vector3(0,0,0)) - camera.ViewportToWorldPoint(new Vector3(1,1,0));
		cameraWorldSize = new Vector3(cameraWorldSize.x*1.67f,cameraWorldSize.y*1.045f,0);
	}
	
	[ContextMenu("CameraRightMove")]
	public void cameraRightMove(){
		// The x component is negative, so subtracting it moves the camera toward +x. Until
		// cameraSizeInit runs, cameraWorldSize is zero and these moves do nothing.
		transform.localPosition -= new Vector3(cameraWorldSize.x*0.5f,0,0);
	}
	[ContextMenu("CameraLeftMove")]
	public void cameraLeftMove(){
		transform.localPosition += new Vector3(cameraWorldSize.x*0.5f,0,0);
	}
	[ContextMenu("CameraDownMove")]
	public void cameraDownMove(){
		transform.localPosition += new Vector3(0,cameraWorldSize.y*0.5f,0);
	}
	[ContextMenu("CameraUpMove")]
	public void cameraUpMove(){
		transform.localPosition -= new Vector3(0,cameraWorldSize.y*0.5f,0);
	}
	
	
	void Start () {
		if(isShake)
			shakeCamera = this;
		
		

		// Example with 1920x1080 (aspect ≈1.778): map 1 gives 1.58+0.178 ≈ 1.758, and map 2 gives
		// 2.125-0.356 ≈ 1.769.
		if(mapIndex == 1)
			sizeX = 1.58f + (Screen.width*1.0f/Screen.height - 1.6f);
		else if(mapIndex == 2)
			sizeX = 2.125f - (Screen.width*1.0f/Screen.height - 1.6f)*2;
		if(mCamera == null)
				mCamera = camera;
		myTra = transform;
	}
	
	void FixedUpdate () {
			// Zoom input takes priority. Panning runs only when there is neither a second touch
			// nor scroll input.
			if((2 <= Input.touchCount || Input.GetAxis("Mouse ScrollWheel") != 0) && isZoom){
				if(2 <= Input.touchCount){
					// A nonzero temp_touch2 means the previous frame also had two touches. The
					// first pinch frame only records positions.
					if(temp_touch2 != Vector2.zero){
						// 두손가락의 터치시작점 간의 거리.
						float d = Vector2.Distance(temp_touch1, temp_touch2);
						// 두손가락의 현재 터치 위치 간의 거리.
						float d2 = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);

						// 두손가락의 터치 시작 위치와 현재 터치 위치의 벡터 값.
						temp_touch1 = -temp_touch1+Input.touches[0].position;
						temp_touch2 = -temp_touch2+Input.touches[1].position;
						
						// 벡터값의 크기를 합친 수치.
						float mul = temp_touch1.magnitude+temp_touch2.magnitude;
						// 두 손가락의 현재 터치 위치 간의 거리와 터치 시작 위치 사이의 거리가 서로 다르면.
						if(d != d2){
							temp_v3 = myTra.position;
							float tempf = temp_v3.y;
							if(mCamera.isOrthoGraphic){
								// Spreading the fingers (d<d2) shrinks the size, which zooms in.
								// Example: mul 40 with zoomSpeed 1 gives a step of 0.4, so size 10
								// becomes 9.6, but only when the result lies strictly between
								// zoomMin and zoomMax.
								float f = mCamera.orthographicSize -  (d<d2 ? 1:-1)*(mul*0.1f)*zoomSpeed/10;
								if(zoomMin < f && f < zoomMax)
									mCamera.orthographicSize = f;
							}else
								temp_v3 += myTra.forward * (d<d2 ? 1:-1)*(mul*0.1f)*zoomSpeed;
							
							// tempf is how far y dropped during this zoom step. The checks below
							// skip the move when cur_posY would leave the zoom range.
							tempf -= temp_v3.y;
							
							if(cur_posY - tempf > zoomMax && tempf < 0) {}
							else if(cur_posY - tempf < zoomMin && tempf > 0) {}
							else{
							// 새로운 위치를 할당.
							cur_posY -= tempf;
							// 이동한 만큼 콜라이더도 이동.
							if(box != null)	box.transform.position =  box.transform.position + (temp_v3 - myTra.position);
							myTra.position = temp_v3;
								
							}
						}
					}
					// 현재 터치 값 할당.
					temp_touch1 = Input.touches[0].position;
					temp_touch2 = Input.touches[1].position;
				}
				if(Input.GetAxis("Mouse ScrollWheel") != 0)
				{
					temp_v3 = myTra.position;
					
					float tempf = temp_v3.y;
					
					if(mCamera.isOrthoGraphic){
						// Example: a scroll of 0.1 with zoomSpeed 1 shrinks the size by 0.02.
						float f = mCamera.orthographicSize - Input.GetAxis("Mouse ScrollWheel")/5*zoomSpeed;
						if(zoomMin < f && f < zoomMax)
							mCamera.orthographicSize = f;
					}else
						temp_v3 += myTra.forward * Input.GetAxis("Mouse ScrollWheel")*5*zoomSpeed;
					
					tempf -= temp_v3.y;
					
					if(cur_posY - tempf > zoomMax && tempf < 0) {}
					else if(cur_posY - tempf < zoomMin && tempf > 0) {}
					else{
					// 새로운 위치를 할당.
					cur_posY -= tempf;
					// 이동한 만큼 콜라이더도 이동.
					if(box != null)	box.transform.position =  box.transform.position + (temp_v3 - myTra.position);
					myTra.position = temp_v3;
						
					}
				}

				// camera transform 정보의 x,y 값을 map 에 각각 최대, 최소값과 비교하여 값을 재지정.
				if(isBattleCamera && mapIndex == 1){
				Vector3 temp = myTra.localPosition;
				float ctemp = mCamera.orthographicSize;
					
				temp.x = Mathf.Clamp(temp.x,-42 + ctemp*sizeX,37.5f - sizeX*ctemp);
				temp.y = Mathf.Clamp(temp.y,-22.5f + ctemp,18 - ctemp);
					
				myTra.localPosition = temp;
				}else if(isBattleCamera && mapIndex == 2){
					Vector3 temp = myTra.localPosition;
					float ctemp = mCamera.orthographicSize;
					
					// Map 2 bounds are symmetric about the origin. With size 10 and sizeX 2, x
					// lies in [-76, 76] and y in [-38, 38].
					temp.x = Mathf.Clamp(temp.x,(48f - ctemp) * -sizeX,(48f - ctemp)*sizeX);
					temp.y = Mathf.Clamp(temp.y,-1*(48f - ctemp),48f - ctemp);
					
					myTra.localPosition = temp;
				}
			}// if(touchCount >= 2 || scrollWheel...
			else if((1 == Input.touchCount || Input.GetMouseButton(0)) && isMove)
			{
				// Clears the pinch samples so that a stale pinch position does not become the
				// start of a drag.
				if(temp_touch2 != Vector2.zero){
					temp_touch2 = Vector2.zero;
					temp_touch1 = Vector2.zero;
					
				}
				Vector2 touch_temp = Vector2.zero;
				if(Input.touchCount == 1)
					touch_temp = Input.touches[0].position;
				else
					touch_temp = Input.mousePosition;
				
				// The first frame of a drag only records the position.
				if(temp_touch1 != Vector2.zero){
				Vector2 vec_temp = touch_temp - temp_touch1;
				
				if(box != null){
					Vector3 max = box.bounds.max;
					Vector3 min = box.bounds.min;

					float temp2_ycoord = myTra.position.y;

					// The camera moves opposite to the pointer by 0.015 units per pixel. For
					// example, a 100 px drag to the right moves the camera -1.5. Each axis is
					// tested against the box separately, so one axis can move while the other is
					// blocked, and y is restored to keep the height.
					temp_v3 = myTra.position + myTra.right * -vec_temp.x * 0.015f * moveSpeed_X;
					if(min.x < temp_v3.x && min.z < temp_v3.z && min.y < temp_v3.y && max.x >temp_v3.x && max.z >temp_v3.z && max.y >temp_v3.y)
					{
						temp_v3.y = temp2_ycoord;
						myTra.position = temp_v3;	
					}
					
					temp_v3 = myTra.position + myTra.up * -vec_temp.y * 0.015f * moveSpeed_Y;
					if(min.x < temp_v3.x && min.z < temp_v3.z && min.y < temp_v3.y && max.x >temp_v3.x && max.z >temp_v3.z && max.y >temp_v3.y)
					{
						temp_v3.y = temp2_ycoord;
						myTra.position = temp_v3;	
					}
				}else{
					// Without a box, the local position is changed directly and clamped only on
					// the battle maps.
					Vector3 temp_v = myTra.localPosition;
					
					if(isBattleCamera && mapIndex == 1){
						float ctemp = mCamera.orthographicSize;
						temp_v.x = Mathf.Clamp(temp_v.x + -vec_temp.x * 0.015f * moveSpeed_X,-42 + ctemp*sizeX,37.5f - sizeX*ctemp);
					temp_v.y = Mathf.Clamp(temp_v.y + -vec_temp.y * 0.015f * moveSpeed_Y,-22.5f + ctemp,18 - ctemp);
					
					myTra.localPosition = temp_v;
					}else if(isBattleCamera && mapIndex == 2){
						float ctemp = mCamera.orthographicSize;
						temp_v.x = Mathf.Clamp(temp_v.x + -vec_temp.x * 0.015f * moveSpeed_X,(48f - ctemp) * -sizeX,(48f - ctemp)*sizeX);
						temp_v.y = Mathf.Clamp(temp_v.y + -vec_temp.y * 0.015f * moveSpeed_Y ,-1*(48f - ctemp),48f - ctemp);
						myTra.localPosition = temp_v;
					}else{
						temp_v.x += -vec_temp.x * 0.015f * moveSpeed_X;
						temp_v.y += -vec_temp.y * 0.015f * moveSpeed_Y;
						myTra.localPosition = temp_v;
					}
				}
				}
				
				if(touch_temp != Vector2.zero)
					temp_touch1 = touch_temp;
			}else if(0 == Input.touchCount){
			temp_touch1 = Vector2.zero;
			temp_touch2 = Vector2.zero;
		}
	}//FUpdate
//=======================================카메라 부드럽게 움직이는 구간.=======================================	
	public void cameraLookMove(Vector3 v3)
	{
		// 카메라의 기능 정지.
		enabled = false;
		// 현재 카메라의 z값 초기화.
		float tempz = myTra.localPosition.z;
		// 현재 카메라의 로컬포지션 초기화.
		Vector3 temp_lp = myTra.localPosition;
		// 전달받은 위치를 현재 카메라의 transform 값에 할당.
		myTra.position = v3;
		// 전달받은 객체의 x,y값을 전달.
		v3.x = myTra.localPosition.x;
		// Setting the world position and then reading localPosition converts the target into
		// parent space. The original local position is restored so that the visible motion happens
		// in the coroutine.
		v3.y = myTra.localPosition.y;
		// 현재 카메라의 z값을 할당.
		v3.z = tempz;
		// 현재 카메라의 transform 값에 현재 카메라의 로컬포지션 값을 할당.
		myTra.localPosition = temp_lp;
		
		// Only a local x,y delta is passed on, because z was copied from the current position.
		StartCoroutine("icameraLookMove",(v3 - temp_lp));
	}
	
	public void skillFocus(GameObject target){
		isSkillUseFocus = true;
		skillUseFocusGO = target;
		StartCoroutine("skillFocusStart");
	}
	
	IEnumerator skillFocusStart(){
		// Needs skillUseFocusGO to be set. Each run snaps to the target's local x,y, one frame
		// later applies the anchor, and then restarts itself, so the camera follows every frame
		// without clamping until skillFocusEnd stops it by name.
		Vector3 joystweenDirection = skillUseFocusGO.transform.position;
		float tempz = myTra.localPosition.z;
		// 현재 카메라의 로컬포지션 초기화.
		Vector3 temp_lp = myTra.localPosition;
		// 전달받은 위치를 현재 카메라의 transform 값에 할당.
		myTra.position = joystweenDirection;
		// 전달받은 객체의 x,y값을 전달.
		joystweenDirection.x = myTra.localPosition.x;
		joystweenDirection.y = myTra.localPosition.y;
		// 현재 카메라의 z값을 할당.
		joystweenDirection.z = tempz;
		// 현재 카메라의 transform 값에 현재 카메라의 로컬포지션 값을 할당.
		myTra.localPosition = temp_lp;
		
		yield return null;
		myTra.localPosition = joystweenDirection;
		if(cameraAnchorX != 0 || cameraAnchorY != 0){
			myTra.localPosition -= getFocusCameraPosLocalPos(cameraAnchorX,cameraAnchorY);
		}
		
		StartCoroutine("skillFocusStart");
	}
	public void skillFocusEnd(){
		StopCoroutine("skillFocusStart");
		isSkillUseFocus = false;
		skillUseFocusGO = null;
		cameraAnchorX = 0f;
		cameraAnchorY = 0f;
	}
	
	public void cameraLookMoveZoom(Vector3 v3)
	{
		// Ignored during a skill focus and while another scripted move has the component disabled,
		// so moves never overlap.
		if(isSkillUseFocus)return;
		if(!enabled)return;
		// 카메라의 기능 정지.
		enabled = false;
		// 현재 카메라의 z값 초기화.
		float tempz = myTra.localPosition.z;
		// 현재 카메라의 로컬포지션 초기화.
		Vector3 temp_lp = myTra.localPosition;
		// 전달받은 위치를 현재 카메라의 transform 값에 할당.
		myTra.position = v3;
		// 전달받은 객체의 x,y값을 전달.
		v3.x = myTra.localPosition.x;
		v3.y = myTra.localPosition.y;
		// 현재 카메라의 z값을 할당.
		v3.z = tempz;
		// 현재 카메라의 transform 값에 현재 카메라의 로컬포지션 값을 할당.
		myTra.localPosition = temp_lp;
		
		StartCoroutine("icameraLookMoveZoom",(v3 - temp_lp));
	}
	public void cameraCriLMZ(Vector3 v3){
		if(!enabled)return;
		// 카메라의 기능 정지.
		enabled = false;
		// 현재 카메라의 z값 초기화.
		float tempz = myTra.localPosition.z;
		// 현재 카메라의 로컬포지션 초기화.
		Vector3 temp_lp = myTra.localPosition;
		// 전달받은 위치를 현재 카메라의 transform 값에 할당.
		myTra.position = v3;
		// 전달받은 객체의 x,y값을 전달.
		v3.x = myTra.localPosition.x;
		v3.y = myTra.localPosition.y;
		// 현재 카메라의 z값을 할당.
		v3.z = tempz;
		// 현재 카메라의 transform 값에 현재 카메라의 로컬포지션 값을 할당.
		myTra.localPosition = temp_lp;
		
		StartCoroutine("icameraCriLMZ",(v3-temp_lp));
	}
	
	IEnumerator icameraLookMove(Vector3 v3)
	{
		yield return null;
		
		// The step weights 0.5+0.1i sum to 9.5 over ten steps, so the camera covers 95% of the
		// delta, accelerating, before clamping.
		v3 /= 10;
		for(int i = 0 ; i < 10 ; i++)
		{
			yield return null;
			// 현재 위치에 새로운 위치값 대입.
			myTra.localPosition += v3 * (0.5f + i * 0.1f);

			cameraPosChack();
		}
		
		enabled = true;
	}
	
	IEnumerator icameraLookMoveZoom(Vector3 v3){
		float zoomsize = camera.orthographicSize > 6 ? (6 - camera.orthographicSize)/10 : 0;
		yield return null;
		
		v3 /= 10;
		
		for(int i = 0 ; i < 10 ; i++)
		{
			yield return null;
			// 현재 위치에 새로운 위치값 대입.
			myTra.localPosition += v3 * (0.5f + i * 0.1f);
			
			// 줌 크기 조절 후 좌표 확인.
			camera.orthographicSize += zoomsize * (0.5f + i * 0.1f);
			if(zoomsize != 0 && camera.orthographicSize < 6)camera.orthographicSize = 6;
			cameraPosChack();
		}
		
		enabled = true;
	}
	
	/// <summary>
	/// Zooms toward 10 and moves to the target, waits 0.1 s, then heads back toward the local
	/// position recorded one frame in.
	/// </summary>
	IEnumerator icameraCriLMZ(Vector3 targetV3){
		yield return null;
		
		float zoomsize = camera.orthographicSize;
		float f = zoomsize > 10 ? (10 - zoomsize)/10 : 0;
		Vector3 localV3 = myTra.localPosition;
		yield return null;
		
		targetV3 /= 10;
		
		for(int i = 0 ; i < 10 ; i++)
		{
			yield return null;
			// 현재 위치에 새로운 위치값 대입.
			myTra.localPosition += targetV3 * (0.5f + i * 0.1f);
			
			// 줌 크기 조절 후 좌표 확인.
			camera.orthographicSize += f * (0.5f + i * 0.1f);
			if(f != 0 && camera.orthographicSize < 10)camera.orthographicSize = 10;
			cameraPosChack();
		}
		// 사전준비.
		yield return new WaitForSeconds(0.1f);
		// The return delta is computed from the actual position after clamping.
		targetV3.x = localV3.x - myTra.localPosition.x ;
		targetV3.y = localV3.y - myTra.localPosition.y ;
		targetV3 /= 10;
		
		
		// 복귀용
		for(int i = 0 ; i < 10 ; i++)
		{
			yield return null;
			// 현재 위치에 새로운 위치값 대입.
			myTra.localPosition += targetV3 * (0.5f + i * 0.1f);
			
			// 카메라 복귀.
			camera.orthographicSize -= f * (0.5f + i * 0.1f);
			// 좌표 확인.
			cameraPosChack();
		}
		// Subtracting the same weighted f undoes the zoom, unless the floor at 10 cut it short.
		enabled = true;
	}
	//=======================================카메라 부드럽게 움직이는 구간.=======================================
	public void cameraPosChack(){
		// 카메라의 최대, 최소 시작!
		if(isBattleCamera && mapIndex == 1){
				Vector3 temp = myTra.localPosition;
				float ctemp = mCamera.orthographicSize;
				
				temp.x = Mathf.Clamp(temp.x,-42 + ctemp*sizeX,37.5f - sizeX*ctemp);
				temp.y = Mathf.Clamp(temp.y,-22.5f + ctemp,18 - ctemp);
				
				myTra.localPosition = temp;
		}else if(isBattleCamera && mapIndex == 2){
					Vector3 temp = myTra.localPosition;
					float ctemp = mCamera.orthographicSize;
					
					temp.x = Mathf.Clamp(temp.x,(48f - ctemp) * -sizeX,(48f - ctemp)*sizeX);
					temp.y = Mathf.Clamp(temp.y,-1*(48f - ctemp),48f - ctemp);
					
					myTra.localPosition = temp;
			}
		//=============================================
	}
//=======================================카메라 쉐이크.=======================================
	public void shakeStart(){
		StartCoroutine("cameraShake");
	}
	public void shakeStop(){
		shakeLevel = 0;
		StopCoroutine("cameraShake");
	}
	
	IEnumerator cameraShake(){
		yield return null;
		// Each cycle takes four frames of offsets (up, down, left, right) that cancel out unless a
		// clamp intervenes. The cycle repeats while shakeLevel is above zero, and shakeStop halts
		// it by zeroing the level and stopping the coroutine.
		myTra.localPosition += shakeLevel * Vector3.up;
		cameraPosChack();
		yield return null;
		myTra.localPosition += shakeLevel * Vector3.down;
		cameraPosChack();
		yield return null;
		myTra.localPosition += shakeLevel * Vector3.left;
		cameraPosChack();
		yield return null;
		myTra.localPosition += shakeLevel * Vector3.right;
		cameraPosChack();
		
		if(shakeLevel > 0)
			StartCoroutine("cameraShake");
	}
	//=======================================카메라 쉐이크.=======================================
}

}
