/*---------------------------------------------------------------------------------------
 * 장비 관련
 *---------------------------------------------------------------------------------------*/
using UnityEngine;

public class BrisaDex : MonoBehaviour
{
    /// <summary>
    /// Cache for My; stays null until the first access finds the component.
    /// </summary>
    static BrisaDex my = null;
    public static BrisaDex My
    {
        get
        {
            // The lookup by path GameScene, then UI Root/BrisaDex, runs only while the cache is
            // null, so later calls skip the scene search. A destroyed component compares equal to
            // null in Unity, which triggers a fresh search.
            if (my == null)
            {
                my = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex").gameObject.GetComponent<BrisaDex>();
            }
            return my;
        }
    }

    /*---------------------------------------------------------------------------------------
     *  Forge 진화 관련
     *---------------------------------------------------------------------------------------*/
    public static void SetActiveAllChild(Transform parent, bool bActive)
    {
        // Only direct children change; deeper objects keep their own active flag but are hidden
        // along with an inactive parent.
        int nCount = parent.childCount;
        for (int i = 0; i < nCount; ++i)
        {
            parent.GetChild(i).gameObject.SetActive(bActive);
        }
    }


    void ForgeResultTouch(GameObject obj)
    {
        // Searches for the Forge object on every touch rather than caching it.
        GameObject.Find("Forge").GetComponent<Forge>().ForgeResultTouch(obj);
    }

    void ResultIconTouch(GameObject obj)
    {
        Item temp = obj.transform.FindChild("IconInfo").GetComponent<IconInfo>().TargetItem;

        // Hides the Fail, Success and Great banners first, so the item popup opens without a
        // leftover result banner.
        PublicPopup.My.transform.FindChild("Item_Popup/Fail").gameObject.SetActive(false);
        PublicPopup.My.transform.FindChild("Item_Popup/Success").gameObject.SetActive(false);
        PublicPopup.My.transform.FindChild("Item_Popup/Great").gameObject.SetActive(false);
        PublicPopup.itemPublicPopupOpen(temp);
    }

    void PopupButtonTouch(GameObject obj)
    {
        transform.FindChild("TextPopup21000").gameObject.SetActive(false);
    }

    public void CreateTextPopup(string strText)
    {
        // Shows the shared TextPopup21000 and sets its label; PopupButtonTouch hides it again.
        transform.FindChild("TextPopup21000").gameObject.SetActive(true);
        transform.FindChild("TextPopup21000/Label").GetComponent<UILabel>().text = strText;
    }

    public void OpenEventGachaPopup(string type, string strText)
    {
        Transform trParent = transform.FindChild("EventGachaPopup");
        trParent.gameObject.SetActive(true);

        // Hides every child first, so only the popup named by type is visible.
        for (int i = 0; i < trParent.childCount; ++i)
            trParent.GetChild(i).gameObject.SetActive(false);

        Transform trPopup = trParent.FindChild(type);

        // Starts at a tenth of full size; iTween then grows it to full scale over 0.45 seconds.
        trPopup.localScale = Vector3.one * 0.1f;
        trPopup.gameObject.SetActive(true);

        trPopup.FindChild("Charg_1/Title").GetComponent<UILabel>().text = strText;

        iTween.ScaleTo(trPopup.gameObject, Vector3.one, 0.45f);
    }

    public void ClosePopup()
    {
        Transform trParent = transform.FindChild("EventGachaPopup");

        trParent.gameObject.SetActive(false);
    }

    public void CreateChargePopup()
    {
        PublicPopup.chargePopupOpen(ChargePopupTab.diamond);
    }
}
