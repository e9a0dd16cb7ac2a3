/*
 * Tutorial overlay for the gold mine: it holds tutorialLabel, which TutorialGoldMinePopup writes
 * into, and it ends the gold-mine tutorial from its back button.
 */
using UnityEngine;

public class TutorialGoldMineUI : MonoBehaviour
{
	public TutorialGoldMine2 goldMine;
	public Transform tutorialLabel;

	private void OnEnable()
	{
		this.goldMine = GameObject.Find("TutorialGoldMine2").GetComponent<TutorialGoldMine2>();
		this.tutorialLabel = base.transform.FindChild("TutorialLabel");
	}

	private void ButtonTouch(GameObject obj)
	{
		// At step 80 only, BackButton records tutorial 230000; the callback then hides this UI and
		// the resource tab and loads the territory scene resolved from the player's territory
		// index.
		if (this.goldMine.nTutorialStep == 80)
		{
			if (obj.name == "BackButton")
			{
				SelsaTra.setTutorialListUpdate("230000", delegate
				{
					Transform transform = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex");
					base.gameObject.SetActive(false);
					transform.FindChild("ResourceTap").gameObject.SetActive(false);
					int num = AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex);
					string xmlAttributeIndexItem = AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", num);
					BlackScreenLoad.levelLoad(xmlAttributeIndexItem);
				});
			}
		}
	}
}
