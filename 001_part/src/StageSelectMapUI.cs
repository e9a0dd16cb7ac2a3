/*
 * Shows a three-kingdom world map: left and right camera moves change a static index, arrows show
 * only toward an existing neighbour, and icon taps load the player's territory level or open the
 * diamond charge popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageSelectMapUI : UIBase
{
    public static int CurSelectKindomIndex = 0;

    private static Dictionary<string, int> adr;
	public static int tempSelectKingdomIndex = -1;
	void OnEnable()
	{
		// A value of -1 means no pending kingdom; otherwise it is applied once, the camera is
		// placed at 6553 times it, and it is cleared.
		if(tempSelectKingdomIndex == -1)
		{
			CurSelectKindomIndex=0;
		}
		else
		{
			CurSelectKindomIndex = tempSelectKingdomIndex;
			GameObject.Find("WorldMap Root/Main Camera").transform.localPosition = new Vector3(6553 * tempSelectKingdomIndex,0,0);
			tempSelectKingdomIndex = -1;
		}
		lfSet();
	}

    void iconTouch(GameObject go)
    {
        switch (go.name)
        {
            case "Button_Town":  // 도시
                // Finds the territory data index for the player's territory index and loads that
                // level.
                string index = AutoXmlParser.Instance.getAttributeFind("territory","idataindex",UserData.userInfo.myTerritoryIndex,"iterritoryindex");
                SI_Mgr.LoadLevel(index);
                break;
            case "resorceCharge": // Resource
                PublicPopup.chargePopupOpen(ChargePopupTab.diamond);
                break;
		    default:
			    Debug.Log(go.name);
			break;
        }
    }

	void lfSet()
	{
		// Indices run 0 to 2, so at 0 only right shows and at 2 only left.
		transform.FindChild("right").gameObject.SetActive(CurSelectKindomIndex < 2);
    	transform.FindChild("left").gameObject.SetActive(CurSelectKindomIndex > 0);
	}

    void leftMove()
    {
        CurSelectKindomIndex--;

        // Both arrows stay hidden through the 1.3 second tween until lfSet runs.
        transform.FindChild("right").gameObject.SetActive(false);
        transform.FindChild("left").gameObject.SetActive(false);

        iTween.MoveAdd(GameObject.Find("WorldMap Root/Main Camera").gameObject, iTween.Hash("islocal", true, "x", -20.5f, "time", 1.3f));

        Invoke("lfSet", 1.3f);
    }

    void rightMove()
    {
        CurSelectKindomIndex++;

        transform.FindChild("right").gameObject.SetActive(false);
        transform.FindChild("left").gameObject.SetActive(false);

        iTween.MoveAdd(GameObject.Find("WorldMap Root/Main Camera").gameObject, iTween.Hash("islocal", true, "x", 20.5f, "time", 1.3f));

        Invoke("lfSet", 1.3f);
    }
}
