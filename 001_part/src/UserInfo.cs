/*
 * Holds one player's saved state: resources, characters, item and monster inventories, mines and
 * kingdom or stage progress. It also carries the operations that change that state. Instances come
 * only from Create, which allocates the arrays and lists that the other methods index into. Equip
 * and unequip go through the synchronous CLogicClients.simulate call, update local objects, then
 * call UserData.my.save. Creation and deletion go through LWClientApi.api callbacks, and there the
 * inventory lists act as slot tables in which null marks a free slot. Those callbacks also keep
 * UserData.UserSaveData's key-to-slot dictionaries in step and call UserData.LoginDataSave.
 */
using UnityEngine;
using cInterval;
using System;
using JsonFx.Json;
using System.Collections.Generic;
#region NEW USER DATA
[System.Serializable]
public class UserInfo
{
	public long expires_inTime;
	public string player_name;
	float bgmVolume;
	float effectVolume;

	public int leadCharIndex;

	/// <summary>
	/// Indexed by casting a ResourcesName value to int in resourcesGet, resourcesSet and
	/// resourcesConsume. Create sizes it to 10, so an enum value of 10 or more throws
	/// IndexOutOfRangeException.
	/// </summary>
	int[] resources;
	
	public int castleGateHp; //성문 현재 체력
	public bool isDef; //방어덱 저장여부
	public long defTime; //마지막으로 방어함 진행시간
	public string myTerritoryIndex;
	/// <summary>
	/// Position i in this list is stored as UseCharIndex i + 1 on items and monsters, because a
	/// UseCharIndex of 0 means not equipped.
	/// </summary>
	public List<Char> charList;
	/// <summary>
	/// A slot table: null entries are free slots and the position is the identity.
	/// Char.FollwerIndex and invenMonIndexDic refer to monsters by that position.
	/// </summary>
	public List<Monster> hasMonster;
	/// <summary>
	/// A slot table like hasMonster. Char.ItemEquip and invenItemIndexDic hold positions in this
	/// list, so entries must not be shifted, only replaced or set to null.
	/// </summary>
	public List<Item> hasItem;
	public string[] defensePosition; //방어덱 관련  Key 기채 배치
	
	public int plunderCount; //남은 약탈갯수
	public long territoryUpgradeTime; //타운업글 이어하기시 남은시간
	public int fameRatings; //명성치
	public int mineLevel;
	public int fieldLevel;
	public int castleGateLevel;
	public int rampartLevel;
	public int accumulatedAmount; //누적금액
	/// <summary>
	/// Parallel to battlePositionLevel; Create gives both arrays 9 entries.
	/// </summary>
	public int[] battlePosition; //배틀포지션
	public int[] battlePositionLevel; //배틀포지션에 대한 레벨

	public List<Mine> mineList;
	public Dictionary<int, int> stageInfo;
	public Dictionary<string, ClearType> clearKingdomDic;
	public Dictionary<string, ClearType> clearStageDic;

	public List<KingDom> kingdomData;
	public List<string> tutorialListInfo;
	public List<string> medalListInfo; //id     
	public List<string> achievementRewardsHistory;  //id like 10001
	public List<string> limitedItemHistory; //id like 10001
	public List<string> presentGachaHistory; //id like 10001
	public bool isReview;

	#region NEW GET & SET
	public float BgmVolume { 
		get { return bgmVolume; }
		set { bgmVolume = value;  }
	}
	public float EffectVolume {
		get { return effectVolume; }
		set { effectVolume = value;  }
	}
	/// <summary>
	/// Stored in UserData.UserSaveData rather than in this object, so reading or writing it always
	/// reflects that save data.
	/// </summary>
	public float GameSpeed {
		get { return UserData.UserSaveData.GameSpeed; }
		set { UserData.UserSaveData.GameSpeed = value;  }
	}
	#endregion

	/// <summary>
	/// Private, so code outside the class must use Create, which allocates the collections the
	/// other methods dereference.
	/// </summary>
	UserInfo ()
	{
	}
	/// <summary>
	/// Inventory lists start with zero slots, so itemGen, monGen and missionRewardAdd report
	/// "inventory Max" until slots are added, for example by buyItemInv or buymonInv.
	/// </summary>
	public static UserInfo Create ()
	{
		UserInfo userInfo = new UserInfo ();
		userInfo.resources = new int[10]; 
		userInfo.defensePosition = new string[96]; 
		userInfo.battlePosition = new int[9]; 
		userInfo.battlePositionLevel = new int[9];
		userInfo.charList = new List<Char> ();
		userInfo.hasMonster = new List<Monster> ();
		userInfo.hasItem = new List<Item> ();
		userInfo.clearStageDic = new Dictionary<string, ClearType> ();
		userInfo.clearKingdomDic = new Dictionary<string, ClearType> ();
		userInfo.kingdomData = new List<KingDom> ();
		userInfo.mineList = new List<Mine>();
		userInfo.tutorialListInfo = new List<string>();
		userInfo.medalListInfo = new List<string>();
		userInfo.achievementRewardsHistory = new List<string>();
		userInfo.limitedItemHistory = new List<string>();
		userInfo.presentGachaHistory = new List<string>();

		return userInfo;
	}

