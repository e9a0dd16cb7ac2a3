/*
 * Runs the gold-mine popup of the tutorial. The scroll grid lists the player's followers five per
 * row, and the bottom row holds the miners equipped on one mine line. OnEnable builds the grid
 * through scrollItemSet, and setMineInfo fills in the line data and the bottom slots. OnDisable
 * calls setRelease, which resets the sprites, destroys cloned rows and empties popupHasMonster so
 * the next build starts clean. Equipping takes two taps: ItemSlotTouch picks a miner in the grid
 * into curSelectedTarget, then BottomItemSlotTouch equips it in the tapped slot, or releases that
 * slot's miner when nothing is picked, and mirrors the change into TutorialGoldMine2 and its scene
 * miners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialGoldMinePopup : MonoBehaviour
{
	/// <summary>
	/// Grid slot picked by ItemSlotTouch and waiting to be placed; null when nothing is picked,
	/// which turns a bottom-slot tap into a release instead of an equip.
	/// </summary>
	private GameObject curSelectedTarget;
	private TutorialGoldMineUI mineUI;
	private TutorialGoldMine2 goldMine;
	/// <summary>
	/// Line shown by the popup, set only by setMineInfo; its nLine selects the scene object
	/// Production Mine_AA_(nLine+1) and the neighbours used by the arrow buttons.
	/// </summary>
	private Gold.STMineLine mineLine;
	/// <summary>
	/// Maps each grid position, row by row at five per row, to an index into
	/// UserData.userInfo.hasMonster, with -1 for an empty owned slot or for padding.
	/// </summary>
	public List<int> popupHasMonster;

	public void setRelease()
	{
		// An empty list means no grid was built, so there is nothing to undo.
		if (this.popupHasMonster.Count > 0)
		{
			Transform bottoms = base.transform.FindChild("PopupBottom");
			for (int i = 0; i < bottoms.childCount; i++)
			{
				UISprite icon = bottoms.GetChild(i).FindChild("None_FllowerA").GetComponent<UISprite>();
				icon.atlas = UIAtlasManager.my.getAtlas("Public");
				icon.spriteName = "ItemIcon_None";
			}
			// Only the first row is reset and kept; the cloned rows are destroyed below, because
			// scrollItemSet builds only when a single row remains.
			Transform itemParent = base.transform.FindChild("Scroll View/Scroll ItemParent");
			Transform rootItem = itemParent.GetChild(0);
			for (int j = 0; j < rootItem.childCount; j++)
			{
				Transform rootSlot = rootItem.GetChild(j);
				UISprite icon = rootSlot.FindChild("None_FllowerA").GetComponent<UISprite>();
				icon.atlas = UIAtlasManager.my.getAtlas("Public");
				icon.spriteName = "ItemIcon_None";
				rootSlot.FindChild("Mining").gameObject.SetActive(false);
				rootSlot.FindChild("Select").gameObject.SetActive(false);
				rootSlot.FindChild("CostFilter").gameObject.SetActive(false);
				rootSlot.gameObject.GetComponent<UISprite>();
			}
			if (itemParent.childCount > 1)
			{
				for (int k = 1; k < itemParent.childCount; k++)
				{
					UnityEngine.Object.Destroy(itemParent.GetChild(k).gameObject);
				}
			}
			// Clearing is needed because scrollItemSet appends to this list instead of replacing
			// it.
			this.popupHasMonster.Clear();
		}
	}

	private void ButtonTouch(GameObject obj)
	{
		// Acts only at tutorial step 50 and only for these two buttons; any other step or button
		// leaves the popup open.
		if (this.goldMine.nTutorialStep == 50 && (obj.name == "BackButton" || obj.name == "Filter"))
		{
			this.goldMine.nTutorialStep = 60;
			this.mineUI.tutorialLabel.gameObject.SetActive(true);
			this.mineUI.tutorialLabel.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("저장고가 가득 차면\\n일꾼은 더 이상 일을 하지 않으니");
			this.mineUI.tutorialLabel.localPosition = new Vector3(0f, 200f, 0f);
			SelsaTra.ResetGuideEffect(this.goldMine.transform, this.goldMine.guideEffect);
			// The old guide effect is removed before a new one points at the first line's cart, so
			// only one guide is on screen.
			this.goldMine.guideEffect = SelsaTra.setGuideEffect(this.goldMine.transform.FindChild("Production Mine_AA_1/Cart"), this.goldMine.transform.FindChild("Arrow2"), 0.5f);
			this.goldMine.guideEffect.localEulerAngles = new Vector3(90f, 180f, 0f);
			// Invoke finds TutorialInvoke on the gold mine by its name string, so renaming that
			// method breaks this call.
			this.goldMine.Invoke("TutorialInvoke", 1.5f);
			// Hiding the popup runs OnDisable, which resets the grid through setRelease.
			base.gameObject.SetActive(false);
		}
	}

	private void ItemSlotTouch(GameObject obj)
	{
		Monster monsterInfo = obj.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
		// Empty slots and followers that IsMiner rejects cannot be picked.
		if (monsterInfo == null)
		{
			return;
		}
		if (!this.IsMiner(monsterInfo))
		{
			return;
		}
		// Three cases: a first pick highlights the slot and shows tap hints on the empty bottom
		// slots, tapping the same slot again clears the pick, and tapping another slot moves the
		// highlight while the tap hints stay as they are.
		if (this.curSelectedTarget == null)
		{
			obj.transform.FindChild("Select").gameObject.SetActive(true);
			this.curSelectedTarget = obj;
			this.ResetTapMark(true);
		}
		else if (this.curSelectedTarget == obj)
		{
			this.curSelectedTarget.transform.FindChild("Select").gameObject.SetActive(false);
			this.curSelectedTarget = null;
		}
		else
		{
			this.curSelectedTarget.transform.FindChild("Select").gameObject.SetActive(false);
			obj.transform.FindChild("Select").gameObject.SetActive(true);
			this.curSelectedTarget = obj;
		}
	}

	/// <summary>
	/// Only empty bottom slots follow isActive; an occupied slot always has its Tap hint hidden.
	/// </summary>
	public void ResetTapMark(bool isActive)
	{
		Transform bottomParent = base.transform.FindChild("PopupBottom");
		for (int i = 0; i < bottomParent.childCount; i++)
		{
			Monster monster = null;
			Transform item = bottomParent.GetChild(i);
			monster = item.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
			if (monster == null)
			{
				item.FindChild("Tap").gameObject.SetActive(isActive);
			}
			else
			{
				item.FindChild("Tap").gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Linear search of the bottom row by M_key; returns null when no slot holds that follower.
	/// </summary>
	public Transform getBottomItemSlot(string strM_key)
	{
		Transform bottomParent = base.transform.FindChild("PopupBottom");
		for (int i = 0; i < bottomParent.childCount; i++)
		{
			Monster monster = null;
			Transform item = bottomParent.GetChild(i);
			monster = item.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
			if (monster != null)
			{
				if (monster.M_key == strM_key)
				{
					return item;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Searches every grid row and slot for the follower with this M_key and returns its slot, or
	/// null when none matches.
	/// </summary>
	public Transform getItemSlot(string strM_key)
	{
		Transform itemParent = base.transform.FindChild("Scroll View/Scroll ItemParent");
		for (int i = 0; i < itemParent.childCount; i++)
		{
			Transform itemRow = itemParent.GetChild(i);
			for (int j = 0; j < itemRow.childCount; j++)
			{
				Monster monster = null;
				Transform itemSlot = itemRow.GetChild(j);
				monster = itemSlot.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
				if (monster != null)
				{
					if (monster.M_key == strM_key)
					{
						return itemSlot;
					}
				}
			}
		}
		return null;
	}

	private void BottomItemSlotTouch(GameObject obj)
	{
		// With nothing picked, the tap releases the miner in this slot; with a pick pending, it
		// equips the picked follower here.
		if (this.curSelectedTarget == null)
		{
			Monster releaseMonster = obj.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
			if (releaseMonster != null)
			{
				string releaseM_key = releaseMonster.M_key;
				this.goldMine.ReleaseEquipedMiner(releaseMonster);
				Transform itemParent = base.transform.FindChild("Scroll View/Scroll ItemParent");
				// The released follower's grid slot loses its Mining marker so it shows as free
				// again.
				Transform releaseTarget = this.getItemSlot(releaseM_key);
				releaseTarget.FindChild("Mining").gameObject.SetActive(false);
				obj.GetComponent<GoldMinePopupItemSlot>().MonsterInfo = null;
				UISprite sprite = obj.transform.FindChild("None_FllowerA").GetComponent<UISprite>();
				sprite.atlas = UIAtlasManager.my.getAtlas("Public");
				sprite.spriteName = "ItemIcon_None";
				string strslotName = "BottomItemSlot";
				// The slot index comes from the object name: BottomItemSlot3 minus its
				// 14-character prefix gives 3, so index is 2, and the scene children are numbered
				// one higher, so Character/3 is hidden.
				int index = int.Parse(obj.name.Remove(0, strslotName.Length)) - 1;
				string imageIdx = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", releaseMonster.Dataindex.ToString(), "iimageindex");
				Transform targetParent = this.goldMine.transform.FindChild("Production Mine_AA_" + (this.mineLine.nLine + 1));
				this.goldMine.DeleteMiner(targetParent, index + 1);
				targetParent.FindChild("Character/" + (index + 1)).gameObject.SetActive(false);
			}
		}
		else
		{
			Monster equipMonster = this.curSelectedTarget.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
			GoldMinePopupItemSlot slot = obj.GetComponent<GoldMinePopupItemSlot>();
			Monster existMonster = slot.MonsterInfo;
			string strslotName = "BottomItemSlot";
			int index = int.Parse(obj.name.Remove(0, strslotName.Length)) - 1;
			// TutorialGoldMine2 decides whether the equip is allowed; on false nothing changes
			// here and the pick stays pending.
			if (this.goldMine.EquipMiner(this.mineLine.nLine, index, equipMonster))
			{
				// A follower pushed out of this slot has the Mining marker removed from its grid
				// slot before the new follower takes the slot.
				if (existMonster != null)
				{
					Transform releaseTarget = this.getItemSlot(existMonster.M_key);
					releaseTarget.FindChild("Mining").gameObject.SetActive(false);
				}
				slot.MonsterInfo = equipMonster;
				UISprite uiSprOld = this.curSelectedTarget.transform.FindChild("None_FllowerA").GetComponent<UISprite>();
				UISprite uiSprNew = obj.transform.FindChild("None_FllowerA").GetComponent<UISprite>();
				// The bottom icon copies the atlas and sprite of the picked grid icon instead of
				// looking them up again.
				uiSprNew.atlas = uiSprOld.atlas;
				uiSprNew.spriteName = uiSprOld.spriteName;
				Transform targetParent = this.goldMine.transform.FindChild("Production Mine_AA_" + (this.mineLine.nLine + 1));
				string imageIdx = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", equipMonster.Dataindex.ToString(), "iimageindex");
				targetParent.FindChild("Character/" + (index + 1)).gameObject.SetActive(true);
				this.goldMine.CreateMiner(targetParent, index + 1, imageIdx);
				this.curSelectedTarget.transform.FindChild("Mining").gameObject.SetActive(true);
				this.curSelectedTarget.transform.FindChild("Select").gameObject.SetActive(false);
				this.curSelectedTarget = null;
			}
		}
		// Runs after both branches, so every bottom tap ends with the tap hints hidden.
		this.ResetTapMark(false);
	}

	/// <summary>
	/// popupHasMonster is created on the first enable; later enables reuse the list that OnDisable
	/// emptied.
	/// </summary>
	public void OnEnable()
	{
		if (this.popupHasMonster == null)
		{
			this.popupHasMonster = new List<int>();
		}
		// Both references are looked up by scene name on every enable, so those objects must exist
		// under exactly these names and paths.
		this.goldMine = GameObject.Find("TutorialGoldMine2").GetComponent<TutorialGoldMine2>();
		this.mineUI = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/TutorialGoldMineUI").GetComponent<TutorialGoldMineUI>();
		this.scrollItemSet();
		this.curSelectedTarget = null;
	}

	public void OnDisable()
	{
		this.setRelease();
	}

	private void scrollItemSet()
	{
		// First pass: each owned slot records its hasMonster index, or -1 when it is empty.
		for (int i = 0; i < UserData.userInfo.hasMonster.Count; i++)
		{
			Monster monster = UserData.userInfo.hasMonster[i];
			if (monster == null)
			{
				this.popupHasMonster.Add(-1);
			}
			else
			{
				this.popupHasMonster.Add(i);
			}
		}
		// Pads to a full row of five and then to at least four rows: 7 owned slots give 7 entries,
		// padded to 10 and then to 20, so rowCount is 4.
		if (this.popupHasMonster.Count % 5 != 0)
		{
			int gap = 5 - this.popupHasMonster.Count % 5;
			for (int j = 0; j < gap; j++)
			{
				this.popupHasMonster.Add(-1);
			}
		}
		if (this.popupHasMonster.Count < 20)
		{
			int gap = 20 - this.popupHasMonster.Count;
			for (int k = 0; k < gap; k++)
			{
				this.popupHasMonster.Add(-1);
			}
		}
		Transform itemParent = base.transform.FindChild("Scroll View/Scroll ItemParent");
		// The grid is built only from a single template row; if other rows are still present, it
		// is left as it is.
		if (itemParent.childCount != 1)
		{
			return;
		}
		Transform rootItem = itemParent.GetChild(0);
		int rowCount = this.popupHasMonster.Count / 5;
		for (int i = 0; i < rowCount; i++)
		{
			Transform childItem = rootItem;
			if (i > 0)
			{
				// Rows after the first are clones of it, placed 80 units lower per row and named
				// itemRow2, itemRow3 and so on, which is the name GetItemCost parses.
				childItem = ((GameObject)UnityEngine.Object.Instantiate(rootItem.gameObject)).transform;
				childItem.parent = itemParent;
				childItem.localScale = rootItem.localScale;
				childItem.localEulerAngles = rootItem.localEulerAngles;
				childItem.localPosition = rootItem.localPosition + (float)i * (Vector3.down * 80f);
				childItem.name = "itemRow" + (i + 1);
			}
			// The first row past the owned slots is drawn as locked and building stops. With 7
			// owned slots, (7+4)/5 = 2, so rows 0 and 1 are filled, row 2 is locked and row 3 is
			// never created. With 16 or more owned slots this row is never reached.
			if (i == (UserData.userInfo.hasMonster.Count + 4) / 5)
			{
				for (int j = 0; j < childItem.childCount; j++)
				{
					Transform itemSlot = childItem.GetChild(j);
					for (int x = 0; x < itemSlot.childCount; x++)
					{
						itemSlot.GetChild(x).gameObject.SetActive(false);
					}
					// All children are hidden first, and then only the lock sprite is shown again.
					itemSlot.FindChild("Lock_FllowerA").gameObject.SetActive(true);
				}
				return;
			}
			else
			{
				for (int j = 0; j < childItem.childCount; j++)
				{
					Monster monsterOne = null;
					int idx = this.popupHasMonster[i * 5 + j];
					UISprite itemSprite = childItem.GetChild(j).FindChild("None_FllowerA").gameObject.GetComponent<UISprite>();
					// An index of -1 marks padding or an empty owned slot and is drawn as an empty
					// icon.
					if (idx != -1)
					{
						monsterOne = UserData.userInfo.hasMonster[idx];
					}
					if (monsterOne != null)
					{
						// The icon name comes from the follower table by data index, and the atlas
						// is then found from that icon name.
						string strCondition = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monsterOne.Dataindex.ToString(), "iiconindex");
						string strAtlasName = UIAtlasManager.my.getSpriteAtlasName(strCondition);
						itemSprite.atlas = UIAtlasManager.my.getAtlas(strAtlasName);
						itemSprite.spriteName = strCondition;
						Transform target = childItem.GetChild(j).transform;
						Transform targetChild = target.FindChild("Mining");
						GameObject tapMark = targetChild.gameObject;
						target.GetComponent<GoldMinePopupItemSlot>().MonsterInfo = monsterOne;
						// Non-miners are greyed out and never show Mining; a miner shows it when
						// the gold mine reports it as equipped.
						if (this.IsMiner(monsterOne))
						{
							UISprite spr = target.FindChild("None_FllowerA").GetComponent<UISprite>();
							spr.color = Color.white;
							if (this.goldMine.IsEquipedFollower(monsterOne))
							{
								target.FindChild("Mining").gameObject.SetActive(true);
							}
							else
							{
								target.FindChild("Mining").gameObject.SetActive(false);
							}
						}
						else
						{
							UISprite spr = target.FindChild("None_FllowerA").GetComponent<UISprite>();
							spr.color = Color.gray;
							target.FindChild("Mining").gameObject.SetActive(false);
						}
						// A cost of -1 from GetItemCost is displayed as 0.
						int itemCost = this.GetItemCost(target);
						target.FindChild("CostFilter").gameObject.SetActive(true);
						if (itemCost > -1)
						{
							target.FindChild("CostFilter/Label").GetComponent<UILabel>().text = itemCost.ToString();
						}
						else
						{
							target.FindChild("CostFilter/Label").GetComponent<UILabel>().text = "0";
						}
					}
					else
					{
						itemSprite.atlas = UIAtlasManager.my.getAtlas("Public");
						itemSprite.spriteName = "ItemIcon_None";
						childItem.GetChild(j).transform.FindChild("Mining").gameObject.SetActive(false);
						childItem.GetChild(j).transform.FindChild("CostFilter").gameObject.SetActive(false);
						childItem.GetChild(j).transform.FindChild("None_FllowerA").GetComponent<UISprite>().color = Color.white;
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the grid position from the row and slot names: itemSlot3 in itemRow2 gives (2-1)*5
	/// + 3 - 1 = 7, the index into popupHasMonster.
	/// </summary>
	private int GetItemCost(Transform slot)
	{
		string strRow = slot.parent.name.Replace("itemRow", string.Empty);
		string strIdx = slot.name.Replace("itemSlot", string.Empty);
		int idx = (int.Parse(strRow) - 1) * 5 + int.Parse(strIdx) - 1;
		int monsterIdx = this.popupHasMonster[idx];
		if (monsterIdx == -1)
		{
			return -1;
		}
		Monster monsterOne = UserData.userInfo.hasMonster[monsterIdx];
		// Reads icommandcost from the follower table; when the lookup returns null, the cost falls
		// back to 1.
		string newCost = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monsterOne.Dataindex.ToString(), "icommandcost");
		if (newCost != null)
		{
			return Convert.ToInt32(newCost);
		}
		return 1;
	}

	/// <summary>
	/// A follower counts as a miner only when its itype in the follower table is the string "4".
	/// </summary>
	private bool IsMiner(Monster item)
	{
		string strV = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", item.Dataindex.ToString(), "itype");
		if (strV == "4")
		{
			return true;
		}
		return false;
	}

	private void setLineGuage(Gold.STMineLine line)
	{
		int mineCount = 0;
		// Equipped miners are counted as the entries of EquipFollowerIndexs that are not -1.
		for (int i = 0; i < line.mine.EquipFollowerIndexs.Length; i++)
		{
			if (line.mine.EquipFollowerIndexs[i] != -1)
			{
				mineCount++;
			}
		}
		// With no miners equipped, the bar is empty and the label shows 0 over the storage limit
		// for the line's storage level.
		if (mineCount <= 0)
		{
			Transform trNum = base.transform.FindChild("Gold_Bar_Frame/Label");
			if (trNum.gameObject.activeInHierarchy)
			{
				trNum.GetComponent<UILabel>().text = "0/5";
			}
			Transform trGauge = base.transform.FindChild("Gold_Bar_Frame/Gold_Bar");
			if (trGauge.gameObject.activeInHierarchy)
			{
				trGauge.GetComponent<UISprite>().fillAmount = 0f;
			}
			long gold_MaxStorage = long.Parse(AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", string.Empty + line.mine.StorageLevel, "ivisiblesupply"));
			base.transform.FindChild("Gold_Bar_Frame/Label").GetComponent<UILabel>().text = "0/" + gold_MaxStorage;
			base.transform.FindChild("Gold_Bar_Frame/Gold_Bar").GetComponent<UISprite>().fillAmount = 0f;
			return;
		}
		base.transform.FindChild("Gold_Bar_Frame/Label").GetComponent<UILabel>().text = string.Empty + mineCount + "/5";
		base.transform.FindChild("Gold_Bar_Frame/Gold_Bar").GetComponent<UISprite>().fillAmount = float.Parse(mineCount.ToString()) * 0.2f;
		long nowSupplyLimit = long.Parse(AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", string.Empty + line.mine.StorageLevel, "ivisiblesupply"));
		long nowGold = long.Parse(this.goldMine.getNowGold(line));
		// Gold is clamped to the range 0 to limit before display, so 1500 against a limit of 1000
		// shows 1000/1000 and a full bar.
		if (nowGold > nowSupplyLimit)
		{
			nowGold = nowSupplyLimit;
		}
		if (nowGold < 0L)
		{
			nowGold = 0L;
		}
		base.transform.FindChild("Gold_Bar_Frame/Label").GetComponent<UILabel>().text = string.Empty + nowGold + "/" + nowSupplyLimit;
		float f_nowGold = (float)nowGold;
		float f_gold_MaxStorage = nowSupplyLimit;
		base.transform.FindChild("Gold_Bar_Frame/Gold_Bar").GetComponent<UISprite>().fillAmount = f_nowGold / f_gold_MaxStorage;
	}

	/// <summary>
	/// Must run before any bottom-slot tap, because those taps use mineLine.nLine to find the scene
	/// line.
	/// </summary>
	public void setMineInfo(Gold.STMineLine _mineLine)
	{
		this.mineLine = _mineLine;
		base.transform.FindChild("MineLineName/Label").GetComponent<UILabel>().text = _mineLine.strLineName;
		base.transform.FindChild("StorageLV").GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("저장고 (LV") + _mineLine.mine.StorageLevel + ")";
		this.setLineGuage(this.mineLine);
		// EquipFollowerIndexs holds the data indexes used for the icon lookups, and
		// EquipFollowerList holds the M_keys matched against owned followers to bind each bottom
		// slot.
		int cnt = _mineLine.mine.EquipFollowerIndexs.Length;
		for (int i = 0; i < cnt; i++)
		{
			if (_mineLine.mine.EquipFollowerIndexs[i] != -1)
			{
				UISprite icon = base.transform.FindChild("PopupBottom/BottomItemSlot" + (i + 1) + "/None_FllowerA").GetComponent<UISprite>();
				icon.atlas = UIAtlasManager.my.getAtlas("IconFllower");
				icon.spriteName = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", string.Empty + _mineLine.mine.EquipFollowerIndexs[i], "iiconindex");
				int hasMonsterCnt = UserData.userInfo.hasMonster.Count;
				for (int j = 0; j < hasMonsterCnt; j++)
				{
					Monster monster = UserData.userInfo.hasMonster[j];
					if (monster != null && _mineLine.mine.EquipFollowerList[i] == monster.M_key)
					{
						Transform target = base.transform.FindChild("PopupBottom/BottomItemSlot" + (i + 1));
						target.GetComponent<GoldMinePopupItemSlot>().MonsterInfo = monster;
					}
				}
			}
		}
	}

	private void LeftButtonTouch(GameObject obj)
	{
		// Reopens the popup for nLine minus one; this method does no range check.
		this.goldMine.ReOpenPopup(this.mineLine.nLine - 1);
	}

	private void RightButtonTouch(GameObject obj)
	{
		// Reopens the popup for nLine plus one, again without a range check here.
		this.goldMine.ReOpenPopup(this.mineLine.nLine + 1);
	}
}
