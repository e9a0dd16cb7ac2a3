/*
 * Drives an options popup with two panels: a main-menu one and an in-battle one. open picks the
 * panel, stores the mode in type so that init and Close act on the same panel, shows it and calls
 * init. init redraws the toggle sprites and labels from the saved user settings. Each button
 * handler changes a setting, saves it and calls init again. In battle mode, open also starts a
 * coroutine that zeroes the time scale, and Close stops it and restores the speed. backHome,
 * reStart and goLastWorldMap tear down battle characters and pools before loading another scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class Option : MonoBehaviour
{
	/// <summary>
	/// Panel mode set by open. Calling init or Close before open uses the enum default, Main.
	/// </summary>
	OptionType type;
	Transform mTra;
	/// <summary>
	/// Set in Start, so other code reaching Option.my relies on Start having run. A later
	/// instance's Start replaces it.
	/// </summary>
	public static Option my;

	void Start()
	{
		my = this;
		// Cached root. Every panel lookup below is a relative child path under it.
		mTra = transform;
	}

	public void open(OptionType type)
	{
		this.type = type;
		switch(type)
		{
			case OptionType.Main :
				mTra.FindChild("Popup_OptionMain").gameObject.SetActive(true);
				break;
			case OptionType.Battle :
				// Pauses the battle while the panel is open. Close stops this coroutine by the
				// same name.
				StartCoroutine("timeZero");
				mTra.FindChild("Popup_Option").gameObject.SetActive(true);
				// Button2 and Button3 are hidden when BattleStage.IsPlunderMap is true.
				mTra.FindChild("Popup_Option/Button/Button2").gameObject.SetActive(!BattleStage.IsPlunderMap);
				mTra.FindChild("Popup_Option/Button/Button3").gameObject.SetActive(!BattleStage.IsPlunderMap);
			break;
		}
		
		init();
	}

	
	public void backHome()
	{
		// For each registered script whose getClassName is CharBattle or BossChar, sends disable
		// only if its object is active. With RequireReceiver, a missing disable method is reported
		// as an error. endDestoryEnumy then runs on the matching component whether or not the
		// object was active.
		for(int i = 0 ; i < SevenBehaviourScript.sevenScriptList.Count ; i++)
        {
            if (SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("CharBattle") ||
                SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("BossChar"))
            {
                if (SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
                {

					SevenBehaviourScript.sevenScriptList[i].SendMessage("disable", SendMessageOptions.RequireReceiver);
                }

				if (SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("CharBattle"))
                {
					SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<CharBattle>().endDestoryEnumy();
                }
                else
                {
			        SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<BossChar>().endDestoryEnumy();
                }
            }
        }

		// Leaves raid mode before returning home. goLastWorldMap has no such step.
		if(Raid_Mgr._Instance.Raid)
		{
			Raid_Mgr._Instance.Raid = false;
		}
		
		CharUnit.charUnitClear();
		
		BattleUnitPoolManager.my.Clear();
		
		PublicPopup.My.transform.FindChild("ResultButton").gameObject.SetActive(false);
		
		GameObject.Find("GameScene").transform.FindChild("UI Root/StageSelectMapUI").gameObject.SetActive(false);
		
		// The scene change and Close run inside the callback passed here, so they wait on this
		// call. The second argument is null.
		UserData.my.restclientApiAllInfoLoad(
		delegate()
		{
			StageSelect.My.close();
				
			// The value sheetAttributeFind returns for myTerritoryIndex under idataindex selects
			// which iterritoryindex value of the territory sheet is passed to levelLoad.
			BlackScreenLoad.levelLoad(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory","idataindex", UserData.userInfo.myTerritoryIndex)));
			
			this.Close();
			
		}, null);
	}
	
	public void reStart()
	{
		// Same battle-unit teardown as in backHome.
		for(int i = 0 ; i < SevenBehaviourScript.sevenScriptList.Count ; i++)
        {
            if (SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("CharBattle") ||
                SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("BossChar"))
            {
                if (SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
                {

					SevenBehaviourScript.sevenScriptList[i].SendMessage("disable", SendMessageOptions.RequireReceiver);
                }

				if (SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("CharBattle"))
                {
					SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<CharBattle>().endDestoryEnumy();
                }
                else
                {
			        SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<BossChar>().endDestoryEnumy();
                }
            }
        }
		
		PublicPopup.My.transform.FindChild("ResultButton").gameObject.SetActive(false);
		
		CharUnit.charUnitClear();
		
		BattleUnitPoolManager.my.Clear();
		
		// Resets the round counter before the scene is reloaded.
		BattleUI.My.CurRound = 0;
		
		
		
		// Reloads runViewScene directly, without the server reload that backHome and
		// goLastWorldMap wait for.
		BlackScreenLoad.levelLoad("runViewScene");
		this.Close();
	}
	
	public void goLastWorldMap()
	{
		for(int i = 0 ; i < SevenBehaviourScript.sevenScriptList.Count ; i++)
        {
            if (SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("CharBattle") ||
                SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("BossChar"))
            {
                if (SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
                {

					SevenBehaviourScript.sevenScriptList[i].SendMessage("disable", SendMessageOptions.RequireReceiver);
                }

				if (SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("CharBattle"))
                {
					SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<CharBattle>().endDestoryEnumy();
                }
                else
                {
			        SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<BossChar>().endDestoryEnumy();
                }
            }
        }

		PublicPopup.My.transform.FindChild("ResultButton").gameObject.SetActive(false);
		
		CharUnit.charUnitClear();
		
		BattleUnitPoolManager.my.Clear();
		
		// After the reload callback fires, the map stored in StageMap.lastStageMap is loaded
		// through SI_Mgr instead of the territory level.
		UserData.my.restclientApiAllInfoLoad(
		delegate()
		{
			StageSelect.My.close();
				
			SI_Mgr.LoadLevel(StageMap.lastStageMap);
			
			this.Close();
			
		}, null);
	}
	
	public void init()
	{
		// Redraws only the panel that matches type. For each toggle, the sprite shows ON or Off,
		// Popup_label08 is active when the setting is on and Popup_label08_ when it is off.
		switch(type)
		{
			case OptionType.Main :
				{
					Transform go = mTra.FindChild("Popup_OptionMain/LabelSet");
					Transform btnGo = mTra.FindChild("Popup_OptionMain/Button");
					
					go.FindChild("ID").gameObject.GetComponent<UILabel>().text = UserData.UserSaveData.Id;
					go.FindChild("NickName").gameObject.GetComponent<UILabel>().text = UserData.userInfo.player_name;				
					
					GameObject obj = btnGo.FindChild("EffectButton").gameObject;
					obj.GetComponent<UISprite>().spriteName = UserData.UserSaveData.Effect ? "OptionP_ButtonON" : "OptionP_ButtonOff";
					obj.transform.FindChild("Popup_label08").gameObject.SetActive(UserData.UserSaveData.Effect);
					obj.transform.FindChild("Popup_label08_").gameObject.SetActive(!UserData.UserSaveData.Effect);
					
					obj = btnGo.FindChild("BgmButton").gameObject;
					obj.GetComponent<UISprite>().spriteName = UserData.UserSaveData.Bgm ? "OptionP_ButtonON" : "OptionP_ButtonOff";
					obj.transform.FindChild("Popup_label08").gameObject.SetActive(UserData.UserSaveData.Bgm);
					obj.transform.FindChild("Popup_label08_").gameObject.SetActive(!UserData.UserSaveData.Bgm);
					
					obj = btnGo.FindChild("PushButton").gameObject;
					obj.GetComponent<UISprite>().spriteName = UserData.UserSaveData.Push ? "OptionP_ButtonON" : "OptionP_ButtonOff";
					obj.transform.FindChild("Popup_label08").gameObject.SetActive(UserData.UserSaveData.Push);
					obj.transform.FindChild("Popup_label08_").gameObject.SetActive(!UserData.UserSaveData.Push);

					// The underscored buttons are the clickable ones handled by
					// mainOptionButtonEvent. The current language shows its plain marker and hides
					// its own underscored button. For example, Korean shows Tlanslation_Kor,
					// Tlanslation_Jpn_ and Tlanslation_Eng_. Any language other than Korean or
					// Japanese is drawn as English.
					switch(UserData.UserSaveData.SystemLanguage)
					{
						case SystemLanguage.Korean :
							
                            btnGo.FindChild("Tlanslation_Jpn").gameObject.SetActive(false);			
							btnGo.FindChild("Tlanslation_Eng").gameObject.SetActive(false);	
							btnGo.FindChild("Tlanslation_Kor").gameObject.SetActive(true);
                            btnGo.FindChild("Tlanslation_Jpn_").gameObject.SetActive(true);			
							btnGo.FindChild("Tlanslation_Eng_").gameObject.SetActive(true);	
							btnGo.FindChild("Tlanslation_Kor_").gameObject.SetActive(false);
							
							break;
						case SystemLanguage.Japanese :
							
                            btnGo.FindChild("Tlanslation_Jpn").gameObject.SetActive(true);			
							btnGo.FindChild("Tlanslation_Eng").gameObject.SetActive(false);	
							btnGo.FindChild("Tlanslation_Kor").gameObject.SetActive(false);
                            btnGo.FindChild("Tlanslation_Jpn_").gameObject.SetActive(false);	
							btnGo.FindChild("Tlanslation_Eng_").gameObject.SetActive(true);	
							btnGo.FindChild("Tlanslation_Kor_").gameObject.SetActive(true);
							
							break;
						default :
						
							btnGo.FindChild("Tlanslation_Jpn").gameObject.SetActive(false);			
							btnGo.FindChild("Tlanslation_Eng").gameObject.SetActive(true);	
							btnGo.FindChild("Tlanslation_Kor").gameObject.SetActive(false);
                            btnGo.FindChild("Tlanslation_Jpn_").gameObject.SetActive(true);			
							btnGo.FindChild("Tlanslation_Eng_").gameObject.SetActive(false);	
							btnGo.FindChild("Tlanslation_Kor_").gameObject.SetActive(true);	

							break;
					}
				}
				break;
			case OptionType.Battle :
				{
					Transform go = mTra.FindChild("Popup_Option/Button");			
					// Index i-1 matches SpeedButtonx{i}. These are the same three values
					// battleOptionButtonEvent assigns.
					float[] speedTime = new float[3]{1f, 1.7f, 2.4f};
					
					// Builds SpeedButtonx1 to SpeedButtonx3 and gives each the sprite
					// OptionP_Speed{i}A or OptionP_Speed{i}B. The check is exact float equality
					// against UserSaveData.GameSpeed. For a stored 1.7, SpeedButtonx2 gets
					// OptionP_Speed2A and the others get B. A value matching none of the three
					// leaves all three on B.
					for(int i = 1 ; i < 4 ; i ++)
					{
						StringBuilder strBuilder = new StringBuilder();
						strBuilder.Append("SpeedButtonx");
						strBuilder.Append(i);
							
						UISprite spr = go.FindChild(strBuilder.ToString()).gameObject.GetComponent<UISprite>();
							
						strBuilder = new StringBuilder();
						strBuilder.Append("OptionP_Speed");
						strBuilder.Append(i);
						strBuilder.Append(speedTime[i -1] == UserData.UserSaveData.GameSpeed ? "A" : "B");
							
						spr.spriteName = strBuilder.ToString();
					}
					
					GameObject obj = go.FindChild("EffectButton").gameObject;
					obj.GetComponent<UISprite>().spriteName = UserData.UserSaveData.Effect ? "OptionP_ButtonON" : "OptionP_ButtonOff";
					obj.transform.FindChild("Popup_label08").gameObject.SetActive(UserData.UserSaveData.Effect);
					obj.transform.FindChild("Popup_label08_").gameObject.SetActive(!UserData.UserSaveData.Effect);
					
					obj = go.FindChild("BgmButton").gameObject;
					obj.GetComponent<UISprite>().spriteName = UserData.UserSaveData.Bgm ? "OptionP_ButtonON" : "OptionP_ButtonOff";
					obj.transform.FindChild("Popup_label08").gameObject.SetActive(UserData.UserSaveData.Bgm);
					obj.transform.FindChild("Popup_label08_").gameObject.SetActive(!UserData.UserSaveData.Bgm);
				}
				break;
		}
	}
	
	/// <summary>
	/// Waits 0.1 seconds of scaled time, zeroes the time scale and restarts itself by name. It runs
	/// until StopCoroutine("timeZero") in Close.
	/// </summary>
	IEnumerator timeZero()
	{
		yield return new WaitForSeconds(0.1f);
		Time.timeScale = 0;
		StartCoroutine("timeZero");
	}

	public void Close()
	{
		// Hides the panel chosen by type. Only the battle panel also restores the icon and the
		// time scale.
		switch(type)
		{
			case OptionType.Main:
				{
					mTra.FindChild("Popup_OptionMain").gameObject.SetActive(false);
				}
				break;
			case OptionType.Battle:
				{
					mTra.FindChild("Popup_Option").gameObject.SetActive(false);
					StopCoroutine("timeZero");
					UISprite uiSprite =
						BattleUI.My.transform.FindChild("Option").gameObject.GetComponent<UISprite>();
					
					// The in-battle option icon follows userInfo.GameSpeed: exactly 1 gives A,
					// exactly 1.7 gives B, and anything else, including 2.4, gives C.
					if(UserData.userInfo.GameSpeed == 1f)
					{
						uiSprite.spriteName = "Battle_OptionA";
					}
					else if(UserData.userInfo.GameSpeed ==1.7f)
					{
						uiSprite.spriteName = "Battle_OptionB";
					}
					else
					{
						uiSprite.spriteName = "Battle_OptionC";
					}
					
					// Restores the time scale from the saved speed, replacing the zero set by
					// timeZero. The order after StopCoroutine matters, so the coroutine cannot
					// zero it again.
					Time.timeScale = UserData.UserSaveData.GameSpeed;
				}
					
				break;
		}
	}
	
	/// <summary>
	/// Dispatches on the clicked object's name. Button1 to Button3 have no action here. Every
	/// click, including Button4 (which closes the panel) and unknown names, still saves and redraws
	/// below.
	/// </summary>
	public void battleOptionButtonEvent(GameObject go)
	{
		switch(go.name)
		{
			case "Button1" :
				
				break;
			case "Button2" :
				
				break;
			case "Button3" :
				
				break;
			
			case "Button4" :
				this.Close();
				break;
			case "SpeedButtonx1" : UserData.userInfo.GameSpeed = 1f;
				break;
			case "SpeedButtonx2" : UserData.userInfo.GameSpeed = 1.7f;
				break;
			case "SpeedButtonx3" : UserData.userInfo.GameSpeed = 2.4f;
				break;
			case "EffectButton" : UserData.UserSaveData.Effect = !UserData.UserSaveData.Effect;
				break;
			case "BgmButton" : UserData.UserSaveData.Bgm = !UserData.UserSaveData.Bgm;
				break;
		}
		
		// Saves after any change and then redraws, so the sprites always match the stored flags.
		UserData.LoginDataSave();
		init();
	}
	
	public void mainOptionButtonEvent(GameObject go)
	{
		// Set only by the three underscored language buttons. The language itself is applied after
		// saving.
		bool islangaugeChange = false;
		switch(go.name)
		{
						
            case "Tlanslation_Jpn_" : UserData.UserSaveData.SystemLanguage = SystemLanguage.Japanese; islangaugeChange = true;
				break;
			case "Tlanslation_Eng_" : UserData.UserSaveData.SystemLanguage = SystemLanguage.English; islangaugeChange = true;
				break;
			case "Tlanslation_Kor_" : UserData.UserSaveData.SystemLanguage = SystemLanguage.Korean; islangaugeChange = true;
				break;
			// Button1 and Button2 open the same community page. Button3 opens the terms page.
			case "Button1" :
				Application.OpenURL("http://cafe.example/gamecommunity");
				break;
			case "Button2" :
				Application.OpenURL("http://cafe.example/gamecommunity");
				break;
			case "Button3" :
				Application.OpenURL("http://203.0.113.10:8088/AWSSNS/terms.html");
				break;
			case "PushButton" : UserData.UserSaveData.Push = !UserData.UserSaveData.Push;
				break;
			case "EffectButton" : UserData.UserSaveData.Effect = !UserData.UserSaveData.Effect;
				break;
			case "BgmButton" : UserData.UserSaveData.Bgm = !UserData.UserSaveData.Bgm;
				break;
			case "Close" : Close();
				break;
			// Opens the coupon popup, then hides this panel.
			case "CouponButton" : MainUI.My.CreateCouponPopup(); 
				Close();
				break;
		}
		
		// Runs even after Close has hidden the panel, so the hidden panel is still redrawn.
		UserData.LoginDataSave();
		init();
		
		if(islangaugeChange)
		{
			// Language switch applied last, after the new choice is saved and the buttons are
			// redrawn.
			LanguageMgr._Instance.ChangeLanguage();
		}
	}
}

/// <summary>
/// Panel mode passed to Option.open. Main is the default value.
/// </summary>
public enum OptionType
{
	Main,
	Battle
}