	/// <summary>
	/// 리그를 돌려줍니다
	/// </summary>
	/// <returns>The league.</returns>
	public int getMyLeague ()
	{
		// Walks leagues 1 to 5 and reads each league's minimum fame from the "plunder" sheet. It
		// keeps the last league whose minimum is not above fameRatings and stops at the first one
		// that is. Example: with minimums 0, 100 and 300 and fame 150, it returns 2. The result is
		// 1 even when fame is below league 1's minimum.
		int league = 1;
		for (int i = 1; i<6; i++) {
			if (this.fameRatings < int.Parse (AutoXmlParser.Instance.getAttributeFind ("plunder", "ileague", i.ToString (), "ifamemin"))) {
				break;
			}
			league = i;
		}
		return league;
	}

	public bool isStageClear (string stageIndex)
	{  
		// Searches each dominion's stage list first, then its mission list, and returns false when
		// the index is not found. break only leaves the dominion loop, so later kingdoms are still
		// scanned and a match there replaces the result.
		bool isClear = false; 
		for (int i = 0; i<kingdomData.Count; i++) {
			for (int l = 0; l<kingdomData[i].DominionList.Count; l++) {  
				Stage stage = kingdomData [i].DominionList [l].KingdomStageList.Find (x => x.StageIndex == stageIndex); 
				if (stage != null) { isClear = stage.StageClearCount > 0; break; } 
				else {
					Mission mission = kingdomData [i].DominionList [l].MissionStageList.Find (x => x.StageIndex == stageIndex); 
					if (mission != null) {isClear = mission.StageClearCount > 0; break;} 
				}
			}
		} 
		return isClear;
	}

	public Item getChaeEquipItem (int charIndex, int equipIndex)
	{
		// ItemEquip holds a position in hasItem, so this is a two-step lookup. It returns null if
		// that slot has since been emptied.
		return hasItem [charList [charIndex].ItemEquip [equipIndex]];
	}

	public int getChaeEquipDataIndex (int charIndex, int equipIndex)
	{
		return hasItem [charList [charIndex].ItemEquip [equipIndex]].Dataindex;
	}

	public Monster getCharFollower (int charIndex, int followerIndex)
	{
		return hasMonster [charList [charIndex].FollwerIndex [followerIndex]];
	}

	public int getCharFollowerDataIndex (int charIndex, int followerIndex)
	{
		// -1 in FollwerIndex marks an empty follower slot. It is passed back as -1 so callers can
		// tell it from a real data index.
		if (charList [charIndex].FollwerIndex [followerIndex] == -1)
			return -1;
		return hasMonster [charList [charIndex].FollwerIndex [followerIndex]].Dataindex;
	}

	public float getCharFollowerEvo (int charIndex, int followerIndex)
	{
		// An empty follower slot reports evolution 0 instead of indexing hasMonster with -1.
		if (charList [charIndex].FollwerIndex [followerIndex] == -1)
			return 0;
		return hasMonster [charList [charIndex].FollwerIndex [followerIndex]].Evolution;
	}

	/// <summary>
	/// Rewrites the ItemEquip entries of whichever characters equip the items at oldIndex and
	/// newIndex, so that the entries follow the items to their swapped positions. oldChar and
	/// newChar hold equip-slot positions, not character positions. Every lookup reads
	/// hasItem[oldIndex] and hasItem[newIndex], so call this before the items themselves are
	/// swapped. Example: slot 3 equipped by character 0 in equip slot 1 and slot 7 unequipped;
	/// oldChar becomes 1, newChar stays -1, and ItemEquip[1] becomes 7.
	/// </summary>
	public void itemEquipIndexChange (int oldIndex, int newIndex)
	{
		//charList 갱신
		int oldChar = -1;
		int newChar = -1;
		if (hasItem [oldIndex] != null) {
			if (hasItem [oldIndex].UseCharIndex > 0) {
				Char character = charList [hasItem [oldIndex].UseCharIndex - 1];
				for (int i = 0; i < character.ItemEquip.Length; i++) {
					if (character.ItemEquip [i] == oldIndex) {
						oldChar = i;
						break;
					}
				}
			}
		}
		if (hasItem [newIndex] != null) {
			if (hasItem [newIndex].UseCharIndex > 0) {
				Char character = charList [hasItem [newIndex].UseCharIndex - 1];
				for (int i = 0; i <character.ItemEquip.Length; i++) {
					if (character.ItemEquip [i] == newIndex) {
						newChar = i;
						break;
					}
				}
			}
		}
		// Both searches finish before any write. If both items belong to one character, writing
		// first would make the second search find the value just written.
		if (oldChar >= 0) {
			charList [hasItem [oldIndex].UseCharIndex - 1].ItemEquip [oldChar] = newIndex;
		}
		if (newChar >= 0) {
			charList [hasItem [newIndex].UseCharIndex - 1].ItemEquip [newChar] = oldIndex;
		} 

	}

