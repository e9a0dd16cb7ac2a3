/*
 * Shows up to two limited-time offers from the limitededition_In_File sheet whose open and close
 * times include the current local time. SetInfo scans the rows in order. The first open row goes
 * into Limited_1 at x 0; the second goes into Limited_2, Limited_1 moves to x -50, and the scan
 * stops. Each shown slot receives its row index through a SetLimitedIndex message and gets its
 * icon from SetSprite. SetInfo runs on enable, and Update retries it at most every 10 seconds
 * while the first two children are both inactive.
 */
using System;
using UnityEngine;

public class LimitedEdition : MonoBehaviour {
    private bool _bFirst = false;
    private bool _bSecond = false;
    private UISprite _sprFir = null;
    private UISprite _sprSec = null;

    /// <summary>
    /// Millisecond time (ticks divided by TicksPerMillisecond) before which Update does not
    /// recheck. It is 5 s after creation here and 10 s after each SetInfo.
    /// </summary>
    private long starttime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond + 5000;


    void Awake() {

        // The icon sprites of both slots are cached once, and SetSprite writes into them.
        _sprFir = transform.FindChild("Limited_1/ItemSprite").GetComponent<UISprite>();
        _sprSec = transform.FindChild("Limited_2/ItemSprite").GetComponent<UISprite>();
    }

    void OnEnable() {
        // Both slots are hidden first so only offers open right now are shown.
        transform.FindChild("Limited_1").gameObject.SetActive(false);
        transform.FindChild("Limited_2").gameObject.SetActive(false);

        SetInfo();
    }
    void OnDestroy() {
        _sprFir = null;
        _sprSec = null;
    }
	
    void Update() {
        // Rechecks only after starttime and only when the first two children are both inactive, so
        // visible slots are not rebuilt.
        if(starttime < DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) {
            if(transform.GetChild(0).gameObject.activeInHierarchy == false &&
                transform.GetChild(1).gameObject.activeInHierarchy == false) {
                SetInfo();

            }
        }
    }

    public void SetInfo() {
        transform.FindChild("Limited_1").gameObject.SetActive(false);
        transform.FindChild("Limited_2").gameObject.SetActive(false);
        // Resetting the flags makes every call refill the slots from scratch.
        _bFirst = _bSecond = false;

        int a = AutoXmlParser.Instance.getSheetAttributeList("limitededition_In_File", "index").Count;
        DateTime _nowdate = DateTime.Now.ToLocalTime();
        double _nowclinettime = (_nowdate - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime()).TotalMilliseconds;
        
        for(int i = 0; i < a; i++) {
            // Open and close values are packed as eight digits, YYMMDDHH, read in pairs, with 2000
            // added to the year. Example: "24031510" is 2024-03-15 10:00. Fewer than eight
            // characters throws.
            char[] stropen = AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition_In_File", "iopen", i).ToCharArray();
            char[] strclose = AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition_In_File", "iclose", i).ToCharArray();

            int _openyear = int.Parse((stropen[0] + "" + stropen[1]).ToString()) + 2000;
            int _openmonth = int.Parse((stropen[2] + "" + stropen[3]).ToString());
            int _openday = int.Parse((stropen[4] + "" + stropen[5]).ToString());
            int _openhour = int.Parse((stropen[6] + "" + stropen[7]).ToString());

            int _closeyear = int.Parse((strclose[0] + "" + strclose[1]).ToString()) + 2000;
            int _closemonth = int.Parse((strclose[2] + "" + strclose[3]).ToString());
            int _closeday = int.Parse((strclose[4] + "" + strclose[5]).ToString());
            int _closehour = int.Parse((strclose[6] + "" + strclose[7]).ToString());

            // The open hour goes into the constructor and must be 0-23. The close hour is added
            // with AddHours, so a close hour of 24 means midnight at the start of the next day.
            DateTime _todayopen = new DateTime(_openyear, _openmonth, _openday, _openhour, 0, 0);
            DateTime _todayclose = new DateTime(_closeyear, _closemonth, _closeday, 0, 0, 0).AddHours(_closehour);
            

            int nLimitedIndex = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition_In_File", "index", i));
            for(int j = 0; j < UserData.userInfo.limitedItemHistory.Count; j++) {
                Debug.Log(UserData.userInfo.limitedItemHistory[j]);
            }
            {
                // Both bounds are inclusive: the row counts as open from its open time through its
                // close time, in whole milliseconds.
                if((DateTime.Now.ToLocalTime().Ticks - _todayopen.Ticks) / TimeSpan.TicksPerMillisecond >= 0) {
                    if((DateTime.Now.ToLocalTime().Ticks - _todayclose.Ticks) / TimeSpan.TicksPerMillisecond <= 0) {
                        Debug.Log(_bFirst);
                        // The first open row takes Limited_1 at x 0. A second open row takes
                        // Limited_2 and shifts Limited_1 to x -50 so both fit.
                        if(_bFirst == false) {
                            _bFirst = true;
                            Transform objTmp = transform.FindChild("Limited_1");
                            objTmp.gameObject.SetActive(true);
                            objTmp.SendMessage("SetLimitedIndex", i);

                            Vector3 vecTmp = objTmp.localPosition;
                            vecTmp.x = 0f;
                            objTmp.localPosition = vecTmp;

                            SetSprite(_sprFir, i);
                        }
                        else {
                            Debug.Log(_bSecond);
                            if(_bSecond == false) {
                                _bSecond = true;
                                Transform objTmp = transform.FindChild("Limited_2");
                                objTmp.gameObject.SetActive(true);
                                objTmp.SendMessage("SetLimitedIndex", i);

                                Vector3 vecTmp = transform.FindChild("Limited_1").localPosition;
                                vecTmp.x = -50f;
                                transform.FindChild("Limited_1").localPosition = vecTmp;

                                SetSprite(_sprSec, i);
                                // Both slots are filled, so later rows are not checked.
                                break;
                            }
                        }
                    }
                }
            }
        }
        // The next automatic recheck can happen 10 seconds from now.
        starttime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond + 10000;
    }

