/*
 * Opens the plunder ranking popup when touched, unless the character room UI is active; the popup
 * is found once in Awake under the GameScene UI root.
 */
using UnityEngine;
using JsonFx.Json;
using REST;

public class HeroStatue : MonoBehaviour
{
    private GameObject _objPopupPlunderRanking;

    private void Awake()
    {
        _objPopupPlunderRanking = GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Popup_PlunderRanking").gameObject;
    }

    private void OnDestroy()
    {
        _objPopupPlunderRanking = null;
    }

    private void OnTouch()
    {
        if(CharRoomUI.My.gameObject.activeSelf)
        {
            return;
        }
        _objPopupPlunderRanking.SetActive(true);
    }
}
