/*
 * Runs a stage-selection panel for one territory of the selected kingdom. open stores the
 * territory index, sets its banners and title, switches to the story tab and rebuilds the
 * scrolling stage list from XML sheet rows and the user's saved progress. Building the list
 * highlights one entry and fills the side panel: monster icons and time limits for a story stage,
 * or a description and up to three reward icons for a mission. The start button then either claims
 * a finished mission's reward with a POST request, or checks action points and free inventory
 * slots, sends a start request, queues battle rounds into BattleUI, spends action points and loads
 * the battle scene. The static selectStoryTap flag, curSelectStageName and curSelectStageSprite
 * carry state between these steps, so the list must be built before touchStage or stagePopupOpen
 * reads them.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Single panel component reached through the static My property, whose static accessors forward to
/// the instance fields.
/// </summary>
public class StageSelect : MonoBehaviour
{
	/// <summary>
	/// 1-based territory index within the current kingdom; the code subtracts 1 before indexing
	/// DominionList and XML rows.
	/// </summary>
	private int curKDIndex;
	/// <summary>
	/// Reading this goes through My, so it triggers the scene lookup if no instance is cached yet.
	/// </summary>
	public static int CurKDindex {get{return My.curKDIndex;}}
	private GameObject label;

	/// <summary>
	/// True while the story tab is active and false for the mission tab; open, smTapSelect,
	/// touchStage, stagePopupOpen and stageopen all read or set it.
	/// </summary>
	public static bool selectStoryTap = false;

	private static StageSelect my;
	/// <summary>
	/// The lookup path must exist in the scene the first time My is read; after that the component
	/// stays cached in my.
	/// </summary>
	public static StageSelect My{get{
			if(my == null){
				my = GameObject.Find("UI Root").transform.FindChild("StageSelectMapUI/StageSelect").gameObject.GetComponent<StageSelect>();
			}
			return my;
		}}

	private UISprite curSelectStageSprite;
	/// <summary>
	/// Name of the highlighted list button, for example Button_Story12 or Button_Mission30; an
	/// empty string means nothing is highlighted.
	/// </summary>
	private string curSelectStageName = string.Empty;
	/// <summary>
	/// Index of the launched stage with its button prefix removed, set by stageopen and also used
	/// by stageStart.
	/// </summary>
	private string stageName;
	public static string StageName{get{return My.stageName;}}
	public string missionName;
	/// <summary>
	/// Chosen in stageopen together with stageIndexKeyName; stageStart compares it with
	/// kingdomstagesetup to choose between the story request and the mission request.
	/// </summary>
	public static string stageSetupSheetName;
	public static string stageIndexKeyName;

	/// <summary>
	/// Reward ids per reward slot (A, B, C), filled by missionSideInfo and read by itemTouch using
	/// the slot letter.
	/// </summary>
	private string[] rewordIndex = new string[3];
	/// <summary>
	/// Monster ids per enemy slot (A, B, C), filled by storySideInfo and read by monTouch.
	/// </summary>
	private string[] monIndex = new string[3];


	private int curSelectIconIndex;

	/// <summary>
	/// Request form built by stageStart for the start call, kept in a static field.
	/// </summary>
	public static Dictionary<string, string> TempMapForm;

	/// <summary>
	/// The index must be stored first, because stageKDSet and stageScrollSet read curKDIndex.
	/// smTapSelect only rebuilds when the Story tab sprite lacks "On", so the explicit
	/// stageScrollSet call makes sure the list is always rebuilt, even when the tab was already on.
	/// </summary>
	public void open(int KDIndex)
	{
		curKDIndex = KDIndex;
		gameObject.SetActive(true);
		stageKDSet ();
		selectStoryTap = true;
		smTapSelect (transform.FindChild ("SelectTap/Story").gameObject);
		stageScrollSet ();	
	}
	
	/// <summary>
	/// Clearing both fields keeps touchStage from writing to a sprite that belonged to a list the
	/// next open will destroy.
	/// </summary>
	public void close()
	{
		curSelectStageName = string.Empty;
		curSelectStageSprite = null;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Sprite names use two-digit padding: kingdom index 0 and territory 3 give Icon_0103 and
	/// StageTap_03, and the minimap becomes Minimap_Stage_03.
	/// </summary>
	private void stageKDSet()
	{
		Transform kdChange = transform.FindChild("KDChange");
		StringBuilder sb = new StringBuilder();
		sb.Append("Icon_");
		sb.Append((StageSelectMapUI.CurSelectKindomIndex + 1).ToString("00"));
		sb.Append(curKDIndex.ToString("00"));
		UIAtlasManager.my.spriteNameToSet(kdChange.FindChild("TopSprite").GetComponent<UISprite>(),sb.ToString());
		UIAtlasManager.my.spriteNameToSet(kdChange.FindChild("TopSprite").GetComponent<UISprite>(),"StageTap_"+curKDIndex.ToString("00"));

		// The territory name comes from a column picked by the language manager, at row
		// curKDIndex-1.
		kdChange.FindChild("Label").GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem("territoryinfo" , LanguageMgr._Instance.getSheetLanguageString("sterritoryname") , curKDIndex-1);
		transform.FindChild("Story/Map").gameObject.GetComponent<UISprite>().spriteName = "Minimap_Stage_"+curKDIndex.ToString("00");

		transform.FindChild("Stage_Scroll/Button_Mission/Back").gameObject.GetComponent<UISprite>().spriteName = "Stage_Nomal_"+curKDIndex.ToString("00");
		transform.FindChild("Stage_Scroll/Button_Story/Back").gameObject.GetComponent<UISprite>().spriteName = "Stage_Nomal_"+curKDIndex.ToString("00");
	}
	
	/// <summary>
	/// Treats a tab sprite name containing "On" as the selected state. Touching the tab that is
	/// already selected does nothing. Touching the other tab flips both tab sprites, swaps the
	/// Story and Mission side panels, sets selectStoryTap and rebuilds the list for that mode.
	/// </summary>
	private void smTapSelect(GameObject go)
	{
		string brt = go.GetComponent<UISprite>().spriteName;
		
		if(go.name.Equals("Story") && !brt.Contains("On"))
		{
			selectStoryTap = true;
					go.GetComponent<UISprite>().spriteName = "Button_StoryOn";
			go.transform.parent.FindChild("Mission").gameObject.GetComponent<UISprite>().spriteName = "Button_MissionOFF";
			transform.FindChild("Story").gameObject.SetActive(true);
			transform.FindChild("Mission").gameObject.SetActive(false);

			stageScrollSet();
		}
		else if(go.name.Equals("Mission") && !brt.Contains("On"))
		{
			selectStoryTap = false;
					go.GetComponent<UISprite>().spriteName = "Button_MissionOn";
			go.transform.parent.FindChild("Story").gameObject.GetComponent<UISprite>().spriteName = "Button_StoryOff";
			transform.FindChild("Story").gameObject.SetActive(false);
			transform.FindChild("Mission").gameObject.SetActive(true);				
			
			stageScrollSet();
		}
	}

	/// <summary>
	/// Stores the kingdom index on the map UI and only moves on to the next stage when the story
	/// tab was active.
	/// </summary>
	public void resultNextStageSelect(int curSelectKindomIndex)
	{
		StageSelectMapUI.tempSelectKingdomIndex = curSelectKindomIndex;
		if(selectStoryTap)resultNextStageSelect_ ();
	}

	/// <summary>
	/// open rebuilds the list and overwrites curSelectStageName, so the previous selection is saved
	/// first. Example: Button_Story12 gives tempNum 12, so the code looks for Button_Story13 as the
	/// next stage.
	/// </summary>
	public void resultNextStageSelect_()
	{
		string tempStageName = curSelectStageName;
		open(CurKDindex);
		if(!selectStoryTap)return;
		Debug.Log (tempStageName);
		StringBuilder sb = new StringBuilder();
		// int.Parse throws if the saved name is not Button_Story followed by digits, for example
		// when it is empty.
		int tempNum = int.Parse(tempStageName.Replace("Button_Story",string.Empty));
		sb.Append ("Button_Story");
		sb.Append (tempNum+1);
		Transform next = transform.FindChild("Stage_Scroll/Scroll View").FindChild(sb.ToString());
		sb = new StringBuilder();
		sb.Append ("Button_Story");
		sb.Append (tempNum);
		Transform cur = transform.FindChild("Stage_Scroll/Scroll View").FindChild(sb.ToString());
		// Reverses the row layout y = 130 - 90*row used in stageScrollSet: y 130 gives row 0 and y
		// -50 gives row 2.
		int step = (int)(cur.localPosition.y-130f)/-90;
		// The clear count is read with the unclamped row, so it belongs to the stage that was just
		// played.
		int stageClearCnt = UserData.userInfo.kingdomData[StageSelectMapUI.CurSelectKindomIndex].DominionList[CurKDindex-1].KingdomStageList[step].StageClearCount;
		// Clamps the row to the range 2 to childCount-2 so the scroll target stays inside the
		// list.
		if (step < 2) step = 2;
		else if(step > cur.parent.childCount-2) step = cur.parent.childCount-2;
		// Scrolls 0.283 units for each row past the second, minus the rows the view is already
		// offset by, computed as (y+64)/90 from the scroll view's current local y.
		cur.parent.gameObject.GetComponent<UIScrollView>().MoveAbsolute(Vector3.up*0.283f*(step-2) + Vector3.down*(((int)cur.parent.localPosition.y+64)/90*0.283f));
		// Moves the highlight to the next stage if there is one; after the last stage the current
		// stage stays highlighted.
		if (next!=null) touchStage(next.gameObject);
		else touchStage(cur.gameObject);

		// A clear count below 2 is taken as a first clear. The open effect and sound play only on
		// a button that does not already show its clear sprite.
		if(stageClearCnt<2)
		{
			if(next!=null)
			{
				next.FindChild("OpenEffect").gameObject.SetActive(!next.FindChild("ClearSprite").gameObject.activeSelf);
				if(next.FindChild("OpenEffect").gameObject.activeSelf)
					SoundManager.my.effectSoundPlay("stageopen");
			}
			else
			{
				cur.FindChild("OpenEffect").gameObject.SetActive(!cur.FindChild("ClearSprite").gameObject.activeSelf);
				if(cur.FindChild("OpenEffect").gameObject.activeSelf)
					SoundManager.my.effectSoundPlay("stageopen");
			}
		}
	}

	/// <summary>
	/// Does nothing if the button is already highlighted. Otherwise the previous highlight is
	/// blanked and this button gets the World_StageSelect sprite from the Light atlas.
	/// </summary>
	private void touchStage(GameObject go)
	{
		if(curSelectStageName.Equals(go.name))return;

		// A non-empty curSelectStageName implies curSelectStageSprite is set; close and
		// stageScrollSet keep the two in step.
		if(!curSelectStageName.Equals(string.Empty))curSelectStageSprite.spriteName = string.Empty;
		curSelectStageSprite = go.GetComponent<UISprite>();
		curSelectStageSprite.atlas = UIAtlasManager.my.getAtlas("Light");
		curSelectStageSprite.spriteName = "World_StageSelect";
		curSelectStageSprite.MakePixelPerfect();
		
		curSelectStageName = go.name;
		if(selectStoryTap)
		{
			storySideInfo(go.name.Replace("Button_Story",string.Empty));
			transform.Find("ButtonStart").GetComponent<UISprite>().spriteName = "World_StartBattle";
		}
		else
		{
			missionSideInfo(go.name.Replace("Button_Mission",string.Empty));
			// The clear label has the form "3/5" plus a language suffix. After the suffix is
			// removed and the text split on '/', equal parts such as "5/5" turn the start button
			// into the reward button.
			string[] temp = go.transform.FindChild("ClearCountLabel").gameObject.GetComponent<UILabel>().text.Replace(LanguageMgr._Instance.getInCodeLanguageString(" 클리어"),string.Empty).Split('/');
			transform.Find("ButtonStart").GetComponent<UISprite>().spriteName = temp[0]==temp[1]?"World_Reword":"World_StartBattle"; 
		}
	}		

	/// <summary>
	/// Fills the enemy slots Mon_A to Mon_C from the imobinfo1 to imobinfo3 columns. A value of
	/// "-1" marks an empty slot, which gets the IconEl_1 placeholder and leaves monIndex untouched.
	/// </summary>
	private void storySideInfo(string stageIndex)
	{
		for(int i = 1; i < 4; i++)
		{
			UISprite monSprite = transform.Find("Story/Monster_icon/Mon_"+((char)('A'+(i-1))).ToString()).gameObject.GetComponent<UISprite>();
			if(AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup","istageindex",stageIndex,"imobinfo"+i)!="-1")
			{
				monIndex[i-1] = AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup","istageindex",stageIndex,"imobinfo"+i);
				monSprite.spriteName = AutoXmlParser.Instance.getAttributeFind("normalmob","idataindex",monIndex[i-1],"iiconindex");
				monSprite.atlas = UIAtlasManager.my.getAtlas(UIAtlasManager.my.getSpriteAtlasName(monSprite.spriteName));
			}
			else
			{
				monSprite.spriteName = "IconEl_1";
				monSprite.atlas = UIAtlasManager.my.getAtlas(UIAtlasManager.my.getSpriteAtlasName(monSprite.spriteName));
			}
		}
		for(int i = 1; i<4; i++)
		{
			// Splits seconds into minutes and seconds: 125 becomes 2 with the minute suffix, then
			// 5 with the second suffix. 45 shows only seconds, because 45/60 is 0.
			int tt = int.Parse(AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup","istageindex",stageIndex,"itime"+i));
			StringBuilder sb = new StringBuilder();
			if(tt/60 > 0){
				sb.Append(tt/60);sb.Append(LanguageMgr._Instance.getInCodeLanguageString("분 "));
			}sb.Append(tt%60);sb.Append(LanguageMgr._Instance.getInCodeLanguageString("초"));
			transform.Find("Story/Map/timeLabel"+i).gameObject.GetComponent<UILabel>().text = sb.ToString();
		}

		// Copies the medal sprite from the matching list button, so Button_Story plus the index
		// must already exist in the scroll view.
		transform.Find("Story/Map/Order").gameObject.GetComponent<UISprite>().spriteName = 
			transform.FindChild("Stage_Scroll").FindChild("Scroll View/Button_Story"+stageIndex).transform.FindChild("Order").gameObject.GetComponent<UISprite>().spriteName;
	}

	/// <summary>
	/// Shows the mission description, resets all three reward slots to the placeholder, then fills
	/// them in a fixed order: follower, weapon, armor, accessory. Columns holding "-1" are skipped,
	/// so the filled rewards sit in consecutive slots starting at A.
	/// </summary>
	private void missionSideInfo(string missionIndex)
	{
		UILabel missionLabel = transform.Find("Mission/Scroll View/Label").gameObject.GetComponent<UILabel>();
		missionLabel.text = AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",missionIndex,LanguageMgr._Instance.getSheetLanguageString("sdescription"));
		missionLabel.ResizeCollider();
		missionLabel.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
		
		missionLabel.multiLine = true;

		int idx = 0;
		for(int i = 0; i < 3; i++)
		{
			UISprite emptySprite = transform.Find("Mission/Item_icon/Item_"+((char)('A'+i)).ToString()).gameObject.GetComponent<UISprite>();
			emptySprite.spriteName = "IconEl_1";
			emptySprite.atlas = UIAtlasManager.my.getAtlas(UIAtlasManager.my.getSpriteAtlasName(emptySprite.spriteName));
		}
		// itemSprite always points at the next free slot, and idx moves forward only after a slot
		// has been filled.
		UISprite itemSprite = transform.Find("Mission/Item_icon/Item_"+((char)('A'+idx)).ToString()).gameObject.GetComponent<UISprite>();
		if(AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",missionIndex,"ifollower2")!="-1")
		{
			rewordIndex[idx] = AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",missionIndex,"ifollower2");
			itemSprite.spriteName = AutoXmlParser.Instance.getAttributeFind("follower","idataindex",rewordIndex[idx],"iiconindex");
			itemSprite.atlas = UIAtlasManager.my.getAtlas(UIAtlasManager.my.getSpriteAtlasName(itemSprite.spriteName));
			if(++idx < 3) itemSprite = transform.Find("Mission/Item_icon/Item_"+((char)('A'+idx)).ToString()).gameObject.GetComponent<UISprite>();
		}
		if(AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",missionIndex,"iweapon2")!="-1")
		{
			rewordIndex[idx] = AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",missionIndex,"iweapon2");
			itemSprite.spriteName = AutoXmlParser.Instance.getAttributeFind("arms","iitemdataindex",rewordIndex[idx],"iiconindex");
			itemSprite.atlas = UIAtlasManager.my.getAtlas(UIAtlasManager.my.getSpriteAtlasName(itemSprite.spriteName));
			if(++idx < 3) itemSprite = transform.Find("Mission/Item_icon/Item_"+((char)('A'+idx)).ToString()).gameObject.GetComponent<UISprite>();
		}		
		if(AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",missionIndex,"parmor2")!="-1")
		{
			rewordIndex[idx] = AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",missionIndex,"parmor2");
			itemSprite.spriteName = AutoXmlParser.Instance.getAttributeFind("armor","iitemdataindex",rewordIndex[idx],"iiconindex");
			itemSprite.atlas = UIAtlasManager.my.getAtlas(UIAtlasManager.my.getSpriteAtlasName(itemSprite.spriteName));
			if(++idx < 3) itemSprite = transform.Find("Mission/Item_icon/Item_"+((char)('A'+idx)).ToString()).gameObject.GetComponent<UISprite>();
		}	
		// Only this fourth candidate needs the idx < 3 check, because the three earlier ones can
		// fill every slot.
		if(idx < 3 && AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",missionIndex,"passistequip2")!="-1")
		{
			rewordIndex[idx] = AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",missionIndex,"passistequip2");
			itemSprite.spriteName = AutoXmlParser.Instance.getAttributeFind("accessary","iitemdataindex",rewordIndex[idx],"iiconindex");
			itemSprite.atlas = UIAtlasManager.my.getAtlas(UIAtlasManager.my.getSpriteAtlasName(itemSprite.spriteName));
			if(++idx < 3) itemSprite = transform.Find("Mission/Item_icon/Item_"+((char)('A'+idx)).ToString()).gameObject.GetComponent<UISprite>();
		}
	}

	/// <summary>
	/// The start button's sprite decides the action. World_Reword asks for confirmation and then
	/// claims the reward; any other sprite launches the highlighted stage.
	/// </summary>
	private void stagePopupOpen(GameObject go)
	{
		if(go.GetComponent<UISprite>().spriteName == "World_Reword")
		{
			PublicPopup.textPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("보상을 받으시겠습니까?"),()=>{
				string url = @"user/kingdom/mission/clear/"+UserData.UserSaveData.Uuid;
				REST.HTTPMethod method = REST.HTTPMethod.POST;
				Dictionary<string, string> form = new Dictionary<string, string>();
				// The request carries the kingdom index from kingdominfo, the mission map index
				// from missionlist row CurKDindex-1, and the mission index taken from the
				// highlighted button name.
				form.Add("k_idx",AutoXmlParser.Instance.getXmlAttributeIndexItem("kingdominfo","ikingdomindex",StageSelectMapUI.CurSelectKindomIndex));
				form.Add("m_idx",AutoXmlParser.Instance.getXmlAttributeIndexItem("missionlist","ikingdommap",CurKDindex-1));
				form.Add("s_idx",curSelectStageName.Replace("Button_Mission",string.Empty));
				LWClientApi.api(url,method,form,(code,jsonString)=>{
					Dictionary<string, object> temp = JsonParser.jsonReader(jsonString);
					string rewardMessage = temp["rewardIndex"].ToString();
					// Remove(4) keeps the first four characters of the reward id. Ids starting
					// with 9905 are shown as a Monster popup, all others as an Item popup, and
					// both are recorded with the rewardKey from the response.
					if(rewardMessage.Remove(4)=="9905")
					{
						PublicPopup.monPublicPopupOpen(new Monster(int.Parse(rewardMessage),0f,0));
						UserData.userInfo.missionRewardAdd(rewardMessage,temp["rewardKey"].ToString());
					}
					else
					{
						PublicPopup.itemPublicPopupOpen(new Item(int.Parse(rewardMessage),0f,0));
						UserData.userInfo.missionRewardAdd(rewardMessage,temp["rewardKey"].ToString());
					}
					// Setting MissionClear to 2 makes the rebuilt list skip this mission, because
					// stageScrollSet leaves out missions in that state.
					UserData.userInfo.kingdomData[StageSelectMapUI.CurSelectKindomIndex].DominionList[CurKDindex-1].MissionStageList.Find(delegate(Mission x) {
						return x.StageIndex == curSelectStageName.Replace("Button_Mission",string.Empty);
					}).MissionClear = 2;
					stageScrollSet();
				},(code,jsonString)=>{
					// Code 400 shows a generic failure popup and 500 shows the server's errMsg;
					// any other failure code shows nothing.
					if(code == 400){
						PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("통신 실패"));
					} else if(code == 500){
						PublicPopup.okPopupOpen(JsonParser.jsonStringReader(jsonString)["errMsg"]);
					}

				}
				);
			},null);
		}
		else
		{
			// Removes the button prefix for the active tab, so Button_Mission30 becomes 30.
			string stageName = string.Empty;
			if(selectStoryTap) stageName = curSelectStageName.Replace("Button_Story",string.Empty); 
			else stageName = curSelectStageName.Replace("Button_Mission",string.Empty);
			
			stageopen (stageName);
			
		}
	}

	/// <summary>
	/// Picks the story or mission sheet and its key column, then builds the battle rounds. Round 1
	/// always starts a fresh list; rounds 2 to 5 are added only when their column is not "-1"; a
	/// siege round, if present, is added last and sets isBoss.
	/// </summary>
	public void stageopen(string stageName)
	{
		Debug.Log (stageName);
		this.stageName = stageName;

		stageSetupSheetName = selectStoryTap ? "kingdomstagesetup" : "missionstagesetup";
		stageIndexKeyName = selectStoryTap ? "istageindex" : "imissionindex";

		BattleUI.My.setRoundList (new string[]{AutoXmlParser.Instance.getAttributeFind (stageSetupSheetName,stageIndexKeyName,this.stageName,"icamproundsetup1")});

		for(int i = 2; i < 6; i++)
		{
			string roundString = AutoXmlParser.Instance.getAttributeFind (stageSetupSheetName, stageIndexKeyName, this.stageName, "icamproundsetup"+i);
			if(roundString != "-1")
				BattleUI.My.addRoundList(roundString);
		}

		BattleUI.My.isBoss = false;
		string bossRond = AutoXmlParser.Instance.getAttributeFind (stageSetupSheetName,stageIndexKeyName,this.stageName,"isiegewarfare");
		if(bossRond != "-1") {
			BattleUI.My.isBoss = true;
			BattleUI.My.addRoundList(bossRond);
		}

		stageStart ();
	}

	/// <summary>
	/// Set by stageStart: true only for a story stage listed in herodefault that the user has not
	/// cleared.
	/// </summary>
	public static bool isGetHeroStage;

	/// <summary>
	/// Checks are made in order: every placed character must have action points, then there must be
	/// at least one free item slot and one free follower slot (counted as null entries). Only after
	/// that is the start request sent.
	/// </summary>
	private void stageStart()
	{
		isGetHeroStage = false;
		int invCheck = 0;
		int monInvCheck = 0;
		for(int i = 0; i<  UserData.userInfo.battlePosition.Length; i++)
		{
			// battlePosition holds character indices, and values of 0 or less are empty positions.
			// Any placed character with no action points stops the start.
			if(UserData.userInfo.battlePosition[i]>0 && UserData.userInfo.charList.Find(delegate(Char x) {
				return x.CharIndex == UserData.userInfo.battlePosition[i];
			}).ActionPoint <= 0)
			{
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("행동력이 0인 캐릭터는 전투에 참여할수 없습니다"));
				return;
			}
		}
		
		for(int i = 0; i < UserData.userInfo.hasItem.Count; i++)
		{
			if(UserData.userInfo.hasItem[i] == null) invCheck++;
		}
		for(int i = 0; i < UserData.userInfo.hasMonster.Count; i++)
		{
			if(UserData.userInfo.hasMonster[i] == null) monInvCheck++;
		}

		// Only one prompt appears; when both inventories are full, the item inventory prompt wins.
		if(invCheck < 1)
		{
			PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("아이템 인벤토리가 부족합니다\\n" +
			            "아이템 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), ()=>{ UserData.userInfo.buyItemInv(null);}, null);
		}
		else if(monInvCheck < 1)
		{
			PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("추종자 인벤토리가 부족합니다\\n" +
			            "추종자 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), ()=>{ UserData.userInfo.buymonInv(null); }, null);
		}
		else
		{
			if (stageSetupSheetName == "kingdomstagesetup")
			{
				// A hero stage that is not yet cleared needs at least three free slots in each
				// inventory before it may start.
				if (AutoXmlParser.Instance.sheetAttributeFind("herodefault", "istage", stageName) >= 0)
				{
					 isGetHeroStage = UserData.userInfo.isStageClear(stageName).Equals(false);
				}
				else isGetHeroStage = false;

				if(isGetHeroStage)
				{
					if(invCheck < 3 || monInvCheck < 3)
					{
						if(invCheck < 3)
						{
							PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("아이템 인벤토리가 부족합니다\\n" +
							                            "아이템 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), ()=>{ UserData.userInfo.buyItemInv(null);}, null);
						}
						else if(monInvCheck < 3)
						{
							PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("추종자 인벤토리가 부족합니다\\n" +
							                            "추종자 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), ()=>{ UserData.userInfo.buymonInv(null); }, null);
						}
						return;
					}
				}
				Debug.Log(AutoXmlParser.Instance.getXmlAttributeIndexItem("territoryinfo","iterritoryindex",CurKDindex-1+StageSelectMapUI.CurSelectKindomIndex*7));
				// The territory row is curKDIndex-1 + kingdom index*7; for example kingdom 1 and
				// territory 3 give row 9.
				TempMapForm = new Dictionary<string, string>()
					.addPObject(new object[]{"k_idx",AutoXmlParser.Instance.getXmlAttributeIndexItem("kingdominfo","ikingdomindex",StageSelectMapUI.CurSelectKindomIndex)})
						.addPObject(new object[]{"d_idx",AutoXmlParser.Instance.getXmlAttributeIndexItem("territoryinfo","iterritoryindex",CurKDindex-1+StageSelectMapUI.CurSelectKindomIndex*7)})
						.addPObject(new object[]{"s_idx",stageName});
				// A response string longer than one character counts as success and is parsed as
				// JSON.
				string serverCheck = CLogicClients.Instance
						.simulate(@"user/kingdom/stage/start/",REST.HTTPMethod.POST,TempMapForm);
				if(serverCheck.Length > 1){
					Dictionary<string, object> dic = JsonParser.jsonReader(serverCheck);
					// Per-round coin rates from the response, stored on BattleUI.
					BattleUI.My.roundCoin = (int[])dic["stageRoundRate"];
					// Milliseconds since the Unix epoch: 10000 ticks make one millisecond.
					long serverTime = (System.DateTime.UtcNow.Ticks - new System.DateTime(1970,1,1,0,0,0).Ticks)/10000;
					for(int i = 0; i<  UserData.userInfo.battlePosition.Length; i++)
					{
						if(UserData.userInfo.battlePosition[i]>0)
						{
							// Each placed character loses one action point. If its NextAPTime is
							// 0, it is set to now.
							UserData.userInfo.charList[UserData.userInfo.battlePosition[i]-1].ActionPoint--;
							if(UserData.userInfo.charList[UserData.userInfo.battlePosition[i]-1].NextAPTime == 0)
								UserData.userInfo.charList[UserData.userInfo.battlePosition[i]-1].NextAPTime = serverTime;
						}
					}
					// The panel is hidden before the battle scene loads.
					this.gameObject.SetActive(false);
					BlackScreenLoad.levelLoad("runViewScene");
				}
				else
				{
					PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("통신 실패"));
				}
			}
			else
			{
				// The mission request sends m_idx from missionlist row CurKDindex-1 in place of
				// the territory's d_idx.
				TempMapForm = new Dictionary<string, string>()
					.addPObject(new object[]{"k_idx",AutoXmlParser.Instance.getXmlAttributeIndexItem("kingdominfo","ikingdomindex",StageSelectMapUI.CurSelectKindomIndex)})
						.addPObject(new object[]{"m_idx",AutoXmlParser.Instance.getXmlAttributeIndexItem("missionlist","ikingdommap",CurKDindex-1)})
						.addPObject(new object[]{"s_idx",stageName});
				string serverCheck = CLogicClients.Instance
					.simulate(@"user/kingdom/mission/start/",REST.HTTPMethod.POST,TempMapForm);
				if(serverCheck.Length > 1){
					Dictionary<string, object> dic = JsonParser.jsonReader(serverCheck);
					BattleUI.My.roundCoin = (int[])dic["missionRoundRate"];
					long serverTime = (System.DateTime.UtcNow.Ticks - new System.DateTime(1970,1,1,0,0,0).Ticks)/10000;
					for(int i = 0; i<  UserData.userInfo.battlePosition.Length; i++)
					{
						if(UserData.userInfo.battlePosition[i]>0)
						{
							UserData.userInfo.charList[UserData.userInfo.battlePosition[i]-1].ActionPoint--;
							if(UserData.userInfo.charList[UserData.userInfo.battlePosition[i]-1].NextAPTime == 0)
								UserData.userInfo.charList[UserData.userInfo.battlePosition[i]-1].NextAPTime = serverTime;
						}
					}
					this.gameObject.SetActive(false);
					BlackScreenLoad.levelLoad("runViewScene");
				}
				else
				{
					PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("통신 실패"));
				}
			}
		}
	}

	/// <summary>
	/// Each child is detached before Destroy because Destroy is deferred to the end of the frame;
	/// without detaching, childCount would never drop and the loop would not end.
	/// </summary>
	private void stageScrollSet()
	{
		Transform scroll = transform.FindChild("Stage_Scroll/Scroll View");
		scroll.GetComponent<UIScrollView>().ResetPosition();
		while(scroll.childCount > 0)
		{
			GameObject temp = scroll.GetChild(0).gameObject;
			temp.transform.parent = null;
			Destroy(temp);
		}
		if(selectStoryTap)
		{
			GameObject icon = transform.FindChild("Stage_Scroll/Button_Story").gameObject;
			// The scroll view stays inactive while rows are added and is switched back on after
			// the loop.
			scroll.gameObject.SetActive(false);
			string[] minmax = new string[]{AutoXmlParser.Instance.getXmlAttributeIndexItem("territoryinfo","istagemin",curKDIndex-1+StageSelectMapUI.CurSelectKindomIndex*7),AutoXmlParser.Instance.getXmlAttributeIndexItem("territoryinfo","istagemax",curKDIndex-1+StageSelectMapUI.CurSelectKindomIndex*7)};
			int min = int.Parse(minmax[0]);
			int max = int.Parse(minmax[1]);
			int clearStageCount = UserData.userInfo.kingdomData[StageSelectMapUI.CurSelectKindomIndex].DominionList[curKDIndex-1].KingdomStageList
				.FindAll(delegate(Stage x) {
				return x.StageClearCount > 0;
			}).Count;
			// When every stage is cleared the count is reduced by one so the highlight stays on
			// the last stage. Example: min 1, max 10 with 10 cleared gives 9, which highlights
			// stage 10.
			if (clearStageCount > (max-min)) clearStageCount--; 
			for(int i=min; i<=max;i++)
			{
				Stage currentStage = UserData.userInfo.kingdomData[StageSelectMapUI.CurSelectKindomIndex].DominionList[curKDIndex-1].KingdomStageList.Find(delegate(Stage x) {
					return x.StageIndex == i.ToString();
				});
				string index = i.ToString();
				Transform newChild = ((GameObject)Instantiate(icon)).transform;
				newChild.parent = scroll;
				// Rows are laid out 90 units apart from y 130: the first row at 130, the second at
				// 40, the third at -50.
				newChild.localPosition = new Vector3(0,130-90*(i-min),-65);
				newChild.localEulerAngles = Vector3.zero;
				newChild.localScale = Vector3.one;
				UIAtlasManager.my.spriteNameToSet(newChild.FindChild("Back").gameObject.GetComponent<UISprite>(),AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup","istageindex",index,"istagebanner"));
				// The clone name Button_Story(Clone) becomes Button_Story12 for stage 12;
				// touchStage and resultNextStageSelect_ rely on this form.
				newChild.name = newChild.name.Replace("(Clone)",index); 
				
				newChild.FindChild("StageName").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup","istageindex",index,LanguageMgr._Instance.getSheetLanguageString("sstagename"));
				newChild.FindChild("GoldCostLabel").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup","istageindex",index,"iconsumgold");
				newChild.FindChild("HonorCostLabel").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup","istageindex",index,"iconsumhonor");
				
				// j is the star count plus one, so the loop lights stars 1 to the star count. A
				// stage with 3 stars gives j = 4.
				int j = UserData.userInfo.kingdomData[StageSelectMapUI.CurSelectKindomIndex].DominionList[curKDIndex-1].KingdomStageList.Find(delegate(Stage x) {
					return x.StageIndex == i.ToString();
				}).StageClearStar+1;
				for(int jj=1; jj<j; jj++)
				{
					newChild.FindChild("Star"+jj).FindChild("Star_Mark").gameObject.SetActive(true);
				}

				string meddalIndex = AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup","istageindex",index,"imedalindex");
				string iconIndex = "-1";
				if(meddalIndex != "-1") iconIndex = AutoXmlParser.Instance.getAttributeFind("medalofhonor","idataindex",meddalIndex,"iiconindex"); 
				newChild.FindChild("Order").gameObject.GetComponent<UISprite>().spriteName = iconIndex;

				// The medal is shown only with three stars (j of 4 or more) and an icon name of
				// exactly 8 characters; "-1" has length 2 and stays hidden.
				if(j<4 || iconIndex.Length!=8)newChild.FindChild("Order").gameObject.SetActive(false);
				
				// The stage right after the cleared ones is highlighted, and its side panel is
				// filled.
				if(i == min+clearStageCount)
				{
					GameObject selecetBtn = newChild.gameObject;
					curSelectStageSprite = selecetBtn.GetComponent<UISprite>();
					curSelectStageSprite.atlas = UIAtlasManager.my.getAtlas("Light");
					curSelectStageSprite.spriteName = "World_StageSelect";
					curSelectStageSprite.MakePixelPerfect();									
					
					curSelectStageName = selecetBtn.name;
					transform.Find("ButtonStart").GetComponent<UISprite>().spriteName = "World_StartBattle";

					// Limits the scroll target near the end of the list. Example: min 1 and max 10
					// with 8 cleared gives 7, so the view scrolls 6 rows.
					if(clearStageCount > (max-min)-3) clearStageCount = (max-min) - 2;
					// Skips the automatic scroll during the character room tutorial.
					if(!CharRoomTutorialControll.isCharRoomTutorial)
					{	curSelectStageSprite.transform.parent.gameObject.GetComponent<UIScrollView>().ResetPosition();
						// Scrolls 0.283 units for each row before the highlighted one; a count of
						// 0 does not scroll at all.
						curSelectStageSprite.transform.parent.gameObject.GetComponent<UIScrollView>().MoveAbsolute(Vector3.up*0.283f*(clearStageCount==0?0:clearStageCount-1));}
					storySideInfo(i.ToString());
				}
				else
				{
					newChild.gameObject.GetComponent<UISprite>().spriteName = string.Empty;
				}
				
				if(AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup","istageindex",index,"isiegewarfare")!="-1")
				{
					newChild.FindChild("Back/Boss").gameObject.SetActive(true);
					newChild.FindChild("filter").gameObject.GetComponent<UISprite>().spriteName = "Stage_FilterBoss";
				}
				
				// Stages at or beyond ProgressStage+min get the locked filter. Earlier stages show
				// the clear sprite if they were cleared at least once.
				if(UserData.userInfo.kingdomData[StageSelectMapUI.CurSelectKindomIndex].DominionList[curKDIndex-1].ProgressStage+min <= i)
				{
					newChild.FindChild("filter").gameObject.SetActive(true);
				}else{
					if(currentStage.StageClearCount>0) newChild.FindChild("ClearSprite").gameObject.SetActive(true);
				}
				newChild.gameObject.SetActive(true);
			}
			scroll.gameObject.SetActive(true);
		}
		else
		{
			GameObject icon = transform.FindChild("Stage_Scroll/Button_Mission").gameObject;
			scroll.gameObject.SetActive(false);
			string[] minmax = new string[]{AutoXmlParser.Instance.getXmlAttributeIndexItem("missionlist","istagemin",curKDIndex-1),AutoXmlParser.Instance.getXmlAttributeIndexItem("missionlist","istagemax",curKDIndex-1)};
			int min = int.Parse(minmax[0]);
			int max = int.Parse(minmax[1]);
			
			// index counts only the rows placed, so rows stay evenly spaced even when missions are
			// skipped.
			int index = 0;
			bool nextCheck = false;
			for(int i = min; i <= max; i++)
			{
				// For a linked kingdom stage name longer than five characters, the mission is
				// listed only if that stage exists in the user's data and has been cleared at
				// least once.
				string kingdomstageindexName = AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",i.ToString(),"ikingdomstage");
				Stage currentKingdomStage = UserData.userInfo.kingdomData[StageSelectMapUI.CurSelectKindomIndex].DominionList[curKDIndex-1].KingdomStageList.Find(delegate(Stage x) {
					return x.StageIndex == kingdomstageindexName;
				});
				Mission currentStage = UserData.userInfo.kingdomData[StageSelectMapUI.CurSelectKindomIndex].DominionList[curKDIndex-1].MissionStageList.Find(delegate(Mission x) {
					return x.StageIndex == i.ToString();
				});

				if(kingdomstageindexName.Length > 5)
				{
					if(currentKingdomStage != null)
					{
						if(currentKingdomStage.StageClearCount == 0) continue; //아직 전투가 오픈이 안된
					}else{
						continue;
					}
				}
				
				// Missions whose reward was already claimed (MissionClear 2) are left out.
				if(currentStage.MissionClear == 2) continue; // 보상을 받은 미션
				
				string index_ = i.ToString();
				
				
				Transform newChild = ((GameObject)Instantiate(icon)).transform;
				UIAtlasManager.my.spriteNameToSet(newChild.FindChild("Back").gameObject.GetComponent<UISprite>(),AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",index_,"istagebanner"));
				if(AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",i.ToString(),"isiegewarfare")!="-1")
				{
					newChild.FindChild("Back/Boss").gameObject.SetActive(true);
				}
				newChild.parent = scroll;
				newChild.localPosition = new Vector3(0,130-90*(index++),-65);
				newChild.localEulerAngles = Vector3.zero;
				newChild.localScale = Vector3.one;
				newChild.name = newChild.name.Replace("(Clone)",index_); 
				
				newChild.FindChild("StageName").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",index_,LanguageMgr._Instance.getSheetLanguageString("stitle"));
				StringBuilder textBuilder = new StringBuilder();
				string needStageCount = AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",index_,"ipostcondition");
				// The shown count is capped at the requirement. With a need of 5, a count of 7
				// shows 5/5 with the clear sprite; a count of exactly 5 shows 5/5 without it,
				// because the test is strict.
				if(currentStage.StageClearCount > int.Parse(needStageCount))
				{
					newChild.FindChild("ClearSprite").gameObject.SetActive(true); 
					textBuilder.Append(needStageCount);
				}else{
					textBuilder.Append(currentStage.StageClearCount);
				}
				textBuilder.Append("/");
				textBuilder.Append(needStageCount);
				textBuilder.Append(LanguageMgr._Instance.getInCodeLanguageString(" 클리어"));
				newChild.FindChild("ClearCountLabel").gameObject.GetComponent<UILabel>().text = textBuilder.ToString();
				// The medal sprite suffix cycles from 1 to 5 by position: the first mission gives
				// 4, the second 5, the third 1.
				newChild.FindChild("Order").gameObject.GetComponent<UISprite>().spriteName = "1799000"+((i+3-min)%5+1).ToString();
				newChild.gameObject.SetActive(true);
				
				
				// The first mission placed in the list is highlighted, and its side panel and
				// start button are set.
				if(!nextCheck)
				{
					nextCheck = true;
					GameObject selecetBtn = newChild.gameObject;
					
					curSelectStageSprite = selecetBtn.GetComponent<UISprite>();
					curSelectStageSprite.atlas = UIAtlasManager.my.getAtlas("Light");
					curSelectStageSprite.spriteName = "World_StageSelect";
					curSelectStageSprite.MakePixelPerfect();
					curSelectStageName = selecetBtn.name;
					missionSideInfo(index_);
					string[] temp = newChild.gameObject.transform.FindChild("ClearCountLabel").gameObject.GetComponent<UILabel>().text.Replace(LanguageMgr._Instance.getInCodeLanguageString(" 클리어"),string.Empty).Split('/');
					transform.Find("ButtonStart").GetComponent<UISprite>().spriteName = temp[0]==temp[1]?"World_Reword":"World_StartBattle"; 
				}else{
					newChild.gameObject.GetComponent<UISprite>().spriteName = string.Empty;
				}
			}
			scroll.gameObject.SetActive(true);
		}
		// An empty list resets the reward icons, hides the start button and shows the empty-notice
		// label in place of the description.
		if(scroll.childCount == 0)
		{
			for(int i = 0; i < 3; i++)
			{
				UISprite itemSprite = transform.FindChild("Mission/Item_icon").GetChild(i).gameObject.GetComponent<UISprite>();
				itemSprite.spriteName = "IconEl_1";
				itemSprite.atlas = UIAtlasManager.my.getAtlas(UIAtlasManager.my.getSpriteAtlasName(itemSprite.spriteName));
			}
			transform.FindChild("ButtonStart").gameObject.SetActive(false);
			transform.FindChild("Mission/Popup_label14").gameObject.SetActive(true);
			transform.FindChild("Mission/Scroll View/Label").gameObject.SetActive(false);
		}
		else
		{
			transform.FindChild("ButtonStart").gameObject.SetActive(true);
			transform.FindChild("Mission/Popup_label14").gameObject.SetActive(false);
			transform.FindChild("Mission/Scroll View/Label").gameObject.SetActive(true);
		}
		// Scrolling is turned on only when the list has more than four rows.
		scroll.gameObject.GetComponent<UIScrollView>().enabled = scroll.childCount>4;
	}

	/// <summary>
	/// The slot letter gives the array index: Item_B gives 1. A placeholder slot is ignored. Ids
	/// starting with 9905 open a monster popup, others an item popup.
	/// </summary>
	private void itemTouch(GameObject go)
	{
		if(go.GetComponent<UISprite>().spriteName=="IconEl_1")return;
		int i = char.Parse( go.name.Replace("Item_",string.Empty))-'A';
		if(rewordIndex[i].Remove(4)=="9905")
		{
			PublicPopup.monPublicPopupOpen(new Monster(int.Parse(rewordIndex[i]),0f,0));
		}
		else
		{
			PublicPopup.itemPublicPopupOpen(new Item(int.Parse(rewordIndex[i]),0f,0));
		}
	}
	
	/// <summary>
	/// Mon_C gives index 2 into monIndex; a placeholder slot opens no popup.
	/// </summary>
	private void monTouch(GameObject go)
	{
		if(go.GetComponent<UISprite>().spriteName=="IconEl_1")return;
		int i = char.Parse( go.name.Replace("Mon_",string.Empty))-'A';
		PublicPopup.enumyMonPublicPopupOpen(new Monster(int.Parse(monIndex[i]),0f,0));
	}
}
