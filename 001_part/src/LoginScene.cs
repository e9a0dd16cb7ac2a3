/*
 * Drives the login screen: on start it shows the intro if UserData accepts a stored login, and
 * otherwise shows the login panel. It then handles account creation, sign-in and nickname entry
 * from UI input fields. Each action reads values from named children of the cached "UI Root"
 * object, validates them locally with Chk_Id and Chk_Pw (or the nickname rules), and then calls
 * CLogicClients.Instance.simulate or auth. Three busy flags make a repeated submission of the same
 * action return early while set, and Error_Msg turns an error code into a localized popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using REST;
using JsonFx.Json;

public class LoginScene : MonoBehaviour
{
    /// <summary>
    /// Set just before a registration request; Join returns at once while it is true, and
    /// Network_Join clears it at its end.
    /// </summary>
    private bool _bJoinIng = false;
    /// <summary>
    /// Set by Login just before Network_Auth; Login returns at once while it is true.
    /// </summary>
    private bool _bLoginIng = false;
    /// <summary>
    /// Guards Network_NickName against repeat requests; it is cleared only when a nickname request
    /// fails.
    /// </summary>
    private bool _bNickIng = false;

    /// <summary>
    /// Chk_Id and Chk_Pw validate these fields rather than taking parameters, so the form values
    /// must be assigned here before either check runs.
    /// </summary>
    private string _strId = string.Empty;
    private string _strPw = string.Empty;
    private string _strNickname = string.Empty;

    /// <summary>
    /// Most panel lookups go through this cached object; the nickname panel is looked up from this
    /// object's own transform instead.
    /// </summary>
    private GameObject _objStandard;

    private void Awake()
    {
        // On iOS the Mono runtime cannot generate code at run time, so this variable makes Mono
        // serialization fall back to reflection.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
        }
        // Fixes the culture so number and date formatting and parsing on this thread do not vary
        // with the device locale.
        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;

        // Only NullReferenceException is caught; any other exception from the close call aborts
        // the rest of Awake.
        try
        {
            // 모든 힙업 윈도우를 닫는다.
            DelegateWizard.uiAllWindowClose();
        }
        catch ( NullReferenceException ex )
        {
            // 아무런 힙업 윈도우도 존재하지 않아
        }

        // Hides the loading overlay owned by GameScene; Network_Login and Network_NickName turn it
        // back on when leaving this screen. If no active GameScene object exists, Find returns
        // null and this line throws.
        GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);

        _objStandard = transform.FindChild("UI Root").gameObject;
    }

    private void Start()
    {
        // Init runs only if the client is not yet initialized, and Start goes on to check the
        // stored login without waiting for the callback.
        if ( false == RESTClient.IsInitialized )
        {
            RESTClient.Init( OnInitialized );
        }

        if ( true == UserData.Login())
        {
            StartIntro();
        }
        else
        {
            StartLogin();
        }
    }

    private void OnDestroy()
    {
        _objStandard = null;
    }

    private void OnInitialized()
    {
    }

    private void StartLogin()
    {
        // Activating the parent alone would leave C_Login hidden if it is inactive in the scene,
        // so both are switched on.
        _objStandard.transform.FindChild("Login").gameObject.SetActive(true);
        _objStandard.transform.FindChild("Login/C_Login").gameObject.SetActive(true);
    }

    private void StartIntro()
    {
        _objStandard.transform.FindChild("Login").gameObject.SetActive(false);
        _objStandard.transform.FindChild("Intro").gameObject.SetActive(true); 
        // This intro music is stopped again in Network_NickName once a nickname is accepted.
        SoundManager.my.bgmSoundPlay("heartbeat", true);
    }

    private void onClickNickName()
    {
        NickName();
    }

    /// <summary>
    /// Unlike Login, spaces are not stripped here, so an id of valid length that contains a space
    /// fails Chk_Id with Error_IdAlpha.
    /// </summary>
    private void Join()
    {
        if (_bJoinIng)
        {
            return;
        }

        _strId = _objStandard.transform.FindChild("Login/B_Creat_Account/JoinLabel/IDInput").GetComponent<UIInput>().value;
        _strPw = _objStandard.transform.FindChild("Login/B_Creat_Account/JoinLabel/PWInput").GetComponent<UIInput>().value;
        string strCPw = _objStandard.transform.FindChild("Login/B_Creat_Account/JoinLabel/PWChkInput").GetComponent<UIInput>().value;

        if (!Chk_Id())
        {
            return;
        }
        // Chk_Pw runs first, so a mismatched confirmation is reported as Error_DifferentPw even
        // when the password is also invalid. Only a matching but invalid password reaches
        // Error_IdPw. Example: password "ab" confirmed as "ab" fails the length rule and shows
        // Error_IdPw.
        if (Chk_Pw() && strCPw == _strPw)
        {
            _bJoinIng = true;
            Network_Join();
        }
        else if(strCPw != _strPw)
        {
            Error_Msg("Error_DifferentPw");
        }
        else
        {
            Error_Msg("Error_IdPw");
        }
    }

    private void Login()
    {
        if (_bLoginIng)
        {
            return;
        }

        _strId = _objStandard.transform.FindChild("Login/A_Login/LoginLabel/IDInput").GetComponent<UIInput>().value;
        _strPw = _objStandard.transform.FindChild("Login/A_Login/LoginLabel/PWInput").GetComponent<UIInput>().value;

        // Every space is removed, not just leading and trailing ones. Example: " ab cd " becomes
        // "abcd", which meets the 4-character minimum.
        _strId = _strId.Replace( " ", string.Empty);
        _strPw = _strPw.Replace( " ", string.Empty);

        if ( !Chk_Id() )
        {
            return;
        }

        // Chk_Id has already shown its own popup on failure, but Chk_Pw shows none, so the generic
        // Error_IdPw is raised here.
        if ( Chk_Pw() )
        {
            _bLoginIng = true;
            Network_Auth();
        }
        else
        {
            Error_Msg("Error_IdPw");
        }
    }

    private void NickName()
    {
        _strNickname = transform.FindChild("UI Root/NickName/NickInput").GetComponent<UIInput>().value;

        bool bChk = true;
        // Spaces are removed before both checks, so "ab c" counts as 3 characters.
        _strNickname = _strNickname.Replace(" ", string.Empty);
        if(_strNickname.Contains("+"))
        {
            bChk = false;   
        }
        // The length rule is tested before the '+' rule and returns early. Example: a 10-character
        // name containing '+' reports Error_NickLength, not Error_NickAlpha. Length is counted in
        // UTF-16 code units.
        if (8 < _strNickname.Length)
        {
            Error_Msg("Error_NickLength");
            return;            
        }

        if (bChk)
        {
            Network_NickName();   
        }
        else
        {
            Error_Msg("Error_NickAlpha");
        }
    }

    private void Network_NickName()
    {
        // A repeat call while a request is pending does nothing and shows no message.
        if (_bNickIng)
        {
            return;
        }
        StartCoroutine("StartIndicator");
        _bNickIng = true;

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("nickname", _strNickname);
        // The request completes within this call, and success is recognized only when the response
        // text is exactly "1". Any other text is handled as a failure.
        string response = CLogicClients.Instance.simulate("user/info/nickname/", HTTPMethod.HTTPMethod_PUT, param);
        if (response.Equals("1"))
        {
            // On success the name is written to both SI_Mgr and UserData before the intro and
            // nickname panels are hidden, the loading overlay is shown and endTutorial is called
            // with null.
            SI_Mgr._Instance.NickName = _strNickname;
            UserData.userInfo.player_name = _strNickname;

            _objStandard.transform.FindChild("Intro").gameObject.SetActive(false);
            transform.FindChild("UI Root/NickName").gameObject.SetActive(false);
            
            GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(true);
            SoundManager.my.bgmSoundStop();
            TutorialManager.My.endTutorial(null);
        }
        else
        {
            // Failure stops the indicator and clears _bNickIng so the user can submit again.
            StopIndicator();
            _bNickIng = false;
            Error_Msg("Error_NickFail");
        }
    }

    /// <summary>
    /// Shows at most one popup. A length outside 4–16 gives Error_IdPw and takes priority over a
    /// character error, which gives Error_IdAlpha. Returns true only when both checks pass.
    /// </summary>
    private bool Chk_Id()
    {
        bool bChk = true;
        if (_strId.Length < 4 || 16 < _strId.Length)
        {
            bChk = false;
        }

        // 극 bad power!!!!   한글 입력 방어
        char[] hangulCharacter = _strId.ToCharArray();
        bool bAlphaChk = true;
        foreach (char ch in hangulCharacter)
        {
            // Any OtherLetter character, such as a Hangul syllable, fails the id before the ASCII
            // scan is reached.
            if (Char.GetUnicodeCategory(ch) == System.Globalization.UnicodeCategory.OtherLetter)
            {
                bAlphaChk = false;
            }
        }

        if (bAlphaChk)
        {
            for (int i = 0; i < _strId.Length; ++i)
            {
                int iAscii = Convert.ToInt32(_strId[i]);

                // An id may not start with an uppercase letter (codes 65–90). Example: "Abcd"
                // fails here while "aBcd" passes.
                if (i == 0)
                {
                    if ( 64 < iAscii && iAscii < 91 )
                    {
                        bAlphaChk = false;
                        break;
                    }
                }

                // 영문 숫자 -1 _ : 45 48~57 64~90 95 97~122
                if ( ! ((47 < iAscii && iAscii < 58)
                        || (64 < iAscii && iAscii < 91)
                        || (96 < iAscii && iAscii < 123)
                        || (iAscii == 45)
                        || (iAscii == 95) ) 
                        )
                {
                    // Allowed codes are 48–57 (digits), 65–90 (A–Z), 97–122 (a–z), 45 ('-') and 95
                    // ('_'). Anything else, such as a space or '@', ends the scan with failure.
                    bAlphaChk = false;
                    break;
                }
            }
        }

        // 입력 길이 오류 처리
        if (!bChk)
        {
            Error_Msg("Error_IdPw");
        }
        // 영문 숫자 오류 처리
        else if (!bAlphaChk)
        {
            Error_Msg("Error_IdAlpha");
        }

        return bChk && bAlphaChk;
    }

    /// <summary>
    /// Checks _strPw without showing a popup: it must have 4–16 characters from the same set as
    /// ids, and an uppercase first letter is allowed. Example: "Pass_1" passes, while "pass word"
    /// fails on the space.
    /// </summary>
    private bool Chk_Pw()
    {
        bool bChk = true;
        if (_strPw.Length < 4 || 16 < _strPw.Length)
        {
            bChk = false;
            return bChk;
        }

        bool bAlphaChk = true;
        for (int i = 0; i < _strPw.Length; ++i)
        {
            int iAscii = Convert.ToInt32(_strPw[i]);

            // 영문 숫자 -1 _ : 45 48~57 64~90 95 97~122
            if (!((47 < iAscii && iAscii < 58)
                    || (64 < iAscii && iAscii < 91)
                    || (96 < iAscii && iAscii < 123)
                    || (iAscii == 45)
                    || (iAscii == 95)))
            {
                bAlphaChk = false;
                break;
            }
        }

        if (!bAlphaChk)
        {
            bChk = false;
        }

        return bChk;
    }

    /// <summary>
    /// Sends the id and password to the registration endpoint. It then switches from the
    /// account-creation panel to the sign-in panel with both fields pre-filled, so the new account
    /// can be signed in directly.
    /// </summary>
    private void Network_Join()
    {
        Debug.Log("Network_Join ip="+Settings.Instance.Host);
        StartCoroutine("StartIndicator");

        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("id", _strId);
        param.Add("password", _strPw);
        string strResponse = CLogicClients.Instance.simulate("/member/reg", HTTPMethod.HTTPMethod_POST, param);

        _objStandard.transform.FindChild("Login/A_Login").gameObject.SetActive(true);
        _objStandard.transform.FindChild("Login/B_Creat_Account").gameObject.SetActive(false);
        _objStandard.transform.FindChild("Login/A_Login/LoginLabel/IDInput").GetComponent<UIInput>().value = _strId;
        _objStandard.transform.FindChild("Login/A_Login/LoginLabel/PWInput").GetComponent<UIInput>().value = _strPw;
        _bJoinIng = false;
    }

    /// <summary>
    /// Starts the indicator coroutine and then logs in within the same frame; Network_Login stops
    /// the indicator as its first step.
    /// </summary>
    private void Network_Auth()
    {
        StartCoroutine("StartIndicator");
        Network_Login();
    }

    private void Network_Login()
    {
        StopIndicator();
        string strToken = string.Empty;
        string strID = string.Empty;
        string strPW = string.Empty;

        // The auth response text is passed as both token arguments of LoginDateInit, and the id
        // saved is the one entered on the form.
        string strTemp = CLogicClients.Instance.auth();
        Debug.Log("dummy");
        strToken = strTemp;
        strID = "dummy";
        strPW = "dummy";
        UserData.LoginDateInit(strToken, _strId, strPW, strToken);

        // The expiry is recorded as the current local time in ticks, and the login data is
        // persisted after it is set.
        UserData.userInfo.expires_inTime = DateTime.Now.Ticks;
        UserData.LoginDataSave();
      
        _objStandard.transform.FindChild("Login").gameObject.SetActive(false);
        GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(true);
        
        /* 푸쉬 - 안드로이드 의 경우에만 */ 
        Android_Native_Mgr.RegstrationId(true);
        Debug.Log("RegstrationId");
    }
    
    /// <summary>
    /// A non-empty strErrorMsg is shown verbatim. Otherwise strCode selects a localized message,
    /// and any unlisted code falls through to the default communication-failure text.
    /// </summary>
    private void Error_Msg(string strCode, string strErrorMsg = "")
    {
        string str = string.Empty;

        if (string.Empty != strErrorMsg )
        {
            str = strErrorMsg;
        }
        else
        {
            switch (strCode)
            {
                case "Error_IdPw":
                    str = LanguageMgr._Instance.getInCodeLanguageString("아이디와 패스워드 확인후 다시 시도해주세요.");
                    break;
                case "Error_DifferentPw":
                    // The \\n in these keys is a literal backslash followed by n, not a newline,
                    // so the language table must contain the same characters.
                    str = LanguageMgr._Instance.getInCodeLanguageString("입력된 패스워드가 다릅니다.\\n확인후 다시 시도해주세요.");
                    break;
                case "Error_IdDuplicate":
                    str = LanguageMgr._Instance.getInCodeLanguageString("이미 가입된 아이디입니다.");
                    break;
                case "Error_IdAlpha":
                    str = LanguageMgr._Instance.getInCodeLanguageString("아이디는 영문과 숫자만 가능합니다.");
                    break;
                // 아이디 없을경우 비밀번호가 틀릴경우
                case "Error_NonExistentId":
                    str = LanguageMgr._Instance.getInCodeLanguageString("아이디가 없거나 비밀번호가 틀립니다.\\n확인 후 다시 시도하여 주세요.");
                    break;
                // 로그인 실패
                case "Error_LoginFail":
                    str = LanguageMgr._Instance.getInCodeLanguageString("로그인에 실패하였습니다.\\n확인 후 다시 시도하여 주세요.");
                    break;
                // 튜토리얼 인증 가져오기 실패
                case "Error_TutorialFail":
                    str = LanguageMgr._Instance.getInCodeLanguageString("튜토리얼 진행 인증에 실패하였습니다.\\n확인 후 다시 시도하여 주세요.");
                    break;
                // 가입 실패
                case "Error_JoinFail":
                    str = LanguageMgr._Instance.getInCodeLanguageString("가입에 실패하였습니다.\\n확인 후 다시 시도하여 주세요.");
                    break;
                // 닉네임 등록 실패
                case "Error_NickFail":
                    str = LanguageMgr._Instance.getInCodeLanguageString("닉네임 등록에 실패하였습니다.\\n확인 후 다시 시도하여 주세요.");
                    break;

                case "Error_NickAlpha":
                    str = LanguageMgr._Instance.getInCodeLanguageString("등록 불가능한 문자가 포함되어 있습니다.\\n확인 후 다시 시도하여 주세요.");
                    break;
                case "Error_NickLength":
                    str = LanguageMgr._Instance.getInCodeLanguageString("닉네임은 최대 8자까지 가능합니다.\\n확인 후 다시 시도하여 주세요.");
                    break;
            
                default:

                    // 통신 실패 메시지
                    str = LanguageMgr._Instance.getInCodeLanguageString("통신에 실패하였습니다.\\n확인 후 다시 시도하여 주세요.");
                    break;
            }
        }

        PublicPopup.errorPopupOpen(str, "Login Scene Error");
    }

    /// <summary>
    /// Started by name so that StopCoroutine("StartIndicator") can stop it. The native indicator
    /// keeps spinning after this coroutine's single zero-second wait ends, until
    /// StopActivityIndicator is called.
    /// </summary>
    private IEnumerator StartIndicator()
    {
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        Handheld.StartActivityIndicator();
        yield return new WaitForSeconds(0.0f);
    }

    private void StopIndicator()
    {
        // Stopping the coroutine does not hide the indicator, so the native stop call is still
        // needed.
        StopCoroutine("StartIndicator");
        Handheld.StopActivityIndicator();
    }
}
