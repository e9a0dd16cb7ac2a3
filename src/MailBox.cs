/*
 * Rebuilds the mail list each time the window is enabled. It fetches the mail rows, clones one row
 * object per mail, and passes each row its index and a MailPartsInfo. _lstParts keeps the rows in
 * index order so GetMail can remove one by the index handed to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// 우편함 창: 열면 서버의 우편 목록(user/mail/)을 MailBoxParts로 늘어놓고, 받은 우편(GetMail)은 목록에서 뺀다.
public class MailBox : MonoBehaviour
{
    private Transform _traGrid;
    private GameObject _objParts;
    private List<GameObject> _lstParts = new List<GameObject>();

    void Awake()
    {
        _traGrid = transform.FindChild("Popup/Scroll View/Grid");
        _objParts = transform.FindChild("Popup/MailBoxParts").gameObject;
    }

    void OnEnable()
    {
        foreach (GameObject obj in _lstParts)
            Destroy(obj);
        _lstParts.Clear();

        Dictionary<string, object>[] rows = JsonParser.jsonArrayReader(CLogicClients.Instance.simulate("user/mail/", REST.HTTPMethod.GET, null));
        // Null covers both a failed request and a reply that is not an array of objects.
        if (rows == null)
        {
            PublicPopup.errorPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("우편함 조회에 실패하였습니다."), string.Empty);
            return;
        }
        for (int i = 0; i < rows.Length; i++)
        {
            MailPartsInfo info = new MailPartsInfo();
            // Every field must be present: a missing key throws KeyNotFoundException.
            info.M_Key = rows[i]["m_key"].ToString();
            info.Subject = rows[i]["subject"].ToString();
            info.ReceiveType = Convert.ToInt32(rows[i]["receiveType"]);
            info.ReceiveIndex = Convert.ToInt32(rows[i]["receiveIndex"]);
            info.ReceiveCount = Convert.ToInt32(rows[i]["receiveCount"]);
            info.RegDate = Convert.ToInt64(rows[i]["regDate"]);

            Transform traParts = GridParts.Add(_objParts, _traGrid, i);
            // SendMessage runs synchronously, so the row gets SetIdx before SetMailBoxPartsInfo.
            traParts.SendMessage("SetIdx", i);
            traParts.SendMessage("SetMailBoxPartsInfo", info);
            _lstParts.Add(traParts.gameObject);
        }
        _traGrid.GetComponent<UIGrid>().Reposition();
    }

    void GetMail(int nIdx)
    {
        // The list entry is not removed, so the other rows' indices keep pointing at their own
        // rows.
        Destroy(_lstParts[nIdx]);
        _traGrid.GetComponent<UIGrid>().Reposition();
    }

    void CloseTouch()
    {
        gameObject.SetActive(false);
    }
}
