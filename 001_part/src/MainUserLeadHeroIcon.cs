/*
 * On each enable, shows the sprite whose name is built from the lead character index plus one.
 */
using UnityEngine;

public class MainUserLeadHeroIcon : MonoBehaviour
{
	void OnEnable()
	{
		GetComponent<UISprite>().spriteName = "17090" + (UserData.userInfo.leadCharIndex + 1).ToString() +"01";
	}
}
