/*
 * Attendance popup with four tabs (King, Lord, Knight, Farmer), of which only the selected tab's
 * on-state object is shown. OnEnable and OnTapTouch set _eAttendState, and ChkState then swaps the
 * visible object.
 */
using UnityEngine;

public class PopupAttend : MonoBehaviour {

	private eATTEND_STANDING 	_eAttendState;
	/// <summary>
	/// AS_END means no tab has been shown yet, so on first use ChkState has nothing to hide.
	/// </summary>
	private eATTEND_STANDING _ePreAttendState = eATTEND_STANDING.AS_END;
	private GameObject[] 		_objarrBtnOn;

	private void Awake() {
		_objarrBtnOn = new GameObject[4];
		_objarrBtnOn[0] = transform.FindChild("1_King").gameObject;
		_objarrBtnOn[1] = transform.FindChild("2_Lord").gameObject;
		_objarrBtnOn[2] = transform.FindChild("3_Knight").gameObject;
		_objarrBtnOn[3] = transform.FindChild("4_Farmer").gameObject;
	}

	private void OnEnable() {
		// Reopening always starts on King, and because _ePreAttendState survives closing, the tab
		// left open last is hidden.
		_eAttendState = eATTEND_STANDING.AS_KING;
		ChkState();
	}


	void CloseTouch() {
		gameObject.SetActive(false);	
	}

	void GradeTouch() {
	}

	void OnTapTouch(GameObject obj) {
		switch(obj.name) {
			case "KingOff":
				_eAttendState = eATTEND_STANDING.AS_KING;
				break;
			case "Lord_Off":
				_eAttendState = eATTEND_STANDING.AS_LORD;
				break;
			case "Knight_Off":
				_eAttendState = eATTEND_STANDING.AS_KNIGHT;
				break;
			case "Famer_Off":
				_eAttendState = eATTEND_STANDING.AS_FAMER;
				break;
		}
		ChkState();
	}

	void ChkState() {
		// The enum's integer value indexes _objarrBtnOn, so its order must match the children
		// cached in Awake.
		if(_ePreAttendState != _eAttendState) {
			if(_ePreAttendState != eATTEND_STANDING.AS_END) {
				_objarrBtnOn[(int)_ePreAttendState].SetActive(false);
			}
			_objarrBtnOn[(int)_eAttendState].SetActive(true);

			switch(_eAttendState) {
			case eATTEND_STANDING.AS_KING:
				break;
			case eATTEND_STANDING.AS_LORD:
				break;
			case eATTEND_STANDING.AS_KNIGHT:
				break;
			case eATTEND_STANDING.AS_FAMER:
				break;
			}
			_ePreAttendState = _eAttendState;
		}
	}
}