    /// <summary>
    /// Sets the icon from iitemtype. Types 0-3 look up iiconindex by iitemindex in the arms, armor,
    /// accessary or follower table and scale by 2. Types 4-8 use fixed icons from the Public atlas
    /// at 0.75, except type 7 at 2. Any other type leaves the sprite unchanged. The scale is
    /// written after MakePixelPerfect, so it is the value kept.
    /// </summary>
    private void SetSprite(UISprite spr, int nIdx) {
        int a = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition_In_File", "iitemtype", nIdx));

        int itemindex = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition_In_File", "iitemindex", nIdx));
        string iconindex = string.Empty;
        switch(a) {
            case 0:
                iconindex = AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", itemindex.ToString(), "iiconindex");
                spr.atlas = UIAtlasManager.my.getAtlas("Item_Weapon");
                spr.spriteName = iconindex;
                spr.MakePixelPerfect();
                Vector3 vecScale = new Vector3(2, 2, 2);
                spr.transform.localScale = vecScale;
                break;
            case 1:
                iconindex = AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", itemindex.ToString(), "iiconindex");
                spr.atlas = UIAtlasManager.my.getAtlas("Item_Armor");
                spr.spriteName = iconindex;
                spr.MakePixelPerfect();
                vecScale = new Vector3(2, 2, 2);
                spr.transform.localScale = vecScale;
                break;
            case 2:
                iconindex = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", itemindex.ToString(), "iiconindex");
                spr.atlas = UIAtlasManager.my.getAtlas("Icon_Accessory");
                spr.spriteName = iconindex;
                spr.MakePixelPerfect();
                vecScale = new Vector3(2, 2, 2);
                spr.transform.localScale = vecScale;
                break;
            case 3:
                iconindex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", itemindex.ToString(), "iiconindex");
                spr.atlas = UIAtlasManager.my.getAtlas("IconFllower");
                spr.spriteName = iconindex;
                spr.MakePixelPerfect();
                vecScale = new Vector3(2, 2, 2);
                spr.transform.localScale = vecScale;
                break;
            case 4:
                spr.atlas = UIAtlasManager.my.getAtlas("Public");
                spr.spriteName = "Icon_Dia";
                spr.MakePixelPerfect();
                vecScale = new Vector3(0.75f, 0.75f, 1);
                spr.transform.localScale = vecScale;
                break;
            case 5:
                spr.atlas = UIAtlasManager.my.getAtlas("Public");
                spr.spriteName = "Icon_Gold";
                spr.MakePixelPerfect();
                vecScale = new Vector3(0.75f, 0.75f, 1);
                spr.transform.localScale = vecScale;
                break;
            case 6:
                spr.atlas = UIAtlasManager.my.getAtlas("Public");
                spr.spriteName = "Icon_HonorPoint";
                spr.MakePixelPerfect();
                vecScale = new Vector3(0.75f, 0.75f, 1);
                spr.transform.localScale = vecScale;
                break;
            case 7:
                spr.atlas = UIAtlasManager.my.getAtlas("Public");
                spr.spriteName = "Icon_PlunderPoint";
                spr.MakePixelPerfect();
                vecScale = new Vector3(2, 2, 1);
                spr.transform.localScale = vecScale;
                break;
            case 8:
                spr.atlas = UIAtlasManager.my.getAtlas("Public");
                spr.spriteName = "Icon_Stamina";
                spr.MakePixelPerfect();
                vecScale = new Vector3(0.75f, 0.75f, 1);
                spr.transform.localScale = vecScale;
                break;

            default:
                break;
        }
    }
}
