/*
 * Handles the back button: it saves user data, loads the level that the territory sheet gives for
 * the user's territory index, and then hides this UI.
 */
using UnityEngine;
using System;

public class SlavelyUI : UIBase
{
    void BackButtonTouch(GameObject go)
    {
        if (go.name.Equals("BackButton"))
        {
            UserData.my.save();
            BlackScreenLoad.levelLoad(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex)));
            this.gameObject.SetActive(false);
        }
    }
}