	/// <summary>
	/// Same swap bookkeeping as itemEquipIndexChange, applied to FollwerIndex and hasMonster; call
	/// it before the monsters are swapped.
	/// </summary>
	public void followerIndexChange (int oldIndex, int newIndex)
	{
		int oldChar = -1;
		int newChar = -1;
		if (hasMonster [oldIndex] != null && hasMonster [oldIndex].UseCharIndex > 0) {
			Char character = charList [hasMonster [oldIndex].UseCharIndex - 1];
			for (int i = 0; i < character.FollwerIndex.Length; i++) {
				if (character.FollwerIndex [i] == oldIndex) {
					oldChar = i;
					break;
				}
			}
		}
		if (hasMonster [newIndex] != null && hasMonster [newIndex].UseCharIndex > 0) {
			Char character = charList [hasMonster [newIndex].UseCharIndex - 1];
			for (int i = 0; i < character.FollwerIndex.Length; i++) {
				if (character.FollwerIndex [i] == newIndex) {
					newChar = i;
					break;
				}
			}
		}
		if (oldChar >= 0) {
			charList [hasMonster [oldIndex].UseCharIndex - 1].FollwerIndex [oldChar] = newIndex;
		}
		if (newChar >= 0) {
			charList [hasMonster [newIndex].UseCharIndex - 1].FollwerIndex [newChar] = oldIndex;
		}
	}

	/// <summary>
	/// 기채 장비목록을 변경해줍니다.
	/// 활성화되있던  장비가 있다면 비활성화후 선택하엿던 장비를 활성화 해줍니다
	/// </summary>
	/// <param name="charIndex">기채 번호</param>
	/// <param name="equipIndex">장비창 번호</param>
	/// <param name="itemIndex">장비 인벤토리 번호</param>
	public void itemEquip (int charIndex, int equipIndex, int itemIndex)
	{
		// Whatever already occupies this equip slot is marked unequipped first, so two items never
		// both claim the slot.
		if (charList [charIndex].ItemEquip [equipIndex] != -1)
			hasItem [charList [charIndex].ItemEquip [equipIndex]].UseCharIndex = 0;
		string value = CLogicClients.Instance.simulate ("user/item/equip/" + hasItem [itemIndex].I_key, REST.HTTPMethod.PATCH, new Dictionary<string, string> () {
			{ "h_idx", charIndex.ToString()},
			{ "eq_idx", equipIndex.ToString()}
		});

		// Stores charIndex + 1 because UseCharIndex 0 means unequipped. The inventory key is
		// recorded in ItemEquip_Key before save persists the change.
		hasItem [itemIndex].UseCharIndex = charIndex + 1;
		charList [charIndex].ItemEquip_Key [equipIndex] = UserData.userInfo.hasItem [itemIndex].I_key;
		UserData.my.save ();
		SoundManager.my.effectSoundPlay ("item_equip"); 
	}

	/// <summary>
	/// 장비 장착을 해제합니다
	/// </summary>
	/// <param name="charIndex">기채번호</param>
	/// <param name="equipIndex">장비창 번호</param>
	/// <param name="itemIndex">장비 인벤토리 번호</param>
	public void itemEquipOff (int charIndex, int equipIndex, int itemIndex)
	{
		string value = CLogicClients.Instance.simulate ("user/item/equipOff/" + hasItem [itemIndex].I_key, REST.HTTPMethod.PATCH, new Dictionary<string, string> () {
			{ "h_idx", charIndex.ToString()},
			{ "eq_idx", equipIndex.ToString()}
		});
			// These writes go to UserData.userInfo, not to this, so the method assumes it is
			// invoked on that shared instance.
			UserData.userInfo.hasItem [itemIndex].UseCharIndex = 0;
			UserData.userInfo.charList [charIndex].ItemEquip_Key [equipIndex] = string.Empty;
			UserData.my.save ();
			SoundManager.my.effectSoundPlay ("item_equip");
	}

	/// <summary>
	/// del is optional here and runs after the save and the sound.
	/// </summary>
	public void monEquipOff (int charIndex, int equipIndex, int monIndex, CustomDelegate del = null)
	{
		string value = CLogicClients.Instance.simulate ("user/follower/equipOff/" + hasMonster [monIndex].M_key, REST.HTTPMethod.PATCH, new Dictionary<string, string> () {
			{ "h_idx", charIndex.ToString()},
			{ "eq_idx", equipIndex.ToString()}
		});
			UserData.userInfo.hasMonster [monIndex].UseCharIndex = 0;
			UserData.userInfo.charList [charIndex].FollwerIndex_Key [equipIndex] = string.Empty;
			UserData.my.save ();
			SoundManager.my.effectSoundPlay ("item_equip");
			if (del != null)
				del ();
	}

