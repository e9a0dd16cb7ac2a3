/*
 * Runs the altar's follower-mixing popup. It shows a scrolling grid of the player's followers,
 * five per row, plus two target slots, A and B. The mix button's sprite records which action is
 * pending. Each grid slot maps to an entry of UserData.userInfo.hasMonster through its GameObject
 * names, using index = (row - 1) * 5 + slot - 1, and the handlers recompute this mapping on every
 * touch. Tapping a target picks the side that the next follower tap fills. Tapping a follower
 * assigns it to that side and shows its description and a 3D model under HeroAltar; once both
 * sides are filled, their grades set the button to combine (FButton_B) or upgrade (FButton_C) and
 * put a cost in the Gold label. The button handler reads that sprite and label back, checks fame
 * and mining state, and passes the request to HeroAltar.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TorroRo;
using StateMachine;
using UnityEngine;

using Random = UnityEngine.Random;

public class AltarMixPopup : MonoBehaviour
{
	/// <summary>
	/// Grid slot GameObjects currently assigned to targets A and B. Their names, not a stored
	/// index, are what tie them back to a follower in hasMonster.
	/// </summary>
	public GameObject curSelectedItemA;
	public GameObject curSelectedItemB;
	/// <summary>
	/// Last grid slot that was assigned to a target. DetailButtonTouch uses it to decide which
	/// follower's details to open.
	/// </summary>
	Transform curLastSelectedFollower;
	/// <summary>
	/// The two target slot objects. Each has a Select highlight child and a SlotEffect child.
	/// </summary>
	GameObject mixTargetA;
	GameObject mixTargetB;
	/// <summary>
	/// Target that the next follower tap fills. It is always mixTargetA or mixTargetB, or null only
	/// in the middle of AltarMixTargetTouch.
	/// </summary>
	GameObject curSelectedMixTarget;
	/// <summary>
	/// Supplies curMonSortType, which decides the grid order and which stat tab each slot shows.
	/// </summary>
	AltarUI altarUI;



	// Use this for initialization
	void Start()
	{
		// Looks up both targets and selects A, so a follower tap fills side A until the player
		// taps target B. setRelease calls this method directly to restore the same starting state.
		mixTargetA = transform.FindChild("TargetItemA").gameObject;
		mixTargetB = transform.FindChild("TargetItemB").gameObject;

		mixTargetA.transform.FindChild("Select").gameObject.SetActive(true);
		mixTargetB.transform.FindChild("Select").gameObject.SetActive(false);

		curSelectedMixTarget = mixTargetA;
	}

	void OnEnable()
	{
		// AltarUI is taken from the grandparent transform. Unity runs OnEnable before Start, so
		// altarUI is set by the time setInit or scrollItemSet reads curMonSortType, as long as the
		// popup has been enabled first.
		altarUI = transform.parent.parent.GetComponent<AltarUI>();
	}

	public void setRelease()
	{
		// Returns the grid to a single blank template row, then resets the targets and the mix
		// button.
		SI_Mgr.SystemLog("AltarMixPopup.cs 29 setRelease");

		// With no followers the grid rows are left as they are, but the targets and the selection
		// state are still reset below.
		if(UserData.userInfo.hasMonster.Count > 0)
		{
			Transform itemParent = transform.FindChild("Scroll View/Scroll ItemParent");

			// Row 0 is kept as the template that scrollItemSet clones. Its slots are blanked to
			// the empty icon, and their markers and labels are hidden.
			Transform rowItemParent = itemParent.GetChild(0);

			for(int j=0 ;j<rowItemParent.childCount; j++)
			{
				Transform slotItem = rowItemParent.GetChild(j);

				slotItem.gameObject.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas("Public");
				slotItem.gameObject.GetComponent<UISprite>().spriteName = "ItemIcon_None";
				
				slotItem.FindChild("E").gameObject.SetActive(false);
				slotItem.FindChild("SelectItem").gameObject.SetActive(false);
				slotItem.FindChild("Label").gameObject.SetActive(false);

				UISprite itemSprite = slotItem.gameObject.GetComponent<UISprite>();

				itemSprite.color = Color.white;
			}

			// Destroy only takes effect after the current frame. Until then childCount still
			// counts these rows, so a scrollItemSet call in the same frame fails its childCount ==
			// 1 check and builds nothing.
			if(itemParent.childCount > 1)
			{
				for(int l=1; l<itemParent.childCount; l++)
				{
					Destroy(itemParent.GetChild(l).gameObject);
				}
			}
		}

		// Calling Start again re-finds the targets and makes A the selected side again, which
		// undoes any switch to B.
		Start();
		initSelected();
	}

	/// <summary>
	/// Inits the selected.
	/// </summary>
	public void initSelected()
	{
		// Removes the selection highlight and the action label from the grid slots currently
		// assigned to A and B. The two fields keep their references.
		if(curSelectedItemA)
		{
			curSelectedItemA.transform.FindChild("SelectItem").gameObject.SetActive(false);
			resetItemSlotLabel(curSelectedItemA);
		}
		if(curSelectedItemB)
		{
			curSelectedItemB.transform.FindChild("SelectItem").gameObject.SetActive(false);
			resetItemSlotLabel(curSelectedItemB);
		}

		// FButton_A is the idle state: AltarPopupMixEvoButtonTouch does nothing for it. Labels 07,
		// 08 and 09 match the idle, combine and upgrade states, and exactly one of them is shown
		// at a time.
		transform.FindChild("ButtonMix").GetComponent<UISprite>().spriteName = "FButton_A";
		transform.FindChild("Altar_label07").gameObject.SetActive(true);
		transform.FindChild("Altar_label08").gameObject.SetActive(false);
		transform.FindChild("Altar_label09").gameObject.SetActive(false);

		mixTargetA.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas("Public");
		mixTargetA.GetComponent<UISprite>().spriteName = "ItemIcon_None";
		mixTargetB.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas("Public");
		mixTargetB.GetComponent<UISprite>().spriteName = "ItemIcon_None";
		// The cost label doubles as storage. The button handler int.Parses this text to get the
		// fame cost, so it must always hold an integer.
		transform.FindChild("Gold/GLabel").GetComponent<UILabel>().text = "0";
	}

	public void setInit()
	{
		// Sorting must come first, because scrollItemSet fills slots strictly in hasMonster order.
		UserData.UserSaveData.sortInvenMon(altarUI.curMonSortType);
		scrollItemSet();
	}

	public void CreateNewMonsterIcon(Monster monster)
	{
		// The dictionary gives the follower's position in the sorted inventory, and that position
		// picks the slot. For example, index 12 gives row 12 / 5 + 1 = 3 and slot 12 % 5 + 1 = 3,
		// so the follower goes to itemRow3/itemSlot3. A key missing from the dictionary throws
		// KeyNotFoundException.
		int monsterIndex = UserData.UserSaveData.invenMonIndexDic[monster.M_key];

		Transform itemParent = transform.FindChild("Scroll View/Scroll ItemParent");

		int rowIndex = monsterIndex / 5 + 1;

		var strRowName = "itemRow" + rowIndex;

		int slotIndex = (monsterIndex % 5) + 1;

		var strSlotName = "itemSlot" + slotIndex;

		Transform rowItemParent = itemParent.FindChild(strRowName);

		Transform slotItem = rowItemParent.FindChild(strSlotName);
	
		var itemSprite = slotItem.GetComponent<UISprite>();

		string strItemSheet = "follower";

		string imageIndex = AutoXmlParser.Instance.getAttributeFind(strItemSheet, "idataindex", monster.Dataindex.ToString(), "iiconindex");
		string atlasName = UIAtlasManager.my.getSpriteAtlasName(imageIndex);

		itemSprite.atlas = UIAtlasManager.my.getAtlas(atlasName);
		itemSprite.spriteName = imageIndex;

		// A slot reused for a new follower must not keep the in-use marker or the gray tint that
		// scrollItemSet gives to followers already in use.
		if(slotItem.FindChild("E").gameObject.activeInHierarchy)
		{
			slotItem.FindChild("E").gameObject.SetActive(false);
			slotItem.gameObject.GetComponent<UISprite>().color = Color.white;
		}

		var strEvoMaxCount = monster.MaxEvolutionCount.ToString();

		itemSprite.transform.FindChild("EvoTab/Label").GetComponent<UILabel>().text = "" + monster.EvolutionCount + "/" + strEvoMaxCount;

		// The grade is read back through the slot's names, so the slot must already sit at the
		// hasMonster position of this follower.
		int nGrade = GetItemGrade(strItemSheet, itemSprite.gameObject);

		if(nGrade > -1)
			itemSprite.transform.FindChild("GradeTab/Label").GetComponent<UILabel>().text = nGrade + "";
		else
			itemSprite.transform.FindChild("GradeTab/Label").GetComponent<UILabel>().text = "1";

		// The Mode sprite stands in for the sort state here. Altar_SortB shows the grade tab, and
		// any other sprite shows the evolution tab.
		if(transform.FindChild("Mode").GetComponent<UISprite>().spriteName == "Altar_SortB")
		{
			itemSprite.transform.FindChild("EvoTab").gameObject.SetActive(false);
			itemSprite.transform.FindChild("GradeTab").gameObject.SetActive(true);
		}
		else
		{
			itemSprite.transform.FindChild("EvoTab").gameObject.SetActive(true);
			itemSprite.transform.FindChild("GradeTab").gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Hides every stat tab on a slot, so that scrollItemSet can then turn on only the one tab that
	/// matches the current sort type.
	/// </summary>
	private void disableAllSlotTab(Transform slot)
	{
		slot.FindChild("EvoTab").gameObject.SetActive(false);
		slot.FindChild("GradeTab").gameObject.SetActive(false);
		slot.FindChild("Element").gameObject.SetActive(false);
		slot.FindChild("Cost").gameObject.SetActive(false);
		slot.FindChild("Att").gameObject.SetActive(false);
		slot.FindChild("Def").gameObject.SetActive(false);
		slot.FindChild("Exp").gameObject.SetActive(false);
		slot.FindChild("Heal").gameObject.SetActive(false);
		slot.FindChild("Hp").gameObject.SetActive(false);
		slot.FindChild("MDef").gameObject.SetActive(false);
		slot.FindChild("Type").gameObject.SetActive(false);
	}
	private void scrollItemSet()
	{
		Transform itemParent = transform.FindChild("Scroll View/Scroll ItemParent");

		// The grid is built only from the bare template. If rows already exist (setInit called
		// twice, or setRelease's Destroy still pending), nothing is rebuilt.
		if(itemParent.childCount == 1)
		{
			Transform rowItemParent = itemParent.GetChild(0);

			string strItemSheet = "follower";

			// The loop makes Count / 5 + 1 rows. For example, with Count = 10, i = 0 and 1 are
			// filled from indices 0 to 9, and i = 2 becomes the lock row and ends the loop.
			for(int i=0; i < UserData.userInfo.hasMonster.Count / 5 + 1; i++ )
			{
				Transform itemRow = rowItemParent;

				if(i > 0)
				{
					// Each row after the first is a clone of the template, renamed itemRow(i+1),
					// so that the row-name arithmetic elsewhere keeps working.
					itemRow = ((GameObject)Instantiate(rowItemParent.gameObject)).transform;
					itemRow.parent = itemParent;
					itemRow.localScale = rowItemParent.localScale;
					itemRow.localEulerAngles = rowItemParent.localEulerAngles;
					// Each row sits 0.25 local units below the one before it. Row 3 (i = 2), for
					// example, is 0.5 units below the template.
					itemRow.localPosition = rowItemParent.localPosition + (i * Vector3.down * 0.25f);

					itemRow.name = "itemRow" + (i+1);
				}

				// The row whose index equals Count / 5 gets only lock icons. MixPopupItemTouch
				// reads ItemIcon_Lock as an offer to expand the inventory.
				if(i == UserData.userInfo.hasMonster.Count / 5)
				{
					for(int k=0 ;k<itemRow.childCount; k++)
					{
						Transform slotItem = itemRow.GetChild(k);

						slotItem.gameObject.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas("Public");
						slotItem.gameObject.GetComponent<UISprite>().spriteName = "ItemIcon_Lock";
						
						slotItem.FindChild("E").gameObject.SetActive(false);
						slotItem.FindChild("Miner").gameObject.SetActive(false);
						slotItem.FindChild("GradeTab").gameObject.SetActive(false);
						slotItem.FindChild("EvoTab").gameObject.SetActive(false);

						UISprite itemSprite = slotItem.gameObject.GetComponent<UISprite>();

						itemSprite.color = Color.white;

						disableAllSlotTab(slotItem);

					}

					break;
				}

				for(int j=0 ;j<itemRow.childCount; j++)
				{
					Monster monster = null;

					Transform slotItem = itemRow.GetChild(j);
					
					UISprite itemSprite = slotItem.gameObject.GetComponent<UISprite>();

					// Entries in hasMonster can be null, because deletePopupItemForHasFallower
					// empties a position without removing it. A null entry is drawn as an empty
					// slot.
					monster = UserData.userInfo.hasMonster[i * 5 + j];

					if(monster != null)
					{
						string imageIndex = AutoXmlParser.Instance.getAttributeFind(strItemSheet, "idataindex", monster.Dataindex.ToString(), "iiconindex");
						string atlasName = UIAtlasManager.my.getSpriteAtlasName(imageIndex);
						
						itemSprite.atlas = UIAtlasManager.my.getAtlas(atlasName);
						itemSprite.spriteName = imageIndex;
						Transform slot = itemSprite.transform;
						
						Transform transformE = slot.FindChild("E");
						GameObject eFallower = transformE.gameObject;

						// A mining follower shows the Miner marker and never the in-use marker,
						// even if it is also assigned to a character.
						if(UserData.userInfo.isMonMiner(monster.M_key))
						{
							slot.FindChild("Miner").gameObject.SetActive(true);
							eFallower.SetActive(false);
						}
						else
						{
							slot.FindChild("Miner").gameObject.SetActive(false);
							// A positive UseCharIndex marks the follower as in use. It gets the E
							// marker and a gray tint, and MixPopupItemTouch refuses to select it.
							if(monster.UseCharIndex > 0)
							{
								eFallower.SetActive(true);
								slot.gameObject.GetComponent<UISprite>().color = Color.gray;
							}
							else
							{
								eFallower.SetActive(false);
								slot.gameObject.GetComponent<UISprite>().color = Color.white;
							}
						}

						// All tabs are cleared first, so that exactly one tab, chosen by
						// curMonSortType, is visible. If the sort type matches none of the cases
						// below, no tab is shown.
						disableAllSlotTab(slot);

						if(altarUI.curMonSortType == invenSortMonType.Class)
						{
							itemSprite.transform.FindChild("GradeTab").gameObject.SetActive(true);
							int nGrade = GetItemGrade(strItemSheet, itemSprite.gameObject);
							
							// If the index is out of range, GetItemGrade returns -1, and the label
							// then falls back to 1.
							if(nGrade > -1)
								itemSprite.transform.FindChild("GradeTab/Label").GetComponent<UILabel>().text = nGrade + "";
							else
								itemSprite.transform.FindChild("GradeTab/Label").GetComponent<UILabel>().text = "1";
						}
						else if(altarUI.curMonSortType == invenSortMonType.Evo)
						{
							itemSprite.transform.FindChild("EvoTab").gameObject.SetActive(true);
							var strEvoMaxCount = monster.MaxEvolutionCount.ToString();
							itemSprite.transform.FindChild("EvoTab/Label").GetComponent<UILabel>().text = "" + monster.EvolutionCount + "/" + strEvoMaxCount;
						}
						else if(altarUI.curMonSortType == invenSortMonType.Element)
						{
							itemSprite.transform.FindChild("Element").gameObject.SetActive(true);
							
							// Maps the iattribute code 0 to 4 to a localized name and an element
							// sprite. Any other code leaves the raw value as the label and an
							// empty sprite name.
							string att = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster.Dataindex.ToString(), "iattribute");

							string atName = string.Empty;
							switch(att)
							{
							case "0" :
								att = LanguageMgr._Instance.getInCodeLanguageString("무속성");
								atName = "EleSEl_1";
								break;
							case "1" :
								att = LanguageMgr._Instance.getInCodeLanguageString("암흑");
								atName = "EleSEl_2";
								break;
							case "2" :
								att = LanguageMgr._Instance.getInCodeLanguageString("화염");
								atName = "EleSEl_3";
								break;
							case "3" :
								att = LanguageMgr._Instance.getInCodeLanguageString("신성");
								atName = "EleSEl_4";
								break;
							case "4" :
								att = LanguageMgr._Instance.getInCodeLanguageString("대지");
								atName = "EleSEl_5";
								break;
							}

							itemSprite.transform.FindChild("Element/Sprite").GetComponent<UISprite>().spriteName = atName;
							itemSprite.transform.FindChild("Element/Label").GetComponent<UILabel>().text = att;
						}
						else if(altarUI.curMonSortType == invenSortMonType.Cost)
						{
							itemSprite.transform.FindChild("Cost").gameObject.SetActive(true);
							string cost = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster.Dataindex.ToString(), "icommandcost");

							itemSprite.transform.FindChild("Cost/Label").GetComponent<UILabel>().text = "" + cost;
						}
						else if(altarUI.curMonSortType == invenSortMonType.Att)
						{
							itemSprite.transform.FindChild("Att").gameObject.SetActive(true);
							string att = string.Empty;

							// Followers whose itype is 2 show 0 attack here. The Heal case below
							// shows their iatt as heal instead.
							if((AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster.Dataindex.ToString(), "itype")) == "2")
							{
								att = "0";
							}
							else
							{
								// The base stat is scaled by 1 + Evolution and truncated to int.
								// For example, iatt 100 with Evolution 0.25 shows 125. int.Parse
								// throws if the sheet value is not an integer.
								att = ((int)(int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster.Dataindex.ToString(), "iatt")) * (1+monster.Evolution))).ToString();
							}

							itemSprite.transform.FindChild("Att/Label").GetComponent<UILabel>().text = "" + att;
						}
						else if(altarUI.curMonSortType == invenSortMonType.Def)
						{
							itemSprite.transform.FindChild("Def").gameObject.SetActive(true);
							string def = ((int)(int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster.Dataindex.ToString(), "idef"))* (1+monster.Evolution))).ToString();

							itemSprite.transform.FindChild("Def/Label").GetComponent<UILabel>().text = "" + def;
						}
						else if(altarUI.curMonSortType == invenSortMonType.Exp)
						{
							itemSprite.transform.FindChild("Exp").gameObject.SetActive(true);
							// pexpbonus is a fraction shown as a truncated percentage. For
							// example, "0.15" shows 15%.
							string exp = ((int)(float.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster.Dataindex.ToString(), "pexpbonus"))*100)).ToString() + "%";

							itemSprite.transform.FindChild("Exp/Label").GetComponent<UILabel>().text = "" + exp;
						}
						else if(altarUI.curMonSortType == invenSortMonType.Heal)
						{
							itemSprite.transform.FindChild("Heal").gameObject.SetActive(true);
							string heal = string.Empty;

							// Only itype 2 followers show a heal value, which comes from their
							// iatt scaled by evolution. Every other type shows 0.
							if(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster.Dataindex.ToString(), "itype") != "2")
							{
								heal = "0";
							}
							else
							{
								heal = ((int)(int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster.Dataindex.ToString(), "iatt")) * (1+monster.Evolution))).ToString();
							}

							itemSprite.transform.FindChild("Heal/Label").GetComponent<UILabel>().text = "" + heal;
						}
						else if(altarUI.curMonSortType == invenSortMonType.Hp)
						{
							itemSprite.transform.FindChild("Hp").gameObject.SetActive(true);
							string hp = ((int)(int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster.Dataindex.ToString(), "ihp"))* (1+monster.Evolution))).ToString();

							itemSprite.transform.FindChild("Hp/Label").GetComponent<UILabel>().text = "" + hp;
						}
						else if(altarUI.curMonSortType == invenSortMonType.Mdef)
						{
							itemSprite.transform.FindChild("MDef").gameObject.SetActive(true);
							string def = ((int)(int.Parse(AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster.Dataindex.ToString(), "iskilldef"))* (1+monster.Evolution))).ToString();

							itemSprite.transform.FindChild("MDef/Label").GetComponent<UILabel>().text = "" + def;
						}
						else if(altarUI.curMonSortType == invenSortMonType.Type)
						{
							itemSprite.transform.FindChild("Type").gameObject.SetActive(true);
							// Maps the itype code 1 to 4 to a localized name and a battle mark
							// sprite. Any other code keeps the raw text and an empty sprite name.
							string att = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster.Dataindex.ToString(), "itype");
							string atName = string.Empty;
							switch(att)
							{
							case "1" :
								att = LanguageMgr._Instance.getInCodeLanguageString(LanguageMgr._Instance.getInCodeLanguageString(LanguageMgr._Instance.getInCodeLanguageString("공격")));
								atName = "BattleMark_At";
								break;
							case "2" :
								att = LanguageMgr._Instance.getInCodeLanguageString(LanguageMgr._Instance.getInCodeLanguageString("회복"));
								atName = "BattleMark_At";
								break;
							case "3" :
								att = LanguageMgr._Instance.getInCodeLanguageString("기술");
								atName = "BattleMark_Def";
								break;
							case "4" :
								att = LanguageMgr._Instance.getInCodeLanguageString("채굴");
								atName = "BattleMark_Tech";
								break;
							}

							itemSprite.transform.FindChild("Type/Sprite").GetComponent<UISprite>().spriteName = atName;
							itemSprite.transform.FindChild("Type/Label").GetComponent<UILabel>().text = "" + att;
						}
					}
					else
					{
						// An empty inventory position gets the blank icon, with no markers, no
						// tint and no tabs.
						itemSprite.atlas = UIAtlasManager.my.getAtlas("Public");
						itemSprite.spriteName = "ItemIcon_None";
						
						itemSprite.transform.FindChild("E").gameObject.SetActive(false);
						itemSprite.transform.FindChild("Miner").gameObject.SetActive(false);
						itemSprite.color = Color.white;

						disableAllSlotTab(itemSprite.transform);
					}
				}
			}
		}
	}

	/// <summary>
	/// Recovers the hasMonster index from the slot's names and returns that follower's iclass value
	/// from the sheet. It returns -1 when the index lies outside the list.
	/// </summary>
	public int GetItemGrade(string strItemSheet, GameObject item)
	{
		string strItemRow = item.transform.parent.name.Replace("itemRow", string.Empty);
		
		string strItemSlot = item.name.Replace("itemSlot", string.Empty);

		// Example: itemRow3/itemSlot2 gives (3 - 1) * 5 + 2 - 1 = 11. Names that are not numeric
		// after the prefix make int.Parse throw.
		int nPopupIndex = (int.Parse(strItemRow) - 1) * 5 + int.Parse(strItemSlot) - 1;

		// The -1 result lets callers tell a slot past the end of the list apart from a real grade.
		// MixPopupItemTouch treats two -1 grades as "no action".
		if( nPopupIndex < 0 || nPopupIndex >= UserData.userInfo.hasMonster.Count)
		{
			return -1;
		}

		// A null entry at a valid index throws a NullReferenceException on monster.Dataindex.
		Monster monster = UserData.userInfo.hasMonster[nPopupIndex];
		string imageIndex = AutoXmlParser.Instance.getAttributeFind(strItemSheet, "idataindex", monster.Dataindex.ToString(), "iclass");

		// A missing sheet value counts as grade 1. A non-numeric one makes Convert.ToInt32 throw
		// FormatException.
		if(imageIndex != null)
		{
			return System.Convert.ToInt32(imageIndex);
		}
		
		return 1;
	}
	
	void resetItemSlotLabel(GameObject item)
	{
		// Only hides the label; its text and color stay in place for the next setItemSlotLabel
		// call.
		item.transform.FindChild("Label").GetComponent<UILabel>().gameObject.SetActive(false);
	}
	
	void setItemSlotLabel(GameObject item, string text, Color color, bool bIsActive)
	{
		// Sets the action label of a grid slot, such as a combine, upgrade or material tag, along
		// with its color and visibility.
		UILabel label = item.transform.FindChild("Label").GetComponent<UILabel>();
		label.text = text;
		label.color = color;
		label.gameObject.SetActive(bIsActive);
	}
	
	Monster getMonsterFromGameObject(GameObject obj)
	{
		// Same name-to-index mapping as GetItemGrade, but without a range check: an index outside
		// the list throws ArgumentOutOfRangeException.
		var strItemRow = obj.transform.parent.name.Replace("itemRow", string.Empty);
		
		var strItemSlot = obj.name.Replace("itemSlot", string.Empty);

		int nPopupIndex = (int.Parse(strItemRow) - 1) * 5 + int.Parse(strItemSlot) - 1;

		return UserData.userInfo.hasMonster[nPopupIndex];
	}

	void boolDelegate(bool b)
	{
	}

	public void deletePopupItemForHasFallower(GameObject objItem)
	{
		// Empties the inventory position behind a grid slot and blanks the slot. The hasMonster
		// list keeps its length.
		var strItemRow=objItem.transform.parent.name.Replace("itemRow", string.Empty);
		var strItemSlot=objItem.name.Replace("itemSlot", string.Empty);
		
		int nPopupIndex = (int.Parse(strItemRow) - 1) * 5 + int.Parse(strItemSlot) - 1;
		
		if(nPopupIndex != -1 && nPopupIndex < UserData.userInfo.hasMonster.Count)
		{
			Monster monster = UserData.userInfo.hasMonster[nPopupIndex];
			
			if(monster != null)
			{
				// The follower is looked up again by key, and the first non-null entry with an
				// equal M_key is the one that gets cleared.
				int tempPKey = getHasMonsterIndexForKey(monster.M_key);
				
				if(tempPKey != -1)
				{
					UserData.UserSaveData.invenItemIndexDic.Remove(UserData.userInfo.hasMonster[tempPKey].M_key);
					
					// Setting the entry to null, rather than removing it, keeps every other
					// follower's index, and so its slot, unchanged.
					UserData.userInfo.hasMonster[tempPKey] = null;
					
					objItem.GetComponent<UISprite>().atlas = UIAtlasManager.my.getAtlas("Public");
					objItem.GetComponent<UISprite>().spriteName = "ItemIcon_None";
					
					// Turns off every child of the slot, including markers, tabs, the label and
					// the selection highlight.
					for(int k=0; k < objItem.transform.childCount; k++)
					{
						objItem.transform.GetChild(k).gameObject.SetActive(false);
					}
				}
			}
		}
	}

	private int getHasMonsterIndexForKey(string i_key)
	{
		List<Monster> l_monList =UserData.userInfo.hasMonster;
		// Linear search that skips null entries. It returns the first matching index, or -1 when
		// no entry has the key.
		for(int i = 0; i < l_monList.Count; i ++ )
		{
			if(l_monList[i] != null)
			{
				if(l_monList[i].M_key.Equals(i_key))
				{
					return i;
				}
			}
		}
		return -1;
	}

	private Monster increaseMonsterEvo(GameObject obj, int nGrade)
	{
		// Raises EvolutionCount by one and adds an evolution bonus chosen by a random roll. It
		// edits the Monster object returned by getMonsterFromGameObject.
		Monster monster = getMonsterFromGameObject(obj);

		monster.EvolutionCount++;

		float pProbability = 0f;
		
		string strProbability = AutoXmlParser.Instance.getAttributeFind("mixrevolutionrate", "imixclass", nGrade.ToString(), "pprobability2");

		strProbability = strProbability.Replace("%", string.Empty);
		
		// The sheet stores the chance as a percent string. For example, "30%" becomes 30 * 0.01 =
		// 0.3.
		pProbability = float.Parse(strProbability) *0.01f;
		
		float randomChk = Random.Range(0f, 1f);
		
		// A roll at or below the chance uses fincreasevalue2, and every other roll uses
		// fincreasevalue1.
		if(randomChk <= pProbability)
		{
			string strEvoValue = AutoXmlParser.Instance.getAttributeFind("mixrevolutionrate", "imixclass", nGrade.ToString(), "fincreasevalue2");
			
			float fEvoValue = float.Parse(strEvoValue);
			
			// The bonus added is 1 minus the sheet value. A value of 0.8, for example, adds 0.2 to
			// Evolution, which raises the displayed stats by the 1 + Evolution factor.
			monster.Evolution += (1-fEvoValue);
		}
		else if(randomChk > pProbability)
		{
			string strEvoValue = AutoXmlParser.Instance.getAttributeFind("mixrevolutionrate", "imixclass", nGrade.ToString(), "fincreasevalue1");
			
			float fEvoValue = float.Parse(strEvoValue);
			
			monster.Evolution += (1-fEvoValue);
		}

		return monster;
	}
	
	//선택된 팔로워의 Key값을 가져온다
	public Monster GetKeyFromFallowerObject(GameObject objItem)
	{
		// Despite its name, this returns the whole Monster for the slot, not a key; callers read
		// M_key from it. There is no range check on the index.
		string strItemRow = objItem.transform.parent.name.Replace("itemRow", string.Empty);
		string strItemSlot = objItem.name.Replace("itemSlot", string.Empty);

		SI_Mgr.SystemLog("AltarMixPopup.cs 405 strItemRow=" + strItemRow + " strItemSlot=" + strItemSlot);

		int nPopupIndex = (int.Parse(strItemRow) - 1) * 5 + int.Parse(strItemSlot) - 1;

		SI_Mgr.SystemLog("AltarMixPopup.cs 412 UserData.userInfo.hasMonster.Count="+UserData.userInfo.hasMonster.Count + " nPopupIndex=" + nPopupIndex);
		
		return UserData.userInfo.hasMonster[nPopupIndex];
	}

	//조합 팝업창 합성,진화 버튼 클릭시
	private void AltarPopupMixEvoButtonTouch(GameObject go)
	{
		// HeroAltar is found by name in the scene. It performs the combine and evolve requests and
		// plays their animations.
		HeroAltar altar = GameObject.Find("HeroAltar").GetComponent<HeroAltar>();

		UISprite spButtonMix = go.GetComponent<UISprite>();

		// FButton_B is set only when both targets hold followers of equal grade, so this branch is
		// the combine.
		if(spButtonMix.spriteName.Equals("FButton_B"))
		{
			// The cost is parsed from the label that MixPopupItemTouch filled from the
			// followerstrengthen sheet.
			int requireFame = int.Parse(transform.FindChild("Gold/GLabel").GetComponent<UILabel>().text);

			// Only A's grade is checked against the cap of 5, because in this state B has the same
			// grade.
			int mixItemGrade = GetItemGrade("follower", curSelectedItemA);

			if (UserData.userInfo.resourcesGet(ResourcesName.famePoind) < requireFame)
			{
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("명예포인트가 부족합니다."));
			}
			else if(mixItemGrade >= 5)
			{
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("합성 한계레벨을 벗어나는 요청입니다."));
			} 
			else
			{
				string aKey = GetKeyFromFallowerObject(curSelectedItemA).M_key;
				
				string bKey = GetKeyFromFallowerObject(curSelectedItemB).M_key;

				// A follower that is mining cannot be used on either side.
				if(UserData.userInfo.isMonMiner(aKey) || UserData.userInfo.isMonMiner(bKey))
				{
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("채광중인 추종자는 합성에 사용될 수 없습니다."));
				}
				else
				{
					// The wait filter is shown before the request is sent. It blocks further input
					// until HeroAltar's startMixAnimation callback runs.
					GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/WaitFilter").gameObject.SetActive(true); // 응답 대기 필터 활성화 
					int nMixItemGrade = GetItemGrade("follower", curSelectedItemA);
					altar.RequestCombine(-1, nMixItemGrade, aKey, bKey, altar.startMixAnimation); // 조합창 합성버튼용
				}
			}
		}
		else if(spButtonMix.spriteName.Equals("FButton_C"))
		{
			// FButton_C means the two grades differ, so this branch is the upgrade: the
			// higher-grade follower is upgraded and the other one is used up.
			int requireFame = int.Parse(transform.FindChild("Gold/GLabel").GetComponent<UILabel>().text);

			if (UserData.userInfo.resourcesGet(ResourcesName.famePoind) < requireFame)
			{
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("명예포인트가 부족합니다."));
			}
			else
			{
				int final_class = GetItemGrade("follower", curSelectedItemA);

				int material_class = GetItemGrade("follower", curSelectedItemB);

				Monster final_monster = getMonsterFromGameObject(curSelectedItemA);

				Monster material_monster = getMonsterFromGameObject(curSelectedItemB);
				
				Monster finalEvoMonster = null;

				bool isMaterial = false;

				// The higher-class follower becomes the upgrade target, and the other is checked
				// for mining. FButton_C is set only when the grades differ, so one of these two
				// branches is expected to choose.
				if(final_class > material_class)
				{
					finalEvoMonster = final_monster;

					isMaterial = UserData.userInfo.isMonMiner(material_monster.M_key);
				}
				else if(material_class > final_class)
				{
					finalEvoMonster = material_monster;

					isMaterial = UserData.userInfo.isMonMiner(final_monster.M_key);
				}

				// A mining material blocks the upgrade, and so does a target already at
				// MaxEvolutionCount.
				if(isMaterial)
				{
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("채광중인 추종자는 재료로 사용할 수 없습니다."));
				}
				else if(finalEvoMonster.EvolutionCount >= finalEvoMonster.MaxEvolutionCount )
				{
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("더이상 강화할 수 없습니다."));
				}
				else
				{
					GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/WaitFilter").gameObject.SetActive(true); // 응답 대기 필터 활성화
					// RequestEvo receives the slot GameObjects themselves rather than keys, so the
					// slots must still map to the same followers when it reads them.
					altar.RequestEvo(-1, curSelectedItemA, curSelectedItemB, altar.startEvoAnimation); // 조합창 진화 버튼용
				}
			}
		}
	}

	private void AltarMixTargetTouch(GameObject go)
	{
		// Switches which target receives follower taps. Tapping the already selected target a
		// second time also removes the follower assigned to it.
		Transform selectEffect = null;

		UISprite itemSprite = null;

		if (curSelectedMixTarget != null)
		{
			selectEffect = curSelectedMixTarget.transform.FindChild("Select");

			itemSprite = curSelectedMixTarget.GetComponent<UISprite>();

			// Second tap on the same target: if it shows a follower, that side is cleared and the
			// combine or upgrade state is undone.
			if (curSelectedMixTarget == go) //목표 팔로워 버튼 두번 클릭시
			{
				// A target that still shows ItemIcon_None has no follower assigned, so there is
				// nothing to clear.
				if(selectEffect.gameObject.activeInHierarchy && itemSprite.spriteName != "ItemIcon_None")
				{
					Transform selectedItem = null;
					
					Transform mixTargetPallowerParent = null;
					
					if(go.name == "TargetItemA")
					{
						selectedItem = curSelectedItemA.transform;
						
						curSelectedItemA = null;

						// Select1 and Select2 under HeroAltar hold the 3D models for sides A and
						// B.
						mixTargetPallowerParent = GameObject.Find("HeroAltar").transform.FindChild("Select1");
					}
					else if(go.name == "TargetItemB")
					{
						selectedItem = curSelectedItemB.transform;
						
						curSelectedItemB = null;

						mixTargetPallowerParent = GameObject.Find("HeroAltar").transform.FindChild("Select2");
					}
					
					if(selectedItem != null)
					{
						itemSprite.atlas = UIAtlasManager.my.getAtlas("Public");
						itemSprite.spriteName = "ItemIcon_None";

						selectedItem.transform.FindChild("SelectItem").gameObject.SetActive(false);
						selectedItem.transform.FindChild("Label").GetComponent<UILabel>().text = string.Empty;

						if(mixTargetPallowerParent != null)
						{
							// Removes the model that CreateTouchedPallower placed for this side.
							Destroy(mixTargetPallowerParent.FindChild("Pallower").gameObject);
						}
						
						// With one side empty no action is possible, so the label on the remaining
						// selected slot is cleared as well.
						if(curSelectedItemA != null)
						{
							curSelectedItemA.transform.FindChild("Label").GetComponent<UILabel>().text  = string.Empty;
						}
						
						if(curSelectedItemB != null)
						{
							curSelectedItemB.transform.FindChild("Label").GetComponent<UILabel>().text = string.Empty;
						}
						
						// Back to the idle button, zero cost and the idle label, the same as after
						// initSelected.
						transform.FindChild("ButtonMix").GetComponent<UISprite>().spriteName = "FButton_A";
						transform.FindChild("Gold/GLabel").GetComponent<UILabel>().text = "0" ;
						
						transform.FindChild("Altar_label07").gameObject.SetActive(true);
						transform.FindChild("Altar_label08").gameObject.SetActive(false);
						transform.FindChild("Altar_label09").gameObject.SetActive(false);
					}
				}

				// The highlight is switched off here but turned back on at the end of the method,
				// so the tapped target stays selected after a double tap.
				selectEffect.gameObject.SetActive(false);
			}
			else
			{
				selectEffect.gameObject.SetActive(false);
				curSelectedMixTarget = null;
			}
		}
		
		// In every path the tapped target becomes the current target and gets the highlight.
		curSelectedMixTarget = go;
		go.transform.FindChild("Select").gameObject.SetActive(true);
	}

	private void CreateTouchedPallower(string targetIndex)
	{
		// Looks up the follower's model index in the sheet and instantiates the matching prefab as
		// a display model for the current side. The lookup in prefabDic throws
		// KeyNotFoundException if the index has no prefab.
		string str3DIndex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", targetIndex, "iimageindex");

		Transform pallower = ((GameObject)Instantiate(YMManager.my.prefabDic[str3DIndex])).transform;

		// The copy stays inactive while it is re-parented and its components are swapped, and it
		// is switched on only at the end.
		pallower.gameObject.SetActive(false);

		Transform popupCha = GameObject.Find("HeroAltar").transform;
		
		Transform selectPoint = null;
		
		// The anchor is chosen by the current target: Select1 for A and Select2 for B.
		if(curSelectedMixTarget == mixTargetA)
		{
			selectPoint = popupCha.FindChild("Select1");
		}
		else if(curSelectedMixTarget == mixTargetB)
		{
			selectPoint = popupCha.FindChild("Select2");
		}
		
		// Only one model is kept per side, so any model already there is removed first.
		if(selectPoint.FindChild("Pallower") != null)
		{
			Destroy(selectPoint.FindChild("Pallower").gameObject);
		}

		pallower.transform.parent = selectPoint;
		
		pallower.name = "Pallower";
		
		pallower.transform.localPosition = Vector3.zero;
		pallower.transform.localScale = Vector3.one;
		pallower.transform.localEulerAngles = Vector3.zero;

		// Strips the battle, state machine and NavMeshAgent components so the copy works only as a
		// display, and adds Cha1 in their place.
		Destroy(pallower.gameObject.GetComponent<CharBattle>());
		Destroy(pallower.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
		Destroy(pallower.gameObject.GetComponent<NavMeshAgent>());

		pallower.gameObject.AddComponent<Cha1>();

		pallower.gameObject.SetActive(true);

		selectPoint.gameObject.SetActive(true);
	}

	//모드 버튼 클릭시
	private void ModeButtonTouch(GameObject go)
	{
		// Opens the sort popup and marks the current sort type. Then this popup is hidden.
		altarUI.transform.FindChild("SortPopup").gameObject.SetActive(true);

		var goTemp = altarUI.transform.FindChild("SortPopup/Sort_Fallow");

		StringBuilder sb = new StringBuilder();


		for(int i = 0 ; i < goTemp.childCount ; i++)
		{
			sb = new StringBuilder();

			sb.Append("Fallow_");

			// The "00" format pads the number to two digits. For example, i = 3 looks up
			// "Fallow_03".
			sb.Append(i.ToString("00"));

			Transform goFallow = goTemp.FindChild(sb.ToString());

			UISprite slotSprite = goFallow.gameObject.GetComponent<UISprite>();

			sb = new StringBuilder();

			sb.Append("FollowSort_");

			sb.Append(i.ToString("00"));

			// The child index is cast to invenSortMonType, so the children must follow the enum's
			// order. The current type gets FollowSort_ii, and every other type gets
			// FollowSort_ii_.
			if(altarUI.curMonSortType != (invenSortMonType)i)
			{
				sb.Append("_");
			}

			slotSprite.spriteName = sb.ToString();
		}

		gameObject.SetActive(false);
	}

	private IEnumerator SlotEffectEnd(Transform effect)
	{
		// Hides a slot's SlotEffect one second after MixPopupItemTouch turns it on.
		yield return new WaitForSeconds(1);

		effect.gameObject.SetActive(false);
	}
	private void MixPopupItemTouch(GameObject go)
	{
		// Assigns the tapped follower to the current target, then recomputes the mix button, the
		// cost and the action labels from both targets' grades. Slots already assigned to A or B
		// are ignored.
		if(curSelectedItemA == go || curSelectedItemB == go)
		{
			return;
		}

		// A lock slot offers to expand the follower inventory. On success, HeroAltar's
		// AltarMixPopupReset coroutine is started by name and a confirmation message is shown.
		if(go.GetComponent<UISprite>().spriteName == "ItemIcon_Lock")
		{
			CustomDelegate yesAction = delegate{

				UserData.userInfo.buymonInv(delegate{

					SelsaTra.ResetPublicResource();

					HeroAltar ha = GameObject.Find("HeroAltar").GetComponent<HeroAltar>();

					ha.StartCoroutine("AltarMixPopupReset");

					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("추종자 인벤토리가 확장되었습니다."));
				});
			};

			PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("추종자 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), yesAction, null);
			return;
		}
		var strItemRow = go.transform.parent.name.Replace("itemRow", string.Empty);
		var strItemSlot = go.name.Replace("itemSlot", string.Empty);
		
		// Same name-to-index mapping as GetItemGrade. A lock slot has already returned, but an
		// index past the end of hasMonster still throws.
		int nPopupIndex = (int.Parse(strItemRow) - 1) * 5 + int.Parse(strItemSlot) - 1;

		Monster monster = null;

		if(nPopupIndex != -1)
		{
 			monster = UserData.userInfo.hasMonster[nPopupIndex];
		}

		if(monster != null)
		{
			// Followers in use or mining cannot be mixed; they stay unselectable and the tap has
			// no effect.
			if(monster.UseCharIndex > 0)
			{
				return;
			}

			if(UserData.userInfo.isMonMiner(monster.M_key))
			{
				return;
			}

			// The follower previously on this side loses its highlight and label before the new
			// one takes its place.
			if(curSelectedMixTarget == mixTargetA)
			{
				if (curSelectedItemA != null)
				{
					curSelectedItemA.transform.FindChild("SelectItem").gameObject.SetActive(false);
					resetItemSlotLabel(curSelectedItemA);
				}
			}
			else if(curSelectedMixTarget == mixTargetB)
			{
				if (curSelectedItemB != null)
				{
					curSelectedItemB.transform.FindChild("SelectItem").gameObject.SetActive(false);
					resetItemSlotLabel(curSelectedItemB);
				}
			}
			
			go.transform.FindChild("SelectItem").gameObject.SetActive(true);

			string strItemSheet = "follower";

			string strItemHpKey = "ihp";
			string strItemAttKey = "iatt";
			string strItemDefKey = "idef";
			string strItemMdefKey = "iskilldef";

			string nowIndex = monster.Dataindex.ToString();

			// String.Remove(4, 4) needs Dataindex to have at least eight digits. With fewer digits
			// it throws ArgumentOutOfRangeException.
			string nowIndex_new = nowIndex.Remove(4, 4);

			string strItemDesc = AutoXmlParser.Instance.getAttributeFind(strItemSheet, "idataindex", monster.Dataindex.ToString(), LanguageMgr._Instance.getSheetLanguageString("sdescription"));
			strItemDesc = strItemDesc.Replace("\\n", "\n");

			// Descriptions with at least three '_'-separated parts use only the third part. For
			// example, "a_b_text" gives "text". Any other description is used whole.
			string[] temp = strItemDesc.Split('_');

			string tdesc;

			if(temp.Length >= 3)
			{
				tdesc = temp[2];
			}
			else
			{
				tdesc = strItemDesc;
			}

			string hpValue = AutoXmlParser.Instance.getAttributeFind(strItemSheet, "idataindex", monster.Dataindex.ToString(), strItemHpKey);
			// The placeholders #1 to #4 are replaced by the raw sheet values ihp, iatt, idef and
			// iskilldef, without evolution scaling.
			tdesc = tdesc.Replace("#1", hpValue);

			string attValue = AutoXmlParser.Instance.getAttributeFind(strItemSheet, "idataindex", monster.Dataindex.ToString(), strItemAttKey);
			tdesc = tdesc.Replace("#2", attValue);

			string defValue = AutoXmlParser.Instance.getAttributeFind(strItemSheet, "idataindex", monster.Dataindex.ToString(), strItemDefKey);
			tdesc = tdesc.Replace("#3", defValue);

			string mdefValue = AutoXmlParser.Instance.getAttributeFind(strItemSheet, "idataindex", monster.Dataindex.ToString(), strItemMdefKey);
			tdesc = tdesc.Replace("#4", mdefValue);

			// Four parents up from a slot (row, item parent, scroll view) is this popup, which
			// holds the ItemInfo label.
			go.transform.parent.parent.parent.parent.FindChild("ItemInfo/Label").gameObject.GetComponent<UILabel>().text = tdesc;

			// DetailButtonTouch opens details for this slot.
			curLastSelectedFollower = go.transform;
			UISprite sprite = null;

			if(curSelectedMixTarget == mixTargetA)
			{
				curSelectedItemA = go;

				sprite = mixTargetA.GetComponent<UISprite>();

				Transform slotEffect = mixTargetA.transform.FindChild("SlotEffect");

				slotEffect.gameObject.SetActive(true);

				// Because the coroutine is started by name, StopCoroutine("SlotEffectEnd") can
				// stop it.
				StartCoroutine("SlotEffectEnd", slotEffect);

				SoundManager.my.effectSoundPlay("item_equip");
			}
			if(curSelectedMixTarget == mixTargetB)
			{
				curSelectedItemB = go;
				sprite = mixTargetB.GetComponent<UISprite>();
				Transform slotEffect = mixTargetB.transform.FindChild("SlotEffect");

				slotEffect.gameObject.SetActive(true);

				StartCoroutine("SlotEffectEnd", slotEffect);

				SoundManager.my.effectSoundPlay("item_equip");
			}

			Transform mixButton = transform.FindChild("ButtonMix");
			
			UISprite spButtonMix = mixButton.GetComponent<UISprite>();
			
			// Resets to idle first, so a single assigned side leaves the button idle.
			spButtonMix.spriteName = "FButton_A";

			transform.FindChild("Altar_label07").gameObject.SetActive(true);
			transform.FindChild("Altar_label08").gameObject.SetActive(false);
			transform.FindChild("Altar_label09").gameObject.SetActive(false);

			// An action becomes available only when both sides hold a follower.
			if(curSelectedItemA != null && curSelectedItemB != null)
			{
				int nItemAGrade = GetItemGrade(strItemSheet, curSelectedItemA);
				int nItemBGrade = GetItemGrade(strItemSheet, curSelectedItemB);

				// Both indexes out of range leave the button idle, with zero cost.
				if(nItemAGrade == -1 && nItemBGrade == -1)
				{
					curSelectedItemA.transform.FindChild("SelectItem").GetComponent<UISprite>().spriteName = "Icon_Select_Default";
					curSelectedItemB.transform.FindChild("SelectItem").GetComponent<UISprite>().spriteName = "Icon_Select_Default";
					
					resetItemSlotLabel(curSelectedItemA);
					resetItemSlotLabel(curSelectedItemB);
					
					transform.FindChild("Gold/GLabel").GetComponent<UILabel>().text = "0";
				}
				else if(nItemAGrade == nItemBGrade)
				{
					// Equal grades set up a combine: button FButton_B, label 08, and a combine tag
					// on both slots.
					Transform mixButton1 = transform.FindChild("ButtonMix");
					
					UISprite spButtonMix1 = mixButton1.GetComponent<UISprite>();
					
					spButtonMix1.spriteName = "FButton_B";
					
					transform.FindChild("Altar_label07").gameObject.SetActive(false);
					transform.FindChild("Altar_label08").gameObject.SetActive(true);
					transform.FindChild("Altar_label09").gameObject.SetActive(false);
					
					curSelectedItemA.transform.FindChild("SelectItem").GetComponent<UISprite>().spriteName = "Icon_Select_Mix";
					curSelectedItemB.transform.FindChild("SelectItem").GetComponent<UISprite>().spriteName = "Icon_Select_Mix";

					setItemSlotLabel(curSelectedItemA, LanguageMgr._Instance.getInCodeLanguageString("합성"), new Color(255, 255, 0), true);
					setItemSlotLabel(curSelectedItemB, LanguageMgr._Instance.getInCodeLanguageString("합성"), new Color(255, 255, 0), true);

					// The cost row is keyed by the sum of the two grades. For example, grades 2
					// and 2 look up imixclass "4".
					string goldValue2 = AutoXmlParser.Instance.getAttributeFind("followerstrengthen", "imixclass", "" + (nItemAGrade + nItemBGrade), "imixcost");
					transform.FindChild("Gold/GLabel").GetComponent<UILabel>().text = goldValue2;
				}
				else if(nItemAGrade != nItemBGrade)
				{
					// Unequal grades set up an upgrade: button FButton_C and label 09.
					Transform mixButton1 = transform.FindChild("ButtonMix");
					
					UISprite spButtonMix1 = mixButton1.GetComponent<UISprite>();
					
					spButtonMix1.spriteName = "FButton_C";
					
					transform.FindChild("Altar_label07").gameObject.SetActive(false);
					transform.FindChild("Altar_label08").gameObject.SetActive(false);
					transform.FindChild("Altar_label09").gameObject.SetActive(true);
					
					curSelectedItemA.transform.FindChild("SelectItem").GetComponent<UISprite>().spriteName = "Icon_Select_Upgrade";
					curSelectedItemB.transform.FindChild("SelectItem").GetComponent<UISprite>().spriteName = "Icon_Select_Upgrade";
					
					string strCurSelGrade = null;
					// The higher grade is tagged as the upgrade target and the lower one as
					// material.
					if(nItemAGrade > nItemBGrade)
					{
						setItemSlotLabel(curSelectedItemA, LanguageMgr._Instance.getInCodeLanguageString("강화"), new Color(0, 255, 0), true);
						setItemSlotLabel(curSelectedItemB, LanguageMgr._Instance.getInCodeLanguageString("재료"), new Color(0, 255, 0), true);

						strCurSelGrade = nItemAGrade.ToString();
					}
					else if(nItemAGrade < nItemBGrade)
					{
						setItemSlotLabel(curSelectedItemA, LanguageMgr._Instance.getInCodeLanguageString("재료"), new Color(0, 255, 0), true);
						setItemSlotLabel(curSelectedItemB, LanguageMgr._Instance.getInCodeLanguageString("강화"), new Color(0, 255, 0), true);

						strCurSelGrade = nItemBGrade.ToString();
					}
					
					if(strCurSelGrade != null)
					{
						// The upgrade cost also uses the grade sum, so grades 3 and 1 read the
						// same imixclass "4" row as a 2 and 2 combine.
						string goldValue1 = AutoXmlParser.Instance.getAttributeFind("followerstrengthen", "imixclass", "" + (nItemAGrade + nItemBGrade), "imixcost");
						transform.FindChild("Gold/GLabel").GetComponent<UILabel>().text = goldValue1;
					}
				}
			}

			// The target's icon is set last. sprite is non-null only when the current target is A
			// or B.
			string spriteIndex = AutoXmlParser.Instance.getAttributeFind(strItemSheet, "idataindex", monster.Dataindex.ToString(), "iiconindex");

			string atlasName = UIAtlasManager.my.getSpriteAtlasName(spriteIndex);
			sprite.atlas = UIAtlasManager.my.getAtlas(atlasName);
			sprite.spriteName = spriteIndex;

			// Places the 3D model for this follower under HeroAltar on the current side.
			CreateTouchedPallower(nowIndex);
		}
	}

	//팔로워 세부 정보 버튼 클릭시
	private void DetailButtonTouch(GameObject go)
	{
		// Opens the follower detail popup for the last slot assigned to a target, with its result
		// button hidden.
		if(curLastSelectedFollower != null)
		{
			var nSlotNum = int.Parse(curLastSelectedFollower.name.Replace("itemSlot", string.Empty));
			var nRowNum = int.Parse(curLastSelectedFollower.parent.name.Replace("itemRow", string.Empty));

			// Same mapping as elsewhere. For example, itemRow2/itemSlot5 gives (2 - 1) * 5 + (5 -
			// 1) = 9.
			int nPopupIndex = ((nRowNum - 1) * 5) + (nSlotNum - 1);

			Monster monster = UserData.userInfo.hasMonster[nPopupIndex];

			PublicPopup.monPublicPopupOpen(monster);

			PublicPopup.My.transform.FindChild("Fallower_Popup_Cha/ResultButton").gameObject.SetActive(false);
		}
	}
}
