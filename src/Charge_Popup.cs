/*
 * Handles touches on the popup's product buttons, whose GameObject names are their product
 * numbers. Numbers 5 and up go to a direct trade request; lower numbers start a store purchase
 * whose result is passed to RequestCharge.
 */
using System;
using System.Collections.Generic;
using Toast.IAP;
using UnityEngine;

// 충전 팝업: 다이아 상품(1~4)은 스토어에서 결제한 뒤 서버(user/shop/goods/charge/)의 확인을 받고, 골드(5~8)·명예(9~12)는 다이아로 바꾼다.
public class Charge_Popup : MonoBehaviour
{
    public static ChargePopupTab _tab = ChargePopupTab.diamond;

    void OnTouch(GameObject go)
    {
        // int.Parse throws if a button's name is not a number.
        int nIndex = int.Parse(go.name);
        if (nIndex >= 5)
        {
            CyvotorRequests.RequestTrade(nIndex);
            ResLabel.labelUpdate();
            return;
        }
        InAppPurchase.RequestPurchase(nIndex.ToString(), json => CyvotorRequests.RequestCharge(nIndex, json, (Dictionary<string, object> result) =>
        {
            UserData.userInfo.resourcesSet(ResourcesName.diamond, Convert.ToInt32(result["diamond"]));
            ResLabel.labelUpdate();
            PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("구매에 성공하였습니다."));
        }, (int code, string text) => PublicPopup.okPopupOpen(JsonParser.jsonReader(text)["errMsg"].ToString())));
    }

    void CloseTouch()
    {
        gameObject.SetActive(false);
    }
}
