/*
 * Runs the forge scene. On Start it closes other windows, fills the resource and smith name
 * labels, then turns on touch for the three smith characters. Touching a smith stores its mode in
 * ArmoryUI.activeBlackSmith and plays its start animation. Item buttons call startNormalAnimation
 * or startLegendAnimation, which post a gacha request through RequestItemGacha, put each returned
 * item in an inventory slot and collect it in listCreatedItem; mix and evolution packets arrive
 * through startMixAnimation and startEvoAnimation. Each path ends in a coroutine that waits six
 * seconds while hammer sounds play, then shows the result popup; the stored button name decides
 * the popup layout and what Reset repeats.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Forge : MonoBehaviour {
	
	/// <summary>
	/// Name of the last normal-forge button pressed, for example NormalWeaponC.
	/// StartNormalCreateItemAni, UIActivateForNormal, ForgeResultTouch and Is5ResetOK branch on it,
	/// so it must be set before a request is sent.
	/// </summary>
	string strStartedNormalArmory;
	/// <summary>
	/// Legend counterpart of strStartedNormalArmory, read by StartLegendCreateItemAni,
	/// UIActivateForLegend and the Reset branch for the legend smith.
	/// </summary>
	string strStartedLegendArmory;
	
	/// <summary>
	/// Parsed JSON array from the most recent gacha request; it is kept after RequestItemGacha
	/// returns.
	/// </summary>
	public Dictionary<string, object>[] lastRecvedPackets;
	/// <summary>
	/// Packet from the latest mix or evolution. UIActivateForEvo reads strengthenHistory and
	/// rateOfIncrease from it only after its delays, so a newer packet stored in between replaces
	/// what it shows.
	/// </summary>
	public Dictionary<string, object> lastRecvedPacket;
	
	/// <summary>
	/// Items created by the current gacha, in response order. The list is cleared at the start of
	/// every request. Single-result popups show its last entry and five-result popups read entries
	/// 0 to 4.
	/// </summary>
	private List<Item> listCreatedItem = new List<Item>();
	private ArmoryUI armoryUI;
	/// <summary>
	/// Grade that setItemPopoupSuccessEffect compares a mix result against: a result grade above it
	/// counts as Great.
	/// </summary>
	public int nOrgItemGrade;
	
	/// <summary>
	/// Callback that RequestItemGacha invokes after every packet entry is placed.
	/// StartNormalCreateItemAni and StartLegendCreateItemAni are passed as this callback.
	/// </summary>
	public delegate void StartCreateItemAni();
	
	#region json sheet iclass index
	public struct stSmith
	{
		public string strSmithIndex;
		public string strSmithName;
		public string strText;
	}
	
	private static Dictionary<string, int> sx = null;
	
	#endregion
	
	// Use this for initialization
	void Start () {
		
		// A failure while closing other windows is only logged, so the rest of the scene setup
		// still runs.
		try
		{
			DelegateWizard.uiAllWindowClose();			
		}
		catch(System.Exception e)
		{
			Debug.Log(e.ToString());	
		}
		
		
		SoundManager.my.bgmSoundPlay("blacksmith", true);
		
		// GameScene and Forge are looked up by name, so both objects must exist in the loaded
		// scene or the calls below throw.
		Transform gameScene = GameObject.Find("GameScene").transform;
		armoryUI= gameScene.FindChild("UI Root/BrisaDex/ArmoryUI").GetComponent<ArmoryUI>();
		gameScene.FindChild("UI Root/MainUI").gameObject.SetActive(false);
		
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(false);
		armoryUI.gameObject.SetActive(true);
		
		// The ResourceTap nested inside ArmoryUI is hidden and the one directly under BrisaDex is
		// shown; the labels below fill the latter.
		gameScene.FindChild("UI Root/BrisaDex/ArmoryUI/ResourceTap").gameObject.SetActive(false);
		
		gameScene.FindChild("UI Root/BrisaDex/ResourceTap").gameObject.SetActive(true);
		
		Transform goNewresourceTap = gameScene.FindChild("UI Root/BrisaDex/ResourceTap/ResourceTap");
		Debug.Log("Forge.cs Start 53");
		goNewresourceTap.FindChild("Gold/GLabel").GetComponent<UILabel>().text = SelsaTra.getResourceString(ResourcesName.gold);
		goNewresourceTap.FindChild("Honor/FLabel").GetComponent<UILabel>().text = SelsaTra.getResourceString(ResourcesName.famePoind);
		goNewresourceTap.FindChild("Dia/DLabel").GetComponent<UILabel>().text = SelsaTra.getResourceString(ResourcesName.diamond);
		goNewresourceTap.FindChild("Ticket/Label").GetComponent<UILabel>().text = SelsaTra.getResourceString(ResourcesName.plunderTicket);
		
		
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup").gameObject.SetActive(false);
		
		UILabel forgelabel_A = GameObject.Find("Forge").transform.FindChild("Char/Forge01/Label").GetComponent<UILabel>();
		// Each label needs two sheet lookups. The territory row for the player's territory gives a
		// smith index in column ismith1 (ismith2 for Forge03), and that index selects the sartisan
		// text in the smithgacha sheet.
		string smithrewardIndex_A = AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ismith1");
		string strtextA = AutoXmlParser.Instance.getAttributeFind("smithgacha", "inpcdataindex", smithrewardIndex_A, "sartisan");
		forgelabel_A.text =  strtextA;
		
		UILabel forgelabel_B = GameObject.Find("Forge").transform.FindChild("Char/Forge03/Label").GetComponent<UILabel>();
		string smithrewardIndex_B = AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ismith2");
		string strtextB = AutoXmlParser.Instance.getAttributeFind("smithgacha", "inpcdataindex", smithrewardIndex_B, "sartisan");
		forgelabel_B.text = strtextB;
		
		// Started by name, so the string must match the coroutine method exactly. After 0.1 s it
		// hides the three default cameras and turns on smith touch.
		StartCoroutine("ForgeActivate");
	}
	
	/// <summary>
	/// Puts one gacha item in the inventory through invenItemIndexDic, which maps i_key to a slot
	/// index, with -1 meaning no slot. A negative or occupied recorded slot sends the item to the
	/// first empty slot, and an empty recorded slot is reused directly. A full inventory returns
	/// null.
	/// </summary>
	private Item setNewItemSuccess(string i_key, string index, string h_index, string r_cnt)
	{
		Item newItem2 = null;
		
		if (UserData.UserSaveData.invenItemIndexDic.ContainsKey(i_key) == false)
		{
			// Adding -1 first means the lookup below cannot throw KeyNotFoundException for a key
			// that has never been seen.
			UserData.UserSaveData.invenItemIndexDic.Add(i_key, -1);
		}
		
		
		if(UserData.UserSaveData.invenItemIndexDic[i_key] < 0)
		{
			
			newItem2 = this.AddItemToEmptySlot(index, h_index, r_cnt, i_key);
		}
		else if(UserData.UserSaveData.invenItemIndexDic[i_key] >= 0)
		{
			
				int nIndex = UserData.UserSaveData.invenItemIndexDic[i_key];
			
				// An index at or past the end of hasItem matches neither branch, so newItem2 stays
				// null and nothing is placed.
				if(nIndex >= 0 && nIndex < UserData.userInfo.hasItem.Count)
				{
					if(UserData.userInfo.hasItem[nIndex] != null)
					{
						newItem2 = this.AddItemToEmptySlot(index, h_index, r_cnt, i_key);
					}
					else
					{
						// Unlike AddItemToEmptySlot, this path passes the hero index to Item
						// unchanged rather than adding 1. int.Parse and float.Parse throw
						// FormatException on text that is not a number.
						UserData.userInfo.hasItem[UserData.UserSaveData.invenItemIndexDic[i_key]] = new Item(int.Parse(index), i_key, float.Parse(r_cnt), int.Parse(h_index));
						newItem2 = UserData.userInfo.hasItem[UserData.UserSaveData.invenItemIndexDic[i_key]];
					}
				}
		}
		
		return newItem2;
	}
	
	/// <summary>
	/// Sends a forge gacha with s_type (1 for normal, 2 for legend in the calls shown) and m_type
	/// (1, 2, 11 or 12 by button). The reply is handled synchronously because simulate returns the
	/// response text. Each packet entry becomes an inventory item through setNewItemSuccess, and
	/// createAni runs only after all entries are processed.
	/// </summary>
	public void RequestItemGacha(int s_type, int m_type, StartCreateItemAni createAni) 
	{
		
		listCreatedItem.Clear();
		
		string retMon = CLogicClients.Instance.simulate("user/item/smithy/gacha/",
			REST.HTTPMethod.POST, new System.Collections.Generic.Dictionary<string, string>() 
			                       {{"s_type", "" + s_type},{"m_type", "" + m_type}});
		
		Dictionary<string, object>[] getDics = JsonParser.jsonArrayReader(retMon);
		
		lastRecvedPackets = getDics;
		
		// Before each entry the inventory is checked for a null slot. If none is left the method
		// returns at once: items already placed stay in listCreatedItem, but resources are not
		// refreshed and createAni never runs.
		for(int i=0; i<getDics.Length; ++i) {
			
			Dictionary<string, object> getDic = getDics[i];
			
			int ii = 0;
			// Counts up to the first null slot; ii equal to Count means every slot is taken.
			for(; ii<UserData.userInfo.hasItem.Count; ++ii)
			{
				if(UserData.userInfo.hasItem[ii] == null)
					break;
			}
			
			if(ii >= UserData.userInfo.hasItem.Count)
			{
				return;
			}
			
			// Each entry must contain index, i_key, rateOfIncrease and useHeroIndex; if a key is
			// missing, the dictionary indexer throws.
			string strIndex = getDic["index"].ToString();
			string strIKey = getDic["i_key"].ToString();
			string strRateOfIncrease = getDic["rateOfIncrease"].ToString();
			string strUseHeroIndex = getDic["useHeroIndex"].ToString();
			
			Item item = setNewItemSuccess(strIKey, strIndex, strUseHeroIndex, strRateOfIncrease);
			
			// A null item is skipped and not added to listCreatedItem. This happens when the
			// recorded slot is out of range or no slot is empty.
			if (item != null)
			{
				item.EvolutionCount = int.Parse(getDic["strengthenCount"].ToString());
				item.MaxEvolutionCount = int.Parse(getDic["maxStrengthenCount"].ToString());			
				
				listCreatedItem.Add(item);
			}
		}
		
		// Resources are refreshed only after all entries are placed, and the resource bar is then
		// shown again before the animation callback runs.
		SelsaTra.ResetPublicResource();
		
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResourceTap").gameObject.SetActive(true);
		
		createAni();
		
	}
	
	/// <summary>
	/// Counts the null entries in hasItem. Is5ResetOK uses the count to require five free slots.
	/// </summary>
	public int getItemEmptySlotCount()
	{
		int nFindValue = 0;
		
		List<Item> invenItemList = UserData.userInfo.hasItem;
		for(int i=0; i<invenItemList.Count; i++)
		{
			if(invenItemList[i] == null)
			{
				nFindValue++;
			}
		}
		
		return nFindValue;
	}
	
	/// <summary>
	/// Puts a new Item in the first null slot, records that slot for i_key in invenItemIndexDic,
	/// and returns the item. When every slot is taken it returns null and changes nothing. The hero
	/// index is stored as h_index + 1, so a useHeroIndex of 0 becomes 1.
	/// </summary>
	public Item AddItemToEmptySlot(string index, string h_index, string r_cnt, string i_key)
	{
		List<Item> invenItemList = UserData.userInfo.hasItem;
		for(int i=0; i<invenItemList.Count; i++)
		{
			if(invenItemList[i] == null)
			{
				invenItemList[i] = new Item(int.Parse(index), i_key, float.Parse(r_cnt), int.Parse(h_index) + 1);
				UserData.UserSaveData.invenItemIndexDic[i_key] = i;
				
				return invenItemList[i];
			}
		}
		
		return null;
	}
	
	
	/// <summary>
	/// Hides every child of ArmoryUI and starts no follow-up coroutine.
	/// </summary>
	public void SetMoveToMainAction()
	{
		Transform blacksmithTransform = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI");
		
		BrisaDex.SetActiveAllChild(blacksmithTransform , false);
	}
	
	/// <summary>
	/// Hides the ArmoryUI children now. UIActivate brings back the active smith's buttons, back
	/// button and talk box two seconds later.
	/// </summary>
	public void SetBlackSmithMoveAction()
	{				
		Transform blacksmithTransform = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI");
		BrisaDex.SetActiveAllChild(blacksmithTransform , false);
		
		StartCoroutine("UIActivate");
	}
	
	IEnumerator UIActivate()
	{
		yield return new WaitForSeconds(2.0f);		
		
		ActivateFromActiveBlackSmith();
		
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(true);
		armoryUI.transform.FindChild("TalkBox").gameObject.SetActive(true);
		armoryUI.setTalkBoxForActiveSmith();
		
		armoryUI.PlayNPCTalkSound();
	}
	
	/// <summary>
	/// Handles a mix result packet. It clears the mix popup, hides all BrisaDex children, puts the
	/// new item in the first empty slot, saves, and starts the mix animation and result coroutine.
	/// If no slot is empty it returns after the UI has already been hidden.
	/// </summary>
	public void startMixAnimation(Dictionary<string, object> getDic)
	{
		B_Popup blackSmithPopup = armoryUI.transform.FindChild("Blacksmith_B/B_Popup").GetComponent<B_Popup>();
		blackSmithPopup.deleteMixItem();
		
		BrisaDex.SetActiveAllChild(GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex"), false);
		blackSmithPopup.initSelected();				
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/WaitFilter").gameObject.SetActive(false);
		
		lastRecvedPacket = getDic;
		
		string strIndex = getDic["index"].ToString();
		int nIndex = int.Parse(strIndex);
		
		int ii = 0;
		for(; ii<UserData.userInfo.hasItem.Count; ++ii)
		{
			if(UserData.userInfo.hasItem[ii] == null)
				break;
		}
		
		if(ii >= UserData.userInfo.hasItem.Count)
		{
			return;
		}
		
		// The mixed item is built with rate 0 and hero index 0. Its slot is written to
		// invenItemIndexDic before saving, so the saved map points at it.
		UserData.userInfo.hasItem[ii] = new Item(nIndex, getDic["i_key"].ToString(), 0, 0);
		UserData.UserSaveData.invenItemIndexDic[getDic["i_key"].ToString()] = ii;
		
		UserData.LoginDataSave();
		
		animation.Stop();
		animation.Play("Compose Loop");
		// A coroutine started by name can take only one argument, and here UIActivateForMix
		// receives the item in this slot.
		StartCoroutine("UIActivateForMix", UserData.userInfo.hasItem[ii]);
		
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(false);
		armoryUI.transform.FindChild("TalkBox").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Applies an evolution packet to the inventory item whose I_key matches the packet's i_key. It
	/// updates the strengthen count and rate, saves, then starts the evolution animation and result
	/// coroutine.
	/// </summary>
	public void startEvoAnimation(Dictionary<string, object> getDic)
	{
		lastRecvedPacket = getDic;
		
		int nHeroIndex = 0;
		Item item = null;
		for(; nHeroIndex<UserData.userInfo.hasItem.Count; ++nHeroIndex)
		{
			item = UserData.userInfo.hasItem[nHeroIndex];
			if(item != null && item.I_key == getDic["i_key"].ToString())
			{
				break;
			}
		}
		
		// item keeps the last slot visited, so the index check is what detects that nothing
		// matched; an empty inventory leaves item null. In both cases nothing is changed or saved.
		if(item == null || nHeroIndex >= UserData.userInfo.hasItem.Count)
		{
			return;
		}
		
		item.EvolutionCount = int.Parse(getDic["strengthenCount"].ToString());
		item.Evolution = float.Parse(getDic["rateOfIncrease"].ToString());
		
		UserData.LoginDataSave();
		
		animation.Stop();
		animation.Play("Compose Loop");
		StartCoroutine("UIActivateForEvo", item);
		
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(false);
	}
	
	public void StartNewItemSuccess(Dictionary<string, object> getDic)
	{
		
	}
	
	/// <summary>
	/// Callback after a normal gacha. Item5, the five-icon grid, is shown for the C and D buttons
	/// and hidden for A and B. ResultPopup is then closed again until UIActivateForNormal reopens
	/// it.
	/// </summary>
	void StartNormalCreateItemAni()
	{
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup").gameObject.SetActive(true);
		
		GameObject itemPopup5 = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup/PopUpUI/Item5").gameObject;
		if(strStartedNormalArmory.Equals("NormalWeaponA"))
		{
			itemPopup5.SetActive(false);
		}
		else if(strStartedNormalArmory.Equals("NormalWeaponC"))
		{
			itemPopup5.SetActive(true);
		}
		else if(strStartedNormalArmory.Equals("NormalArmorB"))
		{
			itemPopup5.SetActive(false);
		}
		else if(strStartedNormalArmory.Equals("NormalArmorD"))
		{
			itemPopup5.SetActive(true);
		}
		

		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup").gameObject.SetActive(false);

		// Normal Loop plays while UIActivateForNormal waits 6 s in total (2.0 + 2.7 + 1.3) before
		// showing the results.
		animation.Play("Normal Loop");
		StartCoroutine("UIActivateForNormal");
		
		SelsaTra.ResetPublicResource();
	}
	
	/// <summary>
	/// Legend counterpart of StartNormalCreateItemAni, using strStartedLegendArmory and the Legend
	/// Loop animation.
	/// </summary>
	void StartLegendCreateItemAni()
	{
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup").gameObject.SetActive(true);
		GameObject itemPopup5 = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup/PopUpUI/Item5").gameObject;
		if(strStartedLegendArmory.Equals("LegendWeaponA"))
		{
			itemPopup5.SetActive(false);
		}
		else if(strStartedLegendArmory.Equals("LegendWeaponC"))
		{
			itemPopup5.SetActive(true);
		}
		else if(strStartedLegendArmory.Equals("LegendArmorB"))
		{
			itemPopup5.SetActive(false);
		}
		else if(strStartedLegendArmory.Equals("LegendArmorD"))
		{
			itemPopup5.SetActive(true);
		}
		

		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup").gameObject.SetActive(false);
		
		animation.Play("Legend Loop");
		StartCoroutine("UIActivateForLegend");
		
		SelsaTra.ResetPublicResource();
	}
	
	/// <summary>
	/// Entry point for a normal forge button. The button name is stored first because the callback
	/// and result coroutine branch on it. m_type is 1 for NormalWeaponA, 2 for NormalWeaponC, 11
	/// for NormalArmorB and 12 for NormalArmorD, always with s_type 1.
	/// </summary>
	public void startNormalAnimation(GameObject go)
	{
		strStartedNormalArmory = go.name;
		
		UILabel goldLabel = go.transform.parent.FindChild("Gold/GLabel").GetComponent<UILabel>();		
		// The price label beside the button must hold a plain integer, or int.Parse throws before
		// any request is sent.
		int nGold = int.Parse(goldLabel.text);
		
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup").gameObject.SetActive(false);
		
		if(go.name.Equals("NormalWeaponA"))
		{
			RequestItemGacha(1, 1, StartNormalCreateItemAni);
		}
		else if(go.name.Equals("NormalWeaponC"))
		{
			RequestItemGacha(1, 2, StartNormalCreateItemAni);
		}
		else if(go.name.Equals("NormalArmorB"))
		{
			RequestItemGacha(1, 11, StartNormalCreateItemAni);
		}
		else if(go.name.Equals("NormalArmorD"))
		{
			RequestItemGacha(1, 12, StartNormalCreateItemAni);
		}

		// Runs after RequestItemGacha has returned and already invoked the callback. A name that
		// matches none of the four still reaches this line and hides the UI.
		BrisaDex.SetActiveAllChild(GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex"), false);

		armoryUI.transform.FindChild("TalkBox").gameObject.SetActive(false);
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Maps an item to its data sheet by the first four characters of Dataindex. Remove(4, 4) drops
	/// characters 4 to 7, so 99030012 gives 9903 and returns armor. Text shorter than eight
	/// characters makes Remove throw, and an unmatched prefix returns an empty string.
	/// </summary>
	public string getItemSheetName(Item hasItem)
	{
		string strDataindex = hasItem.Dataindex.ToString().Remove(4, 4);
		if(strDataindex == "9902")
		{
			return "arms";
		}
		else if(strDataindex == "9903")
		{
			return "armor";
		}
		else if(strDataindex == "9904")
		{
			return "accessary";
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Same flow as startNormalAnimation, but with s_type 2 and the Legend button names; the name
	/// is stored in strStartedLegendArmory.
	/// </summary>
	public void startLegendAnimation(GameObject go)
	{
		strStartedLegendArmory = go.name;
		UILabel goldLabel = go.transform.parent.FindChild("Gold/GLabel").GetComponent<UILabel>();		
		int nGold = int.Parse(goldLabel.text);
		
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup").gameObject.SetActive(false);
		
		if(go.name.Equals("LegendWeaponA"))
		{
			RequestItemGacha(2, 1, StartLegendCreateItemAni);
		}
		else if(go.name.Equals("LegendWeaponC"))
		{
			RequestItemGacha(2, 2, StartLegendCreateItemAni);
		}
		else if(go.name.Equals("LegendArmorB"))
		{
			RequestItemGacha(2, 11, StartLegendCreateItemAni);
		}
		else if(go.name.Equals("LegendArmorD"))
		{
			RequestItemGacha(2, 12, StartLegendCreateItemAni);
		}
		
		BrisaDex.SetActiveAllChild(GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex"), false);

		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(false);
		armoryUI.transform.FindChild("TalkBox").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Looks up the iclass column for the item in the sheet chosen by its four-character prefix and
	/// returns it as the grade; a null lookup gives grade 1. Callers append the grade to Class, so
	/// it must match an existing child such as Class3.
	/// </summary>
	int GetItemGrade(Item hasItem)
	{
		string sheetName = string.Empty;
		string dataIndex = hasItem.Dataindex.ToString();
		string strDataindex = dataIndex.Remove(4, 4);
		if(strDataindex == "9902")
		{
			sheetName = "arms";
		}
		else if(strDataindex == "9903")
		{
			sheetName = "armor";
		}
		else if(strDataindex == "9904")
		{
			sheetName = "accessary";
		}
		
		string strGrade = AutoXmlParser.Instance.getAttributeFind(sheetName, "iitemdataindex", dataIndex, "iclass");
		
		if(strGrade == null)
		{
			return 1;
		}
		else
		{
			return int.Parse(strGrade);
		}
	}
	
	/// <summary>
	/// Same prefix-to-sheet mapping as getItemSheetName, but taking the data index as a string.
	/// </summary>
	string GetSheetName(string strDataIndex)
	{
		string sheetName = string.Empty;
		string strDataindex = strDataIndex.Remove( 4, 4);
		if(strDataindex == "9902")
		{
			sheetName = "arms";
		}
		else if(strDataindex == "9903")
		{
			sheetName = "armor";
		}
		else if(strDataindex == "9904")
		{
			sheetName = "accessary";
		}
		
		return sheetName;
	}
	
	/// <summary>
	/// Returns the atlas name that UIAtlasManager.getAtlas expects, using the same prefix mapping;
	/// an unmatched prefix gives an empty name.
	/// </summary>
	string GetAltarName(string strDataIndex)
	{
		string sheetName = string.Empty;
		string strDataindex = strDataIndex.Remove( 4, 4);
		if(strDataindex == "9902")
		{
			sheetName = "Item_Weapon";
		}
		else if(strDataindex == "9903")
		{
			sheetName = "Item_Armor";
		}
		else if(strDataindex == "9904")
		{
			sheetName = "Icon_Accessory";
		}
		
		return sheetName;
	}
	
	/// <summary>
	/// Shows ResultButton on the shared item popup and points its Back and Reset messages at
	/// ArmoryUI, where they reach ForgeResultTouch handling.
	/// </summary>
	void setResultButtonFromItemPopup()
	{
		Transform itemPopup = GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI/Item_Popup");
		Transform resultButton = itemPopup.FindChild("ResultButton");
		resultButton.gameObject.SetActive(true);
		resultButton.FindChild("Back").GetComponent<UIButtonMessage>().target = armoryUI.gameObject;
		resultButton.FindChild("Reset").GetComponent<UIButtonMessage>().target = armoryUI.gameObject;
	}
	
	/// <summary>
	/// Result coroutine for normal forging. A and B show the last created item in the shared item
	/// popup. C and D fill the five icons of ResultPopup from listCreatedItem[0] to [4], which
	/// needs at least five created items.
	/// </summary>
	IEnumerator UIActivateForNormal()
	{
		yield return new WaitForSeconds(2.0f);
		
		SoundManager.my.effectSoundPlay("hammer4");
		yield return new WaitForSeconds(2.7f);
		SoundManager.my.effectSoundPlay("hammer1");
		yield return new WaitForSeconds(1.3f);
		SoundManager.my.effectSoundPlay("gacha_completion");
		
		animation.Play("Normal Default");
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ArmoryUI").gameObject.SetActive(true);
		
		// Only the last entry of listCreatedItem is shown for the A button.
		if(strStartedNormalArmory.Equals("NormalWeaponA"))
		{
			PublicPopup.itemPublicPopupOpen(listCreatedItem[listCreatedItem.Count - 1]);
			setResultButtonFromItemPopup();
			setItemPopoupSuccessEffect(listCreatedItem[listCreatedItem.Count - 1]);
		}
		else if(strStartedNormalArmory.Equals("NormalArmorB"))
		{
			PublicPopup.itemPublicPopupOpen(listCreatedItem[listCreatedItem.Count - 1]);
			setResultButtonFromItemPopup();
			setItemPopoupSuccessEffect(listCreatedItem[listCreatedItem.Count - 1]);
		}
		else if(strStartedNormalArmory.Equals("NormalWeaponC"))
		{	
			Transform popup = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup");
			popup.gameObject.SetActive(true);
			// Icon children are named Icon01 to Icon05, so i + 1 is appended after a literal 0.
			for(int i=0; i<5; i++)
			{
				Transform icon = popup.FindChild("PopUpUI/Item5/Icon0"+(i+1));
				Item item = listCreatedItem[i];
				string strAtlasName = GetAltarName(item.Dataindex.ToString());
				
				icon.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas(strAtlasName);
		 		icon.GetComponent<UISprite>().spriteName = AutoXmlParser.Instance.getAttributeFind( GetSheetName(item.Dataindex.ToString()), "iitemdataindex", item.Dataindex.ToString(), "iiconindex");
				icon.FindChild("IconInfo").GetComponent<IconInfo>().TargetItem = item;
								
				int nGrade = GetItemGrade(listCreatedItem[i]);

				// All five grade frames are hidden before the one for this grade is shown, so an
				// icon reused from an earlier result does not keep its old frame.
				for(int j=0; j<5; j++)
					icon.FindChild("Class"+(j+1)).gameObject.SetActive(false);
				
				icon.FindChild("Class"+nGrade).gameObject.SetActive(true);				
				
				icon.FindChild("GradeTab/Label").GetComponent<UILabel>().text = ""+nGrade;
			}
			       
			// Random.Range with ints excludes the upper bound: 0 to 2, plus 1, gives 1 to 3,
			// formatted as 01 to 03 to pick one of three success sounds.
			int nRand = Random.Range(0, 3) + 1;
			SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_gachasuccess");
		}
		else if(strStartedNormalArmory.Equals("NormalArmorD"))
		{	
			Transform popup = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup");
			popup.gameObject.SetActive(true);
			for(int i=0; i<5; i++)
			{
				Transform icon = popup.FindChild("PopUpUI/Item5/Icon0"+(i+1));
				Item item = listCreatedItem[i];
				string strAtlasName = GetAltarName(item.Dataindex.ToString());
				
				icon.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas(strAtlasName);
		 		icon.GetComponent<UISprite>().spriteName = AutoXmlParser.Instance.getAttributeFind( GetSheetName(item.Dataindex.ToString()), "iitemdataindex", item.Dataindex.ToString(), "iiconindex");
				icon.FindChild("IconInfo").GetComponent<IconInfo>().TargetItem = item;

				int nGrade = GetItemGrade(item);
				
				SI_Mgr.SystemLog("Forge.cs 524 nGrade=" + nGrade);
				
				for(int j=0; j<5; j++)
					icon.FindChild("Class"+(j+1)).gameObject.SetActive(false);
				icon.FindChild("Class"+nGrade).gameObject.SetActive(true);				
				icon.FindChild("GradeTab/Label").GetComponent<UILabel>().text = ""+nGrade;

			}
			
			int nRand = Random.Range(0, 3) + 1;
			SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_gachasuccess");
		}
	}
	
	/// <summary>
	/// Chooses the overlay and sound for a single result. Items with prefix 9904 get Fail.
	/// Otherwise, in mix mode, a sheet grade not above nOrgItemGrade shows Success with a mixfail
	/// sound, and a higher grade shows Great; for example, original grade 2 and result grade 3
	/// gives Great. Any other mode shows Success with a gacha sound.
	/// </summary>
	void setItemPopoupSuccessEffect(Item item)
	{
		string strDataindex = item.Dataindex.ToString();
		
		// All three overlays are cleared first because the popup is shared and may still show an
		// earlier result.
		PublicPopup.My.transform.FindChild("Item_Popup/Fail").gameObject.SetActive(false);
		PublicPopup.My.transform.FindChild("Item_Popup/Success").gameObject.SetActive(false);
		PublicPopup.My.transform.FindChild("Item_Popup/Great").gameObject.SetActive(false);
		
		if(strDataindex.Remove(4, 4).Equals("9904"))
		{			
			PublicPopup.My.transform.FindChild("Item_Popup/Fail").gameObject.SetActive(true);
			// Range(0, 2) yields 0 or 1, so the sound played is 01_mixfail or 02_mixfail.
			int nRand = Random.Range(0,2) + 1;
			SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_mixfail");
		} 
		else
		{
			// The grade text from SelsaTra must be numeric, or int.Parse throws.
			int nSheetGrade = int.Parse( SelsaTra.getItemGradeForXmlSheet(strDataindex));
			//line:Mix Success
			if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_B_Mix)
			{
				if(nSheetGrade <= nOrgItemGrade) 
				{
					PublicPopup.My.transform.FindChild("Item_Popup/Success").gameObject.SetActive(true);
					int nRand = Random.Range(0,2) + 1;
					SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_mixfail");
				}
				else
				{
					PublicPopup.My.transform.FindChild("Item_Popup/Great").gameObject.SetActive(true);
					int nRand = Random.Range(0,2) + 1;
					SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_mixsuccess");
				}
			}
			else // 단조
			{
				//line: Normal/Grand Success
				PublicPopup.My.transform.FindChild("Item_Popup/Success").gameObject.SetActive(true);
				int nRand = Random.Range(0,2) + 1;
				SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_gachasuccess");
			}
		}
		
		// The back button is turned on whichever overlay branch ran.
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(true);
	}
	
	void setItemPopupAni(Item item)
	{
		string strDataindex = item.Dataindex.ToString().Remove(4, 4);
	}
	
	/// <summary>
	/// Legend result coroutine with the same popup layout as UIActivateForNormal. It also shows the
	/// inner ResourceTap and finishes by showing Blacksmith_C.
	/// </summary>
	IEnumerator UIActivateForLegend()
	{
		yield return new WaitForSeconds(2.0f);
		
		SoundManager.my.effectSoundPlay("hammer4");
		yield return new WaitForSeconds(2.7f);
		SoundManager.my.effectSoundPlay("hammer1");
		yield return new WaitForSeconds(1.3f);
		SoundManager.my.effectSoundPlay("gacha_completion");
		
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResourceTap/ResourceTap").gameObject.SetActive(true);
		
		animation.Play("Legend Default");
		armoryUI.gameObject.SetActive(true);
		if(strStartedLegendArmory.Equals("LegendWeaponA"))
		{
			Item item = listCreatedItem[listCreatedItem.Count - 1];
			PublicPopup.itemPublicPopupOpen(item);
			setResultButtonFromItemPopup();
			setItemPopoupSuccessEffect(item);
		}
		else if(strStartedLegendArmory.Equals("LegendArmorB"))
		{
			PublicPopup.itemPublicPopupOpen(listCreatedItem[listCreatedItem.Count - 1]);
			setResultButtonFromItemPopup();
			setItemPopoupSuccessEffect(listCreatedItem[listCreatedItem.Count - 1]);
		}
		else if(strStartedLegendArmory.Equals("LegendWeaponC"))
		{
			
			Transform popup = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup");
			popup.gameObject.SetActive(true);
			for(int i=0; i<5; i++)
			{
				Transform icon = popup.FindChild("PopUpUI/Item5/Icon0"+(i+1));
				Item item = listCreatedItem[i];
				string strAtlasName = GetAltarName(item.Dataindex.ToString());
				
				icon.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas(strAtlasName);
		 		icon.GetComponent<UISprite>().spriteName = AutoXmlParser.Instance.getAttributeFind( GetSheetName(item.Dataindex.ToString()), "iitemdataindex", item.Dataindex.ToString(), "iiconindex");
				icon.FindChild("IconInfo").GetComponent<IconInfo>().TargetItem = item;
				
				int nGrade = GetItemGrade(listCreatedItem[i]);

				for(int j=0; j<5; j++)
					icon.FindChild("Class"+(j+1)).gameObject.SetActive(false);
				icon.FindChild("Class"+nGrade).gameObject.SetActive(true);
				icon.FindChild("GradeTab/Label").GetComponent<UILabel>().text = ""+nGrade;
			}
			
			int nRand = Random.Range(0, 3) + 1;
			SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_gachasuccess");
		}
		else if(strStartedLegendArmory.Equals("LegendArmorD"))
		{	
			Transform popup = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup");
			popup.gameObject.SetActive(true);
			for(int i=0; i<5; i++)
			{
				Transform icon = popup.FindChild("PopUpUI/Item5/Icon0"+(i+1));
				Item item = listCreatedItem[i];
				string strAtlasName = GetAltarName(item.Dataindex.ToString());
				
				icon.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas(strAtlasName);
		 		icon.GetComponent<UISprite>().spriteName = AutoXmlParser.Instance.getAttributeFind( GetSheetName(item.Dataindex.ToString()), "iitemdataindex", item.Dataindex.ToString(), "iiconindex");
				icon.FindChild("IconInfo").GetComponent<IconInfo>().TargetItem = item;
				
				int nGrade = GetItemGrade(listCreatedItem[i]);

				for(int j=0; j<5; j++)
					icon.FindChild("Class"+(j+1)).gameObject.SetActive(false);
				icon.FindChild("Class"+nGrade).gameObject.SetActive(true);
				icon.FindChild("GradeTab/Label").GetComponent<UILabel>().text = ""+nGrade;
			}
			
			int nRand = Random.Range(0, 3) + 1;
			SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_gachasuccess");
		}
		
		armoryUI.transform.FindChild("Blacksmith_C").gameObject.SetActive(true);		
	}
	
	/// <summary>
	/// After the same six-second hammer sequence, resets the mix and evolution popup, opens the
	/// item popup for the mixed item, and sets its overlay through setItemPopoupSuccessEffect.
	/// </summary>
	IEnumerator UIActivateForMix(Item item)
	{
		yield return new WaitForSeconds(2.0f);
		
		SoundManager.my.effectSoundPlay("hammer4");
		yield return new WaitForSeconds(2.7f);
		SoundManager.my.effectSoundPlay("hammer1");
		yield return new WaitForSeconds(1.3f);
		SoundManager.my.effectSoundPlay("gacha_completion");
		
		armoryUI.gameObject.SetActive(true);
		armoryUI.GetComponent<ArmoryUI>().resetMixEvoPopup();
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(true);
		
		PublicPopup.itemPublicPopupOpen(item);
		setItemPopoupSuccessEffect(item);
		
		animation.Play("Compose Default");
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResourceTap").gameObject.SetActive(true);
		
		SelsaTra.ResetPublicResource();
	}
	
	/// <summary>
	/// Evolution result coroutine. lastRecvedPacket is read only after the 6 s wait, not when the
	/// coroutine starts.
	/// </summary>
	IEnumerator UIActivateForEvo(Item item)
	{
		yield return new WaitForSeconds(2.0f);
		
		SoundManager.my.effectSoundPlay("hammer4");
		yield return new WaitForSeconds(2.7f);
		SoundManager.my.effectSoundPlay("hammer1");
		yield return new WaitForSeconds(1.3f);
		SoundManager.my.effectSoundPlay("gacha_completion");
		
		armoryUI.gameObject.SetActive(true);
		armoryUI.GetComponent<ArmoryUI>().resetMixEvoPopup();
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(true);
		
		PublicPopup.itemPublicPopupOpen(item);
		
		// strengthenHistory must be stored in the packet as an int[], or the cast throws. Its last
		// element is taken as this attempt's outcome, and an empty array throws
		// IndexOutOfRangeException.
		int[] nHistorys = (int[])lastRecvedPacket["strengthenHistory"];
		setItemEvoPopupSuccessEvent(nHistorys[nHistorys.Length-1], lastRecvedPacket["rateOfIncrease"].ToString());
		
		animation.Play("Compose Default");
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResourceTap").gameObject.SetActive(true);
		
		SelsaTra.ResetPublicResource();
		
		// The +N% label set by setItemEvoPopupSuccessEvent stays visible for three seconds, then
		// is moved back to the origin and hidden.
		yield return new WaitForSeconds(3.0f);
		
		Transform labelEffect = PublicPopup.My.transform.FindChild("Item_Popup/LabelEffect");
		labelEffect.localPosition = Vector3.zero;
		labelEffect.gameObject.SetActive(false);
		
	}
	
	/// <summary>
	/// nIsSuccess 0 shows the Success overlay with a mixfail sound, and 1 shows Great with a
	/// mixsuccess sound. Any other value leaves all three overlays hidden, but the rate label still
	/// appears.
	/// </summary>
	void setItemEvoPopupSuccessEvent(int nIsSuccess, string strRateOfIncrease)
	{
		PublicPopup.My.transform.FindChild("Item_Popup/Fail").gameObject.SetActive(false);
		PublicPopup.My.transform.FindChild("Item_Popup/Success").gameObject.SetActive(false);
		PublicPopup.My.transform.FindChild("Item_Popup/Great").gameObject.SetActive(false);
		
		if(nIsSuccess == 0) // Fail
		{
			PublicPopup.My.transform.FindChild("Item_Popup/Success").gameObject.SetActive(true);
			int nRand = Random.Range(0,2) + 1;
			SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_mixfail");
		}
		else if(nIsSuccess == 1) // Success
		{
			PublicPopup.My.transform.FindChild("Item_Popup/Great").gameObject.SetActive(true);
			int nRand = Random.Range(0,2) + 1;
			SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_mixsuccess");
		}
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(true);
		
		Transform labelEffect = PublicPopup.My.transform.FindChild("Item_Popup/LabelEffect");
		
		// The rate is a fraction: 0.15 times 100 gives 15, and the label reads +15%. The int cast
		// truncates, so 0.157 also shows +15%.
		float flRate = float.Parse(strRateOfIncrease) * 100;
		int rate = (int)flRate;
		labelEffect.GetComponent<UILabel>().text = "+"+rate+"%";
		labelEffect.localPosition = Vector3.zero;
		labelEffect.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Uses ArmoryUI.activeBlackSmith to choose which smith's button group is visible and to play
	/// that smith's idle animation. A value matching none of the three changes nothing.
	/// </summary>
	void ActivateFromActiveBlackSmith()
	{
		if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_A_Normal)
		{
			armoryUI.setBlackSmithButton(true, false, false);
			transform.animation.Play("Normal Default");
		}
		else if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_B_Mix)
		{
			armoryUI.setBlackSmithButton(false, true, false);
			transform.animation.Play("Compose Default");
		}
		else if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_C_Legend)
		{
			armoryUI.setBlackSmithButton(false, false, true);
			transform.animation.Play("Legend Default");
		}
	}
	
	/// <summary>
	/// Runs one second after a smith is touched. It keeps touch off, shows that smith's talk box
	/// and plays its voice, then applies its buttons and idle animation.
	/// </summary>
	IEnumerator UIActivateForStart()
	{
		yield return new WaitForSeconds(1f);
		
		// setActiveForgeTouch also turns BackButton on, so after this call the back button is
		// visible.
		setActiveForgeTouch(false);
		
		armoryUI.transform.FindChild("TalkBox").gameObject.SetActive(true);
		armoryUI.setTalkBoxForActiveSmith();		
		armoryUI.PlayNPCTalkSound();
		
		ActivateFromActiveBlackSmith();
	}
	
	/// <summary>
	/// Turns the box colliders on all three smith characters on or off. BackButton is switched on
	/// whatever the argument is.
	/// </summary>
	public void setActiveForgeTouch(bool bIsActive)
	{
		transform.FindChild("Char/Forge01").GetComponent<BoxCollider>().enabled = bIsActive;
		transform.FindChild("Char/Forge02").GetComponent<BoxCollider>().enabled = bIsActive;
		transform.FindChild("Char/Forge03").GetComponent<BoxCollider>().enabled = bIsActive;
		
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Touch handler for the first smith. BackButton is hidden again right after
	/// setActiveForgeTouch because that call turns it on. Normal mode is set before
	/// UIActivateForStart reads it.
	/// </summary>
	void OnForge1Touch(GameObject obj)
	{
		setActiveForgeTouch(false);
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(false);
		
		ArmoryUI.activeBlackSmith = ArmoryUI_ActiveBlackSmith.blackSmith_A_Normal;
		
		animation.Stop();
		animation.Play("Normal Start");
		
		StartCoroutine("UIActivateForStart");
	}
	
	void OnForge2Touch(GameObject obj)
	{
		setActiveForgeTouch(false);
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(false);
		
		ArmoryUI.activeBlackSmith = ArmoryUI_ActiveBlackSmith.blackSmith_B_Mix;
		
		animation.Play("Compose Start");
		
		StartCoroutine("UIActivateForStart");
	}
	
	void OnForge3Touch(GameObject obj)
	{
		setActiveForgeTouch(false);
		armoryUI.transform.FindChild("BackButton").gameObject.SetActive(false);
		
		ArmoryUI.activeBlackSmith = ArmoryUI_ActiveBlackSmith.blackSmith_C_Legend;
		
		animation.Play("Legend Start");
		
		StartCoroutine("UIActivateForStart");
	}
	
	/// <summary>
	/// Handles the result popup's Back and Reset buttons by object name. Back closes ResultPopup
	/// and returns the active smith to its idle animation. Reset, once Is5ResetOK passes, finds the
	/// last pressed button and sends the same request again; the mix smith has no repeat branch.
	/// </summary>
	public void ForgeResultTouch(GameObject obj)
	{
		if(obj.name.Equals("Back"))
		{
			armoryUI.transform.FindChild("BackButton").gameObject.SetActive(true);
			GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup").gameObject.SetActive(false);
			if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_A_Normal)
			{
				animation.Play("Normal Default");
			}
			else if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_B_Mix)
			{
				armoryUI.resetMixEvoPopup();
				animation.Play("Compose Default");
			}
			else if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_C_Legend)
			{
				animation.Play("Legend Default");
			}
		}
		else if(obj.name.Equals("Reset"))
		{
			if(Is5ResetOK()==false) return;
			if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_A_Normal)
			{
				Transform goRetryTarget = null;
				if(strStartedNormalArmory.Equals("NormalWeaponA"))
				{
					goRetryTarget = armoryUI.transform.FindChild("Blacksmith_A/ButtonA/NormalWeaponA");
				}
				else if(strStartedNormalArmory.Equals("NormalArmorB"))
				{
					goRetryTarget = armoryUI.transform.FindChild("Blacksmith_A/ButtonB/NormalArmorB");
				}
				else if(strStartedNormalArmory.Equals("NormalWeaponC"))
				{
					goRetryTarget = armoryUI.transform.FindChild("Blacksmith_A/ButtonC/NormalWeaponC");
				}
				else if(strStartedNormalArmory.Equals("NormalArmorD"))
				{
					goRetryTarget = armoryUI.transform.FindChild("Blacksmith_A/ButtonD/NormalArmorD");
				}
				
				if(goRetryTarget != null)
				{
					GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup").gameObject.SetActive(false);
					startNormalAnimation(goRetryTarget.gameObject);
				}
			}
			else if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_B_Mix)
			{
			}
			else if(ArmoryUI.activeBlackSmith == ArmoryUI_ActiveBlackSmith.blackSmith_C_Legend)
			{
				Transform goRetryTarget = null;
				if(strStartedLegendArmory.Equals("LegendWeaponA"))
				{
					goRetryTarget = armoryUI.transform.FindChild("Blacksmith_C/ButtonA/LegendWeaponA");
				}
				else if(strStartedLegendArmory.Equals("LegendArmorB"))
				{
					goRetryTarget = armoryUI.transform.FindChild("Blacksmith_C/ButtonB/LegendArmorB");
				}
				else if(strStartedLegendArmory.Equals("LegendWeaponC"))
				{
					goRetryTarget = armoryUI.transform.FindChild("Blacksmith_C/ButtonC/LegendWeaponC");
				}
				else if(strStartedLegendArmory.Equals("LegendArmorD"))
				{
					goRetryTarget = armoryUI.transform.FindChild("Blacksmith_C/ButtonD/LegendArmorD");
				}
				
				if(goRetryTarget != null)
				{
					GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/ResultPopup").gameObject.SetActive(false);
					startLegendAnimation(goRetryTarget.gameObject);
				}
			}
		}
	}
	
	/// <summary>
	/// Gate for Reset. At least five empty slots are required whichever button is repeated. The
	/// gold check runs only when strStartedNormalArmory matches one of the four C or D names
	/// listed.
	/// </summary>
	bool Is5ResetOK()
	{
		int nCanUseCnt = getItemEmptySlotCount();
		if(nCanUseCnt < 5) {
						
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("슬롯이 부족합니다."));
			return false; //NO OK
		}
		
		switch(strStartedNormalArmory) {
			
			case "NormalWeaponC":
				// The price compared with current gold is parsed from the gold label text on that
				// button, so the label must hold a plain integer.
				if(UserData.userInfo.resourcesGet(ResourcesName.gold) < int.Parse(armoryUI.transform.FindChild("Blacksmith_A/ButtonC/Gold/GLabel").GetComponent<UILabel>().text))
				{				
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("금액이 부족합니다."));
					return false; //NO OK
				}
			break;
			
			case "NormalArmorD":
				if(UserData.userInfo.resourcesGet(ResourcesName.gold) < int.Parse(armoryUI.transform.FindChild("Blacksmith_A/ButtonD/Gold/GLabel").GetComponent<UILabel>().text))
				{				
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("금액이 부족합니다."));
					return false; //NO OK
				}
				break;
			
			case "LegendWeaponC":
				if(UserData.userInfo.resourcesGet(ResourcesName.gold) < int.Parse(armoryUI.transform.FindChild("Blacksmith_C/ButtonC/Gold/GLabel").GetComponent<UILabel>().text))
				{				
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("금액이 부족합니다."));
					return false; //NO OK
				}
				break;
			
			case "LegendArmorD":
				if(UserData.userInfo.resourcesGet(ResourcesName.gold) < int.Parse(armoryUI.transform.FindChild("Blacksmith_C/ButtonD/Gold/GLabel").GetComponent<UILabel>().text))
				{				
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("금액이 부족합니다."));
					return false; //NO OK
				}
				break;
		}
		
		return true; //OK
	}
	
	/// <summary>
	/// After two seconds, turns smith touch back on, which also shows BackButton.
	/// </summary>
	IEnumerator ForgeDeActivate()
	{
		yield return new WaitForSeconds(2.0f);
		setActiveForgeTouch(true);
	}
	
	/// <summary>
	/// Waits 0.1 s, then hides the three default cameras and turns on smith touch.
	/// </summary>
	IEnumerator ForgeActivate()
	{
		yield return new WaitForSeconds(0.1f);
		transform.FindChild("Camera/Camera_01_Default").gameObject.SetActive(false );
		transform.FindChild("Camera/Camera_02_Default").gameObject.SetActive(false);
		transform.FindChild("Camera/Camera_03_Default").gameObject.SetActive(false);
		
		setActiveForgeTouch(true);
	}

	/// <summary>
	/// Restarts ForgeActivate by name, so the smiths become touchable again with the default
	/// cameras hidden.
	/// </summary>
	public void setMoveToMain()
	{
		StartCoroutine("ForgeActivate");
	}

	/// <summary>
	/// An IEnumerator, so callers must run it through StartCoroutine. After setRelease it checks
	/// every 0.1 s until Scroll ItemParent has at most one child, then rebuilds the scroll items;
	/// while more than one child remains it keeps waiting.
	/// </summary>
	public IEnumerator ArmoryMixPopupReset()
	{
		B_Popup popup = armoryUI.transform.FindChild("Blacksmith_B/B_Popup").GetComponent<B_Popup>();
		popup.setRelease();
		
		Transform itemParent = popup.transform.FindChild("Scroll View/Scroll ItemParent");
		while(itemParent.childCount > 1)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		popup.scrollItemSet();
	}
}
