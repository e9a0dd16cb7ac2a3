/*
 * Drives the main screen: on enable it fills in the player's name, fame and leader level, and
 * shows the first gacha event that is open now and not yet claimed, with a per-second countdown.
 * Taps on named buttons go through iconTouch to scene loads, popups or defence mode. Defence mode
 * first asks the server about plunder, then plays a camera clip before CameraZoomIn shows the deck
 * UI. A claim requests the reward, and GachaBoxAniCoroutine animates the box and shows the result.
 * review and OnApplicationPause share a pause time and two flags to judge the return from the
 * store page.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text;

public class MainUI : UIBase 
{
	/// <summary>
	/// Cached instance filled on first access to My.
	/// </summary>
	private static MainUI my;

	/// <summary>
	/// The one sub-window now shown; subWindowClose hides it and clears this field, and OnDisable
	/// calls that.
	/// </summary>
	private GameObject subWindowGO;

	/// <summary>
	/// Territory root found by tag on each enable; defence mode and the camera zoom look up their
	/// objects under it.
	/// </summary>
	private Transform territory;
	private int nTerritoryIndex = -1;

	private Camera mainCamera;

	private long nSceneID;

	/// <summary>
	/// Box type of the chosen event; it picks the button sprite and names the child of
	/// GachaBox/Item shown when the reward arrives.
	/// </summary>
	private string strSelectedGachaBoxType = string.Empty;
	/// <summary>
	/// Event index of the chosen gacha, sent with the claim and appended to the claimed history
	/// once the server answers.
	/// </summary>
	private string strSelectedGachaIndex = string.Empty;
	/// <summary>
	/// Parsed reply of the last claim; GachaBoxAniCoroutine reads itemType, itemIndex and itemCount
	/// from it.
	/// </summary>
	private Dictionary<string, object> lastRecevedEventGachaDic;
	/// <summary>
	/// Close time of the chosen event on the SelsaTra.getNowTime scale; the countdown treats the
	/// remaining difference as milliseconds.
	/// </summary>
	private long lEventGachaCloseTime;

	/// <summary>
	/// Reused for the countdown text so each tick clears one buffer instead of building a new one.
	/// </summary>
	StringBuilder sb = new StringBuilder();

	/// <summary>
	/// DateTime ticks (100 ns units) taken when the app pauses, used to measure how long the player
	/// stayed on the store page.
	/// </summary>
	private long pauseTime = 0;
	/// <summary>
	/// Set once a quick return has already re-prompted; the next return then grants the reward
	/// instead of asking again.
	/// </summary>
	private bool isReviewUrlPageView = false;
	/// <summary>
	/// Set when the player accepts the review prompt; the next resume clears it, so only that first
	/// return is judged.
	/// </summary>
	private bool isReviewUrlOpened = false;


	/// <summary>
	/// Looks up GameScene/UI Root/MainUI on first access and returns the cached component
	/// afterward.
	/// </summary>
	public static MainUI My{
		get{
			if(my == null){
				my = GameObject.Find("GameScene").transform.FindChild("UI Root/MainUI").gameObject.GetComponent<MainUI>();
			}
			return my;
		}
	}

	void OnEnable(){
		// Cleared before review() so a fresh enable shows the first-time review message rather
		// than the retry one.
		isReviewUrlPageView = false;

		review();

		GameObject.Find("GameScene").transform.FindChild("UI Root/UI Camera/Start").gameObject.SetActive(false);
		territory = GameObject.FindWithTag("Territory").transform;
		mainCamera = territory.FindChild("Main Camera").GetComponent<Camera>();

		transform.FindChild("Sprite/User_Info/Anchor_TopLeft/UserInfo/NickName").GetComponent<UILabel>().text = UserData.userInfo.player_name;
		transform.FindChild("Sprite/User_Info/Anchor_TopLeft/UserInfo/Fame").GetComponent<UILabel> ().text = UserData.userInfo.fameRatings.ToString ();

		// If several heroes have CharIndex 1 the last one's level is shown; if none has it the
		// label keeps its old text.
		for(int i=0; i<UserData.userInfo.charList.Count; ++i){
			Char charData = UserData.userInfo.charList[i];
			if( charData.CharIndex == 1 )
				transform.FindChild("Sprite/User_Info/Anchor_TopLeft/UserInfo_L/LevelLabel").GetComponent<UILabel>().text = charData.Level.ToString();
		}

		StartCoroutine("siTuto");

		// During a tutorial the event gacha button stays hidden and no countdown starts.
		if(!TutorialManager.My.IsTutorial){
			List<string> sl = UserData.userInfo.presentGachaHistory;
			long nowTime = SelsaTra.getNowTime();

			// Row count of the gachaticket sheet, taken from its event index column; each row
			// gives open and close times, an event index and a box type.
			int iCount = AutoXmlParser.Instance.getSheetAttributeList("gachaticket", "Igachaeventindex").Count;

			for(int i=0; i<iCount; ++i){
				string strOpen = AutoXmlParser.Instance.getXmlAttributeIndexItem("gachaticket", "iopen", i);
				// Rows with an empty open or close time are skipped; a non-numeric value makes
				// long.Parse throw.
				if(strOpen.Length <= 0) continue;
				long lOpen = long.Parse(strOpen);

				string strClose = AutoXmlParser.Instance.getXmlAttributeIndexItem("gachaticket", "iclose", i);
				if(strClose.Length <= 0) continue;
				long lClose = long.Parse(strClose);

				// Both bounds are inclusive: with open 1000 and close 2000, any time from 1000
				// through 2000 selects the row.
				if(nowTime >= lOpen && nowTime <= lClose){
					strSelectedGachaIndex = AutoXmlParser.Instance.getXmlAttributeIndexItem("gachaticket", "Igachaeventindex", i);

					// 완료한 순회에서 플래그가 없으면 이벤트 가챠 오픈
					string isSelectedGachaCompleted = null;
					for(int j=0; j<UserData.userInfo.presentGachaHistory.Count; ++j){
						// Compared as integers, so a history entry "07" matches event index "7";
						// int.Parse throws on a non-numeric entry.
						if(int.Parse(UserData.userInfo.presentGachaHistory[j]) == int.Parse (strSelectedGachaIndex)){
							isSelectedGachaCompleted = strSelectedGachaIndex;
						}
					}

					// An already claimed event is passed over and the search goes on to later
					// rows.
					if(isSelectedGachaCompleted == null){
						transform.FindChild("Sprite/temp/Button_EventGacha").gameObject.SetActive(true);

						string strBoxType = AutoXmlParser.Instance.getXmlAttributeIndexItem("gachaticket", "gachaticket", i);
						// Types 1, 2 and 3 each choose a sprite; any other value keeps the current
						// sprite but is still stored as the box type.
						switch (strBoxType){
							case ("1") :
								transform.FindChild("Sprite/temp/Button_EventGacha").GetComponent<UISprite>().spriteName = "GiftBox_02";
								break;
							case ("2") :
								transform.FindChild("Sprite/temp/Button_EventGacha").GetComponent<UISprite>().spriteName = "GiftBox_01";
								break;
							case ("3") :
								transform.FindChild("Sprite/temp/Button_EventGacha").GetComponent<UISprite>().spriteName = "GiftBox_03";
								break;
						}

						strSelectedGachaBoxType = strBoxType;
						lEventGachaCloseTime = lClose;

						// The countdown runs at once and then every second; the break keeps only
						// the first open, unclaimed row.
						InvokeRepeating("GachaEventTimeInvoke", 0, 1);
						break;
					}
				}
			}
		}
		else{
			transform.FindChild("Sprite/temp/Button_EventGacha").gameObject.SetActive(false);
		}
	}

	IEnumerator tutoStart(){
		yield return null;

	}

	/// <summary>
	/// Hides the button once the close time is reached; otherwise shows hours:minutes left, e.g.
	/// 5,430,000 ms gives 1 hour and 1,830,000 ms, which is 30 whole minutes, so "01:30".
	/// </summary>
	void GachaEventTimeInvoke(){
		long nowTime = SelsaTra.getNowTime();
		if(nowTime >= lEventGachaCloseTime){
			CancelInvoke("GachaEventTimeInvoke");
			transform.FindChild("Sprite/temp/Button_EventGacha").gameObject.SetActive(false);
		}
		else{
			long timeInterval = lEventGachaCloseTime - nowTime;

			sb.Remove(0, sb.Length);
			sb.Append((timeInterval / 3600000).ToString("00"));
			sb.Append(":");
			sb.Append((timeInterval % 3600000 / 60000).ToString("00"));
			transform.FindChild("Sprite/temp/Button_EventGacha/Time").GetComponent<UILabel>().text = sb.ToString();
		}
	}

	/// <summary>
	/// Waits one frame, then starts at most one guided tutorial; when both markers are in the list,
	/// the plunder one wins.
	/// </summary>
	IEnumerator siTuto(){
		yield return null;
		if(UserData.userInfo.tutorialListInfo.Contains("210000")){
			SI_Mgr.Start_TutoPlunder();
		}else if(UserData.userInfo.tutorialListInfo.Contains("150000")){
			SI_Mgr.Start_TutoStore();
		}
	}

	/// <summary>
	/// Stops the countdown and hides the button so the next OnEnable starts from a hidden button,
	/// then closes any open sub-window.
	/// </summary>
	void OnDisable(){
		CancelInvoke("GachaEventTimeInvoke");
		transform.FindChild("Sprite/temp/Button_EventGacha").gameObject.SetActive(false);
		
		subWindowClose();
	}

	public void open(){
	}

	// 서브 윈도우 오픈
	private void subWindowOpen(string subWindowName){
		// Replaces subWindowGO without hiding the window held before; the child is found by path
		// under this object.
		subWindowGO = transform.FindChild(subWindowName).gameObject;
		subWindowGO.SetActive(true);
	}

	// 서브 윈도우 닫기
	private void subWindowClose(){
		if(subWindowGO != null){
			subWindowGO.SetActive(false);
			subWindowGO = null;
		}
	}

	/// <summary>
	/// Dispatches on the tapped object's name; any name not listed does nothing.
	/// </summary>
	private void iconTouch(GameObject go){
		switch(go.name){
			case("ButtonA"):
				{
					// All scene loads here except ButtonE's and Button_VIP's first call
					// setMoveHeroToManager.
					MainScene.my.setMoveHeroToManager();
					BlackScreenLoad.levelLoad("Castle");
				}
				break;
			case("ButtonE"):
				// Reads ilevel from the territory row whose idataindex is the player's territory:
				// below 8000 the character room opens in place and this UI is disabled, otherwise
				// a scene loads.
				if(int.Parse(AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex ,"ilevel")) < 8000){
					GameObject.Find("GameScene").transform.FindChild("UI Root/CharRoomUI").gameObject.SetActive(true);
					gameObject.SetActive(false);
				}else{
					BlackScreenLoad.levelLoad("01013001");
				}
				break;
			case("ConQuest"):
				{
					MainScene.my.setMoveHeroToManager();
					SI_Mgr.LoadLevel("World Map_Re");
				}
				break;
			case("ChatA_Button"):
				// ChatA's button shows the ChatB panel and hides itself; ChatB's button does the
				// reverse by showing ChatA's button and hiding its own parent.
				go.transform.parent.parent.FindChild("ChatB").gameObject.SetActive(true);
				go.SetActive(false);
				break;
			case("ChatB_Button"):
				go.transform.parent.parent.FindChild("ChatA/ChatA_Button").gameObject.SetActive(true);
				go.transform.parent.gameObject.SetActive(false);
				break;
			case("ButtonB"):
				MainScene.my.setMoveHeroToManager();
				BlackScreenLoad.levelLoad("Gold");
				break;
			case("ButtonC"):
				MainScene.my.setMoveHeroToManager();
				BlackScreenLoad.levelLoad("Forge");
				break;
			case("ButtonD"):
				MainScene.my.setMoveHeroToManager();
				BlackScreenLoad.levelLoad("Hero_Altar");
				break;
			case("Button_Plunder"):
				MainScene.my.setMoveHeroToManager();
				BlackScreenLoad.levelLoad("SK_Plunder_AA");
				break;
			case("Button_Slaver"):
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("준비중입니다."));
				break;
			case("Button_VIP"):
				BlackScreenLoad.levelLoad("SK_Bar");
				break;
			case("Merchant"):
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("준비중입니다."));
				break;			
			case("Button_Mail"):
				GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/MailBox").gameObject.SetActive(true);
				// Opening the panel also hides this button's Record_Count badge.
				go.transform.FindChild("Record_Count").gameObject.SetActive(false);
				break;
			case("Button_Quest"):
				GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/PlunderLog").gameObject.SetActive(true);
				go.transform.FindChild("Record_Count").gameObject.SetActive(false);
				break;
			case("Button_Record"):
				GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Achievement").gameObject.SetActive(true);
				go.transform.FindChild("Record_Count").gameObject.SetActive(false);
				break;
			case("Button_Guild"):
				GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Popup_Clan").gameObject.SetActive(true);
				break;
			case("Button_Boss"):
				MainScene.my.setMoveHeroToManager();
				BlackScreenLoad.levelLoad("RaidMap");
				break;			
			case("OptionL"):
				Option.my.open(OptionType.Main);
				break;
			case("Button_Defence"):
				// Defence mode is only entered when the territory index is above 1; otherwise the
				// tap does nothing.
				if(SelsaTra.getTerritoryIndex() > 1){
					SetModeDefence();
				}

				break;
			case("Button_Charge"):
				CreateChargePopup();
				break;
			case("Button_Coupon"):
				CreateCouponPopup();
				break;
			case("User_Info"):
				GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Popup_Profile").gameObject.SetActive(true);
				break;
			default:
				break;
		}
	}

	///// <summary> 충전버튼 팝업 열기 </summary>
	public void CreateChargePopup()
	{
		PublicPopup.chargePopupOpen(ChargePopupTab.diamond);
	}

	///// <summary> 쿠폰버튼 팝업 열기 </summary>
	public void CreateCouponPopup()
	{
		// The popup is created once from the YMManager prefab under a fixed name, so later taps
		// find and reactivate the same object.
		Transform coupon_popup = transform.FindChild("Cupon_Popup");
		
		// 생성된 팝업이 없을 경우만 생성
		if(coupon_popup == null)
		{
			GameObject instanceObj = (GameObject)GameObject.Instantiate (TorroRo.YMManager.my.prefabDic ["Cupon_Popup"]);
			coupon_popup = instanceObj.transform;
			coupon_popup.parent = transform;
			coupon_popup.name = "Cupon_Popup";
			// Scale is reset after parenting because assigning Transform.parent keeps the world
			// scale.
			coupon_popup.localScale = Vector3.one;
		}
		coupon_popup.gameObject.SetActive (true);
	}

	/// <summary>
	/// Hides the button at once; the server callback shows the box and the item named by the box
	/// type, starts the animation, stores the reply and records the event as claimed. The coroutine
	/// can start before the reply is stored because it reads it only after at least a one-second
	/// wait.
	/// </summary>
	private void CreateEventGachaPopup(GameObject go){
		transform.FindChild("Sprite/temp/Button_EventGacha").gameObject.SetActive(false);

		CyvotorRequests.RequestEventGacha(strSelectedGachaIndex, delegate(int code, string jsonString) {
			transform.FindChild("GachaBox").gameObject.SetActive(true);
			transform.FindChild("GachaBox/Item/" + strSelectedGachaBoxType).gameObject.SetActive(true);
			
			StartCoroutine("GachaBoxAniCoroutine");
			
			lastRecevedEventGachaDic = JsonParser.jsonReader(jsonString);

			UserData.userInfo.presentGachaHistory.Add(strSelectedGachaIndex);
		});
	}

	/// <summary>
	/// Asks the server whether the territory is being plundered: if so it shows a message;
	/// otherwise, if Arrangement/CameraPos exists, it hides this UI, the statue and units. It then
	/// either plays the camera's DC_001 clip and polls for its end, or zooms in directly unless the
	/// territory index is 99010001. Replies other than 200 and failed calls do nothing.
	/// </summary>
	private void SetModeDefence(){
		// 약탈중이면 튕겨냄
		LWClientApi.api ("user/defence/plunderState/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.GET, new Dictionary<string, string>(), delegate(int code, string text) {
			if(code == 200) {
				Dictionary<string, object> jDic2 = JsonParser.jsonReader (text);
				
				// The flag is compared in string form, so a JSON boolean true must print as
				// "True".
				string jDic2String = jDic2["inProgressSufferPlunder"].ToString();
				
				if(jDic2String.Equals("True")){
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("현재 다른유저에 의한 약탈이 진행중입니다.\\n약탈이 끝난 후 다시 시도해 주십시오.(최대 10분)"));
				}else{
					Transform arrangement = territory.transform.FindChild("Arrangement/CameraPos");
					if(arrangement != null){
						GameObject.Find("GameScene").transform.FindChild("UI Root/MainUI").gameObject.SetActive(false);
						
						Transform heroStatue = territory.transform.FindChild("HeroStatue");
						if(heroStatue != null){
							heroStatue.gameObject.SetActive(false);
						}
						territory.GetComponent<MainScene>().ActiveUnits(false);
						
						if(mainCamera.animation != null){
							mainCamera.animation.enabled = true;
							string aniName = SelsaTra.getTerritoryCameraAniName(mainCamera.animation, "DC_001");
							
							// Stopping and zeroing normalizedTime makes the clip always start from
							// its first frame.
							mainCamera.animation.Stop(aniName);
							mainCamera.animation[aniName].normalizedTime = 0;
							mainCamera.animation.Play(aniName);
							
							InvokeRepeating("InvokeCameraZoomIn", 0.0f, 0.02f);
						}else if(UserData.userInfo.myTerritoryIndex != "99010001"){
							CameraZoomIn();
						}
					}
				}
			}
		}, delegate(int code, string text) {
		});
	}
	
	/// <summary>
	/// Called every 0.02 s until the camera clip stops; it then zooms in, stops and disables the
	/// animation, and cancels the repeating call.
	/// </summary>
	private void InvokeCameraZoomIn(){
		if(!mainCamera.animation.isPlaying){
			CameraZoomIn();
			if(mainCamera.animation){
				mainCamera.animation.Stop(SelsaTra.getTerritoryCameraAniName(mainCamera.animation, "DC_001"));
				mainCamera.animation.enabled = false;
			}
			
			CancelInvoke();
		}
	}
	
	/// <summary>
	/// Switches to defence arrangement: it hides this UI and shows the deck and resource UI and the
	/// arrangement objects. It then marks impossible areas red, puts the deck map in Normal mode
	/// with heroes in defence mode, and refreshes the deck UI last.
	/// </summary>
	private void CameraZoomIn(){
		GameObject.Find("GameScene").transform.FindChild("UI Root/MainUI").gameObject.SetActive(false);
		
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/DefenseDeckUI").gameObject.SetActive(true);
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResourceTap").gameObject.SetActive(true);
		
		territory.FindChild("Arrangement/SelectBox").gameObject.SetActive(true);
		territory.FindChild("Arrangement/SelectBox/Weapon").gameObject.SetActive(true);
		territory.FindChild("Arrangement/Arrangement").gameObject.SetActive(true);

		DefenceDeckMap ddMap = territory.GetComponent<DefenceDeckMap>();
		
		ddMap.setImpossibleAreaRed("Arrangement/SelectBox/Impossible", true);
		
		territory.FindChild("Arrangement/SettingLine").gameObject.SetActive(true);
		
		ddMap.SceneMode = DefenceDeckMap._SceneMode.Normal;
		ddMap.SetHeroDefenceMode();
		
		DefenceDeckUI ddUI = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/DefenseDeckUI").GetComponent<DefenceDeckUI>();
		ddUI.UpdateUI();
	}
	
	/// <summary>
	/// Waits in 0.05 s steps for the box's current clip to end, then plays a sound and clip 02. It
	/// waits at least one second and until that clip ends, hides the item children and shows the
	/// reward for itemType.
	/// </summary>
	private IEnumerator GachaBoxAniCoroutine(){
		Transform gachaBox = transform.FindChild("GachaBox");
		while(transform.FindChild("GachaBox").animation.isPlaying){
			yield return new WaitForSeconds(0.05f);
		}
		SoundManager.my.effectSoundPlay("box_gacha");
		transform.FindChild("GachaBox").animation.Play("02");
		
		yield return new WaitForSeconds(1.0f);
		
		while(transform.FindChild("GachaBox").animation.isPlaying){
			yield return new WaitForSeconds(0.05f);
		}
		
		Transform item = transform.FindChild("GachaBox/Item");
		item.GetChild(0).gameObject.SetActive(false);
		item.GetChild(1).gameObject.SetActive(false);
		item.GetChild(2).gameObject.SetActive(false);

		if(lastRecevedEventGachaDic != null){
			string type = lastRecevedEventGachaDic["itemType"].ToString();

			string strItemIndex;

			// type: 0-아이템 1-금괴 2-꼬깔콘(?) 3-몬스터 4-다이아 5-골드 6-명예포인트 7-입장권 8-회복약
			switch (type){
			// Types 0 to 2 use the item result popup, 3 the monster popup, and 4 to 8 a card popup
			// with the count; any other type shows nothing, but the filters still switch
			// afterward.
			case ("0") :
			case ("1") :
			case ("2") :
				strItemIndex = lastRecevedEventGachaDic["itemIndex"].ToString();
				PublicPopup.itemResultItem(new Item(int.Parse(strItemIndex), 0, 0));
				break;
			case ("3") :
				strItemIndex = lastRecevedEventGachaDic["itemIndex"].ToString();
				PublicPopup.monResultItem(new Monster(int.Parse(strItemIndex), 0, 0));
				break;
			case ("4") :
				BrisaDex.My.OpenEventGachaPopup("DiaCard", LanguageMgr._Instance.getInCodeLanguageString("다이아 x")+ lastRecevedEventGachaDic["itemCount"].ToString());
				break;
			case ("5") :
				BrisaDex.My.OpenEventGachaPopup("GoldCard", LanguageMgr._Instance.getInCodeLanguageString("골드 x") + lastRecevedEventGachaDic["itemCount"].ToString());
				break;
			case ("6") :
				BrisaDex.My.OpenEventGachaPopup("HonorCard", LanguageMgr._Instance.getInCodeLanguageString("명예포인트 x") + lastRecevedEventGachaDic["itemCount"].ToString());
				break;
			case ("7") :
				BrisaDex.My.OpenEventGachaPopup("TicketCard", LanguageMgr._Instance.getInCodeLanguageString("입장권 x") + lastRecevedEventGachaDic["itemCount"].ToString());
				break;
			case ("8") :
				BrisaDex.My.OpenEventGachaPopup("PotionCard", LanguageMgr._Instance.getInCodeLanguageString("회복약 x") + lastRecevedEventGachaDic["itemCount"].ToString());
				break;
			}
		}
		
		// Two seconds after the result, Filter2 replaces Filter; CloseGachaBox switches them back
		// for the next claim.
		yield return new WaitForSeconds(2.0f);

		gachaBox.FindChild("Filter2").gameObject.SetActive(true);
		gachaBox.FindChild("Filter").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Restores the filter pair, hides the box, closes both result popups and then tells the player
	/// the reward went to the mailbox.
	/// </summary>
	private void CloseGachaBox(GameObject go){
		Transform gachaBox = transform.FindChild("GachaBox");
		gachaBox.FindChild("Filter").gameObject.SetActive(true);
		gachaBox.FindChild("Filter2").gameObject.SetActive(false);
		gachaBox.gameObject.SetActive(false);
		// 가챠결과 포풉 닫기
		PublicPopup.My.close();
		BrisaDex.My.ClosePopup();
		
		PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("우편함으로 보상이 지급되었습니다."));
	}


	/// <summary>
	/// Acts only while marker 36000 is present, 159999 is absent and no review was granted. After
	/// the store page opens, a return within 5 whole seconds re-prompts the first time; a slower
	/// return, or any later return, grants 10 diamonds and marks the review done. Example: back
	/// after 3 s on the first try asks again, and back after 3 s on the second try grants.
	/// </summary>
	public void OnApplicationPause(bool isPause){
		if(!UserData.userInfo.isReview && UserData.userInfo.tutorialListInfo.Contains("36000") && !UserData.userInfo.tutorialListInfo.Contains("159999")){
			if(isPause){
				pauseTime = System.DateTime.Now.Ticks;
			}else if(isReviewUrlOpened){
				isReviewUrlOpened = false;
				if((System.DateTime.Now.Ticks - pauseTime)/10000000 < 5 && !isReviewUrlPageView){
					isReviewUrlPageView = true;
					review();
				}else{
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("참여해 주셔서 감사합니다!!"));
					UserData.userInfo.resourcesSet(ResourcesName.diamond, (UserData.userInfo.resourcesGet(ResourcesName.diamond)+10));
					ResLabel.labelUpdate();
					UserData.userInfo.isReview = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Prompts only under the same marker and isReview conditions as OnApplicationPause, with the
	/// retry wording once isReviewUrlPageView is set. Accepting sets isReviewUrlOpened and opens a
	/// store page chosen by platform, then by package name. Declining sends marker 159999 to the
	/// server and adds it locally, so this check fails afterward.
	/// </summary>
	public void review(){
		if(UserData.userInfo.tutorialListInfo.Contains("36000") && !UserData.userInfo.tutorialListInfo.Contains("159999") && !UserData.userInfo.isReview){
			PublicPopup.yesAnoPopupOpen(isReviewUrlPageView ? 
			                            LanguageMgr._Instance.getInCodeLanguageString("리뷰가 작성되지 않았습니다.\\n리뷰를 다시 작성하시겠습니까?") :
			                            LanguageMgr._Instance.getInCodeLanguageString("리뷰를 작성해주시면 다이아 x 5개를 드립니다.\\n리뷰를 작성하시겠습니까?"), 
			                                    delegate(){
				Application.runInBackground = false;
				isReviewUrlOpened = true;
				string package = Android_Native_Mgr.Instance.Package;
				if(Application.platform == RuntimePlatform.IPhonePlayer){
					Application.OpenURL("itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?type=Purple+Software&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&id=APP_STORE_ID");
				}else if(package.Contains("google")){
					Application.OpenURL("https://play.google.com/store/apps/details?id=PLAY_STORE_PACKAGE_ID");
				}else if(package.Contains("nstore")){
					Application.OpenURL("appstore://store?version=7&action=view&originalProductId=NSTORE_PRODUCT_ID");
				}else if(package.Contains("tstore")){
					Application.OpenURL("http://onesto.re//TSTORE_PRODUCT_ID");
				}else{
					Application.OpenURL("https://play.google.com/store/apps/details?id=PLAY_STORE_PACKAGE_ID");
				}
			}, delegate(){
				string result = CLogicClients.Instance.simulate("user/tutorial/update/", REST.HTTPMethod.PUT, new Dictionary<string, string>(){{"index","159999"}});
				UserData.userInfo.tutorialListInfo.Add("159999");
			});
		}
	}
}