	/// <summary>
	/// del is invoked without a null check, unlike in monEquipOff, so callers must pass one.
	/// </summary>
	public void monEquip (int charIndex, int equipIndex, int monIndex, CustomDelegate del)
	{
		string value = CLogicClients.Instance.simulate ("user/follower/equip/" + hasMonster [monIndex].M_key, REST.HTTPMethod.PATCH, new Dictionary<string, string> () {
			{ "h_idx", charIndex.ToString()},
			{ "eq_idx", equipIndex.ToString()}
		});

		UserData.userInfo.hasMonster [monIndex].UseCharIndex = charIndex + 1;
		UserData.userInfo.charList [charIndex].FollwerIndex_Key [equipIndex] = UserData.userInfo.hasMonster [monIndex].M_key;
		UserData.my.save ();
		SoundManager.my.effectSoundPlay ("item_equip");
		del ();  
 	}

	/// <summary>
	/// 몬스터가 현재 채굴기에서 일하는지 Bool값으로 리턴합니다
	/// </summary>
	/// <returns><c>true</c>, if monster miner was ised, <c>false</c> otherwise.</returns>
	/// <param name="mon_Key">Monster key.</param>
	public bool isMonMiner (string mon_Key)
	{ 
		// Linear scan over every mine's follower key array, returning at the first match. Each
		// entry's Equals is called, so entries must be non-null.
		for (int i = 0; i < mineList.Count; i++) {
			for (int j = 0; j < mineList [i].EquipFollowerList.Length; j++) {
				if (mineList [i].EquipFollowerList [j].Equals (mon_Key))
					return true;
			}
		 }
		return false;
	}


