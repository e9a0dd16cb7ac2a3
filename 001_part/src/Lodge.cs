/*
 * Drives a character-management panel with five sub-menus, keyed "A" to "E" by the last letter of
 * the tab button pressed: item inventory, status points, skill tree, followers and battle
 * positions. LodgeButton switches menus, and subMenuAllClose cleans up the menu being left.
 * selectCharIcon is the central refresh: it redraws the header, the bottom slot rows and the
 * detail labels, then re-runs the open menu's list builder. Shared state is selectCharIndex,
 * curSelectSubMenuName, curSelectContent (the highlighted cell), the static addStat pending-point
 * counter and sell mode. Most actions change UserData.userInfo, call CLogicClients.simulate or a
 * UserData callback, then rebuild through selectCharIcon or the scroll builders.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using System.Text;

public class Lodge : MonoBehaviour {
	/// <summary>
	/// Empty until the first LodgeButton call. After that it holds the last character of the
	/// pressed tab's name, so "ON_Button_D" gives "D". Every menu check in this class compares
	/// against these one-letter strings.
	/// </summary>
	private string curSelectSubMenuName = string.Empty;
	/// <summary>
	/// The selected cell in the open list: an inventory cell, a skill-tree column or a follower
	/// cell. It is null when nothing is selected. Touch handlers toggle it, and subMenuAllClose
	/// clears it for menus A and D.
	/// </summary>
	private GameObject curSelectContent;
	/// <summary>
	/// Name of the label child shown on the active tab button. Each button also has a twin named
	/// with a trailing "_" that is shown instead while the tab is inactive. The initial
	/// "Lodge_label10" matches menu D, which OnEnable opens first.
	/// </summary>
	private string _strCurSelectMenuLabel = "Lodge_label10";
	
	/// <summary>
	/// Index into UserData.userInfo.charList. OnEnable sets it to -1 before selecting, so the
	/// change test in selectCharIcon sees a new character and loads its model.
	/// </summary>
	public int selectCharIndex;
	
	/// <summary>
	/// Holds the I_key strings of items marked for sale. It is created on first access, so callers
	/// never see null.
	/// </summary>
	private List<string> SelectSellItemList
	{
		get{
			if(selectSellItemList == null)
			{
				selectSellItemList = new List<string>();
			}
			return selectSellItemList;
		}
	}
	
	/// <summary>
	/// The setter clears the marked list only when the mode actually flips. Assigning the same
	/// value keeps the current marks, so entering and leaving sell mode always starts from an empty
	/// list.
	/// </summary>
	private bool IsSelectSellMode
	{
		get
		{
			return this.isSelectSellMode;
		}
		set
		{
			if(isSelectSellMode!=value)
				SelectSellItemList.Clear ();
			this.isSelectSellMode = value;
		}
	}
	
	public string CurSelectSubMenuName
	{
		get
		{
			return curSelectSubMenuName;
		}
	}
	public GameObject CurSelectContent
	{
		get
		{
			return curSelectContent;
		}
	}
	
	/// <summary>
	/// Cached instance used by code that calls Lodge.My instead of holding a reference.
	/// </summary>
	static private Lodge my = null;
	static public Lodge My
	{
		get
		{
			if(my == null)
			{
				// Resolved once by scene path and then reused. The path must exist under
				// "GameScene" or this throws on first access.
				my = GameObject.Find("GameScene").transform.FindChild("UI Root/CharRoomUI/Lodge").gameObject.GetComponent<Lodge> ();
			}
			return my;
		}
	}
	
	/// <summary>
	/// Count of stat points added with "+" in the Status menu but not yet saved. It goes up and
	/// down with the +/- buttons. Menu switches, character changes, save and reset set it back to
	/// 0. statPMSet subtracts it from the available points it displays.
	/// </summary>
	static private int addStat = 0;
	
	public string tempSelectCharIcon;
	
	/// <summary>
	/// True only while the follower sort type is Class. Cells then show a StarBox with the class
	/// value; any other sort shows a CostBox with the value for that sort.
	/// </summary>
	private bool isFollwerStarView = true;
	
	/// <summary>
	/// Same switch for the inventory grid: Class shows the StarBox, any other sort type shows the
	/// CostBox.
	/// </summary>
	private bool isItemStarView = true;
	
	private invenSortMonType curMonSortType = invenSortMonType.Class;
	
	private invenSortItemType curItemSortType = invenSortItemType.Class;
	
	/// <summary>
	/// Handles the menu tab buttons and the Back button. The first branch covers the very first
	/// call after enabling. The second runs when an "ON_Button_" tab replaces an already open one.
	/// Any other button skips both and goes straight to the switch.
	/// </summary>
	public void LodgeButton(GameObject go)
	{
		// On the first call no tab is active yet, so there are no old button sprites to restore.
		// It only closes the panels, records the menu letter and clears the selection.
		if(curSelectSubMenuName == string.Empty)
		{
			subMenuAllClose ();
			
			curSelectSubMenuName = go.name[go.name.Length-1].ToString ();
			
			curSelectContent = null;
		}
		else if(go.name.Contains ("ON_Button_"))
		{
			// Paired sprites differ only in their last letter. The previous tab's sprite name gets
			// "A" as its last character and the pressed tab's gets "B", which swaps their pressed
			// and unpressed looks.
			UISprite onButtonSprite =  go.transform.parent.FindChild ("ON_Button_"+curSelectSubMenuName).gameObject.GetComponent<UISprite> (); 
			onButtonSprite.spriteName = onButtonSprite.spriteName.Remove (onButtonSprite.spriteName.Length-1) + "A"; 
			onButtonSprite = go.GetComponent<UISprite> (); 
			onButtonSprite.spriteName = onButtonSprite.spriteName.Remove (onButtonSprite.spriteName.Length-1) + "B"; 
			
			// The previous tab's active label is hidden and its "_" twin shown.
			// _strCurSelectMenuLabel still names the old menu here because the switch below has
			// not reassigned it yet.
			go.transform.parent.FindChild ("ON_Button_"+curSelectSubMenuName).transform.FindChild (_strCurSelectMenuLabel).gameObject.SetActive (false);
			go.transform.parent.FindChild ("ON_Button_"+curSelectSubMenuName).transform.FindChild (_strCurSelectMenuLabel+"_").gameObject.SetActive (true);
			
			// This must run before curSelectSubMenuName changes, because subMenuAllClose branches
			// on the menu being left: for example it ends sell mode or clears an inventory
			// selection.
			subMenuAllClose ();
			
			curSelectSubMenuName = go.name[go.name.Length-1].ToString ();
		}
		
		switch(go.name)
		{
		// Back leaves the lodge. It clears the view flag, re-touches the current room character
		// icon and re-enables the room and main UI. Then it deactivates this object and its
		// parent, which triggers OnDisable and removes the displayed model.
		case "BackButton":
			CharRoom.isLodgeView = false;
			
			if(RoomCharIcon.CurCharIcon != null)
			{
				RoomCharIcon.CurCharIcon.buttonTouch ();
			}
			
			transform.parent.FindChild ("TapButton2900").gameObject.SetActive (true);
			transform.parent.FindChild ("bakck").gameObject.SetActive (true);
			GameObject.Find("GameScene").transform.FindChild ("UI Root/MainUI").gameObject.SetActive (true);
			
			gameObject.SetActive (false);
			transform.parent.gameObject.SetActive (false);
			break;
		case "ON_Button_A":
			// Inventory menu. The sort is reset to Class on every entry, so the star view is on
			// and the type sprite reads "ItemSort_00". The sell button is re-enabled, the grid
			// rebuilt and the equipment bottom row shown.
			transform.FindChild ("Lodge_Menu/1_Inventory").gameObject.SetActive (true);
			
			curItemSortType = invenSortItemType.Class;
			transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/type").GetComponent<UISprite> ().spriteName = "ItemSort_"+((int)curItemSortType).ToString("00");
			
			isItemStarView = curItemSortType == invenSortItemType.Class;
			
			transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Info/sell").gameObject.SetActive (true);
			
			scrollItemSet ();
			
			setLodgeBottomSlotType("1");
			
			ItemSortLabel ();
			
			_strCurSelectMenuLabel = "Lodge_label09";
			break;
		case "ON_Button_B":
			// Status menu. statUpdate reloads the row labels from the character's saved AddStat
			// and zeroes addStat. statRest then repeats the reload and refreshes the +/- sprites
			// and the remaining-point label.
			transform.FindChild ("Lodge_Menu/2_Status").gameObject.SetActive (true);
			
			setLodgeBottomSlotType("1");
			
			statUpdate (selectCharIndex);
			
			statRest (selectCharIndex);
			
			_strCurSelectMenuLabel = "Lodge_label12";
			break;
		case "ON_Button_C":
			// Skill menu. It rebuilds the skill tree for the selected character and shows the
			// skill-slot bottom row, type "2".
			transform.FindChild ("Lodge_Menu/3_Skill").gameObject.SetActive (true);
			
			scrollskillSet ();
			
			setLodgeBottomSlotType("2");
			
			_strCurSelectMenuLabel = "Lodge_label11";
			break;
		case "ON_Button_D":
			// Follower menu. The sort is reset to Class like the inventory, the grid rebuilt and
			// the follower bottom row, type "3", shown.
			transform.FindChild ("Lodge_Menu/4_Follwer").gameObject.SetActive (true);
			
			curMonSortType = invenSortMonType.Class;
			transform.FindChild ("Lodge_Menu/4_Follwer/Serve_Fllower/type").GetComponent<UISprite> ().spriteName = "FollowSort_"+((int)curMonSortType).ToString("00");
			isFollwerStarView = curMonSortType == invenSortMonType.Class;
			
			scrollFollwerSet ();
			
			setLodgeBottomSlotType("3");
			
			FollowerSortLabel();
			
			_strCurSelectMenuLabel = "Lodge_label10";
			break;
		case "ON_Button_E":
			// Battle position menu. bpTapSet draws the formation; the bottom row stays on
			// followers.
			transform.FindChild ("Lodge_Menu/5_BPosition").gameObject.SetActive (true);
			
			bpTapSet ();
			
			setLodgeBottomSlotType("3");
			
			_strCurSelectMenuLabel = "Lodge_label08";
			break;
		default:
			break;
		}
		
		// _strCurSelectMenuLabel now names the new menu's label, so the pressed tab shows its
		// active label and hides its "_" twin. The Back button skips this.
		if(go.name.Contains ("ON_Button_"))
		{
			go.transform.FindChild (_strCurSelectMenuLabel).gameObject.SetActive (true);
			go.transform.FindChild (_strCurSelectMenuLabel+"_").gameObject.SetActive (false);
		}
		
		// Pending stat points are dropped on every tab press. selectCharIcon is then called with
		// the same index, so it does not reload the model; it redraws the header and re-runs the
		// new menu's builder.
		addStat = 0;
		selectCharIcon (selectCharIndex);
	}
	
	/// <summary>
	/// Central refresh for the character at charIndex. charReset forces the model reload and the
	/// status reset even when the index is unchanged, which the equip paths use.
	/// </summary>
	public void selectCharIcon(int charIndex, bool charReset = false)
	{
		Dictionary<string,string> charStat;
		// Computed before selectCharIndex is reassigned below. Later that assignment makes the two
		// equal, but this flag still records that the character changed, which drives the Status
		// menu reload.
		bool isStatUpdate = selectCharIndex != charIndex;
		
		// Four pending stat deltas, in the row order of the StatSet children. They stay zero when
		// nothing is pending.
		int[] addStatValues = new int[4];
		
		// Loads the model named by the 8-digit DefIndex and plays the character's choice sound.
		// Any pending points belong to the previous character, so they are discarded.
		if(selectCharIndex!=charIndex || charReset == true)
		{
			selectCharIndex = charIndex;
			
			setChar (UserData.userInfo.charList[charIndex].DefIndex.ToString("00000000"));
			
			addStat = 0;
			
			SoundManager.my.effectSoundStopPlay (SoundManager.my.charEffectSound (UserData.userInfo.charList[selectCharIndex].CharIndex, CharSoundType.choice));
		}
		
		// With points pending, each delta is the row's "add" label minus its "value" label. For
		// example, value 3 and add 5 give 2. The array holds four entries, so StatSet must have at
		// most four children.
		if(addStat>0)
		{
			Transform statSetTra = transform.FindChild ("Lodge_Menu/2_Status/Serve_Status/StatSet");
			for(int addStatIndex = 0;addStatIndex<statSetTra.childCount;addStatIndex++)
			{
				addStatValues[addStatIndex] = int.Parse(statSetTra.GetChild (addStatIndex).FindChild ("add").gameObject.GetComponent<UILabel> ().text) - int.Parse (statSetTra.GetChild (addStatIndex).FindChild ("value").gameObject.GetComponent<UILabel> ().text);
			}
			
			// getEndStatDic receives the deltas so the preview stats include unsaved points.
			// Passing null gives the saved stats.
			charStat = UserData.userInfo.charList[charIndex].getEndStatDic (addStatValues);
		}
		else
		{
			charStat = UserData.userInfo.charList[charIndex].getEndStatDic (null);
		}
		
		// Row charIndex of abilitybasestate names the level table read just below for experience.
		string sheetName = AutoXmlParser.Instance.getXmlAttributeIndexItem ("abilitybasestate", "isheetname", charIndex);
		
		// Index 0 shows the player's own name. Other characters read the localized name column at
		// CharIndex-1.
		if(charIndex > 0)
		{
			transform.FindChild ("Lodge_Menu/UserInfo/Name").GetComponent<UILabel> ().text = AutoXmlParser.Instance.getXmlAttributeIndexItem ("abilitybasestate", LanguageMgr._Instance.getSheetLanguageString ("scharactername"), UserData.userInfo.charList[charIndex].CharIndex-1);
		}
		else
		{
			transform.FindChild ("Lodge_Menu/UserInfo/Name").GetComponent<UILabel> ().text = UserData.userInfo.player_name;
		}
		
		((UILabel)transform.FindChild ("Lodge_Menu/UserInfo/Info/LV").GetComponent (typeof(UILabel))).text = "LV."+UserData.userInfo.charList[charIndex].Level;
		
		
		// maxExp is the iexp of the current level row. nowExp is Exp minus the itotalexp of the
		// previous level, and 0 at level 1. For example, level 3 with Exp 1500, previous total
		// 1200 and iexp 800 gives 300/800 and a bar fill of 0.375.
		int maxExp = int.Parse(AutoXmlParser.Instance.getAttributeFind(sheetName,"ilevel",UserData.userInfo.charList[charIndex].Level.ToString(),"iexp"));
		int nowExp = UserData.userInfo.charList[charIndex].Exp - (UserData.userInfo.charList[charIndex].Level>1 ? int.Parse(AutoXmlParser.Instance.getAttributeFind(sheetName,"ilevel",(UserData.userInfo.charList[charIndex].Level-1).ToString (),"itotalexp")) : 0);
		transform.FindChild ("Lodge_Menu/UserInfo/Info/Exp_Bar").GetComponent<UISprite> ().fillAmount = (float)nowExp/(float)maxExp;
		
		transform.FindChild ("Lodge_Menu/UserInfo/Info/spiritValue").GetComponent<UILabel> ().text = string.Format ("{0}/{1}", charStat["cost"], charStat["end_spirit"]);
		
		System.Text.StringBuilder expLabelsb = new System.Text.StringBuilder();
		
		// The format "#,###" prints zero as an empty string, so a zero or negative nowExp appends
		// the digit 0 instead.
		if(nowExp>0)
		{
			expLabelsb.Append (nowExp.ToString("#,###"));
		}
		else
		{
			expLabelsb.Append (0);
		}
		expLabelsb.Append ("/");
		expLabelsb.Append (maxExp.ToString("#,###"));
		
		((UILabel)transform.FindChild("Lodge_Menu/UserInfo/Info/ExpBarLabel").GetComponent(typeof(UILabel))).text = expLabelsb.ToString ();
		
		
		((UISprite)transform.FindChild("Lodge_Menu/UserInfo/LeadButton").GetComponent(typeof(UISprite))).spriteName = selectCharIndex == UserData.userInfo.leadCharIndex ? "LeaderMark_On" : "LeaderMark_Off";
		
		// Five equipment slots: 0 is the weapon ("arms" sheet), 1 is armor, and 2 to 4 are
		// accessories. ItemEquip holds an index into hasItem, and a negative value means the slot
		// is empty.
		for(int i =0;i<5;i++)
		{
			string spriteAtlasName = "Public";
			string spriteName = string.Empty;
			string itemClass = string.Empty;
			if(UserData.userInfo.charList[charIndex].ItemEquip[i]>=0)
			{
				if(i==0)
					sheetName = "arms";
				else if(i==1)
					sheetName = "armor";
				else
					sheetName = "accessary";
				
				// The icon and class are read from the slot's sheet by the item's Dataindex. The
				// atlas is chosen from the icon name.
				spriteName = AutoXmlParser.Instance.getAttributeFind (sheetName,"iitemdataindex",UserData.userInfo.hasItem[UserData.userInfo.charList[charIndex].ItemEquip[i]].Dataindex.ToString (),"iiconindex");
				spriteAtlasName = UIAtlasManager.my.getSpriteAtlasName (spriteName);
				itemClass = AutoXmlParser.Instance.getAttributeFind (sheetName,"iitemdataindex",UserData.userInfo.hasItem[UserData.userInfo.charList[charIndex].ItemEquip[i]].Dataindex.ToString (),"iclass");
			}
			else
			{
				// An empty slot keeps the "Public" atlas and shows a per-slot placeholder icon.
				if(i == 0)
					spriteName = "ItemIcon_Weapon";
				else if(i == 1)
					spriteName = "ItemIcon_Armor";
				else
					spriteName = "ItemIcon_Accessory";
			}
			
			UISprite itemSlotSprite = ((UISprite)transform.FindChild (string.Format("Lodge_Menu/UserInfo/BottomSlot/Type1/ItemSlot{0}",i)).GetComponent(typeof(UISprite)));
			// The StarBox with the class appears only when the icon comes from an atlas other than
			// "Public", which is the equipped-item case.
			itemSlotSprite.transform.FindChild ("StarBox").gameObject.SetActive (spriteAtlasName != "Public");
			
			itemSlotSprite.atlas = UIAtlasManager.my.getAtlas(spriteAtlasName);
			itemSlotSprite.spriteName = spriteName;
			
			((UILabel)transform.FindChild (string.Format("Lodge_Menu/UserInfo/BottomSlot/Type1/ItemSlot{0}/StarBox/Label",i)).gameObject.GetComponent<UILabel> ()).text = itemClass;
		}
		
		
		bool isSetEquip = false;
		
		// A set bonus shows only when the weapon and armor are both equipped, the weapon's
		// Dataindex appears in setitem's iarmdataindex, and that row's iarmordataindex equals the
		// armor's Dataindex.
		if(UserData.userInfo.charList[charIndex].ItemEquip[0]>=0 && UserData.userInfo.charList[charIndex].ItemEquip[1]>=0 && AutoXmlParser.Instance.xmlAttributeItemContain ("setitem","iarmdataindex",UserData.userInfo.hasItem[UserData.userInfo.charList[charIndex].ItemEquip[0]].Dataindex.ToString()))
		{
			if(AutoXmlParser.Instance.getAttributeFind ("setitem","iarmdataindex",UserData.userInfo.hasItem[UserData.userInfo.charList[charIndex].ItemEquip[0]].Dataindex.ToString(),"iarmordataindex") == UserData.userInfo.hasItem[UserData.userInfo.charList[charIndex].ItemEquip[1]].Dataindex.ToString())
			{
				isSetEquip = true;
				// The buffs are stored as fractions and shown as percentages: 0.15 becomes "15%".
				transform.FindChild ("Lodge_Menu/UserInfo/BottomSlot/Type1/Set/attSetLabel").GetComponent<UILabel>().text = string.Format("{0}%",(double.Parse (AutoXmlParser.Instance.getAttributeFind ("setitem","iarmdataindex",UserData.userInfo.hasItem[UserData.userInfo.charList[charIndex].ItemEquip[0]].Dataindex.ToString(),"pattbuff"))*100d));
				transform.FindChild ("Lodge_Menu/UserInfo/BottomSlot/Type1/Set/defSetLabel").GetComponent<UILabel>().text = string.Format("{0}%",(double.Parse (AutoXmlParser.Instance.getAttributeFind ("setitem","iarmdataindex",UserData.userInfo.hasItem[UserData.userInfo.charList[charIndex].ItemEquip[0]].Dataindex.ToString(),"pdefbuff"))*100d));
			}
		}
		
		transform.FindChild ("Lodge_Menu/UserInfo/BottomSlot/Type1/Set").gameObject.SetActive (isSetEquip);
		
		// Five skill slots: 0 and 1 take active skills from "activeskill", and 2 to 4 take passive
		// skills from "passiveskill". A negative entry shows the default icon.
		for(int i =0;i<5;i++)
		{
			string spriteName = string.Empty;
			
			if(UserData.userInfo.charList[charIndex].SkillSet[i]>=0)
			{
				if(i < 2)
				{
					sheetName = "activeskill";
					
					spriteName = AutoXmlParser.Instance.getAttributeFind (sheetName,"idataindex",UserData.userInfo.charList[charIndex].SkillSet[i].ToString (),"iiconindex");
				}
				else
				{
					sheetName = "passiveskill";
					
					spriteName = AutoXmlParser.Instance.getAttributeFind (sheetName,"idataindex",UserData.userInfo.charList[charIndex].SkillSet[i].ToString (),"iiconindex");
				}
			}
			else
			{
				spriteName = "SkillIcon_Default";
			}
			
			UISprite skillIconSprite = ((UISprite)transform.FindChild (string.Format("Lodge_Menu/UserInfo/BottomSlot/Type2/Skill{0}",i)).GetComponent(typeof(UISprite)));
			skillIconSprite.spriteName = spriteName;
			// The atlas is looked up after the sprite name is set, because the atlas is derived
			// from that name.
			skillIconSprite.atlas = UIAtlasManager.my.getAtlas(UIAtlasManager.my.getSpriteAtlasName (skillIconSprite.spriteName));
			
		}
		
		// Five follower slots hold indices into hasMonster. A filled slot shows its icommandcost
		// on Label and its class in the StarBox. An empty slot hides Label, and typeTap3SpriteView
		// later uses that hidden Label to detect empty slots.
		for(int i =0;i<5;i++)
		{
			string spriteAtlasName = "Public";
			string spriteName = string.Empty;
			
			
			if(UserData.userInfo.charList[charIndex].FollwerIndex[i]>=0)
			{
				sheetName = "follower";
				
				spriteName = AutoXmlParser.Instance.getAttributeFind (sheetName,"idataindex",UserData.userInfo.hasMonster[UserData.userInfo.charList[charIndex].FollwerIndex[i]].Dataindex.ToString (),"iiconindex");
				
				transform.FindChild (string.Format("Lodge_Menu/UserInfo/BottomSlot/Type3/Fllower_{0}/Label",i)).gameObject.SetActive (true);
				transform.FindChild (string.Format("Lodge_Menu/UserInfo/BottomSlot/Type3/Fllower_{0}/Label",i)).gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind (sheetName,"idataindex",UserData.userInfo.hasMonster[UserData.userInfo.charList[charIndex].FollwerIndex[i]].Dataindex.ToString (),"icommandcost");
				
				transform.FindChild (string.Format("Lodge_Menu/UserInfo/BottomSlot/Type3/Fllower_{0}/StarBox/Label",i)).gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind (sheetName,"idataindex",UserData.userInfo.hasMonster[UserData.userInfo.charList[charIndex].FollwerIndex[i]].Dataindex.ToString (),"iclass");
				
				spriteAtlasName = UIAtlasManager.my.getSpriteAtlasName (spriteName);
			}
			else
			{
				spriteName = "ItemIcon_Fllower";
				
				transform.FindChild (string.Format("Lodge_Menu/UserInfo/BottomSlot/Type3/Fllower_{0}/Label",i)).gameObject.SetActive (false);
			}
			
			UISprite fllowerIconSprite = ((UISprite)transform.FindChild (string.Format("Lodge_Menu/UserInfo/BottomSlot/Type3/Fllower_{0}",i)).GetComponent(typeof(UISprite)));
			fllowerIconSprite.atlas = UIAtlasManager.my.getAtlas(spriteAtlasName);
			fllowerIconSprite.spriteName = spriteName;
			
			fllowerIconSprite.transform.FindChild ("StarBox").gameObject.SetActive (spriteName != "ItemIcon_Fllower");
		}
		
		// Re-runs the open menu's builder so it reflects the character just drawn. Menu D is not
		// refreshed here.
		if(CurSelectSubMenuName == "A")
		{
			scrollItemSet();
			
			if(curSelectContent!=null)
			{
				// Touching the same cell twice first takes the same-cell path, which deselects it,
				// and then selects it again. This recomputes the description and slot hints for
				// the new character on the rebuilt grid.
				GameObject tempContent = curSelectContent;
				
				inventoryItemTouch(tempContent);
				inventoryItemTouch(tempContent);
			}
		}
		else if(CurSelectSubMenuName == "B")
		{
			// Status rows are reloaded only for a new character or a forced reset. The +/-
			// handlers call this method after every click, and their pending edits must survive
			// those refreshes.
			if(isStatUpdate || charReset == true)
			{
				statRest (selectCharIndex);
			}
		}
		else if(CurSelectSubMenuName == "C")
		{
			scrollskillSet();
		}
		else if(CurSelectSubMenuName == "E")
		{
			bpTapSet ();
		}
		
		
		// The header name is followed by a red class tag chosen by the itype column, values 0 to
		// 3. Any other value appends nothing after the color code.
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		sb.Append (transform.FindChild ("Lodge_Menu/UserInfo/Name").GetComponent<UILabel>().text);
		sb.Append("[ff0000]");
		switch(AutoXmlParser.Instance.getXmlAttributeIndexItem ("abilitybasestate","itype",charIndex))
		{
		case "0":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString ("(전사)"));
			break;
		case "1":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString ("(흑마법사)"));
			break;
		case "2":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString ("(도적)"));
			break;
		case "3":
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString ("(신성마법사)"));
			break;
		}
		transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/infoTopName").GetComponent<UILabel> ().text = sb.ToString ();
		
		// Action points are shown as current/maximum. The maximum comes from the computed end
		// stats.
		sb = new System.Text.StringBuilder();
		sb.Append(UserData.userInfo.charList[charIndex].ActionPoint);
		sb.Append ("/");
		sb.Append (charStat["end_actingpower"]);
		
		transform.FindChild ("Lodge_Menu/UserInfo/item1Value").GetComponent<UILabel> ().text = sb.ToString();
		transform.FindChild ("Lodge_Menu/UserInfo/item2Value").GetComponent<UILabel> ().text = charStat["end_hp"];
		transform.FindChild ("Lodge_Menu/UserInfo/item3Value").GetComponent<UILabel> ().text = charStat["end_att"];
		transform.FindChild ("Lodge_Menu/UserInfo/item4Value").GetComponent<UILabel> ().text = charStat["end_def"];
		transform.FindChild ("Lodge_Menu/UserInfo/item5Value").GetComponent<UILabel> ().text = charStat["end_mdef"];
		
		// Detail rows: a true isStatUp tints the total to mark a pending increase. Delta 0 drives
		// spirit, 1 drives hp, def and mdef, 2 drives spirit, and 3 drives mag and addExp. Rows 10
		// to 13 are percentages. Each extra string becomes one "+" part of the breakdown.
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/1Value").GetComponent<UILabel> (), 
		                addStatValues[2]>0, charStat["end_spirit"], false, charStat["physical_spirit"],charStat["stat_spirit"]);
		
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/2Value").GetComponent<UILabel> (), 
		                addStatValues[1]>0, charStat["end_hp"], false, charStat["physical_hp"],charStat["stat_hp"]);
		
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/3Value").GetComponent<UILabel> (), 
		                false, charStat["end_actingpower"], false);
		
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/4Value").GetComponent<UILabel> (), 
		                addStatValues[0]>0, charStat["end_att"],false, charStat["physical_att"],charStat["equip_att"]);
		
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/5Value").GetComponent<UILabel> (), 
		                addStatValues[1]>0, charStat["end_def"],false, charStat["physical_def"],charStat["equip_def"]);
		
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/6Value").GetComponent<UILabel> (), 
		                addStatValues[1]>0, charStat["end_mdef"],false, charStat["physical_mdef"],charStat["equip_mdef"]);
		
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/7Value").GetComponent<UILabel> (), 
		                addStatValues[3]>0, charStat["end_mag"],false, charStat["physical_mag"],charStat["equip_mag"]);
		
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/8Value").GetComponent<UILabel> (), 
		                false, charStat["equip_attRange"],false);
		
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/9Value").GetComponent<UILabel> (), 
		                false, charStat["end_attS"],false, charStat["physical_attS"],charStat["equip_attS"]);
		
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/10Value").GetComponent<UILabel> (), 
		                false, charStat["end_cri"],true, charStat["physical_cri"],charStat["equip_cri"]);
		
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/11Value").GetComponent<UILabel> (), 
		                false, charStat["end_dodge"],true, charStat["physical_dodge"],charStat["equip_dodge"]);
		
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/12Value").GetComponent<UILabel> (), 
		                false, charStat["end_res"],true, charStat["physical_res"],charStat["equip_res"]);
		
		detailLabelSet (transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View/13Value").GetComponent<UILabel> (), 
		                addStatValues[3]>0, charStat["end_addExp"],true, charStat["physical_addExp"], charStat["equip_addExp"],charStat["follwer_addExp"]);
	}
	
	/// <summary>
	/// Builds NGUI color-tagged text in the form total(base+part+part). isP shows each number as a
	/// percentage with up to two decimals, so "0.125" becomes "12.5%". With no items, only the
	/// total is written.
	/// </summary>
	void detailLabelSet(UILabel label, bool isStatUp, string endLabel, bool isP, params string[] items)
	{
		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		
		// The row named "9Value" puts the whole breakdown in one blue color instead of the
		// per-part colors.
		bool isAsset = label.name=="9Value";
		
		if(isP)
		{
			sb.Append((Math.Round((Double)(float.Parse (endLabel)*100f),2)));
			sb.Append("%");
		}
		else
		{
			// [FF7777] marks a total that includes unsaved stat points; [FFFFFF] is used
			// otherwise.
			if(isStatUp)
			{
				sb.Append("[FF7777]");
			}
			else
			{
				sb.Append("[FFFFFF]");
			}
			
			sb.Append(endLabel);
		}
		
		if(items.Length>0)
		{
			if(isAsset)
			{
				sb.Append("[2BB9F2]");
			}
			else
			{
				sb.Append("[FFFFFF]");
			}
			
			sb.Append("(");
			
			if(!isAsset)
			{
				sb.Append("[deb372]");
			}
			
			if(isP)
			{
				sb.Append((Math.Round((Double)(float.Parse (items[0])*100f),2)));
				sb.Append ("%");
			}
			else
			{
				sb.Append (items[0]);
			}
			
			// The second and third parts get their own colors. Any further part keeps the third
			// color, because the switch has no case for it.
			for(int i = 1;i<items.Length;i++)
			{
				if(!isAsset)
				{
					switch(i)
					{
					case 1:
						sb.Append("[91ed18]");
						break;
					case 2:
						sb.Append("[bf17ec]");
						break;
					}
				}
				
				sb.Append ("+");
				if(isP)
				{
					sb.Append((Math.Round((Double)(float.Parse (items[i])*100f),2)));
					sb.Append ("%");
				}
				else
				{
					sb.Append (items[i]);
				}
			}
			
			if(!isAsset)
			{
				sb.Append("[ffffff]");
			}
			
			sb.Append(")");
		}
		
		label.text = sb.ToString ();
	}
	
	/// <summary>
	/// Replaces the displayed model with a fresh instance of the prefab keyed by the 8-digit
	/// DefIndex. The battle, state machine and NavMeshAgent components are removed from the copy.
	/// </summary>
	private void setChar(string charName)
	{
		// Only the first child is destroyed. Destroy is deferred to the end of the frame, so the
		// new model briefly coexists with the old one.
		if(transform.FindChild ("Lodge_Menu/CharPosition").childCount > 0)
		{
			Destroy(transform.FindChild ("Lodge_Menu/CharPosition").GetChild (0).gameObject);
		}
		
		Transform tempChar = ((GameObject)GameObject.Instantiate(TorroRo.YMManager.my.prefabDic [charName])).transform;
		tempChar.gameObject.SetActive (false);
		Destroy (tempChar.gameObject.GetComponent<CharBattle>());
		Destroy (tempChar.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
		Destroy (tempChar.gameObject.GetComponent<NavMeshAgent>());
		tempChar.gameObject.SetActive (true);
		
		tempChar.parent = transform.FindChild ("Lodge_Menu/CharPosition");
		tempChar.localPosition = Vector3.zero;
		tempChar.localEulerAngles = Vector3.zero;
		tempChar.localScale = Vector3.one;
		
		// The "(Clone)" suffix is removed so the object name equals the DefIndex key.
		tempChar.name = tempChar.name.Replace ("(Clone)","");
		
		// The weapon comes from the charList entry whose DefIndex formats to the same key. Because
		// SendMessage is called without DontRequireReceiver, Unity logs an error if no component
		// handles weaponSet.
		string weaponName = UserData.userInfo.charList.Find (x => x.DefIndex.ToString ("00000000") == charName).WeaponIndex.ToString ("00000000");
		tempChar.gameObject.SendMessage ("weaponSet",weaponName);
		
		// setLayer changes every descendant to the UI layer but leaves the root object's own layer
		// unchanged.
		setLayer(tempChar,LayerMask.NameToLayer("UI"));
		tempChar.GetComponent<KingdomCharacters>().animationPlay("Idle01");
	}
	
	/// <summary>
	/// Depth-first recursion over the children. A child is recursed into before its own layer is
	/// set.
	/// </summary>
	void setLayer(Transform tempTra, int layer)
	{
		for(int i = 0;i<tempTra.childCount;i++)
		{
			if(tempTra.GetChild (i).childCount > 0)
			{
				setLayer(tempTra.GetChild (i),layer);
			}
			
			tempTra.GetChild (i).gameObject.layer = layer;
		}
	}
	
	/// <summary>
	/// The order here matters. Opening menu D first sets curSelectSubMenuName. Setting
	/// selectCharIndex to -1 forces selectCharIcon to load the model for the icon named in
	/// tempSelectCharIcon.
	/// </summary>
	void OnEnable()
	{
		transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Info/Label").gameObject.GetComponent<UILabel> ().text = LanguageMgr._Instance.getInCodeLanguageString ("세트 장비는 효과가\\n증폭됩니다");
		
		transform.FindChild ("Lodge_Menu/4_Follwer/Serve_Fllower/Info/Lodge_label21").gameObject.GetComponent<UILabel> ().text = LanguageMgr._Instance.getInCodeLanguageString ("추종자는 영웅의 통솔력내에서\\n파티를 맺을 수 있습니다.");
		
		LodgeButton (transform.FindChild ("Lodge_Menu/MenuButton/ON_Button_D").gameObject);
		
		CharRoom.isLodgeView = true;
		GameObject.Find (tempSelectCharIcon).SendMessage ("buttonTouch", SendMessageOptions.DontRequireReceiver);		
		
		selectCharIndex = -1;
		// Icon names end in a 1-based number, so "RoomCharIcon3" becomes character index 2.
		selectCharIcon (int.Parse (tempSelectCharIcon.Replace ("RoomCharIcon", "")) -1);
		
		// With integer division, a 3:2 screen such as 1920x1280 gives 640*2 = 1280, and the panel
		// is then scaled to 0.9.
		if (Screen.width / 3 * 2 == Screen.height) {
			Vector3 scale = Vector3.one;
			scale.x = 0.9f;
			scale.y = 0.9f;
			this.transform.localScale = scale;
		}
	}
	
	/// <summary>
	/// Removes the model placed by setChar. This assumes CharPosition has at least one child.
	/// </summary>
	void OnDisable()
	{
		Destroy(transform.FindChild ("Lodge_Menu/CharPosition").GetChild (0).gameObject);
	}
	
	/// <summary>
	/// Spawns a pooled "SlotEffect" at the slot, then reparents it to the slot's fourth ancestor.
	/// Assigning parent keeps the world pose, so the effect stays where the slot is. It returns to
	/// the pool after 0.7 seconds.
	/// </summary>
	void slotEffect(Transform slotTra)
	{
		Transform effectTra = PathologicalGames.PoolManager.Pools ["PoolManager"].Spawn ("SlotEffect");
		
		effectTra.parent = slotTra;
		effectTra.localPosition = Vector3.zero;
		effectTra.localEulerAngles = Vector3.zero;
		effectTra.localScale = Vector3.one;
		
		effectTra.parent = slotTra.parent.parent.parent.parent;
		
		PathologicalGames.PoolManager.Pools ["PoolManager"].Despawn (effectTra,0.7f,PathologicalGames.PoolManager.Pools ["PoolManager"].transform);
	}
	
	/// <summary>
	/// Cleans up the menu being left and hides all five panels. The three scroll views are reset to
	/// their start positions.
	/// </summary>
	void subMenuAllClose()
	{
		
		Debug.Log ("Lodge.cs 676 subMenuAllClose curSelectContent="+curSelectContent);
		if(IsSelectSellMode)
		{
			transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Info/Label").gameObject.GetComponent<UILabel> ().text = LanguageMgr._Instance.getInCodeLanguageString ("세트 장비는 효과가\\n증폭됩니다");
			// Setting sell mode to false clears the marked keys through the property setter. The
			// rebuild then drops the check marks and restores the "Lodge_SellButton" sprite.
			IsSelectSellMode = false;
			scrollItemSet ();
		}
		
		if(curSelectContent!=null)
		{
			Debug.Log ("Lodge.cs 686 curSelectSubMenuName="+curSelectSubMenuName);
			
			// How the selection is cleared depends on the menu. A and D null it and rebuild their
			// grids. C calls skillIconTouch with the same cell, whose same-cell path clears the
			// selection and the info text. B and E leave it as is.
			switch(curSelectSubMenuName)
			{
			case "A":
				
				transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Info/Label").gameObject.GetComponent<UILabel> ().text = LanguageMgr._Instance.getInCodeLanguageString ("세트 장비는 효과가\\n증폭됩니다");
				curSelectContent = null;
				scrollItemSet ();
				transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Info/sell").gameObject.SetActive (false);
				break;
			case "B":
				break;
			case "C":
				skillIconTouch (curSelectContent);
				break;
			case "D":
				curSelectContent = null;
				scrollFollwerSet ();
				transform.FindChild ("Lodge_Menu/4_Follwer/Serve_Fllower/Info/Lodge_label21").gameObject.GetComponent<UILabel> ().text = LanguageMgr._Instance.getInCodeLanguageString ("추종자는 영웅의 통솔력내에서\\n파티를 맺을 수 있습니다.");
				break;
			case "E":
				break;
			}
		}
		
		transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Scroll View").GetComponent<UIScrollView> ().ResetPosition ();
		transform.FindChild ("Lodge_Menu/1_Inventory").gameObject.SetActive (false);
		
		transform.FindChild ("Lodge_Menu/2_Status").gameObject.SetActive (false);
		
		transform.FindChild ("Lodge_Menu/3_Skill/Serve_Skill/Scroll View").GetComponent<UIScrollView> ().ResetPosition ();
		transform.FindChild ("Lodge_Menu/3_Skill").gameObject.SetActive (false);
		
		transform.FindChild ("Lodge_Menu/4_Follwer/Serve_Fllower/Scroll View").GetComponent<UIScrollView> ().ResetPosition ();
		transform.FindChild ("Lodge_Menu/4_Follwer").gameObject.SetActive (false);
		
		transform.FindChild ("Lodge_Menu/5_BPosition").gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Shows exactly one bottom row: "1" for equipment, "2" for skill slots, "3" for followers. Any
	/// other value leaves all three hidden.
	/// </summary>
	void setLodgeBottomSlotType(string bottomSlotName)
	{
		Transform userInfoTra = transform.FindChild ("Lodge_Menu/UserInfo");
		
		userInfoTra.FindChild ("BottomSlot/Type1").gameObject.SetActive (false);
		userInfoTra.FindChild ("BottomSlot/Type2").gameObject.SetActive (false);
		userInfoTra.FindChild ("BottomSlot/Type3").gameObject.SetActive (false);
		
		switch(bottomSlotName)
		{
		case "1":
			userInfoTra.FindChild ("BottomSlot/Type1").gameObject.SetActive (true);
			break;
		case "2":
			userInfoTra.FindChild ("BottomSlot/Type2").gameObject.SetActive (true);
			break;
		case "3":
			userInfoTra.FindChild ("BottomSlot/Type3").gameObject.SetActive (true);
			break;
		}
	}
	
	/// <summary>
	/// Marks the selected character as leader unless its mark is already on. After the represent
	/// request, the sprite, leadCharIndex and saved data are updated and the room icons refreshed,
	/// without examining the returned string.
	/// </summary>
	void charLeadSet(GameObject go)
	{
		if(go.GetComponent<UISprite> ().spriteName == "LeaderMark_On")
		{
			return;
		}
		
		// CLogicClient
		string result =    CLogicClients.Instance.simulate("user/hero/represent/",
		                                                 REST.HTTPMethod.PUT,
		                                                 new Dictionary<string, string>{
			{"h_idx",selectCharIndex.ToString () }
		});
		
		go.GetComponent<UISprite> ().spriteName = "LeaderMark_On";
		UserData.userInfo.leadCharIndex = selectCharIndex;
		UserData.my.save ();
		// CLogicClient
		CharRoomUI.My.charIconLeadMarkSet ();
	}
	
	/// <summary>
	/// Shows the "Tap" hint on the equipment slots that can take the selected item: -1 for none, 0
	/// for ItemSlot0, 1 for ItemSlot1, 2 for every ItemSlotN with N above 1. For example, type 2
	/// lights ItemSlot3 because 3 &gt; 1.
	/// </summary>
	private void typeTap1SpriteView(int itemType)
	{
		Transform type1Tra = transform.FindChild ("Lodge_Menu/UserInfo/BottomSlot/Type1");
		
		
		for(int i = 0;i<type1Tra.childCount;i++)
		{
			// The "Set" child holds the set-bonus labels and has no Tap child, so it must be
			// skipped.
			if(type1Tra.GetChild (i).gameObject.name == "Set")
				continue;
			
			switch(itemType)
			{
			case -1:
				type1Tra.GetChild (i).FindChild ("Tap").gameObject.SetActive (false);
				break;
			case 0:
				type1Tra.GetChild (i).FindChild ("Tap").gameObject.SetActive (type1Tra.GetChild (i).name=="ItemSlot0");
				break;
			case 1:
				type1Tra.GetChild (i).FindChild ("Tap").gameObject.SetActive (type1Tra.GetChild (i).name=="ItemSlot1");
				break;
			case 2:
				type1Tra.GetChild (i).FindChild ("Tap").gameObject.SetActive (int.Parse(type1Tra.GetChild(i).name.Replace ("ItemSlot","")) > 1);
				break;
			}
		}
	}
	
	/// <summary>
	/// Shows the "Tap" hint on follower slots whose Label is inactive, which selectCharIcon leaves
	/// inactive for empty slots. Filled slots never get the hint.
	/// </summary>
	private void typeTap3SpriteView(bool isView)
	{
		Transform type3Tra = transform.FindChild ("Lodge_Menu/UserInfo/BottomSlot/Type3");
		
		for(int i = 0;i<type3Tra.childCount;i++)
		{
			if(type3Tra.GetChild (i).FindChild ("Label").gameObject.activeSelf)
			{
				type3Tra.GetChild (i).FindChild ("Tap").gameObject.SetActive (false);
			}
			else
			{
				type3Tra.GetChild (i).FindChild ("Tap").gameObject.SetActive (isView);
			}
		}
	}
	
	private void detailinfoOpen()
	{
		transform.FindChild ("Lodge_Menu/UserInfo/detailInfo").gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Resets the detail scroll before hiding it, so it reopens at the top.
	/// </summary>
	private void detailinfoClose()
	{
		transform.FindChild ("Lodge_Menu/UserInfo/detailInfo/Scroll View").GetComponent<UIScrollView> ().ResetPosition ();
		transform.FindChild ("Lodge_Menu/UserInfo/detailInfo").gameObject.SetActive (false);
	}
	
	private bool isSelectSellMode = false;
	private List<string> selectSellItemList;
	
	/// <summary>
	/// Opens the sort popup with the item options in menu A and the follower options otherwise. The
	/// option matching the current sort gets the plain sprite, and the others get a trailing "_".
	/// </summary>
	private void sortPopupViewOn()
	{
		Transform sortPopupTra = transform.FindChild ("Lodge_Menu/SortPopup");
		
		sortPopupTra.gameObject.SetActive (true);
		
		bool isLodgeMenuA = CurSelectSubMenuName == "A";
		
		sortPopupTra.FindChild ("Sort_Item").gameObject.SetActive (isLodgeMenuA);
		sortPopupTra.FindChild ("Sort_Fallow").gameObject.SetActive (!isLodgeMenuA);
		
		sortPopupTra.FindChild ("title").gameObject.GetComponent<UILabel> ().text = isItemStarView ? LanguageMgr._Instance.getInCodeLanguageString ("아이템 정렬") : LanguageMgr._Instance.getInCodeLanguageString ("추종자 정렬");
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		
		if(isLodgeMenuA)
		{
			sortPopupTra = sortPopupTra.FindChild ("Sort_Item");
		}
		else
		{
			sortPopupTra = sortPopupTra.FindChild ("Sort_Fallow");
		}
		
		// Only the enum's number is needed. curMonSortType is cast through invenSortItemType
		// solely so both branches of the conditional share one type.
		int curSortType = (int)(isLodgeMenuA ? curItemSortType : (invenSortItemType)curMonSortType);
		
		for(int i = 0;i<sortPopupTra.childCount;i++)
		{
			sb = new System.Text.StringBuilder();
			sb.Append(isLodgeMenuA ? "Item_" : "Fallow_");
			sb.Append(i.ToString("00"));
			
			UISprite itemSprite = sortPopupTra.FindChild (sb.ToString ()).gameObject.GetComponent<UISprite> ();
			
			sb = new System.Text.StringBuilder();
			sb.Append(isLodgeMenuA ? "ItemSort_" : "FollowSort_");
			sb.Append(i.ToString("00"));
			
			// For example, with the current sort at 2, "ItemSort_02" is shown plain and
			// "ItemSort_00" becomes "ItemSort_00_".
			if(curSortType != i)
			{
				sb.Append ("_");
			}
			
			itemSprite.spriteName = sb.ToString ();
		}
	}
	
	/// <summary>
	/// Hides every caption under "type", then shows the one matching curItemSortType. A type with
	/// no case leaves all captions hidden.
	/// </summary>
	void ItemSortLabel()
	{
		Transform labelTra = transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/type");
		for(int i = 0;i<labelTra.childCount;i++)
		{
			labelTra.GetChild (i).gameObject.SetActive(false);
		}
		
		switch(curItemSortType)
		{
		case invenSortItemType.Class:
			labelTra.FindChild ("Public_label03").gameObject.SetActive(true);
			break;
		case invenSortItemType.Element:
			labelTra.FindChild ("Public_label04").gameObject.SetActive(true);
			break;
		case invenSortItemType.Job:
			labelTra.FindChild ("Public_label14").gameObject.SetActive(true);
			break;
		case invenSortItemType.Type:
			labelTra.FindChild ("Public_label06").gameObject.SetActive(true);
			break;
		case invenSortItemType.Evo:
			labelTra.FindChild ("Public_label07").gameObject.SetActive(true);
			break;
		case invenSortItemType.Att:
			labelTra.FindChild ("Public_label09").gameObject.SetActive(true);
			break;
		case invenSortItemType.Def:
			labelTra.FindChild ("Public_label10").gameObject.SetActive(true);
			break;
		case invenSortItemType.Mag:
			labelTra.FindChild ("Public_label15").gameObject.SetActive(true);
			break;
		case invenSortItemType.Mdef:
			labelTra.FindChild ("Public_label11").gameObject.SetActive(true);
			break;
		}
	}
	
	/// <summary>
	/// Follower version of ItemSortLabel, with its own set of sort types mapped to caption objects.
	/// </summary>
	void FollowerSortLabel()
	{
		Transform labelTra = transform.FindChild ("Lodge_Menu/4_Follwer/Serve_Fllower/type");
		
		
		for(int i = 0;i<labelTra.childCount;i++)
		{
			labelTra.GetChild (i).gameObject.SetActive(false);
		}
		
		switch(curMonSortType)
		{
		case invenSortMonType.Class:
			labelTra.FindChild ("Public_label03").gameObject.SetActive(true);
			break;
		case invenSortMonType.Element:
			labelTra.FindChild ("Public_label04").gameObject.SetActive(true);
			break;
		case invenSortMonType.Cost:
			labelTra.FindChild ("Public_label05").gameObject.SetActive(true);
			break;
		case invenSortMonType.Type:
			labelTra.FindChild ("Public_label06").gameObject.SetActive(true);
			break;
		case invenSortMonType.Evo:
			labelTra.FindChild ("Public_label07").gameObject.SetActive(true);
			break;
		case invenSortMonType.Hp:
			labelTra.FindChild ("Public_label08").gameObject.SetActive(true);
			break;
		case invenSortMonType.Att:
			labelTra.FindChild ("Public_label09").gameObject.SetActive(true);
			break;
		case invenSortMonType.Def:
			labelTra.FindChild ("Public_label10").gameObject.SetActive(true);
			break;
		case invenSortMonType.Mdef:
			labelTra.FindChild ("Public_label11").gameObject.SetActive(true);
			break;
		case invenSortMonType.Heal:
			labelTra.FindChild ("Public_label12").gameObject.SetActive(true);
			break;
		case invenSortMonType.Exp:
			labelTra.FindChild ("Public_label13").gameObject.SetActive(true);
			break;
		}
	}
	
	/// <summary>
	/// The touched button's parent is the popup panel being closed.
	/// </summary>
	private void sortPopupViewOff(GameObject go)
	{
		go.transform.parent.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// The sort type is parsed from the button's numeric name. sortInvenItem reorders the stored
	/// item list before the grid is rebuilt, so each cell maps to its new list position.
	/// </summary>
	private void itemViewTypeChangeButton(GameObject go)
	{
		curItemSortType = (invenSortItemType)int.Parse (go.name);
		
		isItemStarView = curItemSortType == invenSortItemType.Class;
		
		go.GetComponent<UISprite>().spriteName = "ItemSort_"+((int)curItemSortType).ToString("00");
		ItemSortLabel ();
		UserData.UserSaveData.sortInvenItem (curItemSortType);
		scrollItemSet();
	}
	
	private void itemViewTypeChange(GameObject go)
	{
		// Cycles through nine sort types: 8 wraps to 0. This relies on invenSortItemType being
		// numbered 0 to 8.
		curItemSortType = (invenSortItemType)(((int)curItemSortType+1)%9);
		
		isItemStarView = curItemSortType == invenSortItemType.Class;
		
		go.GetComponent<UISprite>().spriteName = "ItemSort_"+((int)curItemSortType).ToString("00");
		ItemSortLabel ();
		UserData.UserSaveData.sortInvenItem (curItemSortType);
		scrollItemSet();
	}
	
	private void itemSortSetButton(GameObject buttonGo)
	{
		// The popup options are named "Item_NN", and NN is the sort type number.
		curItemSortType = (invenSortItemType)int.Parse (buttonGo.name.Replace("Item_",""));
		
		isItemStarView = curItemSortType == invenSortItemType.Class;
		
		transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/type").GetComponent<UISprite> ().spriteName = "ItemSort_"+((int)curItemSortType).ToString("00");
		
		// Calling inventoryItemTouch with the selected cell takes its same-cell path and deselects
		// it. After the re-sort, that grid position may hold a different item.
		if(curSelectContent != null)
		{
			inventoryItemTouch (curSelectContent);
		}
		
		buttonGo.transform.parent.parent.gameObject.SetActive (false);
		UserData.UserSaveData.sortInvenItem (curItemSortType);
		scrollItemSet();
	}
	
	/// <summary>
	/// Lays the inventory out in rows of five. Cell (row i, column j) shows hasItem[i*5+j]. Rows
	/// run from 0 to Count/5, and the row at index Count/5 shows lock icons that offer expansion.
	/// With 15 slots, rows 0 to 2 show items and row 3 is locks.
	/// </summary>
	private void scrollItemSet()
	{
		Transform scrollItemTra = transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Scroll View/Scroll ItemParent");
		
		// If only the template "itemRow1" exists, every further row is cloned. Otherwise existing
		// "itemRowN" rows are reused and only missing ones are created. Surplus rows from a larger
		// list are left in place.
		bool isFirst = scrollItemTra.childCount == 1;
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		// Capacity label showing occupied/total; empty slots are null entries.
		sb.Append(UserData.userInfo.hasItem.FindAll (x => x !=null).Count);
		sb.Append ("/");
		sb.Append(UserData.userInfo.hasItem.Count);
		
		scrollItemTra.parent.parent.FindChild ("Label").gameObject.GetComponent<UILabel>().text = sb.ToString ();
		
		// The character's itype is compared against each item's itype to grey out gear other jobs
		// use.
		string charType = AutoXmlParser.Instance.getXmlAttributeIndexItem ("abilitybasestate","itype",selectCharIndex);
		
		// The sell button has three states, and itemSell dispatches on them: "Lodge_SellButton"
		// outside sell mode, "Lodge_CancelButton" in sell mode with nothing marked,
		// "Lodge_OKButton" once something is marked.
		if(IsSelectSellMode)
		{
			if(SelectSellItemList.Count>0)
			{
				transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Info/sell").gameObject.GetComponent<UISprite>().spriteName = "Lodge_OKButton";
			}
			else
			{
				transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Info/sell").gameObject.GetComponent<UISprite>().spriteName = "Lodge_CancelButton";
			}
		}
		else
		{
			transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Info/sell").gameObject.GetComponent<UISprite>().spriteName = "Lodge_SellButton";
		}
		
		Transform itemRowTra = scrollItemTra.FindChild ("itemRow1");
		Transform rowTra;
		
		for(int i = 0;i<=UserData.userInfo.hasItem.Count/5; i++)
		{
			rowTra = itemRowTra;
			
			if(i>0 && isFirst)
			{
				rowTra = ((GameObject)GameObject.Instantiate (itemRowTra.gameObject)).transform;
				rowTra.parent = scrollItemTra;
				rowTra.localScale = itemRowTra.localScale;
				rowTra.localEulerAngles = itemRowTra.localEulerAngles;
				// Each row sits 86 units below the one above, measured from the template row.
				rowTra.localPosition = itemRowTra.localPosition + (float)i * ( Vector3.down * 86f);
				
				rowTra.name = "itemRow"+(i+1);
			}
			else if(i>0)
			{
				rowTra = scrollItemTra.FindChild ("itemRow"+(i+1));
				
				if(rowTra == null)
				{
					rowTra = ((GameObject)GameObject.Instantiate (itemRowTra.gameObject)).transform;
					rowTra.parent = scrollItemTra;
					rowTra.localScale = itemRowTra.localScale;
					rowTra.localEulerAngles = itemRowTra.localEulerAngles;
					rowTra.localPosition = itemRowTra.localPosition + (float)i * ( Vector3.down * 86f);
					
					rowTra.name = "itemRow"+(i+1);
				}
			}
			
			if(i == UserData.userInfo.hasItem.Count/5)
			{
				for(int j = 0;j<rowTra.childCount;j++)
				{
					rowTra.GetChild (j).gameObject.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas ("Public");
					rowTra.GetChild (j).gameObject.GetComponent<UISprite>().spriteName = "ItemIcon_Lock";
					rowTra.GetChild (j).transform.FindChild ("E").gameObject.SetActive (false);
					rowTra.GetChild (j).transform.FindChild ("StarBox").gameObject.SetActive (false);
					
					rowTra.GetChild (j).transform.FindChild ("filter").gameObject.SetActive (false);
					
				}
			}
			else
			{
				for(int j = 0;j<rowTra.childCount;j++)
				{
					Item item = UserData.userInfo.hasItem[i * 5 + j];
					
					UISprite itemTouchBtnSprite = rowTra.GetChild (j).gameObject.GetComponent<UISprite>(); 
					
					if(item != null)
					{
						// The first four of the eight Dataindex digits choose the sheet: "9902" is
						// arms, "9903" is armor, "9904" is accessary. Remove(4,4) needs at least
						// eight characters.
						string itemIndex = item.Dataindex.ToString().Remove (4,4);
						string itemSheetName = string.Empty;
						
						if(itemIndex.Equals("9902"))
						{
							itemSheetName = "arms";
							// The filter overlay appears when the item's itype differs from the
							// character's. Accessories turn it off unconditionally.
							itemTouchBtnSprite.transform.FindChild ("filter").gameObject.SetActive (charType != AutoXmlParser.Instance.getAttributeFind (itemSheetName,"iitemdataindex",item.Dataindex.ToString (),"itype"));
						}
						else if(itemIndex.Equals("9903"))
						{
							itemSheetName = "armor";
							itemTouchBtnSprite.transform.FindChild ("filter").gameObject.SetActive (charType !=  AutoXmlParser.Instance.getAttributeFind (itemSheetName,"iitemdataindex",item.Dataindex.ToString (),"itype"));
						}
						else if(itemIndex.Equals("9904"))
						{
							itemSheetName = "accessary";
							itemTouchBtnSprite.transform.FindChild ("filter").gameObject.SetActive (false);
						}
						
						string spriteName = AutoXmlParser.Instance.getAttributeFind (itemSheetName,"iitemdataindex",item.Dataindex.ToString (),"iiconindex");
						string spriteAtlasName = UIAtlasManager.my.getSpriteAtlasName (spriteName);
						
						itemTouchBtnSprite.atlas = UIAtlasManager.my.getAtlas(spriteAtlasName);
						itemTouchBtnSprite.spriteName = spriteName;
						
						// A positive UseCharIndex names the wearer's room icon "RoomCharIconN".
						// Its back and char sprites are copied into the "E" badge. If that icon is
						// not found, the badge keeps its earlier state.
						if(item.UseCharIndex>0)
						{
							if(transform.parent.FindChild ("CharIcon2100/IconParent").FindChild ("RoomCharIcon"+item.UseCharIndex)!=null)
							{
								itemTouchBtnSprite.transform.FindChild ("E").gameObject.SetActive (true);
								itemTouchBtnSprite.transform.FindChild ("E/back").gameObject.GetComponent<UISprite>().spriteName = transform.parent.FindChild ("CharIcon2100/IconParent/RoomCharIcon"+item.UseCharIndex).FindChild ("Back").gameObject.GetComponent<UISprite>().spriteName;
								
								itemTouchBtnSprite.transform.FindChild ("E/char").gameObject.GetComponent<UISprite>().spriteName = transform.parent.FindChild ("CharIcon2100/IconParent/RoomCharIcon"+item.UseCharIndex).FindChild ("Char").gameObject.GetComponent<UISprite>().spriteName;
							}
						}
						else
						{
							itemTouchBtnSprite.transform.FindChild ("E").gameObject.SetActive (false);
						}
						
						
						if(isItemStarView)
						{
							itemTouchBtnSprite.transform.FindChild ("CostBox").gameObject.SetActive (false);
							itemTouchBtnSprite.transform.FindChild ("StarBox").gameObject.SetActive (true);
							
							itemTouchBtnSprite.transform.FindChild ("StarBox/Label").gameObject.GetComponent<UILabel>().text = (AutoXmlParser.Instance.getAttributeFind (itemSheetName, "iitemdataindex", item.Dataindex.ToString (), "iclass"));
						}
						else
						{
							itemTouchBtnSprite.transform.FindChild ("StarBox").gameObject.SetActive (false);
							
							itemTouchBtnSprite.transform.FindChild ("CostBox").gameObject.SetActive (true);
							
							string typeLabel = string.Empty;
							string typeSprite = string.Empty;
							
							itemTouchBtnSprite.transform.FindChild ("CostBox/Label").gameObject.SetActive (true);
							itemTouchBtnSprite.transform.FindChild ("CostBox/Label").localPosition = new Vector3(12.3f, -27.9f, 0);
							itemTouchBtnSprite.transform.FindChild ("CostBox/Label").GetComponent<UILabel>().color = Color.white;
							itemTouchBtnSprite.transform.FindChild ("CostBox/Icon").gameObject.SetActive (true);
							switch(curItemSortType)
							{
							case invenSortItemType.Att:
								
								// Dataindex character 3 is the last digit of the sheet code, so 4
								// marks an accessory, which reads the absolute column instead of
								// "iatt".
								int itemStatType = int.Parse(item.Dataindex.ToString()[3].ToString());
								
								if(itemStatType == 4)
								{
									typeLabel = "iabsoluteatt";
								}
								else
								{
									typeLabel = "iatt";	
								}
								
								// Armor contributes 0 attack. A weapon's value is scaled by (1 +
								// Evolution) and truncated: iatt 100 with Evolution 0.25 gives
								// 125.
								if(itemSheetName.Equals ("armor"))
								{
									typeLabel = "0";
								}
								else
								{
									typeLabel = AutoXmlParser.Instance.getAttributeFind (itemSheetName,"iitemdataindex",item.Dataindex.ToString (),typeLabel);	
								}
								
								if(itemSheetName.Equals ("arms"))
								{
									typeLabel = ((int)(float.Parse (typeLabel) * (1+item.Evolution))).ToString();
								}
								
								typeSprite = "StatIcon_C";
								break;
							case invenSortItemType.Def:
								
								// Mirror of the attack case: weapons show 0 defense and armor is
								// scaled by (1 + Evolution). Accessories use their absolute
								// defense unscaled.
								itemStatType = int.Parse(item.Dataindex.ToString()[3].ToString());
								
								if(itemStatType == 4)
								{
									typeLabel = "iabsolutedef";
								}
								else
								{
									typeLabel = "idef";	
								}
								
								if(itemSheetName.Equals ("arms"))
								{
									typeLabel = "0";
								}
								else
								{
									typeLabel = AutoXmlParser.Instance.getAttributeFind (itemSheetName,"iitemdataindex",item.Dataindex.ToString (),typeLabel);	
								}
								
								if(itemSheetName.Equals ("armor"))
								{
									typeLabel = ((int)(float.Parse (typeLabel) * (1+item.Evolution))).ToString();
								}
								
								typeSprite = "StatIcon_B";
								break;
							// Accessories always show as no element. Other items map iattribute 0
							// to 4 to a label and an "EleSEl_" icon.
							case invenSortItemType.Element:
								if(itemSheetName.Equals ("accessary"))
								{
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("무속성");
									typeSprite = "EleSEl_1";
								}
								else
								{
									typeLabel = AutoXmlParser.Instance.getAttributeFind(itemSheetName,"iitemdataindex",item.Dataindex.ToString (),"iattribute");
									
									switch(typeLabel)
									{
									case "0":
										typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("무속성");
										typeSprite = "EleSEl_1";
										break;
									case "1":
										typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("암흑");
										typeSprite = "EleSEl_2";
										break;
									case "2":
										typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("화염");
										typeSprite = "EleSEl_3";
										break;
									case "3":
										typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("신성");
										typeSprite = "EleSEl_4";
										break;
									case "4":
										typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("대지");
										typeSprite = "EleSEl_5";
										break;
									}
								}
								break;
							case invenSortItemType.Evo:
								sb = new System.Text.StringBuilder();
								sb.Append(item.EvolutionCount);
								sb.Append ("/");
								sb.Append(item.MaxEvolutionCount);
								
								// A MaxEvolutionCount of -1 shows "0/0". A fully evolved item is
								// tinted green, and the stat icon is hidden so the label is
								// recentred.
								if(item.MaxEvolutionCount == -1)
								{
									typeLabel = "0/0";
								}
								else
								{
									typeLabel = sb.ToString ();
								}
								
								itemTouchBtnSprite.transform.FindChild ("CostBox/Icon").gameObject.SetActive (false);
								itemTouchBtnSprite.transform.FindChild ("CostBox/Label").localPosition = new Vector3(1f, -27.9f, 0);
								
								if(item.EvolutionCount == item.MaxEvolutionCount)
								{
									itemTouchBtnSprite.transform.FindChild ("CostBox/Label").GetComponent<UILabel>().color = new Color(0.66f,0.98f,0.13f);
								}
								
								break;
							// Weapons and armor show their job with a job color. Accessories show
							// a shared label with no color change.
							case invenSortItemType.Job:
								switch(itemSheetName)
								{
								case "arms":
								case "armor":
									typeLabel = AutoXmlParser.Instance.getAttributeFind (itemSheetName,"iitemdataindex",item.Dataindex.ToString (),"itype");
									
									switch(typeLabel)
									{
									case "0":
										typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("전사");
										itemTouchBtnSprite.transform.FindChild ("CostBox/Label").GetComponent<UILabel>().color = new Color(0.93f,0.56f,0.53f);
										break;
									case "1":
										typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("흑법");
										itemTouchBtnSprite.transform.FindChild ("CostBox/Label").GetComponent<UILabel>().color = new Color(0.78f,0.39f,0.89f);
										break;
									case "2":
										typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("로그");
										itemTouchBtnSprite.transform.FindChild ("CostBox/Label").GetComponent<UILabel>().color = new Color(0.4f,0.69f,0.25f);
										break;
									case "3":
										typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("신성");
										itemTouchBtnSprite.transform.FindChild ("CostBox/Label").GetComponent<UILabel>().color = new Color(0.54f,0.94f,0.84f);
										break;
									}
									break;
								case "accessary":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("공용");
									break;
								}
								
								itemTouchBtnSprite.transform.FindChild ("CostBox/Label").localPosition = new Vector3(1f, -27.9f, 0);
								
								break;
							// Only weapons carry "iskillamplify", scaled by (1 + Evolution). Armor
							// and accessories show 0.
							case invenSortItemType.Mag:
								typeLabel = "iskillamplify";
								
								if(itemSheetName.Equals ("arms"))
								{
									typeLabel = AutoXmlParser.Instance.getAttributeFind (itemSheetName,"iitemdataindex",item.Dataindex.ToString (),typeLabel);
									int tempTypeInt = (int)(float.Parse(typeLabel) * (1+item.Evolution));
									typeLabel = tempTypeInt.ToString();
								}
								else
								{
									typeLabel = "0";
								}
								
								
								typeSprite = "StatIcon_N";
								break;
							// Weapons show 0. Armor is scaled by (1 + Evolution). Accessories read
							// "sskilldef" unscaled.
							case invenSortItemType.Mdef:
								
								itemStatType = int.Parse(item.Dataindex.ToString()[3].ToString());
								
								if(itemStatType == 4)
								{
									typeLabel = "sskilldef";
								}
								else
								{
									typeLabel = "iskilldef";	
								}
								
								if(itemSheetName.Equals ("arms"))
								{
									typeLabel = "0";
								}
								else
								{
									typeLabel = AutoXmlParser.Instance.getAttributeFind (itemSheetName,"iitemdataindex",item.Dataindex.ToString (),typeLabel);	
								}
								
								if(itemSheetName.Equals ("armor"))
								{
									typeLabel = ((int)(float.Parse (typeLabel) * (1+item.Evolution))).ToString();
								}
								
								typeSprite = "StatIcon_E";
								break;
								
							case invenSortItemType.Type:
								typeLabel = itemSheetName;
								
								switch(typeLabel)
								{
								case "arms":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("무기");
									typeSprite = "Sort_Mark1";
									break;
								case "armor":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("방어구");
									typeSprite = "Sort_Mark2";
									break;
								case "accessary":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("악세");
									typeSprite = "Sort_Mark3";
									break;
								}
								break;
							}
							
							// typeSprite stays empty for Evo and Job, so those cells get no stat
							// icon name.
							itemTouchBtnSprite.transform.FindChild ("CostBox/Label").gameObject.GetComponent<UILabel>().text = typeLabel;
							itemTouchBtnSprite.transform.FindChild ("CostBox/Icon").gameObject.GetComponent<UISprite>().spriteName = typeSprite;
						}
					}
					else
					{
						// An empty slot shows "ItemIcon_None" with every overlay hidden.
						itemTouchBtnSprite.atlas = UIAtlasManager.my.getAtlas ("Public");
						itemTouchBtnSprite.spriteName = "ItemIcon_None";
						itemTouchBtnSprite.transform.FindChild ("E").gameObject.SetActive (false);
						itemTouchBtnSprite.transform.FindChild ("StarBox").gameObject.SetActive (false);
						
						itemTouchBtnSprite.transform.FindChild ("filter").gameObject.SetActive (false);
					}
					
					// In sell mode a cell's Check mark shows whether its I_key is in the marked
					// list. Outside sell mode it is hidden.
					if(IsSelectSellMode)
					{
						if(item!=null)
						{
							itemTouchBtnSprite.transform.FindChild ("Check").gameObject.SetActive (SelectSellItemList.Contains (item.I_key));
						}
						else
						{
							itemTouchBtnSprite.transform.FindChild ("Check").gameObject.SetActive (false);
						}
					}
					else
					{
						itemTouchBtnSprite.transform.FindChild ("Check").gameObject.SetActive (false);
					}
					
					// Select highlights are cleared only when nothing is selected. Otherwise the
					// selected cell keeps its highlight through the rebuild.
					if(curSelectContent == null)
					{
						itemTouchBtnSprite.transform.FindChild ("Select").gameObject.SetActive (false);
					}
				}
			}
		}
		
		// Sums the sale price of every marked key. Each item's sheet comes from Dataindex
		// character 3 ('2' arms, '3' armor, otherwise accessary), and its iclass picks the "price"
		// row, read in column "i" plus the sheet name. For example, an armor of class 3 reads row
		// iclass=3 in column "iarmor".
		if(IsSelectSellMode)
		{
			int sellPrice = 0;
			string itemIndex;
			for(int i = 0;i<SelectSellItemList.Count;i++)
			{
				int itemDataIndex = UserData.userInfo.hasItem.FindIndex (x => x.I_key == SelectSellItemList[i]);
				
				itemIndex = UserData.userInfo.hasItem[itemDataIndex].Dataindex.ToString();
				
				string sheetName = itemIndex[3] == '2' ? "arms" : (itemIndex[3] == '3') ? "armor" : "accessary";
				
				string priecSheetSearchKey = AutoXmlParser.Instance.getAttributeFind (sheetName,"iitemdataindex",itemIndex,"iclass");
				
				sellPrice+= int.Parse(AutoXmlParser.Instance.getAttributeFind ("price","iclass",priecSheetSearchKey,"i"+sheetName));
			}
			
			sb = new System.Text.StringBuilder();
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString ("선택된 아이템의 수 : "));
			sb.Append(SelectSellItemList.Count);
			sb.Append("\n");
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString ("판매 가격 : "));
			sb.Append(sellPrice);
			transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Info/Label").gameObject.GetComponent<UILabel> ().text = sb.ToString ();
		}
		// Slot hints are cleared after every rebuild. inventoryItemTouch sets them again when an
		// item is selected.
		typeTap1SpriteView(-1);
	}
	
	/// <summary>
	/// Touch handler for inventory cells. The list index is (row number - 1) * 5 + (cell number -
	/// 1), taken from "itemRowN" and "None_FllowerM": itemRow3/None_Fllower2 gives 11.
	/// </summary>
	private void inventoryItemTouch(GameObject go)
	{
		// In sell mode a touch toggles the item's key in the marked list instead of selecting it.
		// Out-of-range and empty cells are ignored, and equipped items are refused with a floating
		// message.
		if(IsSelectSellMode)
		{
			int itemIndex = (int.Parse (go.transform.parent.name.Replace ("itemRow","")) -1) * 5 + int.Parse (go.name.Replace ("None_Fllower","")) - 1;
			
			//아이템개수 확인
			if(UserData.userInfo.hasItem.Count<=itemIndex)
				return;
			//아이템검사
			if(UserData.userInfo.hasItem[itemIndex] == null)
				return;
			//착용중인지 확인
			if(UserData.userInfo.hasItem[itemIndex].UseCharIndex>0)
			{
				PublicUILabelView.publicLabelView (LanguageMgr._Instance.getInCodeLanguageString ("착용중인 아이템은 판매 목록에 추가할수 없습니다"),GameObject.Find("GameScene").transform.FindChild ("UI Root/UI Camera").gameObject.camera,new Vector2(0.5f,0.7f),new Vector2(0.5f,0.8f),1.4f);
				return;
			}
			
			
			string ikey = UserData.userInfo.hasItem[itemIndex].I_key;
			
			if(SelectSellItemList.Contains (ikey))
			{
				SelectSellItemList.Remove (ikey);
			}
			else
			{
				SelectSellItemList.Add (ikey);
			}
			
			scrollItemSet ();
			
			return;
		}
		
		// Any previous selection loses its highlight, and the default info text returns. Touching
		// the same cell again ends with nothing selected.
		if(curSelectContent!=null)
		{
			curSelectContent.transform.FindChild ("Select").gameObject.SetActive (false);
			curSelectContent.transform.parent.parent.parent.parent.FindChild ("Info/Label").gameObject.GetComponent<UILabel> ().text = LanguageMgr._Instance.getInCodeLanguageString ("세트 장비는 효과가\\n증폭됩니다");
			
			if(curSelectContent == go)
			{
				curSelectContent = null;
				typeTap1SpriteView(-1);
				return;
			}
			
			
			curSelectContent = null;
			typeTap1SpriteView(-1);
		}
		
		// A lock cell offers inventory expansion. The buyItemInv callback rebuilds the grid after
		// the purchase.
		if(go.GetComponent <UISprite>().spriteName == "ItemIcon_Lock")
		{
			PublicPopup.yesAnoPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("아이템 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), 
			                             () => UserData.userInfo.buyItemInv ( ()=> scrollItemSet())
			                             , null);
			return;
		}
		
		// Selecting a filled cell highlights it and writes its description. The Tap hint appears
		// on matching equipment slots only if the item is unequipped and, for weapons and armor,
		// not filtered for this character's job.
		if(UserData.userInfo.hasItem[(int.Parse (go.transform.parent.name.Replace ("itemRow","")) -1) * 5 + int.Parse (go.name.Replace ("None_Fllower","")) - 1] != null)
		{
			//상세보기
			curSelectContent = go;
			curSelectContent.transform.FindChild ("Select").gameObject.SetActive (true);
			string sheetName = string.Empty;
			
			int selectedItemIndex = (int.Parse (go.transform.parent.name.Replace ("itemRow","")) -1) * 5 + int.Parse (go.name.Replace ("None_Fllower","")) - 1;
			
			string itemIndex = UserData.userInfo.hasItem[selectedItemIndex].Dataindex.ToString();
			string itemIndex2 = itemIndex.Remove (4,4);
			string explainText1 = string.Empty;
			string explainText2 = string.Empty;
			string explainText3 = string.Empty;
			
			if(itemIndex2.Equals("9902"))
			{
				sheetName = "arms";
				
				// Description placeholders: #1 is the base stat, #2 the evolution as a percentage,
				// and #3 the secondary stat scaled by (1 + Evolution). For example, Evolution 0.2
				// gives "20%", and iskillamplify 50 becomes 60.
				explainText1 = AutoXmlParser.Instance.getAttributeFind (sheetName,"iitemdataindex",itemIndex,"iatt");
				
				explainText2 = (UserData.userInfo.hasItem[selectedItemIndex].Evolution * 100f).ToString ()+"%";
				
				explainText3 = ((int)(int.Parse (AutoXmlParser.Instance.getAttributeFind (sheetName,"iitemdataindex",itemIndex,"iskillamplify")) * (1f+UserData.userInfo.hasItem[selectedItemIndex].Evolution))).ToString ();
				
				if(UserData.userInfo.hasItem[selectedItemIndex].UseCharIndex == 0 && !go.transform.FindChild ("filter").gameObject.activeSelf)
				{
					typeTap1SpriteView (0);
				}
				else
				{
					typeTap1SpriteView(-1);
				}
			}
			else if(itemIndex2.Equals("9903"))
			{
				sheetName = "armor";
				
				explainText1 = AutoXmlParser.Instance.getAttributeFind (sheetName,"iitemdataindex",itemIndex,"idef");
				
				explainText2 = (UserData.userInfo.hasItem[selectedItemIndex].Evolution * 100f).ToString ()+"%";
				
				explainText3 = ((int)(int.Parse (AutoXmlParser.Instance.getAttributeFind (sheetName,"iitemdataindex",itemIndex,"iskilldef")) * (1f+UserData.userInfo.hasItem[selectedItemIndex].Evolution))).ToString ();
				
				
				if(UserData.userInfo.hasItem[selectedItemIndex].UseCharIndex == 0 && !go.transform.FindChild ("filter").gameObject.activeSelf)
				{
					typeTap1SpriteView (1);
				}
				else
				{
					typeTap1SpriteView(-1);
				}
			}
			else if(itemIndex2.Equals("9904"))
			{
				// Accessories skip the job filter test and set no placeholder values, so any #1 to
				// #3 in their text are replaced with empty strings.
				if(UserData.userInfo.hasItem[selectedItemIndex].UseCharIndex == 0)
				{
					typeTap1SpriteView (2);
				}
				else
				{
					typeTap1SpriteView(-1);
				}
				sheetName = "accessary";
			}
			
			curSelectContent.transform.parent.parent.parent.parent.FindChild ("Info/Label").gameObject.GetComponent<UILabel> ().text = AutoXmlParser.Instance.getAttributeFind(sheetName,"iitemdataindex",UserData.userInfo.hasItem[selectedItemIndex].Dataindex.ToString (),LanguageMgr._Instance.getSheetLanguageString ("sdescription")).Replace("#1",explainText1).Replace("#2",explainText2).Replace("#3",explainText3);
		}
		else
		{
			// An empty cell clears the selection without highlighting.
			curSelectContent = null;
		}
	}
	
	/// <summary>
	/// Touch handler for the equipment slots in the bottom row. It does nothing in sell mode or
	/// outside menu A. A filled accessory slot is unequipped directly; otherwise the selected
	/// inventory item is equipped if it fits the slot.
	/// </summary>
	private void itemEquipIconTouch(GameObject go)
	{
		if(IsSelectSellMode)
			return;
		
		if(!CurSelectSubMenuName.Equals ("A"))
			return;
		
		int itemSlotIndex = int.Parse (go.name.Replace ("ItemSlot",""));
		
		// Only accessory slots, index above 1, are emptied by touching them. A filled weapon or
		// armor slot falls through to the equip path.
		if(itemSlotIndex > 1 && UserData.userInfo.charList[selectCharIndex].ItemEquip[itemSlotIndex]>=0)
		{
			UserData.userInfo.itemEquipOff (selectCharIndex,itemSlotIndex,UserData.userInfo.charList[selectCharIndex].ItemEquip[itemSlotIndex]);
			
			if(CurSelectSubMenuName == "A")
			{
				Lodge.My.scrollItemSet();
			}
			
			selectCharIcon (selectCharIndex);
			UserData.my.save();
			
			SoundManager.my.effectSoundPlay ("item_equip");
		}
		else if(CurSelectContent!=null)
		{
			// Same cell-to-index formula as inventoryItemTouch, applied to the current selection.
			int clickItemIndex = (int.Parse (CurSelectContent.transform.parent.name.Replace ("itemRow","")) -1) * 5 + int.Parse (CurSelectContent.name.Replace ("None_Fllower","")) - 1;
			
			if(UserData.userInfo.hasItem[clickItemIndex].UseCharIndex>0)
			{
				PublicUILabelView.publicLabelView (LanguageMgr._Instance.getInCodeLanguageString ("이미 장착중인 장비입니다."),GameObject.Find ("GameScene/UI Root/UI Camera").camera,new Vector2(0.5f,0.7f),new Vector2(0.5f,0.8f),1f);
				return;
			}
			
			string selectIndex = UserData.userInfo.hasItem[clickItemIndex].Dataindex.ToString();
			string itemIndex = selectIndex.Remove (4,4);
			
			// Type and slot must match: a weapon only fits slot 0, armor only slot 1, and an
			// accessory only slots 2 to 4. Any other pairing becomes "not".
			if(itemIndex.Equals ("9902") && itemSlotIndex == 0)
			{
				itemIndex = "arms";
			}
			else if(itemIndex.Equals ("9903") && itemSlotIndex == 1)
			{
				itemIndex = "armor";
			}
			else if(itemIndex.Equals ("9904") && itemSlotIndex > 1)
			{
				itemIndex = "accessary";
			}
			else
			{
				itemIndex = "not";
			}
			
			if(itemIndex != "not")
			{
				if(itemIndex != "accessary")
				{
					// Job check: the item's itype string must contain the character's itype
					// string. If it fails, nothing is equipped.
					if(AutoXmlParser.Instance.getAttributeFind (itemIndex,"iitemdataindex",UserData.userInfo.hasItem[clickItemIndex].Dataindex.ToString (),"itype").Contains (AutoXmlParser.Instance.getXmlAttributeIndexItem ("abilitybasestate","itype",selectCharIndex)))
					{
						UserData.userInfo.itemEquip (selectCharIndex,itemSlotIndex,clickItemIndex);
						scrollItemSet();
						selectCharIcon (selectCharIndex,true);
					}
				}
				else
				{
					UserData.userInfo.itemEquip (selectCharIndex,itemSlotIndex,clickItemIndex);
					scrollItemSet();
					selectCharIcon (selectCharIndex,true);
					
					// In this branch itemIndex is always "accessary", so this test passes. The
					// room icons are refreshed and the grid rebuilt a second time.
					if(itemIndex!="armor")
					{
						CharRoomUI.My.gameObject.SendMessage ("charIconSet");
						scrollItemSet();
					}
				}
				
				// For any slot-compatible item, the selection is toggled off through the same-cell
				// path, and both the equip sounds play.
				inventoryItemTouch (curSelectContent);
				
				SoundManager.my.effectSoundStopPlay (SoundManager.my.charEffectSound (UserData.userInfo.charList[selectCharIndex].CharIndex, CharSoundType.equipment));
				SoundManager.my.effectSoundPlay ("item_equip");
			}
			else
			{
				PublicUILabelView.publicLabelView (LanguageMgr._Instance.getInCodeLanguageString ("그 슬롯은 선택한 타입에 맞지 않는 슬롯입니다."),GameObject.Find ("GameScene/UI Root/UI Camera").camera,new Vector2(0.5f,0.7f),new Vector2(0.5f,0.8f),1f);
			}
		}
	}
	
	private void itemInfoPopupOpen()
	{
		if(IsSelectSellMode)
			return;
		
		if(curSelectContent != null)
		{
			// Same cell-to-index formula. The popup receives the hasItem position.
			int itemIndex = (int.Parse (curSelectContent.transform.parent.gameObject.name.Replace ("itemRow","")) -1) * 5 + int.Parse (curSelectContent.name.Replace ("None_Fllower","")) - 1;
			
			PublicPopup.publicPopupOpen (PublicPopUpType.item,itemIndex);
		}
	}
	
	/// <summary>
	/// Sell button handler, driven by the sprite set in scrollItemSet. Sell enters sell mode.
	/// Cancel leaves it and restores the info text. OK sells the marked items. The grid is rebuilt
	/// in every case.
	/// </summary>
	private void itemSell(GameObject go)
	{
		UISprite buttonSprite = go.GetComponent<UISprite>();
		
		if(buttonSprite.spriteName == "Lodge_SellButton")
		{
			// Sell mode is switched on before the current selection is passed to
			// inventoryItemTouch. That call therefore takes the sell branch and marks the selected
			// item, unless it is equipped, as the first sale.
			IsSelectSellMode = true;
			if(CurSelectContent!=null)
			{
				inventoryItemTouch(CurSelectContent);
				curSelectContent = null;
			}
		}
		else if(buttonSprite.spriteName == "Lodge_CancelButton")
		{
			IsSelectSellMode = false;
			transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Info/Label").gameObject.GetComponent<UILabel> ().text = LanguageMgr._Instance.getInCodeLanguageString ("세트 장비는 효과가\\n증폭됩니다");
		}
		else if(buttonSprite.spriteName == "Lodge_OKButton")
		{
			itemSellEvent();
		}
		scrollItemSet ();
	}
	
	/// <summary>
	/// Sells the marked items one at a time, each with a DELETE request for the first key,
	/// recursing until the list is empty. A reply other than "1" stops the chain and leaves the
	/// remaining keys marked.
	/// </summary>
	private void itemSellEvent()
	{
		if(SelectSellItemList.Count <= 0)
		{
			scrollItemSet();
			transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Info/Label").gameObject.GetComponent<UILabel> ().text = LanguageMgr._Instance.getInCodeLanguageString ("세트 장비는 효과가\\n증폭됩니다");
			return;
		}
		
		string result = CLogicClients.Instance.simulate("user/item/sellItem/"+SelectSellItemList[0],REST.HTTPMethod.DELETE,
		                                new Dictionary<string, string>());
		
		if(result.Equals ("1"))
		{
			// The key's slot is found in hasItem and its price computed the same way as the total
			// in scrollItemSet.
			int itemDataIndex = UserData.userInfo.hasItem.FindIndex (x => x.I_key == SelectSellItemList[0]);
			
			string itemIndex = UserData.userInfo.hasItem[itemDataIndex].Dataindex.ToString();
			
			string sheetName = itemIndex[3] == '2' ? "arms" : (itemIndex[3] == '3') ? "armor" : "accessary";
			
			string priecSheetSearchKey = AutoXmlParser.Instance.getAttributeFind (sheetName,"iitemdataindex",itemIndex,"iclass");
			int sellPrice = int.Parse(AutoXmlParser.Instance.getAttributeFind ("price","iclass",priecSheetSearchKey,"i"+sheetName));
			
			UserData.userInfo.resourcesSet (ResourcesName.gold,UserData.userInfo.resourcesGet (ResourcesName.gold) + sellPrice);
			ResLabel.labelUpdate(); 
			// The slot is set to null rather than removed, so the inventory size and capacity stay
			// the same.
			UserData.userInfo.hasItem[itemDataIndex] = null;
			SelectSellItemList.RemoveAt (0);
			typeTap1SpriteView(-1);
			
			UserData.UserSaveData.sortInvenItem (curItemSortType);
			
			if(SelectSellItemList.Count > 0)
			{
				scrollItemSet();
				// Recursion continues with the new first key. The last successful sale leaves sell
				// mode and restores the default text.
				itemSellEvent ();
			}
			else
			{
				IsSelectSellMode = false;
				scrollItemSet ();
				transform.FindChild ("Lodge_Menu/1_Inventory/Serve_Inventory/Info/Label").gameObject.GetComponent<UILabel> ().text = LanguageMgr._Instance.getInCodeLanguageString ("세트 장비는 효과가\\n증폭됩니다");
			}
		}
	}
	
	/// <summary>
	/// Handles the "+", "int+" and "-" buttons of one stat row. The row's "value" label holds the
	/// saved total and "add" holds the saved plus pending total. addStat counts the pending points
	/// across all rows.
	/// </summary>
	private void statUpdate(GameObject go)
	{
		UILabel addLabel = ((UILabel)go.transform.parent.FindChild ("add").gameObject.GetComponent(typeof(UILabel)));
		int nowStat = int.Parse (go.transform.parent.FindChild ("value").gameObject.GetComponent<UILabel> ().text);
		int addValue = int.Parse (addLabel.text);
		// Records whether nothing was pending before this click. The button sprites below change
		// only when addStat moves between zero and non-zero.
		bool isEmptyStat = addStat == 0;
		
		switch(go.name)
		{
		case "int+":
		case "+":
			
			string sheetname = AutoXmlParser.Instance.getXmlAttributeIndexItem ("abilitybasestate","isheetname",selectCharIndex);
			
			// The "add" total, not just the pending part, is capped by the level's istatelimit.
			// Pending points are also capped by the available stPoint.
			if(addValue >= int.Parse (AutoXmlParser.Instance.getAttributeFind (sheetname,"ilevel",UserData.userInfo.charList[selectCharIndex].Level.ToString (),"istatelimit")))
			{
				PublicUILabelView.publicLabelView (LanguageMgr._Instance.getInCodeLanguageString ("현재 레벨에서 투자 가능한 최대치 입니다."),GameObject.Find ("GameScene/UI Root/UI Camera").camera,new Vector2(0.5f,0.7f),new Vector2(0.5f,0.8f),0.6f);
			}
			else if(addStat<UserData.userInfo.resourcesGet (ResourcesName.stPoint))
			{
				addLabel.text = (addValue + 1).ToString ();
				addStat++;
				addLabel.gameObject.SetActive (true);
				go.transform.parent.FindChild (">").gameObject.SetActive (true);
			}
			else
			{
				PublicUILabelView.publicLabelView (LanguageMgr._Instance.getInCodeLanguageString ("스텟포인트가 부족하여 더 투자할수 없습니다"),GameObject.Find ("GameScene/UI Root/UI Camera").camera,new Vector2(0.5f,0.7f),new Vector2(0.5f,0.8f),0.6f);
			}
			break;
		case "-":
			
			// "-" only lowers the total down to the saved value. For example, value 5 and add 7
			// become add 6 and one fewer pending point. At 5 the add label and arrow are hidden.
			if(addValue>nowStat)
			{
				addValue--;
				addLabel.text = addValue.ToString ();
				addStat--;
			}
			if(addValue == nowStat)
			{
				addLabel.gameObject.SetActive (false);
				go.transform.parent.FindChild (">").gameObject.SetActive (false);
			}
			break;
		}
		
		if(isEmptyStat != (addStat == 0))
		{
			
			UISprite saveButton = go.transform.parent.parent.parent.FindChild ("InvenMark").FindChild ("saveButton").gameObject.GetComponent<UISprite>();
			// Sprite names are cut after 11 characters and given a new ending: "SaveButton_D"
			// becomes "SaveButton_L" when points become pending, and the "D" form when they drop
			// back to zero.
			saveButton.spriteName = saveButton.spriteName.Remove (11) + ((isEmptyStat) ? "L" : "D");
			
			saveButton = go.transform.parent.parent.parent.FindChild ("InvenMark/ResetButton").gameObject.GetComponent<UISprite>();
			saveButton.spriteName = "StatCancelButton" + ((isEmptyStat) ? "_L" : "D");
			
			if(isEmptyStat)
			{
				go.transform.parent.parent.parent.FindChild ("InvenMark/saveButton/Lodge_label06").gameObject.SetActive (true);
				go.transform.parent.parent.parent.FindChild ("InvenMark/ResetButton/Castle_label10").gameObject.SetActive (true);
				
				go.transform.parent.parent.parent.FindChild ("InvenMark/saveButton/Lodge_label06_").gameObject.SetActive (false);
				go.transform.parent.parent.parent.FindChild ("InvenMark/ResetButton/Castle_label10_").gameObject.SetActive (false);
			}
			else
			{
				go.transform.parent.parent.parent.FindChild ("InvenMark/saveButton/Lodge_label06").gameObject.SetActive (false);
				go.transform.parent.parent.parent.FindChild ("InvenMark/ResetButton/Castle_label10").gameObject.SetActive (false);
				
				go.transform.parent.parent.parent.FindChild ("InvenMark/saveButton/Lodge_label06_").gameObject.SetActive (true);
				go.transform.parent.parent.parent.FindChild ("InvenMark/ResetButton/Castle_label10_").gameObject.SetActive (true);
			}
		}
		
		
		
		// The refresh shows a preview because addStat is now non-zero (or zero again).
		// selectCharIcon reads the row deltas, and statPMSet updates the buttons and the remaining
		// count.
		selectCharIcon (selectCharIndex);
		statPMSet ();
	}
	
	/// <summary>
	/// Commits pending points. Each row's delta (add minus value) is sent with a status request,
	/// and any reply longer than one character counts as success.
	/// </summary>
	private void saveStat(GameObject go)
	{
		if(addStat>0)
		{
			if(addStat > UserData.userInfo.resourcesGet (ResourcesName.stPoint))
			{
				PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("스텟 포인트가 부족합니다"));
				return;
			}
			
			Transform statSetTra = go.transform.parent.parent.FindChild ("StatSet");
			int[] tempAddStat = new int[4];
			string plusEffName = string.Empty;
			for(int i = 0;i<4;i++)
			{
				UILabel defLabel = ((UILabel)statSetTra.GetChild (i).FindChild ("value").gameObject.GetComponent(typeof(UILabel)));
				
				UILabel addLabel = ((UILabel)statSetTra.GetChild (i).FindChild ("add").gameObject.GetComponent(typeof(UILabel)));
				
				// The effect name records the raised rows: one row picks "STR", "CON", "CHA" or
				// "INT Effect", and a second raised row switches it to "COM Effect", after which
				// further rows are not checked.
				if(plusEffName != "COM Effect" && int.Parse (addLabel.text) > int.Parse (defLabel.text))
				{
					if(plusEffName != string.Empty)
					{
						plusEffName = "COM Effect";
					}
					else
					{
						switch(i)
						{
						case 0:
							plusEffName = "STR Effect";
							break;
						case 1:
							plusEffName = "CON Effect";
							break;
						case 2:
							plusEffName = "CHA Effect";
							break;
						case 3:
							plusEffName = "INT Effect";
							break;
						}
					}
				}
				
				tempAddStat[i] = int.Parse (addLabel.text) - int.Parse (defLabel.text);
			}
			
			// CLogicClient
			string result =    CLogicClients.Instance.simulate("user/hero/editHero/status/",
			                                                 REST.HTTPMethod.PUT,
			                                                 new Dictionary<string, string>{
				{"h_seq",selectCharIndex.ToString () },
				{"st_str",tempAddStat[0].ToString () },
				{"st_con",tempAddStat[1].ToString () },
				{"st_cha",tempAddStat[2].ToString () },
				{"st_int",tempAddStat[3].ToString () }
			});
			
			if(result.Length>1)
			{
				SoundManager.my.effectSoundPlay ("item_equip");
				SoundManager.my.effectSoundStopPlay (SoundManager.my.charEffectSound (UserData.userInfo.charList[selectCharIndex].CharIndex, CharSoundType.statlearn));
				// On success the spent points leave stPoint. Each row's add total becomes its
				// saved value and is stored in the character's AddStat.
				UserData.userInfo.resourcesSet (ResourcesName.stPoint, 
				                                
				                                UserData.userInfo.resourcesGet (ResourcesName.stPoint) - addStat );
				ResLabel.labelUpdate();
				
				for(int i = 0;i<4;i++)
				{
					UILabel defLabel = ((UILabel)statSetTra.GetChild (i).FindChild ("value").gameObject.GetComponent(typeof(UILabel)));
					UILabel addLabel = ((UILabel)statSetTra.GetChild (i).FindChild ("add").gameObject.GetComponent(typeof(UILabel)));
					
					defLabel.text = addLabel.text;
					UserData.userInfo.charList[selectCharIndex].AddStat[i] = int.Parse (defLabel.text);
					addLabel.gameObject.SetActive (false);
					statSetTra.GetChild (i).FindChild (">").gameObject.SetActive(false);
				}
				
				// The effect prefab is placed at CharPosition and then parented to the displayed
				// model, its first child, before its animation plays.
				Transform tempChar2 = ((GameObject)GameObject.Instantiate(TorroRo.YMManager.my.prefabDic [plusEffName])).transform;
				
				tempChar2.parent = transform.FindChild ("Lodge_Menu/CharPosition");
				tempChar2.localPosition = Vector3.zero;
				tempChar2.localEulerAngles = Vector3.zero;
				tempChar2.localScale = Vector3.one;
				
				tempChar2.parent = transform.FindChild ("Lodge_Menu/CharPosition").GetChild (0);
				tempChar2.animation.Play();
				
				go.GetComponent<UISprite> ().spriteName = "SaveButton_D";
				
				transform.Find ("Lodge_Menu/2_Status/Serve_Status/InvenMark/ResetButton").gameObject.GetComponent<UISprite> ().spriteName = "StatCancelButtonD";
				
				transform.FindChild ("Lodge_Menu/2_Status/Serve_Status/InvenMark/saveButton/Lodge_label06").gameObject.SetActive (false);
				transform.FindChild ("Lodge_Menu/2_Status/Serve_Status/InvenMark/ResetButton/Castle_label10").gameObject.SetActive (false);
				
				transform.FindChild ("Lodge_Menu/2_Status/Serve_Status/InvenMark/saveButton/Lodge_label06_").gameObject.SetActive (true);
				transform.FindChild ("Lodge_Menu/2_Status/Serve_Status/InvenMark/ResetButton/Castle_label10_").gameObject.SetActive (true);
				
				// addStat is cleared before the refresh, so selectCharIcon shows saved stats and
				// statPMSet shows the full remaining count.
				addStat = 0;
				UserData.my.save ();
				selectCharIcon (selectCharIndex);
				detailinfoClose ();
				statPMSet ();
			}
		}
	}
	
	/// <summary>
	/// Reset button: discards pending points, reloads the rows from saved AddStat, closes the
	/// detail panel and redraws.
	/// </summary>
	private void statRest(GameObject go)
	{
		addStat = 0;
		
		statRest(selectCharIndex);
		detailinfoClose ();
		selectCharIcon (selectCharIndex);
	}
	
	/// <summary>
	/// After confirmation, refunds every invested stat point for 10 diamonds. With fewer than 10
	/// diamonds, only a warning popup opens.
	/// </summary>
	private void statDataReset()
	{
		PublicPopup.yesAnoPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("투자한 스텟포인트를 초기화 하시겠습니까?\\n(다이아 x 10)"),
		                             () => 
		                             {
			if(UserData.userInfo.resourcesGet (ResourcesName.diamond) >= 10)
			{
				
				// CLogicClient
				string result =    CLogicClients.Instance.simulate("user/hero/stat/initialize/",
				                                                 REST.HTTPMethod.PUT,
				                                                 new Dictionary<string, string>{
					{"h_idx",(UserData.userInfo.charList[selectCharIndex].CharIndex - 1).ToString ()}
				});
				
				
				Transform statSetTra = base.transform.Find ("Lodge_Menu/2_Status/Serve_Status/StatSet");
				
				int addTotalStat = 0;
				
				// The refund is the sum of the four AddStat entries, which are then zeroed. All
				// row labels are set to "0".
				for(int i = 0;i<4;i++)
				{
					addTotalStat+= UserData.userInfo.charList[selectCharIndex].AddStat[i];
					UserData.userInfo.charList[selectCharIndex].AddStat[i] = 0;
					
					statSetTra.GetChild (i).FindChild ("add").gameObject.SetActive (false);
					statSetTra.GetChild (i).FindChild (">").gameObject.SetActive (false);
					statSetTra.GetChild (i).FindChild ("add").gameObject.GetComponent<UILabel> ().text = 
						statSetTra.GetChild (i).FindChild ("value").gameObject.GetComponent<UILabel> ().text =
							"0";
				}
				
				UserData.userInfo.resourcesSet (ResourcesName.stPoint, UserData.userInfo.resourcesGet (ResourcesName.stPoint) + addTotalStat);
				
				UISprite saveButton = statSetTra.parent.FindChild ("InvenMark/saveButton").gameObject.GetComponent<UISprite>();
				saveButton.spriteName = saveButton.spriteName.Remove (11) + "D";
				
				saveButton = statSetTra.parent.FindChild ("InvenMark/ResetButton").gameObject.GetComponent<UISprite>();
				saveButton.spriteName = "StatCancelButtonD";
				
				statPMSet ();
				
				selectCharIcon (selectCharIndex);
				
				
				UserData.userInfo.resourcesSet (ResourcesName.diamond, UserData.userInfo.resourcesGet (ResourcesName.diamond) - 10);
				ResLabel.labelUpdate();
			}
			else
			{
				PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("다이아가 부족합니다"));
			}}, 
		                             
		                             () => {}
		                             );
	}
	
	/// <summary>
	/// Reloads every StatSet row from the selected character's AddStat, hides the pending markers
	/// and shows the inactive button state. It does not zero addStat; callers do that.
	/// </summary>
	private void statRest(int charindex)
	{
		Transform statSetTra = base.transform.Find ("Lodge_Menu/2_Status/Serve_Status/StatSet");
		
		for(int i = 0;i<statSetTra.childCount;i++)
		{
			statSetTra.GetChild (i).FindChild ("add").gameObject.SetActive (false);
			statSetTra.GetChild (i).FindChild (">").gameObject.SetActive (false);
			statSetTra.GetChild (i).FindChild ("value").gameObject.GetComponent<UILabel> ().text = UserData.userInfo.charList[selectCharIndex].AddStat[i].ToString ();
			statSetTra.GetChild (i).FindChild("add").gameObject.GetComponent<UILabel> ().text = statSetTra.GetChild (i).FindChild ("value").gameObject.GetComponent<UILabel> ().text;
		}
		
		UISprite saveButton = statSetTra.parent.FindChild ("InvenMark/saveButton").gameObject.GetComponent<UISprite>();
		saveButton.spriteName = saveButton.spriteName.Remove (11) + "D";
		
		saveButton = statSetTra.parent.FindChild ("InvenMark/ResetButton").gameObject.GetComponent<UISprite>();
		saveButton.spriteName = "StatCancelButtonD";
		
		statSetTra.parent.FindChild ("InvenMark/saveButton/Lodge_label06").gameObject.SetActive (false);
		statSetTra.parent.FindChild ("InvenMark/ResetButton/Castle_label10").gameObject.SetActive (false);

		statSetTra.parent.FindChild ("InvenMark/saveButton/Lodge_label06_").gameObject.SetActive (true);
		statSetTra.parent.FindChild ("InvenMark/ResetButton/Castle_label10_").gameObject.SetActive (true);
		
		statPMSet ();
	}
	
	/// <summary>
	/// The minus sprite is active while a row shows a pending "add" label. The plus sprite, named
	/// "int+" on the Stat_INT row, is active while stPoint is above 0.
	/// </summary>
	private void statPMSet()
	{
		Transform statSetTra = base.transform.Find ("Lodge_Menu/2_Status/Serve_Status/StatSet");
		
		for(int i = 0;i<statSetTra.childCount;i++)
		{
			statSetTra.GetChild (i).FindChild ("-").gameObject.GetComponent<UISprite> ().spriteName = statSetTra.GetChild (i).FindChild ("add").gameObject.activeSelf ? "Skill_Minus" : "Skill_MinusB";
			if(statSetTra.GetChild (i).name == "Stat_INT")
			{
				statSetTra.GetChild (i).FindChild ("int+").gameObject.GetComponent<UISprite> ().spriteName = UserData.userInfo.resourcesGet (ResourcesName.stPoint) > 0 ? "Skill_Plus" : "Skill_PlusB";
			}
			else
			{
				statSetTra.GetChild (i).FindChild ("+").gameObject.GetComponent<UISprite> ().spriteName = UserData.userInfo.resourcesGet (ResourcesName.stPoint) > 0 ? "Skill_Plus" : "Skill_PlusB";
			}
		}
		
		// The remaining count is stPoint minus pending points: 5 available with 2 pending shows
		// "3", in red while anything is pending.
		statSetTra.parent.FindChild ("InvenMark/ST").gameObject.GetComponent<UILabel> ().text = (UserData.userInfo.resourcesGet (ResourcesName.stPoint) - addStat).ToString ();
		statSetTra.parent.FindChild ("InvenMark/ST").gameObject.GetComponent<UILabel> ().color =  addStat > 0 ? new Color(0.843f,0.05f,0.05f) : new Color(0.965f,0.514f,0.639f);
	}
	
	/// <summary>
	/// Like statRest(int), but it also zeroes addStat and does not call statPMSet.
	/// </summary>
	private void statUpdate(int charIndex)
	{
		
		Transform statSetTra = base.transform.Find ("Lodge_Menu/2_Status/Serve_Status/StatSet");
		
		for(int i = 0;i<statSetTra.childCount;i++)
		{
			statSetTra.GetChild (i).FindChild ("add").gameObject.SetActive (false);
			statSetTra.GetChild (i).FindChild (">").gameObject.SetActive (false);
			UILabel addLabel = ((UILabel)statSetTra.GetChild (i).FindChild ("add").gameObject.GetComponent(typeof(UILabel)));
			string addString = UserData.userInfo.charList[selectCharIndex].AddStat[i].ToString ();
			
			statSetTra.GetChild (i).FindChild ("value").gameObject.GetComponent<UILabel> ().text = addString;
			addLabel.text = addString;
		}
		addStat = 0;
		UISprite saveButton = statSetTra.parent.FindChild ("InvenMark/saveButton").gameObject.GetComponent<UISprite>();
		saveButton.spriteName = saveButton.spriteName.Remove (11) + "D";
		
		saveButton = statSetTra.parent.FindChild ("InvenMark/ResetButton").gameObject.GetComponent<UISprite>();
		saveButton.spriteName = "StatCancelButtonD";
		
		statSetTra.parent.FindChild ("InvenMark/saveButton/Lodge_label06").gameObject.SetActive (false);
		statSetTra.parent.FindChild ("InvenMark/ResetButton/Castle_label10").gameObject.SetActive (false);
		
		statSetTra.parent.FindChild ("InvenMark/saveButton/Lodge_label06_").gameObject.SetActive (true);
		statSetTra.parent.FindChild ("InvenMark/ResetButton/Castle_label10_").gameObject.SetActive (true);
	}
	
	/// <summary>
	/// Shows "Tap" on skill slots able to take the selected skill. The skill must be learned (no
	/// cost label) and unlocked. An active skill lights slots 0 and 1, a passive skill slots 2 to
	/// 4.
	/// </summary>
	private void skillTapView()
	{
		Transform typeTra = transform.FindChild ("Lodge_Menu/UserInfo/BottomSlot/Type2");
		// Learned columns show either "Active" or "Passive", so an inactive "Active" marker means
		// passive.
		bool isSelsectedContentClick = curSelectContent != null && curSelectContent.transform.FindChild ("skPointLabel").gameObject.activeSelf == false && curSelectContent.transform.FindChild ("lock").gameObject.activeSelf == false;
		bool isActiveType = false;
		if(isSelsectedContentClick)
		{
			isActiveType = curSelectContent.transform.FindChild ("Active").gameObject.activeSelf;
		}
		
		for(int i = 0;i < 5;i++)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append ("Skill");
			sb.Append (i);
			sb.Append ("/Tap");
			
			typeTra.FindChild (sb.ToString()).gameObject.SetActive (isSelsectedContentClick);
			
			if(isSelsectedContentClick)
			{
				if(i > 1)
				{
					typeTra.FindChild (sb.ToString()).gameObject.SetActive (!isActiveType);
				}
				else
				{
					typeTra.FindChild (sb.ToString()).gameObject.SetActive (isActiveType);
				}
			}
			else
			{
				typeTra.FindChild (sb.ToString()).gameObject.SetActive (false);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the skill tree from the character's skilltree sheet. Entries are laid out four per
	/// row, column objects are named "1" to "4", and entry index = row * 4 + column - 1.
	/// </summary>
	private void scrollskillSet()
	{
		Transform skillScrollTra = transform.FindChild ("Lodge_Menu/3_Skill/Serve_Skill/Scroll View/ScrollA/Scroll");
		
		GameObject bg = skillScrollTra.FindChild ("baseItem").gameObject;
		Transform setGo = skillScrollTra.FindChild ("skillItemParent");
		
		// The sheet name is derived from isheetname: "user" is removed and "ability" becomes
		// "skilltree". The result "elskilltree" is renamed "eliskilltree".
		string sheetName = AutoXmlParser.Instance.getAttributeFind("abilitybasestate","icharacterindex",selectCharIndex.ToString(),"isheetname").Replace ("user","").Replace ("ability","skilltree");
		
		if(sheetName.Equals ("elskilltree"))
		{
			sheetName = "eliskilltree";
		}
		
		int ij = 0;
		
		// Each child is detached before Destroy. Destroy is deferred, so without detaching
		// childCount would not drop and this loop would never end.
		while(setGo.childCount > 0)
		{
			Transform child = setGo.GetChild (0);
			child.parent = null;
			Destroy (child.gameObject);
			ij++;
		}
		
		// The background height grows with the entry count: 16 entries give 65 + (int)340.8 = 405.
		// Only rowLength/4 rows are built, so any remainder is not shown.
		int rowLength = AutoXmlParser.Instance.getSheetAttributeList(sheetName,"iskillindex").Count;
		
		((UISprite)skillScrollTra.gameObject.GetComponent(typeof(UISprite))).SetDimensions (380,65 + (int)((float)rowLength * 21.3f));
		
		for(int i = 0;i<(rowLength/4);i++)
		{
			Transform rowTra = ((GameObject)Instantiate(bg)).transform;
			rowTra.name = i.ToString ();
			rowTra.parent = setGo;
			rowTra.localPosition = Vector3.down * (float)i * 84f;
			rowTra.localEulerAngles = Vector3.zero;
			rowTra.localScale = Vector3.one;
			
			rowTra.gameObject.SetActive (true);
			
			for(int j = 1;j<5;j++)
			{	
				Transform col = rowTra.FindChild (j.ToString ());
				
				UISprite iconSprite = ((UISprite)col.gameObject.GetComponent(typeof(UISprite)));
				
				string skillIndex = AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName,"iskillindex",(i * 4 + j-1));
				
				// The last row hides its "line" connector.
				if(i+1 == rowLength/4)
				{
					col.FindChild ("line").gameObject.SetActive(false);
				}
				
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				// A non -1 iindex2 shows a guide on the left neighbour's right edge, and a non -1
				// iindex3 shows one on the right neighbour's left edge. Columns 1 and 4 skip the
				// side that has no neighbour.
				if(AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName, "iindex2",(i * 4 + j-1)) != "-1" && j>1)
				{
					((rowTra.FindChild ((j-1).ToString ())).FindChild ("Right_Guide").gameObject).SetActive (true);
				}
				
				if(AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName, "iindex3",(i * 4 + j-1)) != "-1" && j<4)
				{
					((rowTra.FindChild ((j+1).ToString ())).FindChild ("Left_Guide").gameObject).SetActive (true);
				}
				
				// Skill indices starting "9906" are active skills; all others are read from
				// "passiveskill".
				if(skillIndex.Remove (4).Equals ("9906"))
				{
					sb.Append(AutoXmlParser.Instance.getAttributeFind("activeskill","idataindex",skillIndex,"iiconindex"));
				}
				else
				{
					sb.Append(AutoXmlParser.Instance.getAttributeFind("passiveskill","idataindex",skillIndex,"iiconindex"));
				}
				
				// Three states. Below the required level: lock shown and "_" appended to the icon
				// name. Not yet learned: cost shown and "_" appended. Learned: Active or Passive
				// marker, plus "E" when the skill sits in SkillSet.
				if(UserData.userInfo.charList[selectCharIndex].Level < int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName,"ilv",(i * 4 + j-1))))
				{
					col.FindChild ("lock").gameObject.SetActive (true);
					sb.Append("_");
				}
				else if(!UserData.userInfo.charList[selectCharIndex].HasSkillDic.Contains (int.Parse (skillIndex)))
				{
					UILabel label = ((UILabel)col.FindChild ("skPointLabel").gameObject.GetComponent(typeof(UILabel)));
					label.gameObject.SetActive (true);
					label.text = AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName,"iskillpointconsume",(i * 4 + j-1));
					sb.Append("_");
				}
				else
				{
					if(skillIndex.Remove (4).Equals ("9906"))
					{
						col.FindChild ("Active").gameObject.SetActive (true);
					}
					else
					{
						col.FindChild ("Passive").gameObject.SetActive (true);
					}
					
					for(int isk = 0;isk<UserData.userInfo.charList[selectCharIndex].SkillSet.Length;isk++)
					{
						if(UserData.userInfo.charList[selectCharIndex].SkillSet[isk] == int.Parse (skillIndex))
						{	
							col.FindChild ("E").gameObject.SetActive (true);
							break;
						}
					}
				}
				
				iconSprite.spriteName = sb.ToString ();
				iconSprite.atlas = UIAtlasManager.my.getAtlas(UIAtlasManager.my.getSpriteAtlasName (iconSprite.spriteName));
			}
		}
		
		skillTapView ();
	}
	
	/// <summary>
	/// Selects a skill column and shows its description. The get button is enabled only for an
	/// unlearned skill whose level requirement is met. Touching the selected column again clears
	/// the selection and the text.
	/// </summary>
	private void skillIconTouch(GameObject go)
	{
		UILabel skillInfoLabel = transform.FindChild ("Lodge_Menu/3_Skill/Serve_Skill/scrollForwardUI/Info/Label").gameObject.GetComponent<UILabel>();
		UISprite skillUpButton =  transform.FindChild ("Lodge_Menu/3_Skill/Serve_Skill/scrollForwardUI/Info/skillGet").gameObject.GetComponent<UISprite>();
		
		if(curSelectContent!=null)
		{
			curSelectContent.transform.FindChild ("select").gameObject.SetActive (false);
			
			if(curSelectContent == go)
			{
				curSelectContent = null;
				skillInfoLabel.text = string.Empty;
				skillUpButton.spriteName = "SkillButton_GetB";
				skillUpButton.transform.FindChild ("Lodge_label07").gameObject.SetActive (false);
				skillUpButton.transform.FindChild ("Lodge_label07_").gameObject.SetActive (true);
				
				skillTapView();
				
				return;			
			}
		}
		
		curSelectContent = go;
		curSelectContent.transform.FindChild ("select").gameObject.SetActive (true);
		
		string sheetName = AutoXmlParser.Instance.getAttributeFind("abilitybasestate","icharacterindex",selectCharIndex.ToString(),"isheetname").Replace ("user","").Replace ("ability","skilltree");
		
		if(sheetName.Equals ("elskilltree"))
		{
			sheetName = "eliskilltree";
		}
		
		// The column name is 1-based and the row name 0-based: row "2", column "3" gives 3 - 1 + 8
		// = 10.
		int iconIndex = int.Parse (go.name)-1+(int.Parse (go.transform.parent.name) * 4);
		string skillIndex = AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName,"iskillindex",iconIndex);
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		
		// A level-locked skill prefixes its description with the required level in red.
		if(UserData.userInfo.charList[selectCharIndex].Level < int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName,"ilv",iconIndex)))
		{
			sb.Append("[FF7777]");
			sb.Append(AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName,"ilv",iconIndex));
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString ("레벨 이상 습득가능\\n[FFFFFF]"));
			skillUpButton.spriteName = "SkillButton_GetB";
			skillUpButton.transform.FindChild ("Lodge_label07").gameObject.SetActive (false);
			skillUpButton.transform.FindChild ("Lodge_label07_").gameObject.SetActive (true);
		}
		else if(!UserData.userInfo.charList[selectCharIndex].HasSkillDic.Contains (int.Parse (skillIndex)))
		{
			skillUpButton.spriteName = "SkillButton_Get";
			skillUpButton.transform.FindChild ("Lodge_label07").gameObject.SetActive (true);
			skillUpButton.transform.FindChild ("Lodge_label07_").gameObject.SetActive (false);
		}
		else
		{
			skillUpButton.spriteName = "SkillButton_GetB";
			skillUpButton.transform.FindChild ("Lodge_label07").gameObject.SetActive (false);
			skillUpButton.transform.FindChild ("Lodge_label07_").gameObject.SetActive (true);
		}
		
		if(skillIndex.Remove (4).Equals ("9906"))
		{
			sb.Append(AutoXmlParser.Instance.getAttributeFind("activeskill","idataindex",skillIndex,LanguageMgr._Instance.getSheetLanguageString ("sdiscription")));
		}
		else
		{
			sb.Append(AutoXmlParser.Instance.getAttributeFind("passiveskill","idataindex",skillIndex,LanguageMgr._Instance.getSheetLanguageString ("sdiscription")));
		}
		
		
		skillInfoLabel.text = sb.ToString ();
		
		skillTapView();
	}
	
	/// <summary>
	/// Skill slot touch in menu C. A filled slot, value above 0, is emptied with an equipOff
	/// request. An empty slot takes the selected learned skill after slot-type checks and an equip
	/// request.
	/// </summary>
	private void skillsetIconTouch(GameObject go)
	{
		if(CurSelectSubMenuName.Equals ("C"))
		{
			int eq_idx = int.Parse (go.name.Replace ("Skill",""));
			
			if(UserData.userInfo.charList[selectCharIndex].SkillSet[eq_idx]>0)
			{
				// CLogicClient
				string result =    CLogicClients.Instance.simulate("user/hero/skill/equipOff/",
				                                                 REST.HTTPMethod.PUT,
				                                                 new Dictionary<string, string>{
					{"h_idx",selectCharIndex.ToString ()},
					{"eq_idx",eq_idx.ToString ()}
				});
				
				if(result.Equals ("1"))
				{
					UserData.userInfo.charList[selectCharIndex].SkillSet[eq_idx] = -1;
					UISprite skillSprite = go.GetComponent<UISprite> ();
					skillSprite.spriteName = "SkillIcon_Default";
					skillSprite.atlas = UIAtlasManager.my.getAtlas ("SkillIcon");
					
					if(curSelectContent != null)
					{
						Transform skillScrollTra = transform.FindChild ("Lodge_Menu/3_Skill/Serve_Skill/Scroll View/ScrollA/Scroll/skillItemParent");
						
						// Row and column names are saved before scrollskillSet destroys the old
						// columns, so the same position can be found and reselected in the rebuilt
						// tree.
						string tempString1 = curSelectContent.transform.parent.name;
						string tempString2 = curSelectContent.name;
						
						scrollskillSet ();
						
						SoundManager.my.effectSoundPlay ("item_equip");
						
						skillIconTouch (skillScrollTra.FindChild (tempString1).FindChild (tempString2).gameObject );
					}
					else
					{
						scrollskillSet ();
					}
				}
			}
			else if(curSelectContent != null)
			{
				// The selection is rejected when it is already equipped, unlearned or locked.
				if(curSelectContent.transform.FindChild ("E").gameObject.activeSelf)
				{
					PublicPopup.errorPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("이미 장착된 스킬입니다"), "er");
					return;
				}
				
				if(curSelectContent.transform.FindChild ("skPointLabel").gameObject.activeSelf)
				{
					return;
				}
				
				if(curSelectContent.transform.FindChild ("lock").gameObject.activeSelf)
				{
					return;
				}
				
				string sheetName = AutoXmlParser.Instance.getAttributeFind("abilitybasestate","icharacterindex",selectCharIndex.ToString(),"isheetname").Replace ("user","").Replace ("ability","skilltree");
				
				if(sheetName.Equals ("elskilltree"))
				{
					sheetName = "eliskilltree";
				}
				
				int iconIndex = int.Parse (curSelectContent.name)-1+(int.Parse (curSelectContent.transform.parent.name) * 4);
				string skillIndex = AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName,"iskillindex",iconIndex);
				
				// An active skill ("9906") may not go into slots 2 to 4, and an index starting
				// "9956" may not go into slots 0 or 1.
				if(skillIndex.Remove (4).Equals ("9906") && eq_idx>1)
				{
					PublicPopup.errorPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("액티브 스킬은 패시브 스킬 슬롯에 장착할수 없습니다"), "er");
					return;
				}
				else if(skillIndex.Remove (4).Equals ("9956") && eq_idx<2)
				{
					PublicPopup.errorPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("패시브 스킬은 액티브 스킬 슬롯에 장착할수 없습니다"), "er");
					return;
				}
				
				
				
				// CLogicClient
				string result =    CLogicClients.Instance.simulate("user/hero/skill/equip/",
				                                                 REST.HTTPMethod.PUT,
				                                                 new Dictionary<string, string>{
					{"h_idx",selectCharIndex.ToString ()},
					{"eq_idx",eq_idx.ToString ()},
					{"s_idx",skillIndex}
				});
				
				// Only a reply of "1" updates SkillSet and the slot icon before the tree is
				// rebuilt.
				if(result.Equals ("1"))
				{
					UserData.userInfo.charList[selectCharIndex].SkillSet[eq_idx] = int.Parse (skillIndex);
					UISprite skillSprite = go.GetComponent<UISprite> ();
					
					if(skillIndex.Remove (4).Equals ("9906"))
					{
						skillSprite.spriteName = AutoXmlParser.Instance.getAttributeFind ("activeskill","idataindex",skillIndex,"iiconindex");
					}
					else
					{
						skillSprite.spriteName = AutoXmlParser.Instance.getAttributeFind ("passiveskill","idataindex",skillIndex,"iiconindex");
					}
					
					skillSprite.atlas = UIAtlasManager.my.getAtlas (UIAtlasManager.my.getSpriteAtlasName (skillSprite.spriteName));
					
					SoundManager.my.effectSoundPlay ("item_equip");
					SoundManager.my.effectSoundStopPlay (SoundManager.my.charEffectSound (UserData.userInfo.charList[selectCharIndex].CharIndex, CharSoundType.skilllearn));
					
					scrollskillSet();
				}
			}
		}
		
		// Both paths end with nothing selected. skillIconTouch with the current selection takes
		// its same-cell path, which clears the info text and disables the get button.
		if(curSelectContent!=null)
		{
			skillIconTouch(curSelectContent);
		}
		curSelectContent = null;
		skillTapView ();
	}
	
	/// <summary>
	/// Learns the selected skill when the get button is enabled. The level, the skill point cost
	/// and every prerequisite listed in iindex1 to iindex4 (values other than -1) must all be
	/// satisfied.
	/// </summary>
	private void skillGet(GameObject go)
	{
		if(go.GetComponent <UISprite>().spriteName == "SkillButton_Get" && curSelectContent != null)
		{
			string sheetName = AutoXmlParser.Instance.getAttributeFind("abilitybasestate","icharacterindex",selectCharIndex.ToString(),"isheetname").Replace ("user","").Replace ("ability","skilltree");
			
			if(sheetName.Equals ("elskilltree"))
			{
				sheetName = "eliskilltree";
			}
			
			int iconIndex = int.Parse (curSelectContent.name)-1+(int.Parse (curSelectContent.transform.parent.name) * 4);
			string skillIndex = AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName,"iskillindex",iconIndex);
			
			if(UserData.userInfo.charList[selectCharIndex].Level < int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName,"ilv",iconIndex)))
			{
				PublicPopup.errorPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("레벨이 부족합니다"), "er");
			}
			else if(UserData.userInfo.resourcesGet(ResourcesName.skPoint) < int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName,"iskillpointconsume",iconIndex)))
			{
				PublicPopup.errorPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("스킬 포인트가 부족합니다"), "er");
			}
			else
			{
				List<string> conditionSkills = new List<string>();
				
				bool isLearn = true;
				
				for(int i = 1;i<5;i++)
				{
					string index = AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName,"iindex"+i,iconIndex);
					
					if(!index.Equals ("-1"))
					{
						conditionSkills.Add (index);
					}
				}
				
				for(int i = 0;i<conditionSkills.Count;i++)
				{
					if(!UserData.userInfo.charList[selectCharIndex].HasSkillDic.Contains (int.Parse (conditionSkills[i])))
					{
						isLearn = false;
						break;
					}
				}
				
				if(isLearn)
				{
					// The transform is taken before scrollskillSet rebuilds the tree, so the
					// effect spawns at the touched column.
					Transform selectContent = curSelectContent.transform;
					
					// CLogicClient
					string result =    CLogicClients.Instance.simulate("user/hero/skill/",
					                                                 REST.HTTPMethod.POST,
					                                                 new Dictionary<string, string>{
						{"h_idx",selectCharIndex.ToString ()},
						{"s_idx",skillIndex}
					});
					
					slotEffect (selectContent);
					
					UserData.userInfo.charList[selectCharIndex].HasSkillDic.Add (int.Parse (skillIndex));
					
					// The POST result is not examined. The skill is added to HasSkillDic, the cost
					// deducted and the tree rebuilt right after the effect.
					UserData.userInfo.resourcesSet (ResourcesName.skPoint, UserData.userInfo.resourcesGet (ResourcesName.skPoint) - int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetName,"iskillpointconsume",iconIndex)));
					ResLabel.labelUpdate();
					scrollskillSet();
					
					SoundManager.my.effectSoundPlay ("useup");
					
					go.GetComponent <UISprite>().spriteName = "SkillButton_GetB";
					go.transform.FindChild ("Lodge_label07").gameObject.SetActive (false);
					go.transform.FindChild ("Lodge_label07_").gameObject.SetActive (true);
					curSelectContent = null;
				}
				else
				{
					PublicPopup.errorPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("스킬 습득에 필요한 스킬을 아직 습득하지 못했습니다"), "er");
				}
			}
		}
		skillTapView();
	}
	
	private void follwerViewTypeChange(GameObject go)
	{
		// Cycles through eleven follower sort types: 10 wraps to 0.
		curMonSortType = (invenSortMonType)(((int)curMonSortType+1)%11);
		
		isFollwerStarView = curMonSortType == invenSortMonType.Class;
		
		go.GetComponent<UISprite>().spriteName = "FollowSort_"+((int)curMonSortType).ToString("00");
		FollowerSortLabel ();
		UserData.UserSaveData.sortInvenMon (curMonSortType);
		scrollFollwerSet();
	}
	
	
	private void follwerSortSetButton(GameObject buttonGo)
	{
		// Popup options are named "Fallow_NN". Any selection is toggled off before the list is
		// re-sorted.
		curMonSortType = (invenSortMonType)int.Parse (buttonGo.name.Replace("Fallow_",""));
		
		isFollwerStarView = curMonSortType == invenSortMonType.Class;
		
		transform.FindChild ("Lodge_Menu/4_Follwer/Serve_Fllower/type").GetComponent<UISprite> ().spriteName = "FollowSort_"+((int)curMonSortType).ToString("00");
		FollowerSortLabel ();
		
		if(curSelectContent != null)
		{
			follwerMonTouch (curSelectContent);
		}
		
		buttonGo.transform.parent.parent.gameObject.SetActive (false);
		UserData.UserSaveData.sortInvenMon (curMonSortType);
		scrollFollwerSet();
	}
	
	/// <summary>
	/// Builds the follower grid exactly like scrollItemSet: rows of five over hasMonster, and the
	/// row at index Count/5 shows lock icons.
	/// </summary>
	private void scrollFollwerSet()
	{
		Transform scrollFollwerTra = transform.FindChild ("Lodge_Menu/4_Follwer/Serve_Fllower/Scroll View/Scroll FllowerParent");
		
		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		sb.Append(UserData.userInfo.hasMonster.FindAll (x => x!=null).Count);
		sb.Append ("/");
		sb.Append(UserData.userInfo.hasMonster.Count);
		
		scrollFollwerTra.parent.parent.FindChild ("Label").gameObject.GetComponent<UILabel>().text = sb.ToString ();
		
		bool isFirst = scrollFollwerTra.childCount == 1;
		
		Transform rowTra2 = scrollFollwerTra.FindChild ("FllowerRow1");
		
		for(int i = 0;i<=UserData.userInfo.hasMonster.Count/5; i++)
		{
			Transform rowTra = rowTra2;
			
			if(i>0 && isFirst)
			{
				rowTra = ((GameObject)GameObject.Instantiate (rowTra2.gameObject)).transform;
				rowTra.parent = scrollFollwerTra;
				rowTra.localScale = rowTra2.localScale;
				rowTra.localEulerAngles = rowTra2.localEulerAngles;
				rowTra.localPosition = rowTra2.localPosition + (float)i * ( Vector3.down * 86f);
				
				rowTra.name = "FllowerRow"+(i+1);
			}
			else if(i>0)
			{
				rowTra = scrollFollwerTra.FindChild ("FllowerRow"+(i+1));
				
				if(rowTra == null)
				{
					rowTra = ((GameObject)GameObject.Instantiate (rowTra2.gameObject)).transform;
					rowTra.parent = scrollFollwerTra;
					rowTra.localScale = rowTra2.localScale;
					rowTra.localEulerAngles = rowTra2.localEulerAngles;
					rowTra.localPosition = rowTra2.localPosition + (float)i * ( Vector3.down * 86f);
					
					rowTra.name = "FllowerRow"+(i+1);
				}
			}
			
			if(i == UserData.userInfo.hasMonster.Count/5)
			{
				for(int j = 0;j<rowTra.childCount;j++)
				{
					rowTra.GetChild (j).gameObject.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas ("Public");
					rowTra.GetChild (j).gameObject.GetComponent<UISprite>().spriteName = "ItemIcon_Lock";
					
					
					rowTra.GetChild (j).transform.FindChild ("E").gameObject.SetActive (false);
					rowTra.GetChild (j).transform.FindChild ("M").gameObject.SetActive (false);
					rowTra.GetChild (j).transform.FindChild ("StarBox").gameObject.SetActive (false);
					rowTra.GetChild (j).transform.FindChild ("CostBox").gameObject.SetActive (false);
				}
			}
			else
			{
				for(int j = 0;j<rowTra.childCount;j++)
				{
					Monster monItem = UserData.userInfo.hasMonster[i * 5 + j];
					UISprite itemTouchBtnSprite = rowTra.GetChild (j).gameObject.GetComponent<UISprite>(); 
					
					if(monItem != null)
					{
						string itemIndex = monItem.Dataindex.ToString().Remove (4,4);
						string itemSheetName = "follower";
						string spriteName = AutoXmlParser.Instance.getAttributeFind (itemSheetName,"idataindex",monItem.Dataindex.ToString (),"iiconindex");
						
						string spriteAtlasName = UIAtlasManager.my.getSpriteAtlasName (spriteName);
						itemTouchBtnSprite.atlas = UIAtlasManager.my.getAtlas(spriteAtlasName);
						itemTouchBtnSprite.spriteName = spriteName;
						// A mining follower shows "M" and never "E", even if it also has a wearer.
						// Otherwise "E" copies the wearer's room icon sprites; unlike the
						// inventory, that icon is not null-checked.
						if(UserData.userInfo.isMonMiner (monItem.M_key))
						{
							itemTouchBtnSprite.transform.FindChild ("M").gameObject.SetActive (true);
							itemTouchBtnSprite.transform.FindChild ("E").gameObject.SetActive (false);
						}
						else if(monItem.UseCharIndex>0)
						{
							itemTouchBtnSprite.transform.FindChild ("E").gameObject.SetActive (true);
							itemTouchBtnSprite.transform.FindChild ("E/back").gameObject.GetComponent<UISprite>().spriteName = transform.parent.FindChild ("CharIcon2100/IconParent/RoomCharIcon"+monItem.UseCharIndex).FindChild ("Back").gameObject.GetComponent<UISprite>().spriteName;
							
							itemTouchBtnSprite.transform.FindChild ("E/char").gameObject.GetComponent<UISprite>().spriteName = transform.parent.FindChild ("CharIcon2100/IconParent/RoomCharIcon"+monItem.UseCharIndex).FindChild ("Char").gameObject.GetComponent<UISprite>().spriteName;
							
							itemTouchBtnSprite.transform.FindChild ("M").gameObject.SetActive (false);
						}
						else
						{
							itemTouchBtnSprite.transform.FindChild ("M").gameObject.SetActive (false);
							itemTouchBtnSprite.transform.FindChild ("E").gameObject.SetActive (false);
						}
						if(isFollwerStarView)
						{
							itemTouchBtnSprite.transform.FindChild ("CostBox").gameObject.SetActive (false);
							itemTouchBtnSprite.transform.FindChild ("StarBox").gameObject.SetActive (true);
							itemTouchBtnSprite.transform.FindChild ("StarBox/Label").gameObject.GetComponent<UILabel>().text = (AutoXmlParser.Instance.getAttributeFind (itemSheetName, "idataindex", monItem.Dataindex.ToString (), "iclass"));
						}
						else
						{
							itemTouchBtnSprite.transform.FindChild ("StarBox").gameObject.SetActive (false);
							itemTouchBtnSprite.transform.FindChild ("CostBox").gameObject.SetActive (true);
							
							string typeLabel = string.Empty;
							string typeSprite = string.Empty;
							
							itemTouchBtnSprite.transform.FindChild ("CostBox/Label").gameObject.SetActive (true);
							itemTouchBtnSprite.transform.FindChild ("CostBox/Label").localPosition = new Vector3(12.3f, -27.9f, 0);
							itemTouchBtnSprite.transform.FindChild ("CostBox/Label").GetComponent<UILabel>().color = Color.white;
							itemTouchBtnSprite.transform.FindChild ("CostBox/Icon").gameObject.SetActive (true);
							switch(curMonSortType)
							{
							// Followers of itype "2" show 0 attack. The Heal sort shows iatt
							// scaled by (1 + Evolution) only for itype "2".
							case invenSortMonType.Att:
								if(AutoXmlParser.Instance.getAttributeFind (itemSheetName,"idataindex",monItem.Dataindex.ToString (),"itype") == "2")
								{
									typeLabel = "0";
								}
								else
								{
									typeLabel = ((int)(int.Parse (AutoXmlParser.Instance.getAttributeFind (itemSheetName,"idataindex",monItem.Dataindex.ToString (),"iatt")) * (1 + monItem.Evolution))).ToString ();
								}
								typeSprite = "StatIcon_C";
								break;
							case invenSortMonType.Cost:
								typeLabel = AutoXmlParser.Instance.getAttributeFind (itemSheetName,"idataindex",monItem.Dataindex.ToString (),"icommandcost");
								typeSprite = "StatIcon_L";
								break;
							case invenSortMonType.Def:
								typeLabel = ((int)(int.Parse (AutoXmlParser.Instance.getAttributeFind (itemSheetName,"idataindex",monItem.Dataindex.ToString (),"idef")) * (1 + monItem.Evolution))).ToString ();
								typeSprite = "StatIcon_B";
								break;
							case invenSortMonType.Element:
								typeLabel = AutoXmlParser.Instance.getAttributeFind(itemSheetName, "idataindex", monItem.Dataindex.ToString (), "iattribute");
								switch(typeLabel)
								{
								case "0":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("무속성");
									typeSprite = "EleSEl_1";
									break;
								case "1":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("암흑");
									typeSprite = "EleSEl_2";
									break;
								case "2":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("화염");
									typeSprite = "EleSEl_3";
									break;
								case "3":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("신성");
									typeSprite = "EleSEl_4";
									break;
								case "4":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("대지");
									typeSprite = "EleSEl_5";
									break;
								}
								break;
							case invenSortMonType.Evo:
								sb = new System.Text.StringBuilder();
								sb.Append(monItem.EvolutionCount);
								sb.Append ("/");
								sb.Append(monItem.MaxEvolutionCount);
								
								typeLabel = sb.ToString ();
								
								itemTouchBtnSprite.transform.FindChild ("CostBox/Icon").gameObject.SetActive (false);
								itemTouchBtnSprite.transform.FindChild ("CostBox/Label").localPosition = new Vector3(1f, -27.9f, 0);
								
								if(monItem.EvolutionCount == monItem.MaxEvolutionCount)
								{
									itemTouchBtnSprite.transform.FindChild ("CostBox/Label").GetComponent<UILabel>().color = new Color(0.66f,0.98f,0.13f);
								}
								
								break;
							case invenSortMonType.Exp:
								// The experience bonus is a fraction shown as a truncated
								// percentage: 0.15 gives "15%".
								typeLabel = ((int)((float.Parse (AutoXmlParser.Instance.getAttributeFind (itemSheetName,"idataindex",monItem.Dataindex.ToString (),"pexpbonus")))*100f)).ToString ()+"%";
								typeSprite = "StatIcon_K";
								break;
							case invenSortMonType.Heal:
								if(AutoXmlParser.Instance.getAttributeFind (itemSheetName,"idataindex",monItem.Dataindex.ToString (),"itype") != "2")
								{
									typeLabel = "0";
								}
								else
								{
									typeLabel = ((int)(int.Parse (AutoXmlParser.Instance.getAttributeFind (itemSheetName,"idataindex",monItem.Dataindex.ToString (),"iatt")) * (1 + monItem.Evolution))).ToString();
								}
								typeSprite = "StatIcon_D";
								break;
							case invenSortMonType.Hp:
								typeLabel = ((int)(int.Parse (AutoXmlParser.Instance.getAttributeFind (itemSheetName,"idataindex",monItem.Dataindex.ToString (),"ihp")) * (1 + monItem.Evolution))).ToString();
								typeSprite = "StatIcon_A";
								break;
							case invenSortMonType.Mdef:
								typeLabel = ((int)(int.Parse (AutoXmlParser.Instance.getAttributeFind (itemSheetName,"idataindex",monItem.Dataindex.ToString (),"iskilldef")) * (1 + monItem.Evolution))).ToString ();
								typeSprite = "StatIcon_E";
								break;
							case invenSortMonType.Type:
								typeLabel = AutoXmlParser.Instance.getAttributeFind (itemSheetName,"idataindex",monItem.Dataindex.ToString (),"itype");
								switch(typeLabel)
								{
								case "1":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString (LanguageMgr._Instance.getInCodeLanguageString (LanguageMgr._Instance.getInCodeLanguageString ("공격")));
									typeSprite = "FllowType_A";
									break;
								case "2":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString (LanguageMgr._Instance.getInCodeLanguageString ("회복"));
									typeSprite = "FllowType_B";
									break;
								case "3":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("기술");
									typeSprite = "FllowType_C";
									break;
								case "4":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("채굴");
									typeSprite = "FllowType_D";
									break;
								case "5":
									typeLabel = "방어";
									typeSprite = "FllowType_E";
									break;
								case "6":
									typeLabel = LanguageMgr._Instance.getInCodeLanguageString ("마공");
									typeSprite = "FllowType_F";
									break;
								}
								break;
							}
							
							itemTouchBtnSprite.transform.FindChild ("CostBox/Label").gameObject.GetComponent<UILabel>().text = typeLabel;
							itemTouchBtnSprite.transform.FindChild ("CostBox/Icon").gameObject.GetComponent<UISprite>().spriteName = typeSprite;
							// Unlike the inventory, the stat icon's atlas is resolved here from
							// its sprite name.
							itemTouchBtnSprite.transform.FindChild ("CostBox/Icon").gameObject.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas (UIAtlasManager.my.getSpriteAtlasName (typeSprite));
						}
						
					}
					else
					{
						itemTouchBtnSprite.atlas = UIAtlasManager.my.getAtlas ("Public");
						itemTouchBtnSprite.spriteName = "ItemIcon_None";
						itemTouchBtnSprite.transform.FindChild ("E").gameObject.SetActive (false);
						itemTouchBtnSprite.transform.FindChild ("M").gameObject.SetActive (false);
						itemTouchBtnSprite.transform.FindChild ("StarBox").gameObject.SetActive (false);
						itemTouchBtnSprite.transform.FindChild ("CostBox").gameObject.SetActive (false);
					}
					if(curSelectContent == null)
					{
						itemTouchBtnSprite.transform.FindChild ("Select").gameObject.SetActive (false);
					}
				}
			}
		}
		
		
		
		typeTap3SpriteView(curSelectContent != null);
	}
	
	/// <summary>
	/// Follower cell touch, mirroring inventoryItemTouch: it toggles the selection, offers
	/// expansion on lock cells and writes the description. Followers have no sell mode.
	/// </summary>
	private void follwerMonTouch(GameObject go)
	{
		if(curSelectContent!=null)
		{
			curSelectContent.transform.FindChild ("Select").gameObject.SetActive (false);
			curSelectContent.transform.parent.parent.parent.parent.FindChild ("Info/Lodge_label21").gameObject.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString ("추종자는 영웅의 통솔력내에서 파티를 맺을 수 있습니다.");
			
			if(curSelectContent == go)
			{
				curSelectContent = null;
				typeTap3SpriteView(curSelectContent != null);
				return;
			}
			
			curSelectContent = null;
			typeTap3SpriteView(curSelectContent != null);
		}
		if(go.GetComponent <UISprite>().spriteName == "ItemIcon_Lock")
		{
			PublicPopup.yesAnoPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("추종자 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), 
			                             () => UserData.userInfo.buymonInv (()=> scrollFollwerSet ()), 
			                             null);
			return;
		}
		
		if(UserData.userInfo.hasMonster[(int.Parse (go.transform.parent.name.Replace ("FllowerRow","")) -1) * 5 + int.Parse (go.name.Replace ("None_Fllower","")) - 1] != null)
		{	
			curSelectContent = go;
			curSelectContent.transform.FindChild ("Select").gameObject.SetActive (true);
			
			
			
			
			string sheetName = "follower";
			
			Monster mon = UserData.userInfo.hasMonster[(int.Parse (go.transform.parent.name.Replace ("FllowerRow","")) -1) * 5 + int.Parse (go.name.Replace ("None_Fllower","")) - 1];
			
			string monIndex = mon.Dataindex.ToString ();
			
			string itemIndex = monIndex.Remove (4,4);
			// Placeholders #1 to #4 receive hp, att, def and iskilldef, each scaled by (1 +
			// Evolution) and truncated.
			string hp = ((int)(int.Parse (AutoXmlParser.Instance.getAttributeFind (sheetName,"idataindex",monIndex,"ihp")) * (1 + mon.Evolution))).ToString();
			string att = ((int)(int.Parse (AutoXmlParser.Instance.getAttributeFind (sheetName,"idataindex",monIndex,"iatt")) * (1 + mon.Evolution))).ToString();
			string def  = ((int)(int.Parse (AutoXmlParser.Instance.getAttributeFind (sheetName,"idataindex",monIndex,"idef")) * (1 + mon.Evolution))).ToString();
			string skillDef  = ((int)(int.Parse (AutoXmlParser.Instance.getAttributeFind (sheetName,"idataindex",monIndex,"iskilldef")) * (1 + mon.Evolution))).ToString();
			
			transform.FindChild ("Lodge_Menu/4_Follwer/Serve_Fllower/Info/Lodge_label21").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind (sheetName,"idataindex",monIndex,LanguageMgr._Instance.getSheetLanguageString ("sdescription")).Replace ("#1",hp).Replace("#2",att).Replace("#3",def).Replace("#4",skillDef);
		}
		else
		{
			curSelectContent = null;
		}
		typeTap3SpriteView(curSelectContent != null);
	}
	
	/// <summary>
	/// Follower slot touch in menu D. A filled slot is emptied: its world follower is despawned
	/// first, then monEquipOff refreshes the panel in its callback. An empty slot takes the
	/// selected follower only if it is neither mining nor equipped.
	/// </summary>
	private void follwerIconTouch(GameObject go)
	{
		if(!CurSelectSubMenuName.Equals ("D"))
			return;
		
		int itemSlotIndex = int.Parse (go.name.Replace ("Fllower_",""));
		
		if(UserData.userInfo.charList[selectCharIndex].FollwerIndex[itemSlotIndex]>=0)
		{
			MainScene.my.DespawnUnEquipedFollower(UserData.userInfo.charList[selectCharIndex].FollwerIndex_Key[itemSlotIndex]);

			UserData.userInfo.monEquipOff (selectCharIndex, itemSlotIndex,UserData.userInfo.charList[selectCharIndex].FollwerIndex[itemSlotIndex],
			                               ()=>
			                               {
				if(CurSelectSubMenuName == "D")
				{
					Lodge.My.scrollFollwerSet();
				}
				
				selectCharIcon (selectCharIndex);
				UserData.my.save();
				
				SoundManager.my.effectSoundPlay ("item_equip");
				typeTap3SpriteView(curSelectContent != null);
			});
			return;
		}
		else
		{
			if(curSelectContent!=null)
			{
				int clickItemIndex = (int.Parse (curSelectContent.transform.parent.name.Replace ("FllowerRow","")) -1) * 5 + (int.Parse (curSelectContent.name.Replace ("None_Fllower","")) - 1);
				
				if(UserData.userInfo.isMonMiner (UserData.userInfo.hasMonster[clickItemIndex].M_key))
				{
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString ("채광중인 추종자는 배치할수 없습니다."));
				}
				else if(UserData.userInfo.hasMonster[clickItemIndex].UseCharIndex<=0)
				{
					// Only slot 0 accepts a follower. Any other empty slot falls through to the
					// popup at the end.
					if(itemSlotIndex == 0)
					{
						follwerSet(itemSlotIndex, clickItemIndex);
						follwerMonTouch(curSelectContent);
						SoundManager.my.effectSoundPlay ("item_equip");
						typeTap3SpriteView(curSelectContent != null);
						
						// When this character is the leader, the follower is also spawned in the
						// main scene.
						if(UserData.userInfo.leadCharIndex == selectCharIndex)
						{
							MainScene.my.SpawnEquipedFollower(UserData.userInfo.hasMonster[clickItemIndex].Dataindex);
						}
					}
				}
				else if(UserData.userInfo.hasMonster[clickItemIndex].UseCharIndex>0)
				{
					PublicUILabelView.publicLabelView (LanguageMgr._Instance.getInCodeLanguageString ("이미 장착중인 추종자입니다"),GameObject.Find ("GameScene/UI Root/UI Camera").camera,new Vector2(0.5f,0.7f),new Vector2(0.5f,0.8f),1f);
				}
			}
		}
		
		// Reached for empty slots only, because the filled-slot path returns earlier. Any slot
		// other than 0 shows the "unusable slot" popup.
		if(itemSlotIndex != 0)
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString ("현재 사용할 수 없는 슬롯 입니다."));
		}
	}
	
	/// <summary>
	/// Equips follower monBoxIndex into slotIndex. Once monEquip completes, its callback refreshes
	/// the grid, the header, the save and the slot hints.
	/// </summary>
	public void follwerSet(int slotIndex ,int monBoxIndex)
	{
		UserData.userInfo.monEquip (selectCharIndex,slotIndex,monBoxIndex,
		                            () =>
		                            {
			scrollFollwerSet();
			selectCharIcon (selectCharIndex);
			UserData.my.save();
			typeTap3SpriteView(curSelectContent != null);
			
			SoundManager.my.effectSoundStopPlay (SoundManager.my.charEffectSound (UserData.userInfo.charList[selectCharIndex].CharIndex, CharSoundType.follower));
		});
	}
	
	private void follwerInfoPopupOpen()
	{
		if(curSelectContent!=null)
		{
			int itemIndex = (int.Parse (curSelectContent.transform.parent.gameObject.name.Replace ("FllowerRow","")) -1) * 5 + int.Parse (curSelectContent.name.Replace ("None_Fllower","")) - 1;
			
			PublicPopup.publicPopupOpen (PublicPopUpType.monster,itemIndex);
		}
	}
	
	/// <summary>
	/// Draws the formation. Positions 0 to 2 use the first label pair, 3 to 5 the second and 6
	/// onward the third. Each bonus is read from the battleposition row at that position's level,
	/// column "pposition" plus position+1, and shown as a percentage.
	/// </summary>
	private void bpTapSet()
	{
		Transform bpTra = transform.FindChild ("Lodge_Menu/5_BPosition/Serve_BPosition");
		
		bpTra.FindChild ("Info/infoSet").gameObject.SetActive (false);
		bpTra.FindChild ("Info/infoEnd").gameObject.SetActive (false);
		
		System.Text.StringBuilder sb;
		
		for(int i = 0;i<UserData.userInfo.battlePosition.Length;i++)
		{
			string name;
			string value;
			if(i>2)
			{
				if(i>5)
				{
					name = LanguageMgr._Instance.getInCodeLanguageString ("후방 Lv ");
					
					value = LanguageMgr._Instance.getInCodeLanguageString ("마법력 +");
				}
				else
				{
					name = LanguageMgr._Instance.getInCodeLanguageString ("중진 Lv ");
					value = LanguageMgr._Instance.getInCodeLanguageString ("공격력 +");
				}
			}
			else
			{
				name = LanguageMgr._Instance.getInCodeLanguageString ("선봉 Lv ");
				value = LanguageMgr._Instance.getInCodeLanguageString ("방어력 +");
			}
			
			sb = new System.Text.StringBuilder();
			sb.Append ("+");
			// The stored bonus is a fraction: 0.05 shows "+5%". The level is displayed 1-based and
			// reads "Max" once the stored level reaches 9.
			sb.Append((int)(double.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("battleposition","pposition"+(i+1).ToString (),UserData.userInfo.battlePositionLevel[i]))*100d));
			sb.Append("%");
			((UILabel)bpTra.FindChild("Icon"+i+"/posEffect").gameObject.GetComponent(typeof(UILabel))).text = sb.ToString ();
			
			((UILabel)bpTra.FindChild("Icon"+i+"/posName").gameObject.GetComponent(typeof(UILabel))).text = name + ((UserData.userInfo.battlePositionLevel[i] < 9 ) ? (UserData.userInfo.battlePositionLevel[i]+1).ToString () : "Max");
			
			bpTra.FindChild("Icon"+i+"/select").gameObject.SetActive (false);
			
			// battlePosition holds character index + 1, and 0 means the position is empty.
			if(UserData.userInfo.battlePosition[i]>0)
			{
				UISprite backSprite = ((UISprite)bpTra.FindChild("Icon"+i+"/back"+i).gameObject.GetComponent(typeof(UISprite)));
				backSprite.spriteName = transform.parent.FindChild ("CharIcon2100/IconParent/RoomCharIcon"+UserData.userInfo.battlePosition[i]+"/Back").gameObject.GetComponent<UISprite>().spriteName;
				
				UISprite charSprite = ((UISprite)bpTra.FindChild("Icon"+i+"/char").gameObject.GetComponent(typeof(UISprite)));
				charSprite.spriteName = transform.parent.FindChild ("CharIcon2100/IconParent/RoomCharIcon"+UserData.userInfo.battlePosition[i]+"/Char").gameObject.GetComponent<UISprite>().spriteName;
				
				charSprite.gameObject.SetActive (true);
				
				UISprite elementalSprite =  ((UISprite)bpTra.FindChild("Icon"+i+"/Elemental").gameObject.GetComponent(typeof(UISprite)));
				
				// For the selected character's own position, the upgrade panel appears. Below the
				// cap it shows the next level's gold and honor costs and the current-to-next
				// bonus; at the cap it shows the info-end text.
				if(UserData.userInfo.battlePosition[i]-1 == selectCharIndex)
				{
					bpTra.FindChild("Icon"+i+"/select").gameObject.SetActive (true);
					
					if(UserData.userInfo.battlePositionLevel[i] < 9)
					{
						bpTra.FindChild ("Info/infoSet").gameObject.SetActive (true);
						
						bpTra.FindChild ("Info/infoSet/Label1").gameObject.GetComponent<UILabel> ().text = AutoXmlParser.Instance.getXmlAttributeIndexItem ("battleposition","igold",UserData.userInfo.battlePositionLevel[i]+1);
						bpTra.FindChild ("Info/infoSet/Label2").gameObject.GetComponent<UILabel> ().text = AutoXmlParser.Instance.getXmlAttributeIndexItem ("battleposition","ihonor",UserData.userInfo.battlePositionLevel[i]+1);
						
						sb = new System.Text.StringBuilder();
						sb.Append("[45aacc]");
						sb.Append (value);
						sb.Append((int)(double.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("battleposition","pposition"+(i+1).ToString (),UserData.userInfo.battlePositionLevel[i]))*100d));
						sb.Append("%");
						sb.Append("[ffffff]-> [dd4545]");
						sb.Append (value);
						sb.Append((int)(double.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("battleposition","pposition"+(i+1).ToString (),UserData.userInfo.battlePositionLevel[i]+1))*100d));
						sb.Append("%");
						((UILabel)bpTra.FindChild("Info/infoSet/infoText").gameObject.GetComponent(typeof(UILabel))).text = sb.ToString ();
					}
					else
					{
						bpTra.FindChild ("Info/infoEnd").gameObject.SetActive (true);
						
						sb = new System.Text.StringBuilder();
						sb.Append("[ff7777]");
						sb.Append (value);
						sb.Append((int)(double.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("battleposition","pposition"+(i+1), UserData.userInfo.battlePositionLevel[i]))*100d));
						sb.Append ("%");
						sb.Append (" (Max Lv)");
						((UILabel)bpTra.FindChild("Info/infoEnd/infoText").gameObject.GetComponent(typeof(UILabel))).text = sb.ToString ();
					}
				}
			}
			else
			{
				((UISprite)bpTra.FindChild("Icon"+i+"/Elemental").gameObject.GetComponent(typeof(UISprite))).gameObject.SetActive (false);
				((UISprite)bpTra.FindChild("Icon"+i+"/char").gameObject.GetComponent(typeof(UISprite))).gameObject.SetActive (false);
				
				UISprite backSprite = ((UISprite)bpTra.FindChild("Icon"+i+"/back"+i).gameObject.GetComponent(typeof(UISprite)));
				backSprite.spriteName = "IconEl_1";
			}
		}
	}
	
	/// <summary>
	/// Moves the selected character to the touched position. It is first removed from any position
	/// it holds, then placed unless three other positions are already filled and the target is
	/// empty.
	/// </summary>
	private void bpIconTouch(GameObject go)
	{
		for(int i = 0;i < UserData.userInfo.battlePosition.Length;i++)
		{
			if(UserData.userInfo.battlePosition[i] == selectCharIndex+1)
			{
				UserData.userInfo.battlePosition[i] = 0;
				break;
			}
		}
		
		int posCount = 0;
		for(int i = 0; i < UserData.userInfo.battlePosition.Length;i++)
		{
			if(UserData.userInfo.battlePosition[i]>0)
				posCount++;
		}
		
		// The target index comes from the parent name "IconN". An occupied target is overwritten.
		if(posCount == 3 && UserData.userInfo.battlePosition[int.Parse (go.transform.parent.name.Replace ("Icon",""))] == 0)
			return;
		
		SoundManager.my.effectSoundStopPlay (SoundManager.my.charEffectSound (UserData.userInfo.charList[selectCharIndex].CharIndex, CharSoundType.formation));
		UserData.userInfo.battlePosition[int.Parse (go.transform.parent.name.Replace ("Icon",""))] = selectCharIndex+1;
		UserData.my.save_BattlePosition(null);
		
		bpTapSet ();
	}
	
	/// <summary>
	/// Upgrades the selected character's position, only while the infoSet panel is showing. pos is
	/// the first index whose value equals selectCharIndex + 1.
	/// </summary>
	private void bpUpgradeButtonTouch(GameObject go)
	{
		if(go.transform.FindChild ("infoSet").gameObject.activeSelf)
		{
			int pos = 0;
			while(pos < 9)
			{
				if(UserData.userInfo.battlePosition[pos] == selectCharIndex+1)
					break;
				
				pos++;
			}
			
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString ("대형을 강화하시겠습니까?\\n(골드 x "));
			sb.Append(AutoXmlParser.Instance.getXmlAttributeIndexItem ("battleposition","igold",UserData.userInfo.battlePositionLevel[pos]+1));
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString (" 명예포인트 x"));
			sb.Append(AutoXmlParser.Instance.getXmlAttributeIndexItem ("battleposition","ihonor",UserData.userInfo.battlePositionLevel[pos]+1));
			sb.Append(LanguageMgr._Instance.getInCodeLanguageString (" 소모)"));
			PublicPopup.yesAnoPopupOpen (sb.ToString (), 
			                             () => 
			                             {
				sb = new System.Text.StringBuilder();
				sb.Append("Icon");
				sb.Append(pos);
				sb.Append("/back");
				sb.Append(pos);
				
				// GameObject.Find only finds active objects, so this lookup depends on the battle
				// position panel still being shown when the popup is confirmed.
				Transform targetIcon = GameObject.Find ("Serve_BPosition").transform.FindChild (sb.ToString());
				
				Debug.Log ("Lodge.cs 3516");
				
				// Both resources must strictly exceed the next level's cost, so holding exactly
				// 1000 gold against a cost of 1000 fails.
				if(UserData.userInfo.resourcesGet (ResourcesName.gold) > int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("battleposition","igold",UserData.userInfo.battlePositionLevel[pos]+1))
				   && UserData.userInfo.resourcesGet (ResourcesName.famePoind) > int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("battleposition","ihonor",UserData.userInfo.battlePositionLevel[pos]+1)))
				{
					Debug.Log ("Lodge.cs 3519");
					UserData.my.save_BattleUpgrade (pos.ToString (),
					                                ()=>{
						Debug.Log ("Lodge.cs 3522");
						slotEffect (targetIcon);
						
						SoundManager.my.effectSoundPlay ("stageopen");
						
						// Costs are read with battlePositionLevel[pos] + 1 before the level is
						// incremented, so the deducted amounts match the ones shown in the
						// confirmation.
						UserData.userInfo.resourcesSet (ResourcesName.gold, 
						                                UserData.userInfo.resourcesGet (ResourcesName.gold) - int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("battleposition","igold",UserData.userInfo.battlePositionLevel[pos]+1))
						                                );
						
						UserData.userInfo.resourcesSet (ResourcesName.famePoind, 
						                                UserData.userInfo.resourcesGet (ResourcesName.famePoind) - int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("battleposition","ihonor",UserData.userInfo.battlePositionLevel[pos]+1))
						                                );
						UserData.userInfo.battlePositionLevel[pos]++;
						bpTapSet ();
						ResLabel.labelUpdate();
					});
				}
				else
				{
					Debug.Log ("Lodge.cs 3536");
					PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("대형을 강화하는데\\n필요한 자원이 부족합니다"));
				}
			}, 
			                             null);
		}
	}
}
