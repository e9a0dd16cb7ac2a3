using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialGoldMinePopup : MonoBehaviour
{
	private GameObject curSelectedTarget;
	private TutorialGoldMineUI mineUI;
	private TutorialGoldMine2 goldMine;
	private Gold.STMineLine mineLine;
	public List<int> popupHasMonster;

	public void setRelease()
	{
		if (this.popupHasMonster.Count > 0)
		{
			Transform transform = base.transform.FindChild("PopupBottom");
			for (int i = 0; i < transform.childCount; i++)
			{
				UISprite component = transform.GetChild(i).FindChild("None_FllowerA").GetComponent<UISprite>();
				component.atlas = UIAtlasManager.my.getAtlas("Public");
				component.spriteName = "ItemIcon_None";
			}
			Transform transform2 = base.transform.FindChild("Scroll View/Scroll ItemParent");
			Transform transform3 = transform2.GetChild(0);
			for (int j = 0; j < transform3.childCount; j++)
			{
				Transform child = transform3.GetChild(j);
				UISprite component2 = child.FindChild("None_FllowerA").GetComponent<UISprite>();
				component2.atlas = UIAtlasManager.my.getAtlas("Public");
				component2.spriteName = "ItemIcon_None";
				child.FindChild("Mining").gameObject.SetActive(false);
				child.FindChild("Select").gameObject.SetActive(false);
				child.FindChild("CostFilter").gameObject.SetActive(false);
				child.gameObject.GetComponent<UISprite>();
			}
			if (transform2.childCount > 1)
			{
				for (int k = 1; k < transform2.childCount; k++)
				{
					UnityEngine.Object.Destroy(transform2.GetChild(k).gameObject);
				}
			}
			this.popupHasMonster.Clear();
		}
	}

	private void ButtonTouch(GameObject obj)
	{
		if (this.goldMine.nTutorialStep == 50 && (obj.name == "BackButton" || obj.name == "Filter"))
		{
			this.goldMine.nTutorialStep = 60;
			this.mineUI.tutorialLabel.gameObject.SetActive(true);
			this.mineUI.tutorialLabel.GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("저장고가 가득 차면\\n일꾼은 더 이상 일을 하지 않으니");
			this.mineUI.tutorialLabel.localPosition = new Vector3(0f, 200f, 0f);
			SelsaTra.ResetGuideEffect(this.goldMine.transform, this.goldMine.guideEffect);
			this.goldMine.guideEffect = SelsaTra.setGuideEffect(this.goldMine.transform.FindChild("Production Mine_AA_1/Cart"), this.goldMine.transform.FindChild("Arrow2"), 0.5f);
			this.goldMine.guideEffect.localEulerAngles = new Vector3(90f, 180f, 0f);
			this.goldMine.Invoke("TutorialInvoke", 1.5f);
			base.gameObject.SetActive(false);
		}
	}

	private void ItemSlotTouch(GameObject obj)
	{
		Monster monsterInfo = obj.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
		if (monsterInfo == null)
		{
			return;
		}
		if (!this.IsMiner(monsterInfo))
		{
			return;
		}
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

	public void ResetTapMark(bool isActive)
	{
		Transform transform = base.transform.FindChild("PopupBottom");
		for (int i = 0; i < transform.childCount; i++)
		{
			Monster monster = null;
			Transform transform2 = transform.GetChild(i);
			monster = transform2.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
			if (monster == null)
			{
				transform2.FindChild("Tap").gameObject.SetActive(isActive);
			}
			else
			{
				transform2.FindChild("Tap").gameObject.SetActive(false);
			}
		}
	}

	public Transform getBottomItemSlot(string strM_key)
	{
		Transform transform = base.transform.FindChild("PopupBottom");
		for (int i = 0; i < transform.childCount; i++)
		{
			Monster monster = null;
			Transform transform2 = transform.GetChild(i);
			monster = transform2.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
			if (monster != null)
			{
				if (monster.M_key == strM_key)
				{
					return transform2;
				}
			}
		}
		return null;
	}

	public Transform getItemSlot(string strM_key)
	{
		Transform transform = base.transform.FindChild("Scroll View/Scroll ItemParent");
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			for (int j = 0; j < child.childCount; j++)
			{
				Monster monster = null;
				Transform child2 = child.GetChild(j);
				monster = child2.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
				if (monster != null)
				{
					if (monster.M_key == strM_key)
					{
						return child2;
					}
				}
			}
		}
		return null;
	}

	private void BottomItemSlotTouch(GameObject obj)
	{
		if (this.curSelectedTarget == null)
		{
			Monster monsterInfo = obj.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
			if (monsterInfo != null)
			{
				string m_key = monsterInfo.M_key;
				this.goldMine.ReleaseEquipedMiner(monsterInfo);
				Transform transform = base.transform.FindChild("Scroll View/Scroll ItemParent");
				Transform itemSlot = this.getItemSlot(m_key);
				itemSlot.FindChild("Mining").gameObject.SetActive(false);
				obj.GetComponent<GoldMinePopupItemSlot>().MonsterInfo = null;
				UISprite component = obj.transform.FindChild("None_FllowerA").GetComponent<UISprite>();
				component.atlas = UIAtlasManager.my.getAtlas("Public");
				component.spriteName = "ItemIcon_None";
				string str = "BottomItemSlot";
				int num = int.Parse(obj.name.Remove(0, str.Length)) - 1;
				string attributeFind = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monsterInfo.Dataindex.ToString(), "iimageindex");
				Transform transform2 = this.goldMine.transform.FindChild("Production Mine_AA_" + (this.mineLine.nLine + 1));
				this.goldMine.DeleteMiner(transform2, num + 1);
				transform2.FindChild("Character/" + (num + 1)).gameObject.SetActive(false);
			}
		}
		else
		{
			Monster monsterInfo2 = this.curSelectedTarget.GetComponent<GoldMinePopupItemSlot>().MonsterInfo;
			GoldMinePopupItemSlot component2 = obj.GetComponent<GoldMinePopupItemSlot>();
			Monster monsterInfo3 = component2.MonsterInfo;
			string str2 = "BottomItemSlot";
			int num2 = int.Parse(obj.name.Remove(0, str2.Length)) - 1;
			if (this.goldMine.EquipMiner(this.mineLine.nLine, num2, monsterInfo2))
			{
				if (monsterInfo3 != null)
				{
					Transform itemSlot2 = this.getItemSlot(monsterInfo3.M_key);
					itemSlot2.FindChild("Mining").gameObject.SetActive(false);
				}
				component2.MonsterInfo = monsterInfo2;
				UISprite component3 = this.curSelectedTarget.transform.FindChild("None_FllowerA").GetComponent<UISprite>();
				UISprite component4 = obj.transform.FindChild("None_FllowerA").GetComponent<UISprite>();
				component4.atlas = component3.atlas;
				component4.spriteName = component3.spriteName;
				Transform transform3 = this.goldMine.transform.FindChild("Production Mine_AA_" + (this.mineLine.nLine + 1));
				string attributeFind2 = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monsterInfo2.Dataindex.ToString(), "iimageindex");
				transform3.FindChild("Character/" + (num2 + 1)).gameObject.SetActive(true);
				this.goldMine.CreateMiner(transform3, num2 + 1, attributeFind2);
				this.curSelectedTarget.transform.FindChild("Mining").gameObject.SetActive(true);
				this.curSelectedTarget.transform.FindChild("Select").gameObject.SetActive(false);
				this.curSelectedTarget = null;
			}
		}
		this.ResetTapMark(false);
	}

	public void OnEnable()
	{
		if (this.popupHasMonster == null)
		{
			this.popupHasMonster = new List<int>();
		}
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
		if (this.popupHasMonster.Count % 5 != 0)
		{
			int num = 5 - this.popupHasMonster.Count % 5;
			for (int j = 0; j < num; j++)
			{
				this.popupHasMonster.Add(-1);
			}
		}
		if (this.popupHasMonster.Count < 20)
		{
			int num2 = 20 - this.popupHasMonster.Count;
			for (int k = 0; k < num2; k++)
			{
				this.popupHasMonster.Add(-1);
			}
		}
		Transform transform = base.transform.FindChild("Scroll View/Scroll ItemParent");
		if (transform.childCount != 1)
		{
			return;
		}
		Transform transform2 = transform.GetChild(0);
		int num3 = this.popupHasMonster.Count / 5;
		for (int l = 0; l < num3; l++)
		{
			Transform transform3 = transform2;
			if (l > 0)
			{
				transform3 = ((GameObject)UnityEngine.Object.Instantiate(transform2.gameObject)).transform;
				transform3.parent = transform;
				transform3.localScale = transform2.localScale;
				transform3.localEulerAngles = transform2.localEulerAngles;
				transform3.localPosition = transform2.localPosition + (float)l * (Vector3.down * 80f);
				transform3.name = "itemRow" + (l + 1);
			}
			if (l == (UserData.userInfo.hasMonster.Count + 4) / 5)
			{
				for (int m = 0; m < transform3.childCount; m++)
				{
					Transform child = transform3.GetChild(m);
					for (int n = 0; n < child.childCount; n++)
					{
						child.GetChild(n).gameObject.SetActive(false);
					}
					child.FindChild("Lock_FllowerA").gameObject.SetActive(true);
				}
				return;
			}
			else
			{
				for (int num4 = 0; num4 < transform3.childCount; num4++)
				{
					Monster monster2 = null;
					int index = this.popupHasMonster[l * 5 + num4];
					UISprite component = transform3.GetChild(num4).FindChild("None_FllowerA").gameObject.GetComponent<UISprite>();
					if (index != -1)
					{
						monster2 = UserData.userInfo.hasMonster[index];
					}
					if (monster2 != null)
					{
						string str = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster2.Dataindex.ToString(), "iiconindex");
						string spriteAtlasName = UIAtlasManager.my.getSpriteAtlasName(str);
						component.atlas = UIAtlasManager.my.getAtlas(spriteAtlasName);
						component.spriteName = str;
						Transform transform4 = transform3.GetChild(num4).transform;
						Transform transform5 = transform4.FindChild("Mining");
						GameObject gameObject = transform5.gameObject;
						transform4.GetComponent<GoldMinePopupItemSlot>().MonsterInfo = monster2;
						if (this.IsMiner(monster2))
						{
							UISprite component2 = transform4.FindChild("None_FllowerA").GetComponent<UISprite>();
							component2.color = Color.white;
							if (this.goldMine.IsEquipedFollower(monster2))
							{
								transform4.FindChild("Mining").gameObject.SetActive(true);
							}
							else
							{
								transform4.FindChild("Mining").gameObject.SetActive(false);
							}
						}
						else
						{
							UISprite component3 = transform4.FindChild("None_FllowerA").GetComponent<UISprite>();
							component3.color = Color.gray;
							transform4.FindChild("Mining").gameObject.SetActive(false);
						}
						int itemCost = this.GetItemCost(transform4);
						transform4.FindChild("CostFilter").gameObject.SetActive(true);
						if (itemCost > -1)
						{
							transform4.FindChild("CostFilter/Label").GetComponent<UILabel>().text = itemCost.ToString();
						}
						else
						{
							transform4.FindChild("CostFilter/Label").GetComponent<UILabel>().text = "0";
						}
					}
					else
					{
						component.atlas = UIAtlasManager.my.getAtlas("Public");
						component.spriteName = "ItemIcon_None";
						transform3.GetChild(num4).transform.FindChild("Mining").gameObject.SetActive(false);
						transform3.GetChild(num4).transform.FindChild("CostFilter").gameObject.SetActive(false);
						transform3.GetChild(num4).transform.FindChild("None_FllowerA").GetComponent<UISprite>().color = Color.white;
					}
				}
			}
		}
	}

	private int GetItemCost(Transform slot)
	{
		string text = slot.parent.name.Replace("itemRow", string.Empty);
		string text2 = slot.name.Replace("itemSlot", string.Empty);
		int index = (int.Parse(text) - 1) * 5 + int.Parse(text2) - 1;
		int index2 = this.popupHasMonster[index];
		if (index2 == -1)
		{
			return -1;
		}
		Monster monster = UserData.userInfo.hasMonster[index2];
		string attributeFind = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", monster.Dataindex.ToString(), "icommandcost");
		if (attributeFind != null)
		{
			return Convert.ToInt32(attributeFind);
		}
		return 1;
	}

	private bool IsMiner(Monster item)
	{
		string attributeFind = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", item.Dataindex.ToString(), "itype");
		if (attributeFind == "4")
		{
			return true;
		}
		return false;
	}

	private void setLineGuage(Gold.STMineLine line)
	{
		int num = 0;
		for (int i = 0; i < line.mine.EquipFollowerIndexs.Length; i++)
		{
			if (line.mine.EquipFollowerIndexs[i] != -1)
			{
				num++;
			}
		}
		if (num <= 0)
		{
			Transform transform = base.transform.FindChild("Gold_Bar_Frame/Label");
			if (transform.gameObject.activeInHierarchy)
			{
				transform.GetComponent<UILabel>().text = "0/5";
			}
			Transform transform2 = base.transform.FindChild("Gold_Bar_Frame/Gold_Bar");
			if (transform2.gameObject.activeInHierarchy)
			{
				transform2.GetComponent<UISprite>().fillAmount = 0f;
			}
			long num2 = long.Parse(AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", string.Empty + line.mine.StorageLevel, "ivisiblesupply"));
			base.transform.FindChild("Gold_Bar_Frame/Label").GetComponent<UILabel>().text = "0/" + num2;
			base.transform.FindChild("Gold_Bar_Frame/Gold_Bar").GetComponent<UISprite>().fillAmount = 0f;
			return;
		}
		base.transform.FindChild("Gold_Bar_Frame/Label").GetComponent<UILabel>().text = string.Empty + num + "/5";
		base.transform.FindChild("Gold_Bar_Frame/Gold_Bar").GetComponent<UISprite>().fillAmount = float.Parse(num.ToString()) * 0.2f;
		long nowSupplyLimit = long.Parse(AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", string.Empty + line.mine.StorageLevel, "ivisiblesupply"));
		long num3 = long.Parse(this.goldMine.getNowGold(line));
		if (num3 > nowSupplyLimit)
		{
			num3 = nowSupplyLimit;
		}
		if (num3 < 0L)
		{
			num3 = 0L;
		}
		base.transform.FindChild("Gold_Bar_Frame/Label").GetComponent<UILabel>().text = string.Empty + num3 + "/" + nowSupplyLimit;
		float num4 = (float)num3;
		float num5 = nowSupplyLimit;
		base.transform.FindChild("Gold_Bar_Frame/Gold_Bar").GetComponent<UISprite>().fillAmount = num4 / num5;
	}

	public void setMineInfo(Gold.STMineLine _mineLine)
	{
		this.mineLine = _mineLine;
		base.transform.FindChild("MineLineName/Label").GetComponent<UILabel>().text = _mineLine.strLineName;
		base.transform.FindChild("StorageLV").GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("저장고 (LV") + _mineLine.mine.StorageLevel + ")";
		this.setLineGuage(this.mineLine);
		int num = _mineLine.mine.EquipFollowerIndexs.Length;
		for (int i = 0; i < num; i++)
		{
			if (_mineLine.mine.EquipFollowerIndexs[i] != -1)
			{
				UISprite component = base.transform.FindChild("PopupBottom/BottomItemSlot" + (i + 1) + "/None_FllowerA").GetComponent<UISprite>();
				component.atlas = UIAtlasManager.my.getAtlas("IconFllower");
				component.spriteName = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", string.Empty + _mineLine.mine.EquipFollowerIndexs[i], "iiconindex");
				int count = UserData.userInfo.hasMonster.Count;
				for (int j = 0; j < count; j++)
				{
					Monster monster = UserData.userInfo.hasMonster[j];
					if (monster != null && _mineLine.mine.EquipFollowerList[i] == monster.M_key)
					{
						Transform transform = base.transform.FindChild("PopupBottom/BottomItemSlot" + (i + 1));
						transform.GetComponent<GoldMinePopupItemSlot>().MonsterInfo = monster;
					}
				}
			}
		}
	}

	private void LeftButtonTouch(GameObject obj)
	{
		this.goldMine.ReOpenPopup(this.mineLine.nLine - 1);
	}

	private void RightButtonTouch(GameObject obj)
	{
		this.goldMine.ReOpenPopup(this.mineLine.nLine + 1);
	}
}
