/*
 * Handles taps on a hero icon whose object name ends in the hero's 1-based number, e.g.
 * RoomCharIcon3 maps to charList index 2. A hero with zero action points gets a prompt to spend a
 * potion and refill them through the server. Otherwise one static icon holds the selection. In
 * lodge view a tap selects its hero. In room view a tap on the selected icon clears the selection
 * and resets the camera, while a tap on another icon moves the selection and focuses the camera,
 * sending reRun and runStop to the heroes.
 */
using UnityEngine;
using System.Collections.Generic;

public class RoomCharIcon : MonoBehaviour {
	private GameObject targetChar;
	private static RoomCharIcon curCharIcon = null;

	/// <summary>
	/// Shared by every icon, in milliseconds (ticks / 10000); zero means no tap has been accepted
	/// yet.
	/// </summary>
	private static long touchTime;
	/// <summary>
	/// Accepts a tap only if more than 500 ms passed since the last accepted one on any icon; with
	/// the last at 1000, a tap at 1500 is refused and one at 1501 accepted.
	/// </summary>
	private bool isTouchEnable(){
		if(touchTime == 0){
			touchTime = System.DateTime.Now.Ticks / 10000L;
			return true;
		}
		if(touchTime + 500L < System.DateTime.Now.Ticks / 10000L){
			touchTime = System.DateTime.Now.Ticks / 10000L;
			return true;
		}
		return false;		
	}

	public static RoomCharIcon CurCharIcon{
		get{return curCharIcon;}
	}

	public GameObject TargetChar {
		get {
			return targetChar;
		}
		set {
			targetChar = value;
		}
	}

	public void buttonTouch(){
		if(!isTouchEnable()){return;}
		touch ();
	}

	public void touch(){
		if(UserData.userInfo.charList[int.Parse(gameObject.name.Replace("RoomCharIcon",string.Empty)) - 1].ActionPoint == 0){
			PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("브로콜리 포션을 사용하여\\n행동력을 회복하시겠습니까?"), () => {
				if(UserData.userInfo.resourcesGet(ResourcesName.staminaPosition) > 0){
					// On success the hero's points go to max, its recharge timers are cleared and
					// one potion is consumed locally; codes 400 and 500 show a message, and other
					// failures show nothing.
					LWClientApi.api ("user/hero/charge/activePower/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, new Dictionary<string, string>(){{"h_seq",(int.Parse(gameObject.name.Replace("RoomCharIcon",string.Empty)) - 1).ToString()}}, delegate(int code, string jsonString) {
						Char changeChar = UserData.userInfo.charList[int.Parse(gameObject.name.Replace("RoomCharIcon",string.Empty)) - 1];
						changeChar.ActionPoint = changeChar.MaxActionPoint;
						changeChar.NextAPTime = 0;
						changeChar.NewApTimeSecond = 0;
						UserData.userInfo.resourcesConsume(ResourcesName.staminaPosition,1);
						ResLabel.labelUpdate();
					}, delegate(int code, string jsonString) {
						if(code == 400) {
							PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("통신 실패"));
						} else if(code == 500){
							PublicPopup.okPopupOpen(JsonParser.jsonStringReader(jsonString)["errMsg"]);
						}
					});
				}else{
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("브로콜리 포션이 부족합니다"));
				}
			},null);
		}else if(CharRoom.isLodgeView){
			// In lodge view, tapping the already selected icon changes nothing.
			if(curCharIcon == this){
				return;
			}else if(curCharIcon != null){
				curCharIcon.transform.Find("Select").gameObject.SetActive(false);
			}
			curCharIcon = this;
			curCharIcon.transform.Find("Select").gameObject.SetActive(true);

			Lodge.My.selectCharIcon (int.Parse(name.Replace("RoomCharIcon",string.Empty)) - 1, false);
		}else{
			// In room view, tapping the selected icon again deselects it, lets its hero run again
			// and resets the camera.
			if(curCharIcon == this){
				curCharIcon.transform.Find("Select").gameObject.SetActive(false);
				if(curCharIcon.TargetChar != null){curCharIcon.TargetChar.SendMessage("reRun");}
				curCharIcon = null;
				if(CharRoom.my != null){CharRoom.my.cameraTraReset();}
			}else{
				if(curCharIcon != null){
					curCharIcon.transform.Find("Select").gameObject.SetActive(false);
					curCharIcon.TargetChar.SendMessage("reRun");
				}
				curCharIcon = this;
				curCharIcon.transform.Find("Select").gameObject.SetActive(true);

				CharRoom.my.cameraTargetView(TargetChar.transform);
				curCharIcon.TargetChar.SendMessage("runStop");
			}			
		}


	}

	void OnDestroy(){
		targetChar = null;
	}
}