	/// <summary>
	/// Only logs the returned list's length and each "index" value; no local state changes. On
	/// error, 400 shows a localized failure popup, 500 shows the server's errMsg, and other codes
	/// are ignored.
	/// </summary>
	public void getSeverDataItem ()
	{
		LWClientApi.api ("user/item/list/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.GET, new Dictionary<string, string> (), (code, jsonString) => {
			Dictionary<string, System.Object>[] daa = JsonParser.jsonArrayReader (jsonString);
			Debug.Log(daa.Length);
			for(int i = 0; i < daa.Length; i ++)
			{
				Debug.Log(daa[i]["index"].ToString());
			}
		}, (code, jsonString) => {
			if (code == 400)
				PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("통신 실패")); 
			else if (code == 500) {
				PublicPopup.okPopupOpen (JsonParser.jsonStringReader (jsonString) ["errMsg"]);
			}
		});
	}
	public void getSeverDataMon()
	{ 
	}


	public void buyItemInv (CustomDelegate del = null)
	{
		// (Count - 50) / 5 counts 5-slot expansions beyond a 50-slot base, and purchase is refused
		// at 90. Example: 495 slots gives 89, so it is allowed and grows to 500; 500 gives 90, so
		// it is refused. That caps the list at 500.
		if ((hasItem.Count - 50) / 5 >= 90) {
			PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString("더이상 확장할수 없습니다"));
			return;
		} 
		// The cost is read from the "default" sheet here and read again at deduction time, so both
		// reads must return the same value.
		if (resourcesGet (ResourcesName.diamond) < int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("default", "iequipmentinvencost", 0))) {
			PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("다이아가 부족합니다"));
			return;
		} 
		// Only a response of "1" counts as success. Then 5 null slots are appended, diamonds are
		// deducted locally and del runs; otherwise nothing changes and del is not called.
		string value = CLogicClients.Instance.simulate ("user/buyInv/item/", REST.HTTPMethod.PATCH, new Dictionary<string, string> ());
		if (value.Equals ("1")) { 
			for (int i = 0; i<5; i++) {
				UserData.userInfo.hasItem.Add (null);
			}
			resourcesSet (ResourcesName.diamond, resourcesGet (ResourcesName.diamond) - int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("default", "iequipmentinvencost", 0)));
			Debug.Log ("buy inv"); 
			if (del != null)
				del ();
 		}
	}

	public void buymonInv (CustomDelegate del = null)
	{ 
		// Follower version: a 100-slot base and at most 180 expansions of 5, giving a cap of 1000
		// slots.
		if ((hasMonster.Count - 100) / 5 >= 180) {
			PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString("더이상 확장할수 없습니다"));
			return;
		} 
		if (resourcesGet (ResourcesName.diamond) < int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("default", "ifollowerinvencost", 0))) {
			PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("다이아가 부족합니다"));
			return;
		} 
		string value = CLogicClients.Instance.simulate ("user/buyInv/follower/", REST.HTTPMethod.PATCH, new Dictionary<string, string> ());
		if (value.Equals ("1")) { 
			for (int i = 0; i<5; i++) {
				UserData.userInfo.hasMonster.Add (null);
			} 
			resourcesSet (ResourcesName.diamond, resourcesGet (ResourcesName.diamond) - int.Parse (AutoXmlParser.Instance.getXmlAttributeIndexItem ("default", "ifollowerinvencost", 0)));
			Debug.Log ("buy inv"); 
			if (del != null)
				del ();
		} 
	}

	/// <summary>
	/// Adds the reward locally with no server call, choosing the branch from the first four
	/// characters of itemIndex. Remove(4) throws for strings shorter than four characters.
	/// Dictionary.Add throws if Itemkey is already mapped.
	/// </summary>
	public void missionRewardAdd (string itemIndex, string Itemkey)
	{
		if (itemIndex.Remove (4) == "9905") { 

			string maxLevel = AutoXmlParser.Instance.getAttributeFind ("follower", "idataindex", itemIndex, "imax");
			int monPos = -1;
			// First-fit search: monPos stops at the first null slot, or equals Count when every
			// slot is filled.
			for (monPos = 0; monPos < hasMonster.Count; monPos++) {
				if (hasMonster [monPos] == null)
					break;
			}
			if (monPos == hasMonster.Count) {
				Debug.Log ("inventory Max");
				return;
			} 
			// The monster's cap comes from the "follower" sheet's "imax" attribute, parsed here.
			hasMonster [monPos] = new Monster (int.Parse(itemIndex), Itemkey);
			hasMonster [monPos].MaxEvolutionCount = int.Parse(maxLevel);
			UserData.UserSaveData.invenMonIndexDic.Add (Itemkey, monPos);
			UserData.LoginDataSave ();
		} else {
			string itemInfo = string.Empty;
			int itemPos = -1;
			#region Switch Val
			// Maps the prefix to the sheet name used by the lookups below; this mapping is
			// repeated in itemGen and getItemAttributeDic.
			switch (itemIndex.Remove (4)) {
				case "9902":
					itemInfo = "arms";
					break;
				case "9903":
					itemInfo = "armor";
					break;
				case "9904":
					itemInfo = "accessary";
					break;
			}
			#endregion
			string itemIdx = itemIndex;
			string clas = AutoXmlParser.Instance.getAttributeFind (itemInfo, "iitemdataindex", itemIndex.ToString (), "iclass");
 
			for (itemPos = 0; itemPos < hasItem.Count; itemPos++) {
				if (UserData.userInfo.hasItem [itemPos] == null)
					break;
			}
			if (itemPos == hasItem.Count) {
				Debug.Log ("inventory Max");
				return;
			}
			hasItem [itemPos] = new Item (int.Parse (itemIndex), Itemkey);
			// Accessories keep the default MaxEvolutionCount of 0. For other categories, spaces
			// are stripped from "imax" before int.Parse.
			if (itemInfo != "accessary")
				hasItem [itemPos].MaxEvolutionCount = int.Parse (AutoXmlParser.Instance.getAttributeFind (itemInfo, "iitemdataindex", itemIndex.ToString (), "imax").Replace (" ", string.Empty));
			UserData.UserSaveData.invenItemIndexDic.Add (Itemkey, itemPos);
			UserData.LoginDataSave ();
		}
 	}

	/// <summary>
	/// The server creates the item first, and the free slot is searched only inside the success
	/// callback. When every slot is taken, del receives -1; otherwise it receives the slot position
	/// used.
	/// </summary>
	public void itemGen (int itemIndex, int equipCharIndex, IndexDelegate del = null)
	{
		string itemInfo = string.Empty;
		int itemPos = -1;
		#region Switch Val
		switch (itemIndex.ToString().Remove(4))
		{
		case "9902":
			itemInfo = "arms";
			break;
		case "9903":
			itemInfo = "armor";
			break;
		case "9904":
			itemInfo = "accessary";
			break;
		}
		#endregion
		string itemIdx = itemIndex.ToString();
		string equipCharIndex_string = equipCharIndex.ToString();
		// "0" stands in for accessories. It is sent as wh_cnt and later tells the callback to skip
		// setting MaxEvolutionCount.
		string maxEvolution = itemInfo == "accessary" ? "0" : AutoXmlParser.Instance.getAttributeFind(itemInfo, "iitemdataindex", itemIndex.ToString(), "imax").Replace(" ", string.Empty);
		string clas = AutoXmlParser.Instance.getAttributeFind(itemInfo, "iitemdataindex", itemIndex.ToString(), "iclass");
		LWClientApi.api("user/item/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, 
			new Dictionary<string, string>()
			{
				{ "index", itemIdx },
				{ "h_index", equipCharIndex_string },
				{ "grade", clas },
				{ "wh_cnt", maxEvolution}
			},
		(code, jsonString) =>
			{
				Dictionary<string, System.Object> dic = JsonParser.jsonReader(jsonString);

				for (itemPos = 0; itemPos < hasItem.Count; itemPos++)
				{
					if (UserData.userInfo.hasItem[itemPos] == null)
					{
						break;
					}
				}
				if (itemPos == hasItem.Count)
				{
					Debug.Log("inventory Max");
					if (del != null)
						del (-1);
					return;
				}

				// The key comes from the response's "i_key" field. equipCharIndex is stored as
				// UseCharIndex exactly as passed in.
				hasItem [itemPos] = new Item (itemIndex, dic["i_key"].ToString(), 0, equipCharIndex);
				if (maxEvolution != "0")
					hasItem [itemPos].MaxEvolutionCount = int.Parse (maxEvolution);
				
				UserData.UserSaveData.invenItemIndexDic.Add(dic["i_key"].ToString(), itemPos);
				UserData.LoginDataSave();
				if (del != null)
					del (itemPos);
			},
			(code, jsonString) =>
			{
				if (code == 400)
					PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("통신 실패"));
				else if (code == 500){
					PublicPopup.okPopupOpen (JsonParser.jsonStringReader(jsonString) ["errMsg"]);
				}
					 
			});
	}
 
	/// <summary>
	/// Same flow as itemGen for followers. The key comes from "f_key", and the cap is always
	/// parsed, so "imax" must be numeric.
	/// </summary>
	public void monGen (int monIndex, int equipCharIndex, IndexDelegate del = null)
	{
		string maxLevel = AutoXmlParser.Instance.getAttributeFind ("follower", "idataindex", monIndex.ToString (), "imax");  
		int monPos = -1;
		LWClientApi.api ("user/follower/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, 
			new Dictionary<string, string> ()
		{
			{ "index", monIndex.ToString () },
			{ "h_index", equipCharIndex.ToString () },
			{ "wh_cnt", maxLevel },
			{ "grade", AutoXmlParser.Instance.getAttributeFind ("follower", "idataindex", monIndex.ToString (), "iclass") }
		},
		(code, jsonString) => {
			Dictionary<string, System.Object> dic = JsonParser.jsonReader (jsonString);
			for (monPos = 0; monPos < hasMonster.Count; monPos++) {
				if (hasMonster [monPos] == null) { 
					break;
				}
			}
			if (monPos == hasMonster.Count) {
				Debug.Log ("inventory Max");   
				if (del != null)
					del (-1);
				return;   
			}
			hasMonster [monPos] = new Monster (monIndex, dic ["f_key"].ToString(), 0, equipCharIndex);
			hasMonster [monPos].MaxEvolutionCount = int.Parse(maxLevel);
			UserData.UserSaveData.invenMonIndexDic.Add (dic ["f_key"].ToString () , monPos);
			UserData.LoginDataSave ();
			if (del != null)
				del (monPos);
		}, (code, jsonString) =>
			{
				if (code == 400)
					PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("통신 실패"));
				else if (code == 500)
				{
					PublicPopup.okPopupOpen (JsonParser.jsonStringReader(jsonString) ["errMsg"]);
				}
			});
	}
	 
	/// <summary>
	/// del is called exactly once: true only when the response body is exactly "1", and false for
	/// any other body or on error. On error, del(false) runs before the popup.
	/// </summary>
	public void itemDelete (int inventoryIndex, boolDelegate del)
	{ 

		LWClientApi.api ("user/item/rm/" + hasItem [inventoryIndex].I_key, REST.HTTPMethod.DELETE, new Dictionary<string, string>() {}, (code, jsonString) => {
			if (jsonString == "1") 
			{
				// The key mapping is removed before the slot is nulled, because the key is read
				// from the item in that slot.
				UserData.UserSaveData.invenItemIndexDic.Remove(hasItem[inventoryIndex].I_key);
				hasItem[inventoryIndex] = null;
				UserData.LoginDataSave();
				del(true);
 			}
			else
			{
				del(false);
 			}
		}, (code, jsonString) => { 
			del(false);
			if (code == 400)
				PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("통신 실패"));
			else if (code == 500)
			{
				PublicPopup.okPopupOpen (JsonParser.jsonStringReader(jsonString) ["errMsg"]);
			}
		});
 	}

	public void monDelete (int inventoryIndex, boolDelegate del)
	{
		LWClientApi.api ("user/follower/rm/" + hasMonster [inventoryIndex].M_key, REST.HTTPMethod.DELETE, new Dictionary<string, string>() {}, (code, jsonString) => {
			if (jsonString == "1") 
			{
				// Same ordering as itemDelete: the key is read from the slot before the slot is
				// cleared.
				UserData.UserSaveData.invenMonIndexDic.Remove(hasMonster[inventoryIndex].M_key);
				hasMonster[inventoryIndex] = null;
				UserData.LoginDataSave();
				del(true);
			}
			else
			{
				del(false);
			}
		}, (code, jsonString) => { 
			del(false);
			if (code == 400)
				PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString ("통신 실패"));
			else if (code == 500)
			{
				PublicPopup.okPopupOpen (JsonParser.jsonStringReader(jsonString) ["errMsg"]);
			}
		});
	}
	/// <summary>
	/// The character's sheet name comes from row charIndex of "abilitybasestate", and values come
	/// from row Level - 1, so level 1 reads row 0. Keys missing from the sheet are skipped, so the
	/// result can be smaller than keys. A repeated key throws on Add.
	/// </summary>
	public Dictionary<string, string> getCharAttributeDic (int charIndex, params string[] keys)
	{
		Dictionary<string, string> returnDic = new Dictionary<string, string> ();
		string chaSheetName = AutoXmlParser.Instance.getXmlAttributeIndexItem ("abilitybasestate", "isheetname", charIndex);
		for (int i = 0; i < keys.Length; i++) {
			if (AutoXmlParser.Instance.xmlSheetContainsAttribute (chaSheetName, keys [i])) {
				returnDic.Add (keys [i], AutoXmlParser.Instance.getXmlAttributeIndexItem (chaSheetName, keys [i], UserData.userInfo.charList[charIndex].Level - 1));
			} 
		} 
		return returnDic;
	}

	/// <summary>
	/// Picks the sheet by the four-character prefix, then finds the row whose iitemdataindex equals
	/// itemIndex. Keys absent from that sheet are left out of the result.
	/// </summary>
	public Dictionary<string, string> getItemAttributeDic (string itemIndex, params string[] keys)
	{
		Dictionary<string, string> returnDic = new Dictionary<string, string> ();
		string itemInfo = string.Empty;
		switch (itemIndex.Remove(4))
		{
			case "9902":
				itemInfo = "arms";
				break;
			case "9903":
				itemInfo = "armor";
				break;
			case "9904":
				itemInfo = "accessary";
				break;
		}
		Debug.Log(itemInfo);
		for (int i = 0; i < keys.Length; i++)
		{ 
			if (AutoXmlParser.Instance.xmlSheetContainsAttribute(itemInfo, keys[i]))
			{
				returnDic.Add(keys[i],AutoXmlParser.Instance.getAttributeFind(itemInfo, "iitemdataindex", itemIndex, keys[i]));
			}
		}
		return returnDic;
	}
	 
	/// <summary>
	/// No range or sign checks here; resourcesConsume can drive a value below zero.
	/// </summary>
	public void resourcesSet (ResourcesName resName, int value)
	{ 
		resources [(int)resName] = value; 
	}

	public int resourcesGet (ResourcesName resName)
	{
		return resources [(int)resName];
	}

	public void resourcesConsume (ResourcesName resName, int consumeValue)
	{
		resources [(int)resName] -= consumeValue;
	}
}
#endregion
#region NEW SUBCLASS
/// <summary>
/// EquipFollowerList holds follower keys, and isMonMiner compares them with Equals.
/// </summary>
public class Mine
{
	int sequence; //광산 번호
	int storageLevel; //창고 레벨
	long gatherTime; // 직원 투입시간
	
