/*
 * Runs the limited-edition purchase popup for one row of the limitededition XML table. SetIndex
 * stores the row and SetInfo reads it. Equipment and follower rewards open the shared item or
 * follower detail popup, while currency rewards show a charge panel with a sprite and quantity.
 * The price icon and amount come from the pay type and pay quantity columns. A buy touch checks
 * the matching resource against the price, asks for confirmation, then posts the purchase. On
 * success the price is deducted locally, the row index goes into limitedItemHistory, and closing
 * the result popup refreshes the LimitedEdition object and hides this popup. SetIndex must run
 * before a buy, since the check reads _nPayType.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class PopupLimited : MonoBehaviour
{
	/// <summary>
	/// LimitedEdition panel in the main UI; it receives a SetInfo message after a purchase.
	/// </summary>
	private GameObject _objLimitedEdition = null;
	private GameObject _objPopupItem = null;
	private GameObject _objPopupMon = null;
	
	/// <summary>
	/// Row index into the limitededition table; it stays -1 until SetIndex is called.
	/// </summary>
	private int _nIdx = -1;

	private GameObject _objEventBuy = null;					// 이벤트&구매 표시
	private GameObject _objCharge = null;					// 충전소 표시

	// 이벤트&구매
	private UISprite _sprItem = null;
	private UILabel _lbCharge = null;
	/// <summary>
	/// Price currency and amount read in SetInfo; ChkResource compares the user's total against
	/// them, and the success callback deducts them.
	/// </summary>
	private int _nPayType = -1;
	private int _nPayQuan = 0;
	private UISprite _sprExItem = null;
	private UILabel _lbEx = null;
	private bool _bBuy = false;
	
	void Awake()
	{
		// Scene objects are found once by path under GameScene, so these paths must match the
		// scene hierarchy.
		_objLimitedEdition = GameObject.Find("GameScene").transform.FindChild("UI Root/MainUI/Sprite/LimitedEdition").gameObject;
		_objPopupItem = GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI/Item_Popup").gameObject;
		_objPopupMon = GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI/Fallower_Popup_Cha").gameObject;
		
		_objEventBuy = transform.FindChild("Event_Buy").gameObject;

		// The charge panel and its Title label display currency rewards; SetInfo swaps its Image
		// sprite for each type.
		_objCharge = transform.FindChild("Charg_1").gameObject;
		_sprItem = _objCharge.transform.FindChild("Image").GetComponent<UISprite>();
		_lbCharge = transform.FindChild("Charg_1/Title").GetComponent<UILabel>();

		_sprExItem = transform.FindChild("Event_Buy/Dia").GetComponent<UISprite>();
		_lbEx = transform.FindChild("Event_Buy/Label").GetComponent<UILabel>();
	}

	void Start ()
	{
		// Subscribes close to the global close-all-windows event, so this popup hides together
		// with every other window.
		DelegateWizard.uiAllWindowClose += close;
	}
	
	/// <summary>
	/// Hides this popup and the item and follower detail popups that SetInfo may have opened.
	/// </summary>
	void close( )
	{
		gameObject.SetActive( false );
		GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI/Item_Popup").gameObject.SetActive(false);
		GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI/Fallower_Popup_Cha").gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Dispatches on the touched object's name: the buy button and Tap start the resource check,
	/// and PopupLimited closes the popup the same way close does. Any other name is ignored.
	/// </summary>
	void onTouch(GameObject ob)
	{
		switch(ob.name)
		{
		case "Button_Buy":
		case "Tap":
			ChkResource();
			break;

		case "PopupLimited":
			gameObject.SetActive( false );
			GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI/Item_Popup").gameObject.SetActive(false);
			GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI/Fallower_Popup_Cha").gameObject.SetActive(false);
			break;
		}
	}

	void OnDestroy()
	{
		_objLimitedEdition = null;
		_objPopupItem = null;
		_objPopupMon = null;

		_objEventBuy = null;					// 이벤트&구매 표시
		_objCharge = null;					// 충전소 표시
		
		// 이벤트&구매
		_sprItem = null;
		_lbCharge = null;

		_sprExItem = null;
		_lbEx = null;
	}

	public void SetIndex(int nIdx)
	{
		_nIdx = nIdx;

		// Hides the charge panel first; SetInfo shows it again only for currency rewards, types 4
		// to 8.
		_objCharge.SetActive(false);

		SetInfo();
	}

	private void SetInfo()
	{
		// Each column is parsed with int.Parse, so a non-numeric cell throws before anything is
		// shown.
		int nType = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition", "iitemtype", _nIdx));
		int nIdx = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition", "iitemindex", _nIdx));
		int nQuan = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition", "iexchangequantity", _nIdx));
		
		Vector3 vecPos = Vector3.zero;
		
		// Types 0 to 3 open a detail popup for a newly built Item or Monster. Types 4 to 8 fill
		// the charge panel; for example, type 5 with quantity 1000 shows the gold charge sprite
		// and the localized gold prefix followed by 1000.
		switch(nType)
		{
		case 0:		// 무기
		case 1:		// 방어구
		case 2:		// 장신구
			_objCharge.SetActive(false);

			Item item = new Item(nIdx, 0f, 0);
			PublicPopup.itemPublicPopupOpen(item);
			vecPos = Vector3.zero;
			vecPos.y = -285f;
			// Event_Buy sits lowest for equipment (y -285), higher for followers (y -243) and
			// highest for currencies (y -204).
			_objEventBuy.transform.localPosition = vecPos;
			break;
			
		case 3:		// 팔로워
			_objCharge.SetActive(false);

			Monster mon = new Monster(nIdx, 0f, 0);
			PublicPopup.monPublicPopupOpen(mon);
			vecPos = Vector3.zero;
			vecPos.y = -243f;
			_objEventBuy.transform.localPosition = vecPos;
			break;
			
		case 4:		// 다이아
			_sprItem.atlas = UIAtlasManager.my.getAtlas("Charge");
			_sprItem.spriteName = "Charge_Page02";
			_sprItem.MakePixelPerfect();
			_objCharge.SetActive(true);

			StringBuilder sbName = new StringBuilder();
			sbName.Append(LanguageMgr._Instance.getInCodeLanguageString("다이아 X "));
			sbName.Append(nQuan.ToString());
			_lbCharge.text = sbName.ToString();

			vecPos = Vector3.zero;
			vecPos.y = -204f;
			_objEventBuy.transform.localPosition = vecPos;
			break;
			
		case 5:		// 골드
			_sprItem.atlas = UIAtlasManager.my.getAtlas("Charge");
			_sprItem.spriteName = "Charge_Page06";
			_sprItem.MakePixelPerfect();
			_objCharge.SetActive(true);

			sbName = new StringBuilder();
			sbName.Append(LanguageMgr._Instance.getInCodeLanguageString("골드 X "));
			sbName.Append(nQuan.ToString());
			_lbCharge.text = sbName.ToString();

			vecPos = Vector3.zero;
			vecPos.y = -204f;
			_objEventBuy.transform.localPosition = vecPos;
			break;
			
		case 6:		// 명예포인트
			_sprItem.atlas = UIAtlasManager.my.getAtlas("Charge2");
			_sprItem.spriteName = "Charge_Page10";
			_sprItem.MakePixelPerfect();
			_objCharge.SetActive(true);

			sbName = new StringBuilder();
			sbName.Append(LanguageMgr._Instance.getInCodeLanguageString("명예포인트 x "));
			sbName.Append(nQuan.ToString());
			_lbCharge.text = sbName.ToString();

			vecPos = Vector3.zero;
			vecPos.y = -204f;
			_objEventBuy.transform.localPosition = vecPos;
			break;
			
		case 7:		// 약탈권
			_sprItem.atlas = UIAtlasManager.my.getAtlas("Charge2");
			_sprItem.spriteName = "Charge_Page13";
			_sprItem.MakePixelPerfect();
			_objCharge.SetActive(true);

			sbName = new StringBuilder();
			sbName.Append(LanguageMgr._Instance.getInCodeLanguageString("약탈권 X "));
			sbName.Append(nQuan.ToString());
			_lbCharge.text = sbName.ToString();

			vecPos = Vector3.zero;
			vecPos.y = -204f;
			_objEventBuy.transform.localPosition = vecPos;
			break;
			
		case 8:		// 스테미너
			_sprItem.atlas = UIAtlasManager.my.getAtlas("Charge2");
			_sprItem.spriteName = "Charge_Page14";
			_sprItem.MakePixelPerfect();
			_objCharge.SetActive(true);

			sbName = new StringBuilder();
			sbName.Append(LanguageMgr._Instance.getInCodeLanguageString("체력회복약 X "));
			sbName.Append(nQuan.ToString());
			_lbCharge.text = sbName.ToString();

			vecPos = Vector3.zero;
			vecPos.y = -204f;
			_objEventBuy.transform.localPosition = vecPos;
			break;
		}
		
		// 지불타입
		_nPayType = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition", "iPaytype", _nIdx));
		_nPayQuan = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition", "ipayquantity", _nIdx));
		
		// Only diamond, gold and honor point prices set the price icon and the "X amount" label,
		// so a gold price of 300 shows "X 300". Any other pay type leaves both as the previous
		// fill set them.
		switch(_nPayType)
		{
		case (int)RewardType.diamond:		// 다이아
			_sprExItem.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprExItem.spriteName = "Icon_Dia";
			
			StringBuilder sbName1 = new StringBuilder();
			sbName1.Append("X ");
			sbName1.Append(_nPayQuan.ToString());
			
			_lbEx.text = sbName1.ToString();
			break;
			
		case (int)RewardType.gold:		// 골드
			_sprExItem.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprExItem.spriteName = "Icon_Gold";
			
			StringBuilder sbName2 = new StringBuilder();
			sbName2.Append("X ");
			sbName2.Append(_nPayQuan.ToString());
			
			_lbEx.text = sbName2.ToString();			
			break;
			
		case (int)RewardType.honorPoint:		// 명예 포인트
			_sprExItem.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprExItem.spriteName = "Icon_HonorPoint";
			
			StringBuilder sbName3 = new StringBuilder();
			sbName3.Append("X ");
			sbName3.Append(_nPayQuan.ToString());
			
			_lbEx.text = sbName3.ToString();			
			break;
		}
	}

	private void ChkResource()
	{
		// The purchase continues only if the user's total is at least _nPayQuan, so a total of 300
		// against a price of 300 passes. A pay type that matches no case does nothing on touch.
		switch(_nPayType)
		{
		case (int)RewardType.diamond:		// 다이아
			if(UserData.userInfo.resourcesGet(ResourcesName.diamond) < _nPayQuan)
			{
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("다이아가 부족합니다"));
			}
			else
			{
				PopupBuy();
			}
			break;
			
		case (int)RewardType.gold:		// 골드
			if(UserData.userInfo.resourcesGet(ResourcesName.gold) < _nPayQuan)
			{
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("골드가 부족합니다"));
			}
			else
			{
				PopupBuy();
			}
			break;
			
		case (int)RewardType.honorPoint:		// 명예 포인트
			if(UserData.userInfo.resourcesGet(ResourcesName.famePoind) < _nPayQuan)
			{
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("명예포인트가 부족합니다"));
			}
			else
			{
				PopupBuy();
			}
			break;
		}
	}

	void PopupBuy()
	{
        // The purchase request is sent only if the user confirms; no callback is given for
        // declining.
        PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("아이템을 구매하시겠습니까?"), (CustomDelegate)(() =>
		{
			Network_Limited();
			return;
		}),null);
	}

	void Network_Limited()
	{
		// Sends the table row's index column rather than _nIdx itself; on success the same value
		// is added to limitedItemHistory.
		string strLimitedIdx = AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition", "index", _nIdx);
		string strUrl = "user/shop/limitedItem/" + UserData.UserSaveData.Uuid;

		Dictionary<string, string> dicParam = new Dictionary<string, string>();
		dicParam.Add("index", strLimitedIdx);

		// The first delegate handles a successful response and the second handles an error
		// response.
		LWClientApi.api(strUrl, REST.HTTPMethod.POST, dicParam, new ApiDelegate((int code, string text) =>
		{
			SI_Mgr.SystemLog("LimitedItem : " + text);

			int nType = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition", "iitemtype", _nIdx));
			int nIdx = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition", "iitemindex", _nIdx));
			int nQuan = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("limitededition", "iexchangequantity", _nIdx));

			// 다이아감소
			switch(_nPayType)
			{
			// The price is subtracted from the local totals for whichever of the three pay types
			// applies; the response text is only logged.
			case (int)RewardType.diamond:		// 다이아
				UserData.userInfo.resourcesSet(ResourcesName.diamond, UserData.userInfo.resourcesGet(ResourcesName.diamond) - _nPayQuan);
				break;
				
			case (int)RewardType.gold:		// 골드
				UserData.userInfo.resourcesSet(ResourcesName.gold, UserData.userInfo.resourcesGet(ResourcesName.gold) - _nPayQuan);
				break;
				
			case (int)RewardType.honorPoint:		// 명예 포인트
				UserData.userInfo.resourcesSet(ResourcesName.famePoind, UserData.userInfo.resourcesGet(ResourcesName.famePoind) - _nPayQuan);
				break;
			}

			ResLabel.labelUpdate();

			// Records the bought row's index in the user's limited-item history.
			UserData.userInfo.limitedItemHistory.Add(strLimitedIdx);

			// Closing the OK popup refreshes the LimitedEdition panel, then hides both detail
			// popups and this popup.
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("아이템이 우편함으로 발송되었습니다."), (CustomDelegate)(() =>
			{
				_objLimitedEdition.SendMessage("SetInfo");

				GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI/Item_Popup").gameObject.SetActive(false);
				GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI/Fallower_Popup_Cha").gameObject.SetActive(false);

				gameObject.SetActive( false );
			}), null);
		}), new ApiDelegate((int code, string text) =>
		{
			// Error bodies are parsed as JSON and their errMsg field is shown in a popup whose OK
			// callback does nothing.
			Dictionary<string, object> json = JsonParser.jsonReader(text);
			PublicPopup.okPopupOpen(json["errMsg"].ToString(), (CustomDelegate)(() =>
			{

			}), null);
			SI_Mgr.SystemLog("LimitedItem error : " + code + ", " + text);
		}));
	}
}
