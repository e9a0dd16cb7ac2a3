/*
 * Lock overlay on a menu button, keyed by the name of its parent object. Start hides the lock when
 * that button's unlocking tutorial is already in the player's list. Otherwise it registers the
 * lock with TutorialManager so the unLock coroutine can later play the unlock effect. Taps on some
 * locked buttons show a hint popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialLockIcon : MonoBehaviour
{
	/// <summary>
	/// Flat list of pairs: a parent button name, then the tutorial ID that unlocks it, or end for a
	/// lock that is removed whenever no tutorial is running.
	/// </summary>
	private static string[] lockIconUnLockTutoIndex = new string[]
	{
		"ButtonD",
		"33000",
		"Button_Mail",
		"33000",
		"Button_Defence",
		"210000",
		"Button_VIP",
		"33000",
		"Button_Record",
		"33000",
		"ButtonB",
		"230000",
		"ConQuest",
		"150000",
		"ButtonA",
		"220000",
		"ButtonC",
		"33000",
		"Button_Charge",
		"33000",
		"User_Info",
		"end",
		"Button_Boss",
		"end",
		"Button_Guild",
		"end",
		"Button_Plunder",
		"36000",
		"ButtonE",
		"150000",
		"Button_Quest",
		"33000",
		"ON_Button_A",
		"150000",
		"ON_Button_B",
		"150000",
		"ON_Button_C",
		"150000",
		"ON_Button_D",
		"150000",
		"ON_Button_E",
		"150000",
		"Option",
		"150000",
		"OptionL",
		"150000"
	};

	private void tutoLockTouch(GameObject go)
	{
		if (CharRoomTutorialControll.isCharRoomTutorial)
		{
			return;
		}
		string name = go.transform.parent.name;
		if (name != null)
		{
			// Only four button names get a message: Button_Boss and Button_Guild share one text,
			// ButtonA and ButtonB share another, and any other name does nothing.
			if (!(name == "Button_Boss"))
			{
				if (!(name == "ButtonA"))
				{
					if (!(name == "ButtonB"))
					{
						if (name == "Button_Guild")
						{
							PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("1지역 클리어 후 이용가능 합니다."));
						}
					}
					else
					{
						PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("혼돈의 대륙 클리어 후 오픈됩니다."));
					}
				}
				else
				{
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("혼돈의 대륙 클리어 후 오픈됩니다."));
				}
			}
			else
			{
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("1지역 클리어 후 이용가능 합니다."));
			}
		}
	}

	private void Start()
	{
		string name = this.transform.parent.name;
		// Walks the list in pairs: entry i*2 is a button name and entry i*2+1 is its ID.
		for (int i = 0; i < TutorialLockIcon.lockIconUnLockTutoIndex.Length / 2; i++)
		{
			if (name == TutorialLockIcon.lockIconUnLockTutoIndex[i * 2])
			{
				if (!TutorialManager.My.IsTutorial && TutorialLockIcon.lockIconUnLockTutoIndex[i * 2 + 1] == "end")
				{
					base.gameObject.SetActive(false);
					return;
				}
				if (UserData.userInfo.tutorialListInfo.Contains(TutorialLockIcon.lockIconUnLockTutoIndex[i * 2 + 1]))
				{
					base.gameObject.SetActive(false);
					return;
				}
			}
		}
		// A lock that stays visible is registered under its parent name; if a second lock has the
		// same parent name, it is not stored.
		if (!TutorialManager.My.tutorialLockIconDic.ContainsKey(name))
		{
			TutorialManager.My.tutorialLockIconDic.Add(name, base.gameObject);
		}
	}

	public IEnumerator unLock(CustomDelegate del)
	{
		if (base.name != "Tutorial_IconLock" && base.name != "Tutorial_TapLock")
		{
			base.StopCoroutine("unLock");
		}
		base.transform.FindChild("Lock Effect1").gameObject.SetActive(true);
		SoundManager.my.effectSoundPlay("lockopen");
		// The unlock takes about one second: the sprite is almost transparent after 0.32 s, and
		// 0.68 s later the effect and the lock are turned off and the callback runs.
		yield return new WaitForSeconds(0.32f);
		base.GetComponent<UISprite>().alpha = 0.005f;
		yield return new WaitForSeconds(0.68f);
		base.transform.FindChild("Lock Effect1").gameObject.SetActive(false);
		base.gameObject.SetActive(false);
		if (del != null)
		{
			del();
		}
		yield break;
	}
}
