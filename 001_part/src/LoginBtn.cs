/*
 * Handles the login screen buttons. Login and join clicks are forwarded as Login and Join messages
 * to LoginScene, and CheckJoin and onClickCancle swap the A_Login and B_Creat_Account panels. The
 * Google and Facebook handlers hide C_Login while Login_Mgr signs in with LoginSuccess and
 * LoginFailed as callbacks.
 */
using UnityEngine;

// LoginScene에서 사용되는 스크립트 ( UI 버튼 관리 )
public class LoginBtn : MonoBehaviour
{
	/// <summary>
	/// Cached UI Root/Login node; every panel toggle searches from it.
	/// </summary>
	GameObject _objStandard;
	void Awake()
	{		
		_objStandard = GameObject.Find("LoginScene").transform.FindChild("UI Root/Login").gameObject;		
	}

	void OnDestroy()
	{
		_objStandard = null;		
	}

	public void onClickLoginBtn(GameObject go)
	{
		GameObject.Find("LoginScene").SendMessage("Login");
	}
	public void onClickJoinBtn(GameObject go)
	{
		GameObject.Find("LoginScene").SendMessage("Join");
	}

	public void CheckJoin(GameObject go)
	{
		_objStandard.transform.FindChild("A_Login").gameObject.SetActive(false);
		_objStandard.transform.FindChild("B_Creat_Account").gameObject.SetActive(true);
	}

	public void onClickCancle(GameObject go)
	{
		_objStandard.transform.FindChild("A_Login").gameObject.SetActive(true);
		_objStandard.transform.FindChild("B_Creat_Account").gameObject.SetActive(false);
	}

	void Google_Login()
	{
		_objStandard.transform.FindChild("C_Login").gameObject.SetActive(false);
		Login_Mgr._Instance.GooglePlayGamesLogin(LoginSuccess, LoginFailed, true);
	}

	void Facebook_Login()
	{
		_objStandard.transform.FindChild("C_Login").gameObject.SetActive(false);
		Login_Mgr._Instance.FacebookInit(LoginSuccess, LoginFailed, true);
	}

	void LoginSuccess()
	{
		// Copies the session from Login_Mgr into UserData, stamps expires_inTime with local ticks
		// and saves before the GameScene loading UI appears.
		UserData.LoginDateInit(Login_Mgr._Instance.Key, Login_Mgr._Instance.UserID, Login_Mgr._Instance.LoginType, Login_Mgr._Instance.AccessToken);
		UserData.userInfo.expires_inTime = System.DateTime.Now.Ticks;
		UserData.LoginDataSave();

		GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(true);

		Android_Native_Mgr.RegstrationId(true);
	}

	void LoginFailed()
	{
		// Failure only restores the C_Login panel so its buttons can be used again.
		_objStandard.transform.FindChild("C_Login").gameObject.SetActive(true);
	}
}
