/*
 * Handles the mine screen's back button: saves user data, hides the mine UI and resource bar, then
 * loads the map named by the territory row matching the player's territory index.
 */
using UnityEngine;

public class GoldMineUI : MonoBehaviour {

	void ButtonTouch(GameObject obj) {
		if (obj.name == "BackButton") {
			UserData.my.save();
			Transform ui = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex");
			ui.FindChild("GoldMineUI").gameObject.SetActive(false);
			ui.FindChild("ResourceTap").gameObject.SetActive(false);
			int rowIdx = AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex);
			string mapName = AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", rowIdx);
			BlackScreenLoad.levelLoad(mapName);
		}
	}
}
