/*
 * Controls the armory back button and the forge's touch input. On start it closes all UI windows,
 * hides the back button and, two seconds later, turns forge touch on. Moving to the blacksmith
 * hides the button and shows it again after two seconds, while moving to main only hides it.
 */
using UnityEngine;
using System.Collections;

public class Smithy : MonoBehaviour {
	void Start(){
		DelegateWizard.uiAllWindowClose();
		try
		{
			// Any exception from this repeated close is caught and ignored.
			DelegateWizard.uiAllWindowClose();
		}
		catch(System.Exception)
		{
			
		}
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI/BackButton").gameObject.SetActive(false);
		StartCoroutine("ForgeActivate");
	}
	
	public void SetMoveToMainAction() {
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI/BackButton").gameObject.SetActive(false);
	}
	
	public void SetBlackSmithMoveAction() {
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI/BackButton").gameObject.SetActive(false);
		StartCoroutine("UIActivate");
	}
	
	IEnumerator UIActivate()
	{
		yield return new WaitForSeconds(2.0f);
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI/BackButton").gameObject.SetActive(true);
	}
	
	IEnumerator ForgeDeActivate()
	{
		yield return new WaitForSeconds(2.0f);
		GameObject.Find("Forge").GetComponent<Forge>().setActiveForgeTouch(true);
	}
	
	IEnumerator ForgeActivate()
	{
		yield return new WaitForSeconds(2.0f);
		GameObject.Find("Forge").GetComponent<Forge>().setActiveForgeTouch(true);
	}
}
