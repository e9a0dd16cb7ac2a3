/*
 * Closes all open UI windows through DelegateWizard when it starts, ignoring any exception from
 * that call, then waits 1.5 seconds and activates the SlavelyUI object under GameScene's UI root.
 */
using UnityEngine;
using System.Collections;

public class SK_Bar : MonoBehaviour
{

    void Start()
    {
        try
        {
            DelegateWizard.uiAllWindowClose();
        }
        catch (System.Exception)
        {

        }
        StartCoroutine("StartEnd");
    }

    IEnumerator StartEnd()
    {
        yield return new WaitForSeconds(1.5f);
        GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/SlavelyUI").gameObject.SetActive(true);
    }
}
