/*
 * Drives the mine-line popup where owned followers are assigned to a line's bottom miner slots.
 * OnEnable builds a grid of owned followers, with popupHasMonster mapping each grid position to a
 * hasMonster index or -1, and setMineInfo fills the bottom slots from the chosen line. Tapping a
 * miner in the grid selects it; a bottom-slot tap then equips it through Gold, or, with nothing
 * selected, releases that slot's miner. Both paths also show or hide the matching character in the
 * mine scene. Disabling runs setRelease, which empties slots and removes cloned rows so the next
 * build starts from the template row.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GoldMinePopup : MonoBehaviour {
	/// <summary>
	/// Grid slot picked for equipping, or null. Only miner slots are stored here, and it is cleared
	/// after a successful equip and on enable.
	/// </summary>
	GameObject curSelectedTarget = null;
	GoldMineUI mineUI;
	Gold goldMine;
	Gold.STMineLine mineLine;
	/// <summary>
	/// Grid position to hasMonster index, -1 for empty or padding; position is row*5 + slot, as
	/// GetItemCost reads it. Filled by scrollItemSet, cleared by setRelease.
	/// </summary>
	public List<int> popupHasMonster;

	/// <summary>
	/// Does nothing while the list is empty, so a second call with no rebuild in between changes
	/// nothing.
	/// </summary>
	public void setRelease () {
		if ( popupHasMonster.Count > 0 ) {
			Transform bottoms = transform.FindChild("PopupBottom");
			// Empties every bottom slot's icon and follower, since setMineInfo only writes
			// equipped slots.
			for ( int i = 0; i < bottoms.childCount; i++ ) {
				UISprite icon = bottoms.GetChild(i).FindChild("None_FllowerA").GetComponent<UISprite>();
				icon.atlas = UIAtlasManager.my.getAtlas("Public");	
				icon.spriteName = "ItemIcon_None";
				bottoms.GetChild(i).GetComponent<GoldMinePopupItemSlot>().MonsterInfo = null;
			}
		
			// The first row is kept as the template for the next scrollItemSet, so its slots are
			// only reset to the empty look.
			Transform itemParent = transform.FindChild("Scroll View/Scroll ItemParent");
			Transform rootItem = itemParent.GetChild(0);
			for(int i=0; i < rootItem.childCount; i ++) {
				Transform rootSlot = rootItem.GetChild(i);
				UISprite icon = rootSlot.FindChild("None_FllowerA").GetComponent<UISprite>();
				icon.atlas = UIAtlasManager.my.getAtlas("Public");	
				icon.spriteName = "ItemIcon_None";
				rootSlot.FindChild("Mining").gameObject.SetActive(false);
				rootSlot.FindChild("Select").gameObject.SetActive(false);
				rootSlot.FindChild("CostFilter").gameObject.SetActive(false);
				UISprite spr = rootSlot.gameObject.GetComponent<UISprite>();
			}
			// Destroy takes effect at the end of the frame, so childCount does not shrink while
			// this loop runs and every cloned row is removed.
			if ( itemParent.childCount > 1 ) {
				for(int i = 1; i < itemParent.childCount; i ++) {
					GameObject.Destroy(itemParent.GetChild(i).gameObject);
				}
			}
			popupHasMonster.Clear();
		}
	}

	void ButtonTouch(GameObject obj)
	{
		// Hiding the popup triggers OnDisable, which runs setRelease.
		if (obj.name == "BackButton" || obj.name == "Filter") {
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Empty slots and non-miners are ignored. A first selection highlights the slot and shows Tap
	/// marks on empty bottom slots; tapping the selected slot again deselects it, and tapping
	/// another miner moves the highlight.
	/// </summary>
	void ItemSlotTouch(GameObject obj) {
		Monster colMonster = obj.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
		if (colMonster == null)
						return;

		if ( IsMiner(colMonster) ) {
			if (curSelectedTarget == null) {
				obj.transform.FindChild("Select").gameObject.SetActive(true);
				curSelectedTarget = obj;
				ResetTapMark(true);
			} else if (curSelectedTarget == obj) {
				curSelectedTarget.transform.FindChild("Select").gameObject.SetActive(false);
				curSelectedTarget = null;
			} else {
				curSelectedTarget.transform.FindChild("Select").gameObject.SetActive(false);
				obj.transform.FindChild("Select").gameObject.SetActive(true);
				curSelectedTarget = obj;
			}
		}
	}
		
	/// <summary>
	/// Occupied bottom slots never show a Tap mark; only empty ones follow isActive.
	/// </summary>
	public void ResetTapMark ( bool isActive ) {
		Transform bottomParent = transform.FindChild("PopupBottom");

		for (int i = 0; i < bottomParent.childCount; i++) {
			Monster monster = null;
			Transform item = bottomParent.GetChild(i);
			monster = item.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
			if ( monster == null ) {
				item.FindChild("Tap").gameObject.SetActive(isActive);
			} else {
				item.FindChild("Tap").gameObject.SetActive(false);
			}
		}
	
	}

	/// <summary>
	/// Returns null when no bottom slot holds a follower with this key.
	/// </summary>
	public Transform getBottomItemSlot (string strM_key) {
		Transform bottomParent = transform.FindChild("PopupBottom");

		for (int i = 0; i < bottomParent.childCount; i++) {
			Monster monster = null;
			Transform item = bottomParent.GetChild(i);
			monster = item.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
			if ( monster != null ) {
				if ( monster.M_key == strM_key ) {
					return item;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Searches every row, locked ones included, and returns null if no grid slot holds the key.
	/// </summary>
	public Transform getItemSlot (string strM_key) {
		Transform itemParent = transform.FindChild("Scroll View/Scroll ItemParent");

		for (int i = 0; i < itemParent.childCount; i++) {
			Transform itemRow = itemParent.GetChild(i);
			
			for ( int j = 0; j < itemRow.childCount; j++ ) {
				Monster monster = null;
				Transform itemSlot = itemRow.GetChild(j);
				monster = itemSlot.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
				if ( monster != null ) {
					if ( monster.M_key == strM_key ) {
						return itemSlot;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// With no grid selection, tapping an occupied bottom slot releases its miner; with a
	/// selection, the tap equips the selected miner into this slot, replacing any occupant.
	/// </summary>
	void BottomItemSlotTouch(GameObject obj) {
		if (curSelectedTarget == null) {
			Monster releaseMonster = obj.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
			if (releaseMonster != null) {
				string releaseM_key = releaseMonster.M_key;
				goldMine.ReleaseEquipedMiner(releaseMonster);

				Transform ItemParent = transform.FindChild("Scroll View/Scroll ItemParent");
				Transform releaseTarget = getItemSlot(releaseM_key);
				releaseTarget.FindChild("Mining").gameObject.SetActive(false);
				obj.GetComponent<GoldMinePopupItemSlot>().MonsterInfo = null;
				UISprite sprite = obj.transform.FindChild("None_FllowerA").GetComponent<UISprite>();
				sprite.atlas = UIAtlasManager.my.getAtlas("Public");
				sprite.spriteName = "ItemIcon_None";

				string strslotName = "BottomItemSlot";
				// The slot number comes from the object name: BottomItemSlot3 minus its
				// 14-character prefix gives 3, so index is 2, zero-based.
				int index = int.Parse(obj.name.Remove(0, strslotName.Length)) - 1;
				string imageIdx = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", releaseMonster.Dataindex.ToString(), "iimageindex");
				// Mine scene objects are one-based: line nLine 0 maps to Production Mine_AA_1, and
				// slot index 2 to Character/3.
				Transform targetParent = goldMine.transform.FindChild("Production Mine_AA_" + (mineLine.nLine + 1));
				goldMine.DeleteMiner(targetParent, index + 1);
				targetParent.FindChild ("Character/" + (index + 1)).gameObject.SetActive(false);
			}
		} else {
			Monster equipMonster = curSelectedTarget.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
			GoldMinePopupItemSlot slot = obj.GetComponent<GoldMinePopupItemSlot>();
			Monster existMonster = slot.MonsterInfo;
			string strslotName = "BottomItemSlot";
			int index = int.Parse(obj.name.Remove(0, strslotName.Length)) - 1;

			// When EquipMiner refuses, the popup is left unchanged and the selection stays set.
			if (goldMine.EquipMiner(mineLine.nLine, index, equipMonster)) {
				// The displaced follower's grid slot loses its Mining mark.
				if (existMonster != null) {
					Transform releaseTarget = getItemSlot(existMonster.M_key);
					releaseTarget.FindChild("Mining").gameObject.SetActive(false);
				}
				slot.MonsterInfo = equipMonster;
				UISprite uiSprOld = curSelectedTarget.transform.FindChild("None_FllowerA").GetComponent<UISprite>();
				UISprite uiSprNew = obj.transform.FindChild("None_FllowerA").GetComponent<UISprite>();
				// The bottom icon copies the grid slot's atlas and sprite instead of looking the
				// follower up again.
				uiSprNew.atlas = uiSprOld.atlas;
				uiSprNew.spriteName = uiSprOld.spriteName;
				Transform targetParent = goldMine.transform.FindChild("Production Mine_AA_" + (mineLine.nLine + 1));
				string imageIdx = AutoXmlParser.Instance.getAttributeFind ("follower", "idataindex", equipMonster.Dataindex.ToString (), "iimageindex");
				targetParent.FindChild ("Character/" + (index + 1)).gameObject.SetActive(true);
				goldMine.CreateMiner(targetParent, index + 1, imageIdx);
				curSelectedTarget.transform.FindChild("Mining").gameObject.SetActive(true);
				curSelectedTarget.transform.FindChild("Select").gameObject.SetActive(false);
				curSelectedTarget = null;
			} 
		}
		// Tap marks are hidden after every bottom tap, whichever branch ran.
		ResetTapMark(false);
	}
	// Use this for initialization
	public  void OnEnable () {	
		// Created only when null, so an existing list is kept.
		if ( popupHasMonster == null ) {
			popupHasMonster = new List<int>();
		}
		// The Gold reference looked up here is what equip, release and the gauge go through.
		goldMine = GameObject.Find("GoldMine").GetComponent<Gold>();
		mineUI = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/GoldMineUI").GetComponent<GoldMineUI>();
		scrollItemSet();
		// Any selection from before the popup was hidden is dropped.
		curSelectedTarget = null;
	}

	public void OnDisable(){
		setRelease ();
	}

	/// <summary>
	/// Null entries in hasMonster still take a grid position, as -1, so positions keep the
	/// owned-list indices.
	/// </summary>
	void scrollItemSet() {
		Monster monster = null;

		for (int i = 0; i < UserData.userInfo.hasMonster.Count; i++) {
			monster = UserData.userInfo.hasMonster[i];
			if (monster == null) {
				popupHasMonster.Add(-1);
			} else {
				popupHasMonster.Add(i);
			}
		}
		
		// Pads to a multiple of five, then to at least 20: 7 owned gives 7+3=10, then 10 more for
		// 20; 23 owned gives 25.
		if (popupHasMonster.Count % 5 != 0) {
			int gap = 5 - (popupHasMonster.Count % 5);
			for( int j = 0; j < gap; j++ ) {
				popupHasMonster.Add(-1);
			}
		}
		if (popupHasMonster.Count < 20) {
			int gap = 20 - (popupHasMonster.Count);
			for( int j = 0; j < gap; j++ ) {
				popupHasMonster.Add(-1);
			}
		}	
		Transform itemParent = transform.FindChild("Scroll View/Scroll ItemParent");

		// Builds only from a lone template row; if cloned rows are still present the rows are left
		// as they are.
		if ( itemParent.childCount != 1 ) 
			return;
		Transform rootItem = itemParent.GetChild(0);

		for(int i = 0; i < (popupHasMonster.Count / 5); i ++) {
			Transform childItem = rootItem;
			if ( i > 0 ) {
				// Row 0 reuses the template; each later row is a clone placed i*80 units below it
				// and named itemRow(i+1), the name GetItemCost parses.
				childItem = ((GameObject)(GameObject.Instantiate( ((Component)rootItem).gameObject ))).transform;
				childItem.parent = (itemParent);
				childItem.localScale = rootItem.localScale;
				childItem.localEulerAngles = rootItem.localEulerAngles;
				childItem.localPosition = rootItem.localPosition + i * Vector3.down * 80;
				childItem.name = "itemRow" + (i+1);
			} 
			// The first row starting at or past the owned count is filled with lock icons and ends
			// the build, so later padding rows are never created. With 7 owned, rows 0 and 1 get
			// positions 0-9, row 2 is locked since 10 >= 7, and row 3 is skipped.
			if ( i > 0 && i * 5 >= UserData.userInfo.hasMonster.Count ) {
				for (int j = 0; j < childItem.childCount; j ++ ) {
					Transform itemSlot = childItem.GetChild(j);
					for (int x = 0; x < itemSlot.childCount; x++ ) {
						itemSlot.GetChild(x).gameObject.SetActive(false);
					}
					itemSlot.FindChild("Lock_FllowerA").gameObject.SetActive(true);
				}
				break;
			} else {
				for ( int j = 0; j < childItem.childCount; j++ ) {
					Monster monsterOne = null;
					// Assumes five slots per row, matching the row*5 + j layout of
					// popupHasMonster.
					int idx = popupHasMonster[i * 5 + j];
					UISprite itemSprite = childItem.GetChild (j).FindChild("None_FllowerA").gameObject.GetComponent<UISprite>();
					if ( idx != -1 ) {
						monsterOne = UserData.userInfo.hasMonster[idx];
					}
						
					if (monsterOne != null) {
						//item
						string strAttr = "follower";
						// The icon sprite name comes from the follower table row matching
						// Dataindex, and the atlas is chosen from that sprite name.
						string strCondition = AutoXmlParser.Instance.getAttributeFind(strAttr, "idataindex", monsterOne.Dataindex.ToString(), "iiconindex");
						string strAtlasName = UIAtlasManager.my.getSpriteAtlasName (strCondition);
						itemSprite.atlas = UIAtlasManager.my.getAtlas(strAtlasName);
						itemSprite.spriteName = strCondition;
						Transform target = childItem.GetChild(j).transform;
						Transform targetChild = target.FindChild("Mining");
						GameObject tapMark = targetChild.gameObject;
						target.GetComponent<GoldMinePopupItemSlot>().MonsterInfo = monsterOne;
						// Miners are drawn white and show Mining when Gold reports them equipped;
						// other followers are grayed and cannot be selected in ItemSlotTouch.
						if (IsMiner(monsterOne)) {
							UISprite spr = target.FindChild("None_FllowerA").GetComponent<UISprite>();
							spr.color = Color.white;
							if( goldMine.IsEquipedFollower(monsterOne) ) {
								target.FindChild("Mining").gameObject.SetActive(true);
							}else{
								target.FindChild("Mining").gameObject.SetActive(false);
							}
						}else{ //  광부가 아닌 캐릭터들
							UISprite spr = target.FindChild("None_FllowerA").GetComponent<UISprite>();
							spr.color = Color.gray;
							target.FindChild("Mining").gameObject.SetActive(false);
						}
						
						int cost = 0;
						cost = GetItemCost(target);
						target.FindChild("CostFilter").gameObject.SetActive(true);
						// GetItemCost returns -1 for an empty position, and the label then shows
						// 0.
						if (cost > -1) {
							target.FindChild("CostFilter/Label").GetComponent<UILabel>().text = cost.ToString();
						}else{
							target.FindChild("CostFilter/Label").GetComponent<UILabel>().text = "0";
						}
					} else {
						itemSprite.atlas = UIAtlasManager.my.getAtlas("Public");
						itemSprite.spriteName = "ItemIcon_None";
						childItem.GetChild(j).transform.FindChild("Mining").gameObject.SetActive(false);
						childItem.GetChild(j).transform.FindChild("CostFilter").gameObject.SetActive(false);
						UISprite spr =  childItem.GetChild(j).transform.FindChild("None_FllowerA").GetComponent<UISprite>();
						spr.color = Color.white;
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the list position from names: itemRow2 with itemSlot3 gives (2-1)*5 + 3-1 = 7.
	/// Returns -1 for an empty position, the table's icommandcost when present, otherwise 1.
	/// </summary>
	int GetItemCost(Transform slot) {
		string strRow = slot.parent.name.Replace("itemRow", string.Empty);
		string strIdx = slot.name.Replace("itemSlot", string.Empty);
		int idx = ((int.Parse(strRow) - 1) * 5) + int.Parse(strIdx) - 1;
		int monsterIdx = popupHasMonster[idx];

		if (monsterIdx == -1) {
			return -1;
		}

		Monster monsterOne = UserData.userInfo.hasMonster[monsterIdx];
		string newCost = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monsterOne.Dataindex.ToString(), "icommandcost");
		// Convert.ToInt32 throws FormatException if the cost text is not a whole number.
		if (newCost != null)
			return Convert.ToInt32(newCost);
		return 1;
	}

	/// <summary>
	/// A follower counts as a miner only when its table itype value is the string "4".
	/// </summary>
	bool IsMiner(Monster item) {
		string strV = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", item.Dataindex.ToString(), "itype");

		if (strV == "4") {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Counts slots whose EquipFollowerIndexs entry is not -1. With none, the label ends as 0/max
	/// with an empty bar; otherwise the count/5 text written first is replaced by stored gold over
	/// max storage.
	/// </summary>
	void setLineGuage (Gold.STMineLine line) {
		int mineCount = 0;
		for ( int i = 0; i < line.mine.EquipFollowerIndexs.Length; i ++ ) {
			if ( line.mine.EquipFollowerIndexs[i] != -1 ){
				mineCount ++;
			}
		}
		if ( mineCount <= 0) {
			Transform trNum = transform.FindChild("Gold_Bar_Frame/Label");
			if ( trNum.gameObject.activeInHierarchy ) {
				trNum.GetComponent<UILabel>().text ="0/5";
			}
			Transform trGauge = transform.FindChild("Gold_Bar_Frame/Gold_Bar");
			if( trGauge.gameObject.activeInHierarchy ) {
				trGauge.GetComponent<UISprite>().fillAmount = 0;
			}
			// Max storage is the minebuild table's ivisiblesupply for this storage level;
			// long.Parse throws if that value is not numeric text.
			long gold_MaxStorage = long.Parse(AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", "" + line.mine.StorageLevel,
			                                                                          "ivisiblesupply"));
			transform.FindChild("Gold_Bar_Frame/Label").GetComponent<UILabel>().text = "0/" + gold_MaxStorage;
			transform.FindChild("Gold_Bar_Frame/Gold_Bar").GetComponent<UISprite>().fillAmount = 0;
		} else {
			transform.FindChild("Gold_Bar_Frame/Label").GetComponent<UILabel>().text = "" + mineCount + "/5";
			transform.FindChild("Gold_Bar_Frame/Gold_Bar").GetComponent<UISprite>().fillAmount = float.Parse(mineCount.ToString()) * 0.2f;
			
			long gold_MaxStorage = long.Parse(AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", "" + line.mine.StorageLevel,
			                                                                          "ivisiblesupply"));
			long nowGold = long.Parse(goldMine.getNowGold(line));
			
			// Shown gold is clamped to 0..max so the fill stays within 0-1: 1500 stored with max
			// 1000 shows 1000/1000 and a full bar.
			if ( nowGold > gold_MaxStorage )
				nowGold = gold_MaxStorage;
			if ( nowGold < 0 )
				nowGold = 0;
			transform.FindChild("Gold_Bar_Frame/Label").GetComponent<UILabel>().text = "" + nowGold + "/" + gold_MaxStorage;
			float f_nowGold = nowGold;
			float f_gold_MaxStorage = gold_MaxStorage;

			transform.FindChild("Gold_Bar_Frame/Gold_Bar").GetComponent<UISprite>().fillAmount =  f_nowGold / f_gold_MaxStorage;
		}
	}
	
	/// <summary>
	/// Stores the line that bottom-slot taps and the arrow buttons use later, then sets labels, the
	/// gauge and each equipped bottom slot. Slots whose entry is -1 are left untouched.
	/// </summary>
	public void setMineInfo (Gold.STMineLine _mineLine) {
		mineLine = _mineLine;
		transform.FindChild("MineLineName/Label").GetComponent<UILabel>().text = _mineLine.strLineName;
		transform.FindChild("StorageLV").GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("저장고 (LV") + _mineLine.mine.StorageLevel + ")";
		setLineGuage(mineLine);	
		int cnt = _mineLine.mine.EquipFollowerIndexs.Length;
		for (int i = 0; i < cnt; i ++) {
			if ( _mineLine.mine.EquipFollowerIndexs[i] != -1) {
				//icon	
				UISprite icon = transform.FindChild("PopupBottom/BottomItemSlot" + (i+1) + "/None_FllowerA").GetComponent<UISprite>();
				icon.atlas = UIAtlasManager.my.getAtlas("IconFllower");	
				// EquipFollowerIndexs holds follower table data indices, used here as idataindex
				// to get the icon.
				icon.spriteName = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", "" + _mineLine.mine.EquipFollowerIndexs[i],
			                                                              "iiconindex");
				//Monster instance set
				int hasMonsterCnt = UserData.userInfo.hasMonster.Count;
				// The owned follower is matched by M_key against EquipFollowerList[i]; if none
				// matches, the slot shows the icon but holds no follower, so a tap on it with
				// nothing selected does nothing.
				for ( int j = 0; j < hasMonsterCnt; j ++ ) {
					Monster m = UserData.userInfo.hasMonster[j];
					if ( m != null ) {
						if ( _mineLine.mine.EquipFollowerList[i] == m.M_key ) {
							Transform target = transform.FindChild("PopupBottom/BottomItemSlot" + (i+1));
							target.GetComponent<GoldMinePopupItemSlot>().MonsterInfo = m;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Asks Gold to reopen the popup for the neighbouring line, nLine minus one here and plus one
	/// in RightButtonTouch.
	/// </summary>
	void LeftButtonTouch(GameObject obj) {
		goldMine.ReOpenPopup( mineLine.nLine - 1 );
	}

	void RightButtonTouch(GameObject obj) {
		goldMine.ReOpenPopup( mineLine.nLine + 1 );
	}
}
