using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class Tuto_Store : MonoBehaviour
{
    /// <summary>
    /// True only while a line waits for a tap.
    /// </summary>
    private bool _bTouchEnable = false;

    void OnEnable()
    {
        StartCoroutine("Start_TutoStore");
    }

    void OnTouch()
    {
        // Clears the flag only while a line is waiting, so taps during the timed unlock steps are
        // ignored.
        if (_bTouchEnable == true)
        {
            _bTouchEnable = false;
        }
    }

    IEnumerator Start_TutoStore()
    {
        yield return new WaitForSeconds(1.0f);

        // Each line is fetched by entry 88010007, the current language's sdialogue sheet name and
        // a line number.
        GameObject objTmp = PublicUILabelView.publicLabelView(
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010007",
                LanguageMgr._Instance.getSheetLanguageString("sdialogue"),
            0),
            GameObject.Find("UI Root").transform.FindChild("UI Camera").camera,
            new Vector2(0.5f, 0.73f)
        );

        _bTouchEnable = true;

        // Checks once per frame until OnTouch clears the flag.
        while (_bTouchEnable)
            yield return null;

        Destroy(objTmp);


        // The five buttons are unlocked in order with one-second pauses and empty callbacks.
        TutorialManager.My.tutorialUnLock("Button_Mail", delegate
            {
            });

        yield return new WaitForSeconds(1.0f);

        TutorialManager.My.tutorialUnLock("Button_Record", delegate
            {
            });

        yield return new WaitForSeconds(1.0f);

        TutorialManager.My.tutorialUnLock("Button_Charge", delegate
            {
                
            });

        yield return new WaitForSeconds(1.0f);

        TutorialManager.My.tutorialUnLock("ButtonD", delegate
            {
               
            });

        yield return new WaitForSeconds(1.0f);

        TutorialManager.My.tutorialUnLock("ButtonC", delegate
            {

            });


        yield return new WaitForSeconds(2.0f);

        objTmp = PublicUILabelView.publicLabelView(
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010007",
                LanguageMgr._Instance.getSheetLanguageString("sdialogue"),
            1),
            GameObject.Find("UI Root").transform.FindChild("UI Camera").camera,
            new Vector2(0.5f, 0.73f)
        );

        TutorialManager.My.tutorialGuideSetActive(true, "Button_Charge");

        _bTouchEnable = true;

        while (_bTouchEnable)
            yield return null;

        Destroy(objTmp);

        TutorialManager.My.tutorialGuideSetActive(false, "Button_Charge");


        objTmp = PublicUILabelView.publicLabelView(
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010007",
                LanguageMgr._Instance.getSheetLanguageString("sdialogue"),
            2),
            GameObject.Find("UI Root").transform.FindChild("UI Camera").camera,
            new Vector2(0.5f, 0.73f)
        );

        TutorialManager.My.tutorialGuideSetActive(true, "ButtonD");

        _bTouchEnable = true;

        while (_bTouchEnable)
            yield return null;

        Destroy(objTmp);

        TutorialManager.My.tutorialGuideSetActive(false, "ButtonD");


        objTmp = PublicUILabelView.publicLabelView(
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010007",
                LanguageMgr._Instance.getSheetLanguageString("sdialogue"),
            3),
            GameObject.Find("UI Root").transform.FindChild("UI Camera").camera,
            new Vector2(0.5f, 0.73f)
        );

        TutorialManager.My.tutorialGuideSetActive(true, "ButtonC");

        _bTouchEnable = true;

        while (_bTouchEnable)
            yield return null;

        Destroy(objTmp);

        TutorialManager.My.tutorialGuideSetActive(false, "ButtonC");



        objTmp = PublicUILabelView.publicLabelView(
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010007",
                LanguageMgr._Instance.getSheetLanguageString("sdialogue"),
            4),
            GameObject.Find("UI Root").transform.FindChild("UI Camera").camera,
            new Vector2(0.5f, 0.73f)
        );

        TutorialManager.My.tutorialGuideSetActive(true, "Button_Charge");

        _bTouchEnable = true;

        while (_bTouchEnable)
            yield return null;

        TutorialManager.My.tutorialGuideSetActive(false, "Button_Charge");

        Destroy(objTmp);

        objTmp = PublicUILabelView.publicLabelView(
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010007",
                LanguageMgr._Instance.getSheetLanguageString("sdialogue"),
            5),
            GameObject.Find("UI Root").transform.FindChild("UI Camera").camera,
            new Vector2(0.5f, 0.73f)
        );

        _bTouchEnable = true;

        while (_bTouchEnable)
            yield return null;

        Destroy(objTmp);

        objTmp = PublicUILabelView.publicLabelView(
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010007",
                LanguageMgr._Instance.getSheetLanguageString("sdialogue"),
            6),
            GameObject.Find("UI Root").transform.FindChild("UI Camera").camera,
            new Vector2(0.5f, 0.73f)
        );

        _bTouchEnable = true;

        while (_bTouchEnable)
            yield return null;

        Destroy(objTmp);

        // The lock icons are hidden before the server call and hidden again on success.
        TutorialManager.My.tutorialLockIconSetActive(false, "Button_Charge");
        TutorialManager.My.tutorialLockIconSetActive(false, "ButtonD");
        TutorialManager.My.tutorialLockIconSetActive(false, "ButtonC");
        // No yield follows this line, so the rest of the coroutine runs in this same frame even
        // though the object is deactivated.
        gameObject.SetActive(false);

        // Posts tutorial index 33000; a reply string of "1" is taken as success.
        string recv = CLogicClients.Instance.simulate("user/tutorial/update/", REST.HTTPMethod.POST,
               new System.Collections.Generic.Dictionary<string, string>() {
                { "index", "33000" }
                });

        if (recv.Equals("1"))
        {
            UserData.userInfo.tutorialListInfo.Add("33000");

            TutorialManager.My.tutorialLockIconSetActive(false, "Button_Charge");
            TutorialManager.My.tutorialLockIconSetActive(false, "ButtonD");
            TutorialManager.My.tutorialLockIconSetActive(false, "ButtonC");
        }
    }
}