	string[] equipFollowerList; // 직원 1~3 
	int[] equipFollowerIndexs; //인벤토리 직원 아이디
	 
	#region SubClass GET & SET
	public int Sequence {
		get { return sequence; }
		set { sequence = value;  }
	}
	
	public int StorageLevel {
		get { return storageLevel; }
		set { storageLevel = value;  }
	}
	
	public long GatherTime {
		get { return gatherTime; }
		set { gatherTime = value;  }
	}
	public string[] EquipFollowerList {
		get { return equipFollowerList; }
		set { equipFollowerList = value;  }
	}
	public int[] EquipFollowerIndexs {
		get { return equipFollowerIndexs; }
		set { equipFollowerIndexs = value;  }
	}
	#endregion
}
/// <summary>
/// The constructor allocates DominionList so isStageClear can iterate a new kingdom without a null
/// check.
/// </summary>
public class KingDom
{
	int kingdomIndex;
	List <Dominion> dominionList;
	
	public KingDom ()
	{
		dominionList = new List<Dominion> ();
	}
	#region SubClass GET & SET
	public int KingdomIndex {
		get { return kingdomIndex; }
		set { kingdomIndex = value;  }
	}
	public List<Dominion> DominionList {
		get { return dominionList; }
		set { dominionList = value;  }
	}
	#endregion
}
public class Dominion
{
	int progressStage;
	int dominionIndex;
	
