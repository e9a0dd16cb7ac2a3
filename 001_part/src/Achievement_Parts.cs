/*
 * Displays one achievement-reward row. SetAchievementPartsInfo reads row _nIdx of the
 * achievementreward table and shows up to five medal slots, the reward icon or amount, and a claim
 * button that is enabled only once every listed medal is owned. Awake must run first, because it
 * caches the child widgets that the setter writes to. OnTouch routes touches by object name: the
 * claim button calls Network_Reward, the reward icon opens an item or monster popup, and a medal
 * slot is reported upward as an AchievenmentParts. OnTouch, OnEnable and Network_Reward share
 * _bGet, which blocks repeated claims.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementParts : MonoBehaviour {

	private int			_nIdx = -1;
	private UILabel		_lbText;

	private UISprite	_sprIcon;
	private UILabel		_lbCnt;
	private string 		_strReward = string.Empty;
	private string 		_stRewardIdx = string.Empty;
	private UISprite[]	_sprarrIcon;
	private UILabel[]	_lbarrLabel;

	private bool _bGet	= false;

	void Awake() {
		_lbText = transform.FindChild("TitleLabel").GetComponent<UILabel>();
		_sprIcon = transform.FindChild("Reward_Icon").GetComponent<UISprite>();
		_lbCnt = transform.FindChild("CntLabel").GetComponent<UILabel>();
		// Slots are children named "1" to "5", each holding an "Order" sprite and a "Label", so
		// array index i maps to child i+1.
		_sprarrIcon = new UISprite[5];
		_lbarrLabel = new UILabel[5];
		for(int i = 0 ; i < 5 ; ++i) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append((i+1).ToString());
			sb.Append("/Order");
			_sprarrIcon[i] = transform.FindChild(sb.ToString()).GetComponent<UISprite>();
			sb = new System.Text.StringBuilder();
			sb.Append((i+1).ToString());
			sb.Append("/Label");
			_lbarrLabel[i] = transform.FindChild(sb.ToString()).GetComponent<UILabel>();
		}
	}

	void OnEnable() {
		// Clears the claim lock each time the row is shown again, so a claim that failed earlier
		// can be retried.
		_bGet = false;
	}

	void OnTouch(GameObject go) {
		switch(go.name) {
		case "Reward":
			// While a claim is in progress, or after the server refused one, _bGet stays true and
			// taps are ignored until a success resets it or the row is re-enabled.
			if(_bGet == true) {
				return;
			}
			_bGet = true;
			Network_Reward();
			break;

		case "Reward_Icon":
			// Relies on SetAchievementPartsInfo having filled _strReward, since int.Parse throws
			// on the empty default. Types 0 to 2 are items, 3 is a follower shown as a Monster,
			// and other types open nothing.
			switch(int.Parse(_strReward)) {
			case 0:
			case 1:
			case 2: {
				Item item = new Item(int.Parse(_stRewardIdx), 0, 0);
				PublicPopup.itemPublicPopupOpen(item);
				break;
			}
			case 3: {
				Monster mon = new Monster(int.Parse(_stRewardIdx), 0f, 0);
				PublicPopup.monPublicPopupOpen(mon);
				break;
			}
			}
			break;

		case "1":
		case "2":
		case "3":
		case "4":
		case "5":
			// Reports which medal slot of which row was tapped to the object three levels up,
			// which must handle a SelectParts message.
			AchievenmentParts parts = new AchievenmentParts();
			parts.PartsIdx = _nIdx;
			parts.Idx = go.name;
			transform.parent.parent.parent.SendMessage("SelectParts", parts);
			break;
		}
	}

	public void SetAchievementPartsInfo(int nIdx) {
		_nIdx = nIdx;
		_lbText.text = AutoXmlParser.Instance.getXmlAttributeIndexItem("achievementreward", "sdescription", _nIdx);

		// Complete and Get Information
		System.Text.StringBuilder sb;
		int cnt = 0;
		int complete = 0;
		// Slots read the columns ihonordataindex1 to ihonordataindex5, and a value of "-1" marks
		// an unused slot, which is then hidden. cnt counts the used slots and complete counts
		// those whose medal the user holds.
		for(int i = 0 ; i < 5 ; ++i) {
			sb = new System.Text.StringBuilder();
			sb.Append("ihonordataindex");
			sb.Append((i+1).ToString());
			string parts = AutoXmlParser.Instance.getXmlAttributeIndexItem("achievementreward", sb.ToString(), _nIdx);
			if(parts.Equals("-1") == false) {
				cnt++;
				transform.FindChild((i+1).ToString()).gameObject.SetActive(true);
				if(UserData.userInfo.medalListInfo.Contains(parts) == true) {
					complete++;
					_sprarrIcon[i].spriteName = AutoXmlParser.Instance.getAttributeFind("medalofhonor", "idataindex", parts, "iiconindex");
				} else {
					// An unowned medal uses the owned icon name plus a trailing underscore, so
					// icon "12" becomes "12_".
					sb = new System.Text.StringBuilder();
					sb.Append(AutoXmlParser.Instance.getAttributeFind("medalofhonor", "idataindex", parts, "iiconindex"));
					sb.Append("_");
					_sprarrIcon[i].spriteName = sb.ToString();
				}
				_lbarrLabel[i].text = AutoXmlParser.Instance.getAttributeFind("medalofhonor", "idataindex", parts, "smedal");
			} else {
				transform.FindChild((i+1).ToString()).gameObject.SetActive(false);
			}
		}

		// Reward Information
		_strReward = AutoXmlParser.Instance.getXmlAttributeIndexItem("achievementreward", "irewardtype", _nIdx);
		_stRewardIdx = AutoXmlParser.Instance.getXmlAttributeIndexItem("achievementreward", "irewardindex", _nIdx);
		// When the first reward type is "-1", the row's reward is read from the irewardtype2 and
		// ireward columns instead.
		if(_strReward.Equals("-1") == true) {
			_strReward = AutoXmlParser.Instance.getXmlAttributeIndexItem("achievementreward", "irewardtype2", _nIdx);
			_stRewardIdx = AutoXmlParser.Instance.getXmlAttributeIndexItem("achievementreward", "ireward", _nIdx);
		}
		string icon = string.Empty;
		// sb already holds "x", so each currency case builds a count label such as "x500" for a
		// reward value of 500.
		sb = new System.Text.StringBuilder();
		sb.Append("x");
		// Types 0 to 3 show the item or follower icon from its own table and hide the count. Types
		// 4 to 8 show a fixed currency icon plus the amount. A type outside 0 to 8 leaves the
		// previous icon in place, and a non-numeric value makes int.Parse throw.
		switch(int.Parse(_strReward)) {
		case 0:		// Equip Arms
			icon = AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", _stRewardIdx, "iiconindex");
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Item_Weapon");
			_sprIcon.spriteName = icon;
			_sprIcon.MakePixelPerfect();
			_lbCnt.gameObject.SetActive(false);
			break;
		case 1:		// Equip Armor
			icon = AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", _stRewardIdx, "iiconindex");
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Item_Armor");
			_sprIcon.spriteName = icon;
			_sprIcon.MakePixelPerfect();
			_lbCnt.gameObject.SetActive(false);
			break;
		case 2:		// Equip Accessary
			icon = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", _stRewardIdx, "iiconindex");
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Icon_Accessory");
			_sprIcon.spriteName = icon;
			_sprIcon.MakePixelPerfect();
			_lbCnt.gameObject.SetActive(false);
			break;
		case 3:		// Follower
			icon = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", _stRewardIdx, "iiconindex");
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("IconFllower");
			_sprIcon.spriteName = icon;
			_sprIcon.MakePixelPerfect();
			_lbCnt.gameObject.SetActive(false);
			break;
		case 4:		// dia
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprIcon.spriteName = "Icon_Dia";
			_sprIcon.MakePixelPerfect();
			_sprIcon.transform.localScale = new Vector3(0.75f, 0.75f, 1);
			sb.Append(_stRewardIdx);
			_lbCnt.text = sb.ToString();
			_lbCnt.gameObject.SetActive(true);
			break;
		case 5:		// gold
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprIcon.spriteName = "Icon_Gold";
			_sprIcon.MakePixelPerfect();
			_sprIcon.transform.localScale = new Vector3(0.75f, 0.75f, 1);
			sb.Append(_stRewardIdx);
			_lbCnt.text = sb.ToString();
			_lbCnt.gameObject.SetActive(true);
			break;
		case 6:		// honor
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprIcon.spriteName = "Icon_HonorPoint";
			_sprIcon.MakePixelPerfect();
			_sprIcon.transform.localScale = new Vector3(0.75f, 0.75f, 1);
			sb.Append(_stRewardIdx);
			_lbCnt.text = sb.ToString();
			_lbCnt.gameObject.SetActive(true);
			break;
		case 7:		// plunderpoint
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprIcon.spriteName = "Icon_PlunderPoint";
			_sprIcon.MakePixelPerfect();
			// Unlike the other currency icons, which are shrunk to 0.75, the plunder point icon is
			// enlarged.
			_sprIcon.transform.localScale = new Vector3(2f, 2f, 1);
			sb.Append(_stRewardIdx);
			_lbCnt.text = sb.ToString();
			_lbCnt.gameObject.SetActive(true);
			break;
		case 8:		// stamina
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprIcon.spriteName = "Icon_Stamina";
			_sprIcon.MakePixelPerfect();
			_sprIcon.transform.localScale = new Vector3(0.75f, 0.75f, 1);
			sb.Append(_stRewardIdx);
			_lbCnt.text = sb.ToString();
			_lbCnt.gameObject.SetActive(true);
			break;
		}

		// Reward Get Check
		string idx = AutoXmlParser.Instance.getXmlAttributeIndexItem("achievementreward", "achevementindex", _nIdx);
		// A reward already recorded in the user's history hides the claim button entirely.
		if(UserData.userInfo.achievementRewardsHistory.Contains(idx) == true) {
			transform.FindChild("Reward").gameObject.SetActive(false);
		} else {
			Transform trReward = transform.FindChild("Reward");
			// The button stays visible but inactive until every used slot is complete: with 3 used
			// slots and 2 medals owned, 2 < 3 disables it. A row with no used slots gives 0 < 0,
			// which is false, so that row is claimable.
			if(complete < cnt) {
				trReward.GetComponent<UISprite>().spriteName = "Achievement_Reward_";
				trReward.GetComponent<UIButtonScale>().enabled = false;
				trReward.GetComponent<BoxCollider>().enabled = false;
				trReward.GetComponent<UIButtonMessage>().enabled = false;
				trReward.FindChild("Achiev_label01").gameObject.SetActive(false);
				trReward.FindChild("Achiev_label01_").gameObject.SetActive(true);
			} else {
				trReward.GetComponent<UISprite>().spriteName = "Achievement_Reward";
				trReward.GetComponent<UIButtonScale>().enabled = true;
				trReward.GetComponent<BoxCollider>().enabled = true;
				trReward.GetComponent<UIButtonMessage>().enabled = true;
				trReward.FindChild("Achiev_label01").gameObject.SetActive(true);
				trReward.FindChild("Achiev_label01_").gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Sends the row's achievement index to the reward endpoint and treats a returned string of "1"
	/// as success.
	/// </summary>
	void Network_Reward() {
		string idx = AutoXmlParser.Instance.getXmlAttributeIndexItem("achievementreward", "achevementindex", _nIdx);
		Dictionary<string, string> post = new Dictionary<string, string>();
		post.Add("index", idx);

		string result = CLogicClients.Instance.simulate("user/achievement/reward/", REST.HTTPMethod.POST, post);
		if(result.Equals("1") == true) {
			// Recording the index locally makes later calls to SetAchievementPartsInfo hide the
			// button as well.
			UserData.userInfo.achievementRewardsHistory.Add(idx);
			transform.FindChild("Reward").gameObject.SetActive(false);
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("아이템이 우편함으로 발송되었습니다."));
			_bGet = false;
		} else {
			// On any other result _bGet stays set, so the button ignores taps until OnEnable runs
			// again.
			PublicPopup.okPopupOpen("이미 받은 보상입니다.");
		}
	}
}

/// <summary>
/// Message payload for SelectParts, where PartsIdx is the row's table index and Idx is the tapped
/// slot's name, "1" to "5".
/// </summary>
public class AchievenmentParts {
	
	private int _nPartsIdx;
	private string _strIdx;
	
	public int PartsIdx {
		get { return _nPartsIdx; }
		set { _nPartsIdx = value; }
	}

	public string Idx {
		get { return _strIdx; }
		set { _strIdx = value; }
	}
}
