/*
 * Tracks two terms-agreement checkboxes on the Provision panel, flipping their ON/OFF sprites and
 * opening the terms page. Once both are checked it hides the panel and ends the tutorial step.
 */
using UnityEngine;

public class Provision : MonoBehaviour
{
    private GameObject _objStandard;

    /// <summary>
    /// Both flags start true, so the ChkProvision call in Awake already finds both set.
    /// </summary>
    private bool _bChkA = true;
    private bool _bChkB = true;

    private void Awake()
    {
        _objStandard = GameObject.Find("Question Scene").transform.FindChild("UI Root/Provision").gameObject;
        ChkProvision();
    }

    private void OnDestroy()
    {
        _objStandard = null;
    }

    private void OnChkProvisionA()
    {
        _bChkA = !_bChkA;
        _objStandard.transform.FindChild("CheckA/Check_ON").gameObject.SetActive(_bChkA);
        _objStandard.transform.FindChild("CheckA/Check_OFF").gameObject.SetActive(!_bChkA);
        ChkProvision();
    }

    private void OnChkProvisionB()
    {
        _bChkB = !_bChkB;
        _objStandard.transform.FindChild("CheckB/Check_ON").gameObject.SetActive(_bChkB);
        _objStandard.transform.FindChild("CheckB/Check_OFF").gameObject.SetActive(!_bChkB);
        ChkProvision();
    }

    private void OnViewProvisionA()
    {
        Application.OpenURL("http://203.0.113.28:8088/AWSSNS/terms.html");
    }

    private void OnViewProvisionB()
    {
        Application.OpenURL("http://203.0.113.28:8088/AWSSNS/terms.html");
    }

    private void ChkProvision()
    {
        Debug.Log("ChkProvision _bChkA" + _bChkA + " _bChkB=" + _bChkB);
         // Both flags must be true; unchecking one only changes the sprites and leaves the panel
         // open.
         if(_bChkA && _bChkB)
         {
             _objStandard.SetActive(false);
             TutorialManager.My.endTutorial(null);
         }
    }

}
