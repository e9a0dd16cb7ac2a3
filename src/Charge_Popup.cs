using UnityEngine;

// 충전 팝업: 열 때 보여 줄 탭
public class Charge_Popup : MonoBehaviour
{
    public static ChargePopupTab _tab = ChargePopupTab.diamond;
}
