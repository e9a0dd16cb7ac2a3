/*
 * Routes panel taps by object name: reSearch goes to the Pillage object, and back loads the
 * player's territory scene.
 */
using UnityEngine;

public class PillageUI : MonoBehaviour {
	

	void touch(GameObject go)
	{
		if(go.name.Equals("reSearch"))
		{
			Pillage.my.SendMessage("reSearch");
		}
		else if(go.name.Equals("back"))
		{
			SI_Mgr.LoadLevel(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex) ));
		}
	}
}