	List <Stage> kingdomStageList;
	List <Mission> missionStageList;
	
	public Dominion ()
	{
		kingdomStageList = new List<Stage> ();
		missionStageList = new List<Mission> ();
	} 
	#region SubClass GET & SET
	public int ProgressStage {
		get { return progressStage; }
		set { progressStage = value;  }
	}
	public int DominionIndex {
		get { return dominionIndex; }
		set { dominionIndex = value;  }
	}
 
	public List<Stage> KingdomStageList {
		get { return kingdomStageList; }
		set { kingdomStageList = value;  }
	}
	
	public List<Mission> MissionStageList {
		get { return missionStageList; }
		set { missionStageList = value;  }
	}
	#endregion
}

/// <summary>
/// isStageClear treats a stage as cleared only when StageClearCount is above 0.
/// </summary>
public class Stage
{ 
	string stageIndex;
	int stageClearCount;
	int stageClearTime;
	int stageClearStar;
	public Stage ()
	{

	}
	#region SubClass GET & SET
	public string StageIndex {
		get { return stageIndex; }
		set { stageIndex = value;  }
	}
	
	public int StageClearCount {
		get { return stageClearCount; }
		set { stageClearCount = value;  }
	}
	
	public int StageClearTime {
		get { return stageClearTime; }
		set { stageClearTime = value;  }
	}
	
