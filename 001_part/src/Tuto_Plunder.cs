using UnityEngine;
using System.Collections;

public class Tuto_Plunder : MonoBehaviour
{
    private GameObject _objMainCollider;
    private GameObject _objPlunderCollider;
    private GameObject _objPlunderCollider1;
    private GameObject _objPlunderCollider2;
    private GameObject _objPlunderCollider3;

    private GameObject _objArrow;

    /// <summary>
    /// Set by SearchEnd; it keeps a later OnEnable from restarting the opening step.
    /// </summary>
    private bool _bSearchEnd = false;
    /// <summary>
    /// True only while a coroutine waits for a tap; Touch or TouchCollider clears it to release the
    /// wait, and taps at other times do nothing.
    /// </summary>
    private bool _bTouchEnable = false;

    void OnEnable()
    {
        // The objects are looked up on every enable because OnDisable drops these references.
        _objMainCollider = GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Tuto_Plunder/MainCollider").gameObject;
        _objPlunderCollider = GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Tuto_Plunder/PlunderCollider").gameObject;
        _objPlunderCollider1 = GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Tuto_Plunder/PlunderCollider_1").gameObject;
        _objPlunderCollider2 = GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Tuto_Plunder/PlunderCollider_2").gameObject;
        _objPlunderCollider3 = GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Tuto_Plunder/PlunderCollider_3").gameObject;

        _objArrow = GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Tuto_Plunder/TutorialGuide").gameObject;

        _objMainCollider.SetActive(false);
        _objPlunderCollider.SetActive(false);
        _objPlunderCollider1.SetActive(false);
        _objPlunderCollider2.SetActive(false);
        _objPlunderCollider3.SetActive(false);

        _objArrow.SetActive(false);

        if (!_bSearchEnd)
        {
            StartCoroutine("Start_TutoPlunder");
        }
    }

    void OnDisable()
    {
        _objMainCollider = null;
        _objPlunderCollider = null;
        _objPlunderCollider1 = null;
        _objPlunderCollider2 = null;
        _objPlunderCollider3 = null;
        _objArrow = null;
    }

    void Touch()
    {
        if (_bTouchEnable == true)
        {
            _bTouchEnable = false;
        }
    }

    void TouchCollider(GameObject go)
    {
        if (_bTouchEnable == true)
        {
            _bTouchEnable = false;
        }
    }

    IEnumerator Start_TutoPlunder()
    {
        _objMainCollider.SetActive(true);

        yield return new WaitForSeconds(1.0f);

        GameObject objTmp = PublicUILabelView.publicLabelView(
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010008",
                LanguageMgr._Instance.getSheetLanguageString("sdialogue"),
            0),
            GameObject.Find("UI Root").transform.FindChild("UI Camera").camera,
            new Vector2(0.5f, 0.73f)
        );

        _bTouchEnable = true;

        // Checks once per frame until a touch clears the flag.
        while (_bTouchEnable)
            yield return null;

        Destroy(objTmp);

        // Passes a callback that turns on the guide for Button_Plunder; TutorialManager decides
        // when the callback runs.
        TutorialManager.My.tutorialUnLock("Button_Plunder", delegate
            {
                TutorialManager.My.tutorialGuideSetActive(true, "Button_Plunder", true);
            });
    }

    IEnumerator FindPlunder()
    {
        // Stopping by name works because the first step was started with its string name; the
        // Button_Plunder guide it may have shown is switched off next.
        StopCoroutine("Start_TutoPlunder");
        TutorialManager.My.tutorialGuideSetActive(false, "Button_Plunder", false);

        _objMainCollider.SetActive(false);
        _objPlunderCollider.SetActive(true);
        _objPlunderCollider1.SetActive(true);
        _objPlunderCollider2.SetActive(true);
        _objPlunderCollider3.SetActive(true);

        GameObject objTmp = PublicUILabelView.publicLabelView(
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010008",
                LanguageMgr._Instance.getSheetLanguageString("sdialogue"),
            1),
            GameObject.Find("UI Root").transform.FindChild("UI Camera").camera,
            new Vector2(0.5f, 0.73f)
        );

        _bTouchEnable = true;

        while (_bTouchEnable)
            yield return null;

        Destroy(objTmp);

        objTmp = PublicUILabelView.publicLabelView(
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010008",
                LanguageMgr._Instance.getSheetLanguageString("sdialogue"),
            2),
            GameObject.Find("UI Root").transform.FindChild("UI Camera").camera,
            new Vector2(0.5f, 0.73f)
        );


        _objArrow.SetActive(true);
        _objArrow.transform.localPosition = new Vector3(0, -320, 0);
        _objArrow.transform.FindChild("round").gameObject.SetActive(false);
        _objArrow.transform.FindChild("Sprite").gameObject.GetComponent<UISprite>().spriteName = "GuideArrowC";


        _bTouchEnable = true;

        while (_bTouchEnable)
            yield return null;

        Destroy(objTmp);

        objTmp = PublicUILabelView.publicLabelView(
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010008",
                LanguageMgr._Instance.getSheetLanguageString("sdialogue"),
            3),
            GameObject.Find("UI Root").transform.FindChild("UI Camera").camera,
            new Vector2(0.5f, 0.73f)
        );

        _bTouchEnable = true;

        while (_bTouchEnable)
            yield return null;

        Destroy(objTmp);

        objTmp = PublicUILabelView.publicLabelView(
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010008",
                LanguageMgr._Instance.getSheetLanguageString("sdialogue"),
            4),
            GameObject.Find("UI Root").transform.FindChild("UI Camera").camera,
            new Vector2(0.5f, 0.73f)
        );

        _objPlunderCollider3.SetActive(false);
        // 드래그 시 인식하지 않도록 막기
        _objPlunderCollider.SetActive(false);

        _objArrow.SetActive(true);
        _objArrow.transform.localPosition = new Vector3(0, -205, 0);
        _objArrow.transform.FindChild("round").gameObject.SetActive(true);
        _objArrow.transform.FindChild("Sprite").gameObject.GetComponent<UISprite>().spriteName = "GuideArrow";


        yield return new WaitForSeconds(2.0f);

        Destroy(objTmp);

        Debug.Log(E_TUTORIAL_STATE.TS_PLUNDER);
        // Posts tutorial index 36000 to the server, then adds the index to the local tutorial list
        // whatever the reply.
        string recv = CLogicClients.Instance.simulate("user/tutorial/update/", REST.HTTPMethod.POST,
        new System.Collections.Generic.Dictionary<string, string>() {
                { "index", "36000" }
                });

        UserData.userInfo.tutorialListInfo.Add("36000");

        yield return new WaitForSeconds(2.0f);

        _objArrow.SetActive(false);

        // Deactivating ends the tutorial, and OnDisable then clears the cached references.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Public entry to the second step; it sets the flag first so that re-enabling this object
    /// skips the opening step.
    /// </summary>
    public void SearchEnd()
    {
        _bSearchEnd = true;
        StartCoroutine("FindPlunder");
    }
}
