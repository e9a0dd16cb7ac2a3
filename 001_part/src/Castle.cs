/*
 * Drives a castle management screen that shows resources, four upgradable tabs and a territory
 * upgrade timer, all read from UserData.userInfo and from rows of AutoXmlParser sheets.
 * UpdateCastle rebuilds the labels from that shared state and sets the tab level caps that
 * UpdateUpgradeButtons and ButtonTouch check later. Upgrades and gate repair go through
 * ButtonTouch, which first asks the server for the plunder state and then sends a CyvotorRequests
 * call with one of the callbacks below; each callback updates userInfo and hides the wait filter,
 * and the tab level-up callbacks also redraw through UpdateCastle. A once-per-second repeating
 * call keeps the territory upgrade timer current. The completion handlers cancel it, and
 * UpgradeEnd restarts it after applying the new territory index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TorroRo;

public class Castle : MonoBehaviour
{
	public Texture2D[] BackImages;
	
	private Transform waitFilter;
	
	private int nHP = 0;
	
	/// <summary>
	/// Displayed territory level, set in UpdateCastle as the SelsaTra territory index minus 2 and
	/// never below 1.
	/// </summary>
	private int nTerritoryIndex = -1;
	/// <summary>
	/// Level caps for the four tabs, read from the territory row in UpdateCastle; a tab's ON button
	/// is shown and its request is sent only while the matching userInfo level is below its cap.
	/// </summary>
	private int nTapAMaxLevel = 0;
	private int nTapBMaxLevel = 0;
	private int nTapCMaxLevel = 0;
	private int nTapDMaxLevel = 0;
	/// <summary>
	/// Length of a territory upgrade in milliseconds (sheet minutes times 60000). It stays -1 until
	/// UpdateCastle runs, and SetUpgradeState compares elapsed time against it.
	/// </summary>
	private long nMaxTerritoryUpgradeTime = -1;
	
	static ApiDelegate ux; 
	static ApiDelegate uy; 
	static ApiDelegate uz; 

	void Awake()
	{
		// A failure while closing the root windows is swallowed so that the rest of the screen
		// setup still runs.
		try{
			// 루트윈도우들 끄기.
			DelegateWizard.uiAllWindowClose();
		}catch(Exception e){}
		
		// The wait filter is shown before each server request and hidden again by the matching
		// success callback.
		waitFilter = GameObject.Find("Castle UI Root").transform.FindChild("WaitFilter");
		
		UpdateCastle();

		// First tick runs at once (delay 0), then every second; UpdateCastle must have set
		// nMaxTerritoryUpgradeTime before it.
		InvokeRepeating("UpdateUpgradeGuage", 0, 1f);
	}
	
	/// <summary>
	/// Rebuilds the screen from userInfo and the sheets; called on start, after each tab level-up
	/// and after a territory upgrade. For each tab it reads the row for the current level and the
	/// row for the next one (key = base + level, e.g. field level 3 reads 99011003 and 99011004) to
	/// build the now and next texts.
	/// </summary>
	void UpdateCastle()
	{
		// myTerritoryIndex holds a whole row key as a string, so parsing it and adding 1 selects
		// the following territory row, whose upgrade minutes are used.
		nMaxTerritoryUpgradeTime = long.Parse(AutoXmlParser.Instance.getAttributeFind("territory", 
				"idataindex", (int.Parse(UserData.userInfo.myTerritoryIndex) + 1).ToString(), "iupgrademinute"));
		nMaxTerritoryUpgradeTime *= 60000;
		
		
		int nTerritoryIndexTemp = SelsaTra.getTerritoryIndex();
		
		// Territory index 1 or 2 both show level 1; index 5 shows LV3.
		nTerritoryIndex = nTerritoryIndexTemp - 2;
		if(nTerritoryIndex < 1) nTerritoryIndex = 1;
		// ChageBackGround also writes the title label, but this method replaces that text further
		// down with the "LV" text, so the later write is what remains.
		ChageBackGround(nTerritoryIndexTemp);
		
		
		Transform objTopTab = this.transform.FindChild("ResourceTap/ResourceTap");
		objTopTab.FindChild("Gold/GLabel").GetComponent<UILabel>().text = "" + UserData.userInfo.resourcesGet(ResourcesName.gold);
		objTopTab.FindChild("Honor/FLabel").GetComponent<UILabel>().text = "" + UserData.userInfo.resourcesGet(ResourcesName.famePoind);
		objTopTab.FindChild("Dia/DLabel").GetComponent<UILabel>().text = "" + UserData.userInfo.resourcesGet(ResourcesName.diamond);
		objTopTab.FindChild("Ticket/Label").GetComponent<UILabel>().text = "" + UserData.userInfo.resourcesGet(ResourcesName.plunderTicket);
		
		nTapAMaxLevel = int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", 
				"idataindex", "" + (99010000 + nTerritoryIndexTemp), "ifieldlvlimit"));
		string strTempMy = AutoXmlParser.Instance.getAttributeFind("fieldbuild", 
				"idataindex", "" + (99011000 + UserData.userInfo.fieldLevel), "icastleweaponcost");
		string strTempNext = AutoXmlParser.Instance.getAttributeFind("fieldbuild", 
				"idataindex", "" + (99011000 + UserData.userInfo.fieldLevel + 1), "icastleweaponcost");
		
		// The row key passed is the next level's, so the cost label shows the build points the
		// next upgrade needs; FieldLevelUp subtracts ibuildpoint from that same row after raising
		// the level.
		SetTabPublicInfo((99011000 + UserData.userInfo.fieldLevel + 1).ToString(), 
				"Tap_A/", "fieldbuild", UserData.userInfo.fieldLevel.ToString(), 
						nTapAMaxLevel.ToString(), 
						LanguageMgr._Instance.getInCodeLanguageString("병기코스트 ") + strTempMy, 
						LanguageMgr._Instance.getInCodeLanguageString("▶병기코스트 ") + strTempNext);
		
		
		nTapBMaxLevel = int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", 
				"idataindex", "" + (99010000 + nTerritoryIndexTemp), "icastlegatelvlimit"));
		strTempMy = AutoXmlParser.Instance.getAttributeFind("castlegatebuild", 
				"idataindex", "" + (99012300 + UserData.userInfo.castleGateLevel), "icastlehp");
		strTempNext = AutoXmlParser.Instance.getAttributeFind("castlegatebuild", 
				"idataindex", "" + (99012300 + UserData.userInfo.castleGateLevel + 1), "icastlehp");
				
		SetTabPublicInfo((99012300 + UserData.userInfo.castleGateLevel + 1).ToString(), 
				"Tap_B/", "castlegatebuild", UserData.userInfo.castleGateLevel.ToString(), 
						nTapBMaxLevel.ToString(), 
						LanguageMgr._Instance.getInCodeLanguageString("내구도 ") + strTempMy, 
						LanguageMgr._Instance.getInCodeLanguageString("▶내구도") + strTempNext);
		
		
		nTapCMaxLevel = int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", 
				"idataindex", "" + (99010000 + nTerritoryIndexTemp), "irampartlvlimit"));
		string strTemp1 = AutoXmlParser.Instance.getAttributeFind("rampartbuild", 
				"idataindex", "" + (99012500 + UserData.userInfo.rampartLevel), "pattbuff");
		// Buff values are multipliers: subtracting 0.99, scaling by 100 and truncating turns e.g.
		// 1.2 into 21 for the percent text.
		int nTempRampartMy1 = (int)((float.Parse(strTemp1) - 0.99f) * 100f);
		string strTemp2 = AutoXmlParser.Instance.getAttributeFind("rampartbuild", 
				"idataindex", "" + (99012500 + UserData.userInfo.rampartLevel + 1), "pattbuff");
		int nTempRampartNext1 = (int)((float.Parse(strTemp2) - 0.99f) * 100f);
		
		string strTemp3 = AutoXmlParser.Instance.getAttributeFind("rampartbuild", 
				"idataindex", "" + (99012500 + UserData.userInfo.rampartLevel), "pdefbuff");
		int nTempRampartMy2 = (int)((float.Parse(strTemp3) - 0.99f) * 100f);
		string strTemp4 = AutoXmlParser.Instance.getAttributeFind("rampartbuild", 
				"idataindex", "" + (99012500 + UserData.userInfo.rampartLevel + 1), "pdefbuff");
		int nTempRampartNext2 = (int)((float.Parse(strTemp4) - 0.99f) * 100f);
				
		// Tab C text shows the attack and defence percentages for the current and next rampart
		// level.
		SetTabPublicInfo((99012500 + UserData.userInfo.rampartLevel + 1).ToString(), 
				"Tap_C/", "rampartbuild", UserData.userInfo.rampartLevel.ToString(), nTapCMaxLevel.ToString(), 
						LanguageMgr._Instance.getInCodeLanguageString(LanguageMgr._Instance.getInCodeLanguageString(
						LanguageMgr._Instance.getInCodeLanguageString("공격"))) + nTempRampartMy1 
						+ LanguageMgr._Instance.getInCodeLanguageString("%,방어") + nTempRampartMy2+ "%", 
						LanguageMgr._Instance.getInCodeLanguageString("▶공격") + nTempRampartNext1 
						+ LanguageMgr._Instance.getInCodeLanguageString("%,방어") 
						+ nTempRampartNext2 + "%");
				
		nTapDMaxLevel = int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", 
				"idataindex", "" + (99010000 + nTerritoryIndexTemp), "iminelvlimit"));
		strTempMy = AutoXmlParser.Instance.getAttributeFind("minebuild", 
				"idataindex", "" + (99012000 + UserData.userInfo.mineLevel), "imineex");
		strTempNext = AutoXmlParser.Instance.getAttributeFind("minebuild", 
				"idataindex", "" + (99012000 + UserData.userInfo.mineLevel + 1), "imineex");
		
		// Tab D text shows the number of owned mines over the imineex value, for the current and
		// next mine level.
		SetTabPublicInfo((99012000 + UserData.userInfo.mineLevel + 1).ToString(), "Tap_D/", "minebuild", 
				UserData.userInfo.mineLevel.ToString(), 
						nTapDMaxLevel.ToString(), 
						LanguageMgr._Instance.getInCodeLanguageString("광산 ") + UserData.userInfo.mineList.Count + "/" + strTempMy, 
						LanguageMgr._Instance.getInCodeLanguageString("▶광산 ") + UserData.userInfo.mineList.Count + "/" + strTempNext);
		
		// Must run after the four caps above are set, since it compares each level against them.
		UpdateUpgradeButtons();
		
		transform.parent.FindChild("Title/Label").GetComponent<UILabel>().text = "LV" + nTerritoryIndex + LanguageMgr._Instance.getInCodeLanguageString(" 영지");
		transform.FindChild("BuildPoint/PointLabel").GetComponent<UILabel>().text = "x" + UserData.userInfo.resourcesGet(ResourcesName.buildPoint);
		// Fame and plunder requirements come from the next territory row; CheckUpgradeError parses
		// these label texts back, so they must stay a bare number (plus the localized count suffix
		// on the plunder label).
		transform.FindChild("Info/ResourceTab/Honor/Label").GetComponent<UILabel>().text = "" + 
				AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", "" + (int.Parse(UserData.userInfo.myTerritoryIndex) + 1), "ifamecondition");
		transform.FindChild("Info/ResourceTab/Plunder/Label").GetComponent<UILabel>().text = "" + 
				AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", "" + (int.Parse(UserData.userInfo.myTerritoryIndex) + 1), "iplunder") + LanguageMgr._Instance.getInCodeLanguageString("회");
		transform.FindChild("Fame/PointLabel").GetComponent<UILabel>().text = "" + UserData.userInfo.fameRatings;
		transform.FindChild("MyPlunderCount/PointLabel").GetComponent<UILabel>().text = "" + UserData.userInfo.plunderCount;
		
		int CastleGateHp = int.Parse(AutoXmlParser.Instance.getAttributeFind("castlegatebuild", 
				"idataindex", "" + (99012300 + UserData.userInfo.castleGateLevel), "icastlehp"));
		// Gate HP bar: 400 of 1000 gives "HP:400/1000" and a fill of 0.4.
		transform.FindChild("Bar_Back/HPLabel").GetComponent<UILabel>().text = "HP:" + UserData.userInfo.castleGateHp + "/" + CastleGateHp;
		transform.FindChild("Bar_Back/HP_Bar").GetComponent<UISprite>().fillAmount = (float)UserData.userInfo.castleGateHp / (float)CastleGateHp;
		
	}
	
	/// <summary>
	/// Called every second by InvokeRepeating; territoryUpgradeTime holds the upgrade start time,
	/// or 0 when no upgrade is running.
	/// </summary>
	void UpdateUpgradeGuage()
	{
		SetUpgradeState(UserData.userInfo.territoryUpgradeTime);
	}

	/// <summary>
	/// With a start time of 0 or less the upgrade frame is hidden. Otherwise the Info panel is
	/// hidden, and the frame shows either the finished state with the complete button or the
	/// running state with remaining minutes, progress bar and quick-build diamond price.
	/// </summary>
	void SetUpgradeState(long nUpgradeTime)
	{
		if(nUpgradeTime <= 0)
		{
			transform.FindChild("Castle_InfoFrame").gameObject.SetActive(false);
		}
		else
		{
			transform.FindChild("Info").gameObject.SetActive(false);
			
			Transform objTableTouch = transform.FindChild("Castle_InfoFrame");
			objTableTouch.gameObject.SetActive(true);
			Transform objButton_Complite = objTableTouch.FindChild("Button_Complite");
			
			long nNow = SelsaTra.getNowTime();
			// Despite its name this is time elapsed since the start; it is clamped at 0 so a
			// current time earlier than the start gives an empty bar rather than a negative one.
			long nRemain = nNow - nUpgradeTime;
			if(nRemain < 0)	nRemain = 0;
			
			// A 30-minute upgrade totals 1,800,000; once elapsed time reaches that, the complete
			// button appears and the bar is full.
			if(nRemain >= nMaxTerritoryUpgradeTime)
			{
				objTableTouch.FindChild("Button_Complite").gameObject.SetActive(true);
				objTableTouch.FindChild("TextLabel").gameObject.SetActive(true);
				objTableTouch.FindChild("TextLabel").GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("업그레이드 완료");
				objTableTouch.FindChild("TimeLabel").GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("0분");
				
				objTableTouch.FindChild("Up_Bar").GetComponent<UISprite>().fillAmount = 1f;
				
				objTableTouch.FindChild("QuickBuildDia").gameObject.SetActive(false);
				
				transform.FindChild("Bar_Back").gameObject.SetActive(false);
			}
			else
			{
				objButton_Complite.gameObject.SetActive(false);
				
				objTableTouch.FindChild("TextLabel").gameObject.SetActive(true);
				objTableTouch.FindChild("TextLabel").GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("업그레이드 중...");
				
				string strTime = string.Empty;
				// Remaining whole minutes, truncated: with 1,800,000 total and 600,000 elapsed
				// this gives 20, and the bar fill below is 600,000/1,800,000, about 0.33.
				strTime += "" + (nMaxTerritoryUpgradeTime - nRemain) / 60000 + LanguageMgr._Instance.getInCodeLanguageString("분");
				
				objTableTouch.FindChild("TimeLabel").gameObject.SetActive(true);
				objTableTouch.FindChild("TimeLabel").GetComponent<UILabel>().text = strTime;
				
				objTableTouch.FindChild("Up_Bar").GetComponent<UISprite>().fillAmount = (float)nRemain / (float)nMaxTerritoryUpgradeTime;
				
				objTableTouch.FindChild("QuickBuildDia").gameObject.SetActive(true);
				// Price is read from the next territory row, the same value QuickBuildTouch
				// deducts on success.
				objTableTouch.FindChild("QuickBuildDia/DLabel").GetComponent<UILabel>().text = 
						AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", 
						"" + (int.Parse(UserData.userInfo.myTerritoryIndex) + 1), "iquickbuild");
				
				transform.FindChild("Bar_Back").gameObject.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Hides each tab's ON button once its level has reached the cap set in UpdateCastle, and shows
	/// it otherwise.
	/// </summary>
	void UpdateUpgradeButtons()
	{
		if(UserData.userInfo.fieldLevel >= nTapAMaxLevel)
		{
			transform.FindChild("Tap_A/Tap_A_Button_ON").gameObject.SetActive(false);
		}
		else
		{
			transform.FindChild("Tap_A/Tap_A_Button_ON").gameObject.SetActive(true);
		}
		
		if(UserData.userInfo.castleGateLevel >= nTapBMaxLevel)
		{
			transform.FindChild("Tap_B/Tap_B_Button_ON").gameObject.SetActive(false);
		}
		else
		{
			transform.FindChild("Tap_B/Tap_B_Button_ON").gameObject.SetActive(true);
		}
		
		if(UserData.userInfo.rampartLevel >= nTapCMaxLevel)
		{
			transform.FindChild("Tap_C/Tap_C_Button_ON").gameObject.SetActive(false);
		}
		else
		{
			transform.FindChild("Tap_C/Tap_C_Button_ON").gameObject.SetActive(true);
		}
		
		if(UserData.userInfo.mineLevel >= nTapDMaxLevel)
		{
			transform.FindChild("Tap_D/Tap_D_Button_ON").gameObject.SetActive(false);
		}
		else
		{
			transform.FindChild("Tap_D/Tap_D_Button_ON").gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Fills the cost, level, now and next labels under objPath. strDataIndex is the next level's
	/// row key, so the cost shown is the price of the next upgrade; the level text reads like
	/// "Lv3/10".
	/// </summary>
	void SetTabPublicInfo(string strDataIndex, string objPath, string sheetName, string strTabLevel, string strTabMaxLevel, string strText, string strNextText)
	{
		string strTemp = AutoXmlParser.Instance.getAttributeFind(sheetName, "idataindex", "" + strDataIndex, "ibuildpoint");
		transform.FindChild(objPath + "CostLabel").GetComponent<UILabel>().text = strTemp;
		
		transform.FindChild(objPath + "LVLabel").GetComponent<UILabel>().text = "Lv" + strTabLevel + "/" + strTabMaxLevel;
		transform.FindChild(objPath + "NextLabel").GetComponent<UILabel>().text = strText;
		transform.FindChild(objPath + "RequireLabel").GetComponent<UILabel>().text = strNextText;
	}
	
	// 빠른 시일 수행
	void QuickBuildTouch(GameObject go)
	{
		// Asks the server to finish the running territory upgrade at once. Only a 200 reply with
		// body "1" counts as success, and the failure callback does nothing.
		LWClientApi.api("user/territory/quickBuild/" + UserData.UserSaveData.Uuid,
		REST.HTTPMethod.PUT,
		new Dictionary<string, string>(),
		delegate(int code, string text)
		{
			if(code == 200 && text == "1")
			{
				// Deducts the quick-build diamonds locally, from the same next-territory row the
				// price label showed.
				int strTemp = int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", 
						"" + (int.Parse(UserData.userInfo.myTerritoryIndex) + 1), "iquickbuild"));
				UserData.userInfo.resourcesConsume(ResourcesName.diamond, strTemp);
				
				ResLabel.labelsUpdate();
				
				Dictionary<string, object> getDic = new Dictionary<string, object>();
				// Strips "9901" to get the current level: "99010005" becomes "0005", so 5, and
				// "level" is 6; UpgradeEnd adds 99010000 back to form the new key.
				int nTerritoryIndexTemp = int.Parse(UserData.userInfo.myTerritoryIndex.Replace("9901", ""));
				getDic["level"] = "" + (nTerritoryIndexTemp + 1);
				
				Transform objTotalFrame = GameObject.Find("Castle UI Root").transform.FindChild("Castle Upgrade");
				objTotalFrame.gameObject.animation.Play("Castle Upgrade");
				
				// Stops the one-second gauge so it cannot redraw the frame during the animation;
				// UpgradeEnd starts it again.
				CancelInvoke();
				transform.FindChild("Castle_InfoFrame").gameObject.SetActive(false);
				
				// UpgradeEnd waits 2.7 seconds before applying the new level.
				StartCoroutine("UpgradeEnd", getDic);
			}
		},
		delegate(int code, string text)
		{
			
		});
	}
	
	// 건축완료 터치
	void UpgradeCompliteTouch(GameObject go)
	{
		// Confirms a finished upgrade with the server, with the same success test and follow-up as
		// QuickBuildTouch but no diamond cost.
		LWClientApi.api("user/territory/levelUp/confirm/" + UserData.UserSaveData.Uuid,
		REST.HTTPMethod.PUT,
		new Dictionary<string, string>(),		
		delegate(int code, string text)
		{
			if(code == 200 && text == "1")
			{
				Dictionary<string, object> getDic = new Dictionary<string, object>();
				int nTerritoryIndexTemp = int.Parse(UserData.userInfo.myTerritoryIndex.Replace("9901", ""));
				getDic["level"] = "" + (nTerritoryIndexTemp + 1);
				
				Transform objTotalFrame = GameObject.Find("Castle UI Root").transform.FindChild("Castle Upgrade");
				objTotalFrame.gameObject.animation.Play("Castle Upgrade");
				
				CancelInvoke();
				transform.FindChild("Castle_InfoFrame").gameObject.SetActive(false);
				
				StartCoroutine("UpgradeEnd", getDic);
			}
		},
		delegate(int code, string text)
		{
			
		});
	}

	/// <summary>
	/// Routes taps by GameObject name. Scene changes and the info popup run at once; every other
	/// button first fetches the plunder state and is refused while another user's plunder is in
	/// progress.
	/// </summary>
	void ButtonTouch(GameObject go)
	{
		if(go.name.Equals("Button_DEF"))
		{
			BlackScreenLoad.levelLoad("Posmap");
		}
		else if(go.name.Equals("Button_Back"))
		{
			// Passes the iterritoryindex value found for the current territory key to the same
			// loader used for the map scene above.
			BlackScreenLoad.levelLoad(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory",
					"iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex)));
			return;
		}
		else if(go.name.Equals("UpgradeInfo"))
		{
			GameObject.Find("Castle UI Root").transform.FindChild("CastleUpdatePopup").gameObject.SetActive(true);
			
			return;
		}
		
		// A non-200 reply to the plunder state request does nothing, so no upgrade or repair is
		// sent.
		LWClientApi.api("user/defence/plunderState/" + UserData.UserSaveData.Uuid,
		REST.HTTPMethod.GET,
		new Dictionary<string, string>(),
		delegate(int code, string text)
		{
			if(code == 200)
			{
				Dictionary<string, object> getDic = JsonParser.jsonReader(text);
				string strInProgressSufferPlunder = getDic["inProgressSufferPlunder"].ToString();
				if(bool.Parse(strInProgressSufferPlunder) == true)
				{
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString(
							"현재 다른유저에 의한 약탈이 진행중입니다."));
					return;
				}
				else
				{
					if(go.name.Equals("Button_Up_ON"))
					{
						// CheckUpgradeError shows its own popup and returns true at the first
						// unmet requirement, in which case nothing is sent.
						if(CheckUpgradeError())
						{
							int nTerritoryIndexTemp = SelsaTra.getTerritoryIndex();
						}
						else
						{
							waitFilter.gameObject.SetActive(true);
							// TerritoryLevelUp receives the reply and starts the timer display.
							CyvotorRequests.RequestTerritoryLevelup(TerritoryLevelUp);
						}
					}
					else if(go.name.Equals("Tap_A_Button_ON") || go.name.Equals("Tap_A"))
					{
						// The cap is checked again here because a tap on the tab itself also
						// reaches this branch, while only the ON button is hidden at the cap.
						if(UserData.userInfo.fieldLevel < nTapAMaxLevel)
						{
							waitFilter.gameObject.SetActive(true);
							CyvotorRequests.RequestFieldLevelUp(FieldLevelUp);
						}
					}
					else if(go.name.Equals("Tap_B_Button_ON") || go.name.Equals("Tap_B"))
					{
						if(UserData.userInfo.castleGateLevel < nTapBMaxLevel)
						{
							waitFilter.gameObject.SetActive(true);
							CyvotorRequests.RequestGateLevelUp(GateLevelUp);
						}
					}
					else if(go.name.Equals("Tap_C_Button_ON") || go.name.Equals("Tap_C"))
					{
						if(UserData.userInfo.rampartLevel < nTapCMaxLevel)
						{
							waitFilter.gameObject.SetActive(true);
							CyvotorRequests.RequestRampartLevelUp(RampartLevelUp);
						}
					}
					else if(go.name.Equals("Tap_D_Button_ON") || go.name.Equals("Tap_D"))
					{
						if(UserData.userInfo.mineLevel < nTapDMaxLevel)
						{
							waitFilter.gameObject.SetActive(true);
							CyvotorRequests.RequestMineLevelUp(MineLevelUp);
						}
					}
					else if(go.name.Equals("Button_Repair"))
					{
						// 성문의 최대 체력은 icastlehp 필드의 99012300 id 의 상위 데이타 icastlehp 에 있슴.
						int CastleGateHp = int.Parse(AutoXmlParser.Instance.getAttributeFind("castlegatebuild", 
								"idataindex", "" + (99012300 + UserData.userInfo.castleGateLevel), "icastlehp"));
						// Local gold check for repair: one gold per 10 missing HP, truncated, so
						// max 1000 and current 400 needs 60. The amount charged comes from the
						// server reply in GateRePair.
						int betweenHp = (CastleGateHp - UserData.userInfo.castleGateHp) / 10;
						
						// Full HP is tested first, so no request is sent for an undamaged gate.
						if(UserData.userInfo.castleGateHp >= CastleGateHp)
						{
							PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString(
									"성문의 체력이 MAX 상태이므로\\n 수리할 수 없습니다."));
							return;
							
						}
						else if(betweenHp > UserData.userInfo.resourcesGet(ResourcesName.gold))
						{
							PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString(
									"성문 수리에 필요한 골드가 \\n충분하지 않습니다."));
							return;
						}
						else
						{
							// 성 수리
							waitFilter.gameObject.SetActive(true);
							CyvotorRequests.RequestGateRepair(GateRePair);
						}
					}
				}
			}
		},
		delegate(int code, string text)
		{
		});
	}

	// 성 수리
	void GateRePair(Dictionary<string, object> getDic)
	{
		// Deducts the consumeGold the server reports, then restores the gate to the max HP of its
		// current level row and redraws the bar as full.
		int nResult = int.Parse(getDic["consumeGold"].ToString());
		UserData.userInfo.resourcesConsume(ResourcesName.gold, nResult);
		ResLabel.labelsUpdate();
		
		PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString(
				"성문이 수리되었습니다."));
		
		waitFilter.gameObject.SetActive(false);
		
		int CastleGateHp = int.Parse(AutoXmlParser.Instance.getAttributeFind("castlegatebuild", 
				"idataindex", "" + (99012300 + UserData.userInfo.castleGateLevel), "icastlehp"));
		UserData.userInfo.castleGateHp = CastleGateHp;
		
		transform.FindChild("Bar_Back/HPLabel").GetComponent<UILabel>().text = "HP:" + UserData.userInfo.castleGateHp + "/" + CastleGateHp;
		transform.FindChild("Bar_Back/HP_Bar").GetComponent<UISprite>().fillAmount = 1;
	}
	
	/// <summary>
	/// Returns true and shows a popup at the first unmet condition, checked in this order: progress
	/// stage (SelsaTra index at least 3), fame rating, plunder count, honor points and gold. Fame
	/// and plunder thresholds are parsed from labels UpdateCastle filled, so it depends on
	/// UpdateCastle having run; honor points and gold come from the next territory row.
	/// </summary>
	bool CheckUpgradeError()
	{
		int nTerritoryIndexTemp = SelsaTra.getTerritoryIndex();
		int nMyTerritoryIndex = int.Parse(UserData.userInfo.myTerritoryIndex);
		// Removes the localized count suffix the label was built with, so only the number is
		// parsed.
		int nPlunderCount = int.Parse(transform.FindChild("Info/ResourceTab/Plunder/Label").GetComponent<UILabel>().text
						.Replace(LanguageMgr._Instance.getInCodeLanguageString("회"), string.Empty));
		
		if(nTerritoryIndexTemp < 3)
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString(
					"영지레벨업이 가능한 진행단계가 아닙니다."));
			return true;
		}
		else if(UserData.userInfo.fameRatings < 
				int.Parse(transform.FindChild("Info/ResourceTab/Honor/Label").GetComponent<UILabel>().text))
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString(
					"영지레벨업에 필요한 명성도 조건을\\n 확보하지 못했습니다."));
			return true;
		}
		else if(UserData.userInfo.plunderCount < nPlunderCount)
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString(
					"영지레벨업에 필요한 약탈누적카운트 조건을\\n 만족하지 못했습니다."));
			return true;
		}
		else if(UserData.userInfo.resourcesGet(ResourcesName.famePoind) < 
				int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", "" + (nMyTerritoryIndex + 1), "ifamepoint")))
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString(
					"영지레벨업에 필요한 명예포인트가 부족합니다."));
			return true;
		}
		else if(UserData.userInfo.resourcesGet(ResourcesName.gold) < 
				int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", "" + (nMyTerritoryIndex + 1), "igolduseup")))
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString(
					"영지레벨업에 필요한 골드가 부족합니다."));
			return true;
		}
		return false;
	}
	
	// 레벨업 이펙트
	void LevelupEffect(string strType, int nLV, Transform parent, Transform child)
	{
		// Stopping before playing resets each clip, on the tab and on the button's Effect01 child,
		// before it starts again.
		parent.FindChild("Tap_" + strType + "_Levelup").gameObject.SetActive(true);
		parent.FindChild("Tap_" + strType + "_Levelup").animation.Stop();
		parent.FindChild("Tap_" + strType + "_Levelup").animation.Play();
		
		child.transform.FindChild("Effect01").gameObject.SetActive(true);
		child.transform.FindChild("Effect01").animation.Stop();
		child.transform.FindChild("Effect01").animation.Play();
		
		// Callers pass the level before raising it; each caller runs UpdateCastle right after,
		// which rewrites this label.
		parent.FindChild("LVLabel").GetComponent<UILabel>().text = "Lv" + nLV + "/" + nTapAMaxLevel;
	}
	
	/// <summary>
	/// Success callback for a field upgrade. The level is raised before the cost lookup, so the
	/// build points paid come from the new level's row (level 3 becomes 4 and pays row 99011004),
	/// the same row whose price the tab showed.
	/// </summary>
	void FieldLevelUp()
	{
		Transform objCastleLevel = GameObject.Find("Castle UI Root").transform.FindChild("Castle/Tap_A");
		
		Transform parentA = objCastleLevel.FindChild("Tap_A_Button_ON");
		
		if(parentA.name.Equals("Tap_A"))
		{
			LevelupEffect("A", UserData.userInfo.fieldLevel, parentA.transform, parentA.transform.FindChild("Tap_A_Button_ON"));
		}
		else
		{
			LevelupEffect("A", UserData.userInfo.fieldLevel, parentA.transform.parent, parentA.transform);
		}
		
		UserData.userInfo.fieldLevel++;
		
		int nIndex = UserData.userInfo.resourcesGet(ResourcesName.buildPoint);
		int nPluseTemp = int.Parse(AutoXmlParser.Instance.getAttributeFind("fieldbuild", 
				"idataindex", "" + (99011000 + UserData.userInfo.fieldLevel), "ibuildpoint"));
		
		UserData.userInfo.resourcesSet(ResourcesName.buildPoint, nIndex - nPluseTemp);
		
		UpdateCastle();
		waitFilter.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Same sequence as FieldLevelUp for the gate, using castlegatebuild rows at 99012300 plus the
	/// level.
	/// </summary>
	void GateLevelUp()
	{
		Transform objCastleLevelUp = GameObject.Find("Castle UI Root").transform.FindChild("Castle/Tap_B");
		
		Transform parentB = objCastleLevelUp.FindChild("Tap_B_Button_ON");
		
		if(parentB.name.Equals("Tap_B"))
		{
			LevelupEffect("B", UserData.userInfo.castleGateLevel, parentB.transform, parentB.transform.FindChild("Tap_B_Button_ON"));
		}
		else
		{
			LevelupEffect("B", UserData.userInfo.castleGateLevel, parentB.transform.parent, parentB.transform);
		}
		
		UserData.userInfo.castleGateLevel++;
		
		int nIndex = UserData.userInfo.resourcesGet(ResourcesName.buildPoint);
		int nPluseTemp = int.Parse(AutoXmlParser.Instance.getAttributeFind("castlegatebuild", 
				"idataindex", "" + (99012300 + UserData.userInfo.castleGateLevel), "ibuildpoint"));
		
		UserData.userInfo.resourcesSet(ResourcesName.buildPoint, nIndex - nPluseTemp);
		
		UpdateCastle();
		waitFilter.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Same sequence as FieldLevelUp for the rampart, using rampartbuild rows at 99012500 plus the
	/// level.
	/// </summary>
	void RampartLevelUp()
	{
		Transform objCastleLevelUp = GameObject.Find("Castle UI Root").transform.FindChild("Castle/Tap_C");
		
		Transform parentC = objCastleLevelUp.FindChild("Tap_C_Button_ON");
		
		if(parentC.name.Equals("Tap_C"))
		{
			LevelupEffect("C", UserData.userInfo.rampartLevel, parentC.transform, parentC.transform.FindChild("Tap_C_Button_ON"));
		}
		else
		{
			LevelupEffect("C", UserData.userInfo.rampartLevel, parentC.transform.parent, parentC.transform);
		}
		
		UserData.userInfo.rampartLevel++;
		
		int nIndex = UserData.userInfo.resourcesGet(ResourcesName.buildPoint);
		int nPluseTemp = int.Parse(AutoXmlParser.Instance.getAttributeFind("rampartbuild", 
				"idataindex", "" + (99012500 + UserData.userInfo.rampartLevel), "ibuildpoint"));
		
		UserData.userInfo.resourcesSet(ResourcesName.buildPoint, nIndex - nPluseTemp);
		
		UpdateCastle();
		waitFilter.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Same sequence as FieldLevelUp for the mine, using minebuild rows at 99012000 plus the level.
	/// </summary>
	void MineLevelUp()
	{
		Transform objCastleLevelUp = GameObject.Find("Castle UI Root").transform.FindChild("Castle/Tap_D");
		
		Transform parentD = objCastleLevelUp.FindChild("Tap_D_Button_ON");
		
		if(parentD.name.Equals("Tap_D"))
		{
			LevelupEffect("D", UserData.userInfo.mineLevel, parentD.transform, parentD.transform.FindChild("Tap_D_Button_ON"));
		}
		else
		{
			LevelupEffect("D", UserData.userInfo.mineLevel, parentD.transform.parent, parentD.transform);
		}
		
		UserData.userInfo.mineLevel++;
		
		int nIndex = UserData.userInfo.resourcesGet(ResourcesName.buildPoint);
		int nPluseTemp = int.Parse(AutoXmlParser.Instance.getAttributeFind("minebuild", 
				"idataindex", "" + (99012000 + UserData.userInfo.mineLevel), "ibuildpoint"));
		
		UserData.userInfo.resourcesSet(ResourcesName.buildPoint, nIndex - nPluseTemp);
		
		UpdateCastle();
		waitFilter.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Plays the upgrade animation and applies the level in getDic after the delay, with no server
	/// call and without stopping the gauge.
	/// </summary>
	void TerritoryLevelUpTemp(Dictionary<string, object> getDic)
	{
		Transform objTotalFrame = GameObject.Find("Castle UI Root").transform.FindChild("Castle Upgrade");
		objTotalFrame.gameObject.animation.Play("Castle Upgrade");
		
		StartCoroutine("UpgradeEnd", getDic);
	}
	
	/// <summary>
	/// Reply to a territory level-up request: stores the server's upgrade start time and redraws
	/// the timer at once instead of waiting for the next one-second tick. When upgradeTime is null,
	/// only the wait filter is hidden.
	/// </summary>
	void TerritoryLevelUp(Dictionary<string, object> getDic)
	{
		if(getDic["upgradeTime"] != null)
		{
			UserData.userInfo.territoryUpgradeTime = (long)getDic["upgradeTime"];
			SetUpgradeState(UserData.userInfo.territoryUpgradeTime);
		}
		
		waitFilter.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Picks the castle material from the index minus 2, raised to at least 1, behind a "0" prefix:
	/// index 5 gives "Castle_Level_03", index 1 or 2 gives "Castle_Level_01".
	/// </summary>
	void ChageBackGround(int nTerritoryIndex)
	{
		int nChange = nTerritoryIndex - 2;
		
		if(nChange < 1)	nChange = 1;
				
		MeshRenderer objCastle = transform.parent.FindChild("Castle_Level").GetComponent<MeshRenderer>();
		
		objCastle.material = YMManager.my.materialsDic["Castle_Level_0" + nChange];
		
		transform.parent.FindChild("Title/Label").GetComponent<UILabel>().text = "" + nChange;
	}
	
	/// <summary>
	/// Waits 2.7 seconds for the effect, then shows the Info panel that SetUpgradeState hid.
	/// </summary>
	IEnumerator UpgradeEnd(Dictionary<string, object> getDic)
	{
		//이펙트 재생.		
		yield return new WaitForSeconds(2.7f);
		
		transform.FindChild("Info").gameObject.SetActive(true);
		
		int nTerritoryIndexTemp = int.Parse(getDic["level"].ToString());
		// New key is 99010000 plus the level, so level 6 gives "99010006"; UpdateCastle then reads
		// every territory row from this key.
		nTerritoryIndexTemp += 99010000;
		
		UserData.userInfo.myTerritoryIndex = "" + nTerritoryIndexTemp;
		UpdateCastle();
		
		// Cleared before the gauge restarts, so its first tick sees 0 and hides the upgrade frame.
		UserData.userInfo.territoryUpgradeTime = 0;
		InvokeRepeating("UpdateUpgradeGuage", 0, 1f);
		
		// The new territory row's ibuildpoint is added to the player's build points as the upgrade
		// reward.
		string strBuildPointAdd = AutoXmlParser.Instance.getAttributeFind("territory", 
				"idataindex", UserData.userInfo.myTerritoryIndex, "ibuildpoint");
		
		int nOldBuildPoint = UserData.userInfo.resourcesGet(ResourcesName.buildPoint);
		
		UserData.userInfo.resourcesSet(ResourcesName.buildPoint, nOldBuildPoint + int.Parse(strBuildPointAdd));
		
		// UpdateCastle wrote this label before the bonus was added, so it is refreshed here.
		transform.FindChild("BuildPoint/PointLabel").GetComponent<UILabel>().text = "x" + UserData.userInfo.resourcesGet(ResourcesName.buildPoint);
	}
}