	public int StageClearStar {
		get { return stageClearStar; }
		set { stageClearStar = value;  }
	}
	#endregion
}

/// <summary>
/// Inherits StageIndex and StageClearCount, so isStageClear can test missions the same way it tests
/// stages.
/// </summary>
public class Mission : Stage
{
	int missionClear; 
	public Mission ()
	{ 
	} 
	#region SubClass GET & SET 
	public int MissionClear {
		get { return missionClear; }
		set { missionClear = value;  }
	}
	#endregion
}

/// <summary>
/// UseCharIndex is 1-based, and 0 means unequipped. The constructor without a key leaves I_key
/// null, and I_key has no setter, so the key is fixed at construction.
/// </summary>
[System.Serializable]
public class Item
{
	int dataindex;
	float evolution;
	int useCharIndex;
	int evolutionCount;
	int maxEvolutionCount;
	bool isNewItem;
	string i_key;
	public Item (int dataindex, float evolution = 0, int useCharIndex = 0)
	{
		this.dataindex = dataindex;
		this.evolution = evolution;
		this.useCharIndex = useCharIndex;
	}

	public Item (int dataindex, string i_key, float evolution = 0, int useCharIndex = 0)
	{
		this.dataindex = dataindex;
		this.evolution = evolution;
		this.useCharIndex = useCharIndex;
		this.i_key = i_key;
	}

	#region SubClass GET & SET
	public int Dataindex {
		get { return dataindex; }
		set { dataindex = value;  }
	}
	
	public float Evolution {
		get { return evolution; }
		set { evolution = value;  }
	}
	
	public int UseCharIndex {
		get { return useCharIndex; }
		set { useCharIndex = value;  }
	}
	
	public int EvolutionCount {
		get { return evolutionCount; }
		set { evolutionCount = value;  }
	}
	public bool IsNewItem {
		get { return isNewItem; }
		set { isNewItem = value;  }
	}

	public int MaxEvolutionCount {
		get { return maxEvolutionCount; }
		set { maxEvolutionCount = value;  }
	}
	public string I_key {
		get {
			return i_key;
		}
	}
	#endregion
}

/// <summary>
/// Mirrors Item: UseCharIndex is 1-based with 0 meaning unequipped. M_key is read-only and stays
/// null when the keyless constructor is used.
/// </summary>
[System.Serializable]
public class Monster
{
	int dataindex;
	float evolution; 
	int useCharIndex;
	int evolutionCount;
	bool isNewMonster;
	int  maxEvolutionCount;

	string m_key;
	public Monster (int dataindex, string m_key, float evolution = 0, int useCharIndex = 0)
	{
		this.dataindex = dataindex;
		this.evolution = evolution;
		this.useCharIndex = useCharIndex;
		this.m_key = m_key;
	}

	public Monster (int dataindex, float evolution = 0, int useCharIndex = 0)
	{
		this.dataindex = dataindex;
		this.evolution = evolution;
		this.useCharIndex = useCharIndex;
	}
	#region SubClass GET & SET
	public int UseCharIndex {
		get { return useCharIndex; }
		set { useCharIndex = value;  }
	}
	
	public int Dataindex {
		get { return dataindex; }
		set { dataindex = value;  }
	}
	
	public float Evolution {
		get { return evolution; }
		set { evolution = value;  }
	}
	
	public int EvolutionCount {
		get { return evolutionCount; }
		set { evolutionCount = value;  }
	}
	public bool IsNewMonster {
		get { return isNewMonster; }
		set { isNewMonster = value;  }
	}

	public int MaxEvolutionCount {
		get { return maxEvolutionCount; }
		set { maxEvolutionCount = value;  }
	}

	public string M_key {
		get {
			return m_key;
		}
	}
	#endregion
}
#endregion
