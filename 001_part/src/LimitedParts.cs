/*
 * Runs one limited-offer slot. SetLimitedIndex stores the sheet row and its packed YYMMDDHH close
 * value. Every frame, Update shows the closing hour as HH:00 and deactivates the slot once the
 * close time has passed. A touch opens PopupLimited and passes it the row index.
 */
using System;
using UnityEngine;

public class LimitedParts : MonoBehaviour {
    private int _nIdx = -1;
    private UILabel _lbTime = null;
    private char[] strclose;

    private GameObject _objPopupLimited;

    void Awake() {
        _lbTime = transform.FindChild("TimeLabel").GetComponent<UILabel>();
        _objPopupLimited = GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/PopupLimited").gameObject;

    }
	
    /// <summary>
    /// Update reads strclose, so SetLimitedIndex must have run before the slot is active.
    /// </summary>
    void Update() {
        DateTime _nowdate = DateTime.Now.ToLocalTime();
        double _nowclinettime = (_nowdate - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalMilliseconds;

        int _closeyear = int.Parse((strclose[0] + "" + strclose[1]).ToString()) + 2000;
        int _closemonth = int.Parse((strclose[2] + "" + strclose[3]).ToString());
        int _closeday = int.Parse((strclose[4] + "" + strclose[5]).ToString());
        // The shown hour wraps to 0-23 (26 shows "02:00"), while the real close time below adds
        // the full hour count to the date.
        int _closehour = int.Parse((strclose[6] + "" + strclose[7]).ToString()) % 24;

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        if(_closehour < 10) {
            sb.Append("0");
        }
        sb.Append(_closehour.ToString());
        sb.Append(":");

        sb.Append("00");
        _lbTime.text = sb.ToString();


        DateTime _todayclose = new DateTime(_closeyear, _closemonth, _closeday, 0, 0, 0).AddHours(int.Parse((strclose[6] + "" + strclose[7]).ToString()));
        if((DateTime.Now.ToLocalTime().Ticks - _todayclose.Ticks) / TimeSpan.TicksPerMillisecond > 0) {
            gameObject.SetActive(false);
        }
    }


    private void OnTouch() {
        _objPopupLimited.SetActive(true);

        // PopupLimited receives the same row index this slot got from SetLimitedIndex.
        _objPopupLimited.transform.SendMessage("SetIndex", _nIdx);
    }
    private void SetLimitedIndex(int nIdx) {
        _nIdx = nIdx;

        strclose = AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition_In_File", "iclose", _nIdx).ToCharArray();
    }
}
