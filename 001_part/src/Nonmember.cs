/*
 * Creates and signs in a trial account without user input. An id is derived from the current time
 * and a random 12-character password is generated; both are registered, then used to authenticate,
 * and the token and its expiry are saved through UserData. It disables the sign-in fields under
 * the LoginScene object and shows GameScene's loading overlay. Awake picks a storage URL from the
 * configured host and then deactivates this object through CheckVersion.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using REST;
using JsonFx.Json;

public class Nonmember : MonoBehaviour
{
    private bool _bJoinIng = false;
    private bool _bLoginIng = false;
    private bool _bNonmemberIng = false;

    private string _strUrl = string.Empty;
    private string _strId = string.Empty;
    private string _strPw = string.Empty;

    private void Awake()
    {
        // Any host not listed falls through to the default URL.
        switch (Settings.Instance.Host)
        {
            case "https://game-service.example:8443/":
                _strUrl = "http://storage-a.example/";
                break;
            case "https://help.game-service.example:8443/":
                _strUrl = "http://storage-b.example/";
                break;
            case "https://203.0.113.10:8443/":
            default:
                _strUrl = "https://api-storage.cloud.toast.com/v1/AUTH_<account-id>/%EB%8D%B0%EC%9D%B4%ED%84%B0%20%EB%8B%A4%EC%9A%B4%EB%A1%9C%EB%93%9C/";
                break;
        }

        CheckVersion();
    }

    private void OnTouch()
    {
    }
    
    private void CheckVersion()
    {
        // Runs at the end of Awake, so the object becomes inactive immediately after the URL is
        // chosen.
        gameObject.SetActive(false);
    }

    /* 체험판 진행 계정 가입
     * */
    private void NonmemberJoin()
    {
        DateTime dateTime = DateTime.Now.ToLocalTime();

        //1970-01-01T00:00:00 부터 length
        double timeDiff = (dateTime - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalMilliseconds;
        // Keeps the last eight decimal digits of the millisecond count. Example: 1,700,000,123,456
        // ms gives 123456, so the id can have fewer than eight digits.
        int makeRand = (int)(timeDiff % 100000000);
        _strId = makeRand.ToString();
        _strPw = MakeRandomPassword(12);

        SI_Mgr.SystemLog("-=-=- Rand ID, PW created");

        Network_Join();
    }

    private static string MakeRandomPassword(int nLength)
    {
        const string strChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789-_";
        byte[] arrBytes = new byte[nLength];
        new RNGCryptoServiceProvider().GetBytes(arrBytes);
        char[] arrResult = new char[nLength];
        for (int i = 0; i < nLength; ++i)
        {
            // The alphabet has exactly 64 symbols and 256 is a multiple of 64, so masking with 63
            // maps each byte to an index 0–63 with equal probability. Example: byte 200 gives 200
            // & 63 = 8, which is 'I'.
            arrResult[i] = strChars[arrBytes[i] & 63];
        }
        return new string(arrResult);
    }

    private void Network_Join()
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("id", _strId);
        param.Add("password", _strPw);
        string strResponse = CLogicClients.Instance.simulate("/member/reg", HTTPMethod.HTTPMethod_POST, param);
        // After registration the LoginScene sign-in fields are disabled so they cannot be edited
        // during the automatic login.
        GameObject.Find("LoginScene").transform.FindChild("UI Root/Login/A_Login/LoginLabel/IDInput").GetComponent<UIInput>().enabled = false;
        GameObject.Find("LoginScene").transform.FindChild("UI Root/Login/A_Login/LoginLabel/PWInput").GetComponent<UIInput>().enabled = false;

        GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(true);
        Network_Auth();
    }

    private void Network_Auth()
    {
        Network_Login();
    }

    private void Network_Login()
    {
        string strTemp = CLogicClients.Instance.auth();
        Debug.Log("Network_Login");


        string strToken = string.Empty;
        string strID = string.Empty;
        string strPW = string.Empty;
        Dictionary<string, object> dicData = new Dictionary<string, object>();
        dicData = JsonParser.jsonReader(strTemp);
        strToken = strTemp;
        strID = "dummy";
        strPW = "dummy";
        // As in LoginScene, the raw response text fills both token arguments alongside the
        // generated id.
        UserData.LoginDateInit(strToken, _strId, strPW, strToken);
        // expires_in from the auth JSON is read as seconds from now. Example: "3600" stores the
        // ticks for one hour ahead. A missing key throws KeyNotFoundException, and a non-integer
        // value makes int.Parse throw FormatException.
        UserData.userInfo.expires_inTime = DateTime.Now.AddSeconds(int.Parse(dicData["expires_in"].ToString()))
            .Ticks;
        UserData.LoginDataSave();

        GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(true);

        /* 푸쉬 - 안드로이드 의 경우에만 */
        Android_Native_Mgr.RegstrationId(true);
    }
}
