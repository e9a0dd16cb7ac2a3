/*
 * Pushes this component's public fields onto the shared camera and time scale while a skill runs.
 * skillStart claims the static isSkillStart and skillFoucsGO, so only one instance runs at a time.
 * A coroutine then re-applies zoom, shake, speed and camera anchor to
 * LW_CameraZoomMover.shakeCamera and Time.timeScale every frame. fillterOn and fillterOff toggle
 * the GameFilter overlay only for the focused object, and fillterOff also ends the loop and
 * returns the camera. skillEnd restores neutral values and frees isSkillStart for the next skill.
 */
using UnityEngine;
using System.Collections;

namespace TorroRo{
[AddComponentMenu("category_LW/Camera/GameSkillcComponent")]
public class GameSkillcComponent : MonoBehaviour
{
	[HideInInspector]
	static public float tempSpeed = 1.0f;
	
	public float gameSpeed = 1.0f;
	public float shakePower = 0.0f;
	public float orthographicSize = 6.0f;//줌 설정
	private bool isZoomSize = false;
	private bool isShake = false;
	
	static public bool isSkillStart = false;//스킬이 발동중인지 체크
	static public GameObject skillFoucsGO = null;
	
	static public Vector3 cameraSkillReturnPos = Vector3.zero;
	
	public float cameraPosX = 0.0f;
	public float cameraPosY = 0.0f;
	
	public bool skillTest = false;
	
	void OnDestroy(){
		StopAllCoroutines();
	}
	
	void Start(){
		if(skillTest){
			skillStart();
		}
	}
	
	void skillStart(){
		if(!isSkillStart){
			isSkillStart = true;
			skillFoucsGO = this.gameObject;
			StartCoroutine("skillParamChack");
		}
	}
	
	/// <summary>
	/// Repeats once per frame until fillterOff or skillEnd stops it or the object is destroyed, so
	/// field changes made during the skill take effect immediately.
	/// </summary>
	IEnumerator skillParamChack(){
		
		while(true){
			
		if(LW_CameraZoomMover.shakeCamera != null){
			if(isZoomSize){
			// 6.0 is the neutral zoom. Any other value is clamped to 4–19.5, so 25 becomes 19.5.
			// Going back to exactly 6 resets the camera and clears isZoomSize.
			if(orthographicSize != 6.0f){//줌사이즈 스킬 컴포넌트
					LW_CameraZoomMover.shakeCamera.camera.orthographicSize = Mathf.Clamp(orthographicSize,4.0f,19.5f);
					LW_CameraZoomMover.shakeCamera.cameraPosChack();
			}else{
					isZoomSize = false;
					LW_CameraZoomMover.shakeCamera.camera.orthographicSize = 6.0f;
					LW_CameraZoomMover.shakeCamera.cameraPosChack();
			}
			}else{
			if(orthographicSize != 6.0f){//줌사이즈 스킬 컴포넌트
					LW_CameraZoomMover.shakeCamera.camera.orthographicSize = Mathf.Clamp(orthographicSize,4.0f,19.5f);
					LW_CameraZoomMover.shakeCamera.cameraPosChack();
					isZoomSize = true;
			}
			}
			
			// Shake starts once when shakePower rises above 0 and is updated while it stays
			// positive. It stops when shakePower drops to 0 or below.
			if(isShake){
			if(shakePower > 0.0f){
					LW_CameraZoomMover.shakeCamera.shakeLevel = shakePower;
			}else{
					isShake = false;
					LW_CameraZoomMover.shakeCamera.shakeLevel = 0.0f;
					LW_CameraZoomMover.shakeCamera.shakeStop();
			}
			}else if(shakePower > 0.0f){
					isShake = true;
					LW_CameraZoomMover.shakeCamera.shakeLevel = shakePower;
					LW_CameraZoomMover.shakeCamera.shakeStart();
			}
		}
		
		if(gameSpeed < 1.0f){//게임 스피드
			// For example, tempSpeed 1 and gameSpeed 0.05 gives a time scale of 0.1, because the
			// clamp floor is 0.1. A gameSpeed above 1 never gives more than tempSpeed.
			Time.timeScale = tempSpeed * Mathf.Clamp(gameSpeed,0.1f,1.0f);
		}else{
			Time.timeScale = tempSpeed * Mathf.Clamp(gameSpeed,0.1f,1.0f);
		}
		
			// Zero means no override, so an anchor of exactly 0 cannot be set from here.
			if(cameraPosX != 0.0f){//카메라 중앙 위치 조절
				LW_CameraZoomMover.cameraAnchorX = cameraPosX;
			}
			if(cameraPosY != 0.0f){
				LW_CameraZoomMover.cameraAnchorY = cameraPosY;
			}
		
		yield return 0;
		}
	}
	
	public void fillterOn(){
		// Claims focus when no skill holds it; only the focused object may show the filter.
		if(skillFoucsGO == null)skillFoucsGO = this.gameObject;
		if(GameFilter.filter != null && skillFoucsGO == this.gameObject){
			GameFilter.filter.gameObject.SetActive(true);
		}
	}
	
	public void fillterOff(){
		if(GameFilter.filter != null && skillFoucsGO == this.gameObject){
			// The activeSelf check makes later calls do nothing once the filter is hidden and
			// focus is released.
			if(GameFilter.filter.gameObject.activeSelf){
				GameFilter.filter.gameObject.SetActive(false);
				skillFoucsGO = null;
				StopCoroutine("skillParamChack");
				GameObject.Find("GameManage").SendMessage("speedSet");
				LW_CameraZoomMover.shakeCamera.skillEndReturnCameraPos();
			}
		}
	}
	
	public void skillEndCameraReturnPosEvent(){
		if(skillFoucsGO == this.gameObject){
			LW_CameraZoomMover.shakeCamera.skillEndReturnCameraPos();
		}
	}
	
	/// <summary>
	/// Resets the fields to neutral, stops the loop and the shake, then clears isSkillStart so
	/// another skillStart can run. skillFoucsGO is left unchanged.
	/// </summary>
	void skillEnd(){
		cameraPosX = 0.0f;
		cameraPosY = 0.0f;
		gameSpeed = 1.0f;
		shakePower = 0.0f;
		orthographicSize = 6.0f;
		StopCoroutine("skillParamChack");
		if(LW_CameraZoomMover.shakeCamera != null)LW_CameraZoomMover.shakeCamera.shakeStop();
		else{
			// With no shared camera cached, finds it by hierarchy path under Root and stores it in
			// the static before stopping the shake.
			LW_CameraZoomMover.shakeCamera = GameObject.Find("Root").transform.FindChild("GameB_Scene/fingerGestures/B_cameraSet/Main Camera_d").gameObject.GetComponent<LW_CameraZoomMover>();
			LW_CameraZoomMover.shakeCamera.shakeStop();
		}
		gameSpeed = 1.0f;
		shakePower = 0.0f;
		orthographicSize = 6.0f;
		isSkillStart = false;
	}
}//component class
}//end namespace
