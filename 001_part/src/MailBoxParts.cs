/*
 * Shows one mailbox entry as a list row and claims its reward when the row is touched.
 * SetMailBoxPartsInfo fills the row from a MailPartsInfo: an icon picked by reward type, an "x"
 * count for currencies, the subject, and the days or hours left in the seven-day window after
 * registration. A touch calls the mail receive endpoint synchronously and adds the returned item,
 * follower or currency amount to UserData. It then refreshes the resource labels and sends the
 * row's index to an ancestor through SendMessage "GetMail". The _bGet flag stops a second claim
 * while one is pending or after one succeeds, and SetIdx and SetMailBoxPartsInfo must run before a
 * touch because the claim reads both.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;


public class MailBoxParts : MonoBehaviour
{
	/// <summary>
	/// Entry passed to the last SetMailBoxPartsInfo call; its M_Key identifies the mail on the
	/// claim request.
	/// </summary>
	private MailPartsInfo	_MailPartsInfo		= null;

	private UISprite		_sprIcon			= null;
	private UILabel			_lbCnt				= null;
	private UILabel			_lbText				= null;
	private UILabel			_lbTime				= null;
	
	/// <summary>
	/// Set when a claim starts and kept true after a successful claim, so the row ignores later
	/// touches; it is cleared on failure or when the row gets new info.
	/// </summary>
	private	bool			_bGet				= false;
	/// <summary>
	/// Row position sent to the ancestor in the GetMail message; it stays -1 until SetIdx is
	/// called.
	/// </summary>
	private	int				_nIdx				= -1;
	
	void Awake()
	{
		// Widgets are looked up once by child name and reused on every later SetMailBoxPartsInfo
		// call, so the child names must match the row's hierarchy.
		_sprIcon = transform.FindChild("Icon").GetComponent< UISprite >();
		_lbCnt = transform.FindChild("CntLabel").GetComponent< UILabel >();

		_lbText = transform.FindChild("TextLabel").GetComponent< UILabel >();
		_lbTime = transform.FindChild("TimeLabel").GetComponent< UILabel >();
	}

	/// <summary>
	/// Touch handler that returns early while _bGet is set, so a pending or already claimed mail is
	/// not requested again.
	/// </summary>
	void OnTouch()
	{
		if(_bGet) return;
		
		Network_GetMail();
	}

	void OnDestroy()
	{
		_sprIcon		= null;
		_lbCnt			= null;
		_lbText			= null;
		_lbTime			= null;
	}
	
	public void SetIdx(int nIdx)
	{
		_nIdx = nIdx;
	}
	
	public void SetMailBoxPartsInfo(MailPartsInfo mailPartsInfo)
	{
		// Resets the claim guard so a reused row can be claimed for its new mail.
		_bGet = false;

		_MailPartsInfo = mailPartsInfo;
		
		string strIconIndex = string.Empty;
		Vector3 vec = Vector3.zero;
		StringBuilder sbName = new StringBuilder();
		// Count text starts with "x", so a ReceiveCount of 500 becomes "x500" in the currency
		// cases below.
		sbName.Append("x");
		
		// Equipment and followers take their icon index from an XML lookup and hide the count
		// label; currencies use fixed sprites from the Public atlas and show the count. A
		// ReceiveType that matches no case leaves the icon and count label as the previous fill
		// set them.
		switch(_MailPartsInfo.ReceiveType)
		{
		case (int)RewardType.weapon:		// 무기
			strIconIndex = AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", mailPartsInfo.ReceiveIndex.ToString(), "iiconindex");
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Item_Weapon");
			_sprIcon.spriteName = strIconIndex;
			_sprIcon.MakePixelPerfect();
			// MakePixelPerfect sizes the sprite first, and this scale then shrinks equipment icons
			// to 0.8 of that size.
			vec = new Vector3(0.8f, 0.8f, 1f);
			_sprIcon.transform.localScale = vec;
			
			_lbCnt.gameObject.SetActive( false );
			break;
			
		case (int)RewardType.armor:			// 방어구
			strIconIndex = AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", mailPartsInfo.ReceiveIndex.ToString(), "iiconindex");
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Item_Armor");
			_sprIcon.spriteName = strIconIndex;
			_sprIcon.MakePixelPerfect();
			vec = new Vector3(0.8f, 0.8f, 1f);
			_sprIcon.transform.localScale = vec;
			
			_lbCnt.gameObject.SetActive( false );
			break;
			
		case (int)RewardType.accessory:		// 장신구
			strIconIndex = AutoXmlParser.Instance.getAttributeFind("accessary", "iitemdataindex", mailPartsInfo.ReceiveIndex.ToString(), "iiconindex");
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Icon_Accessory");
			_sprIcon.spriteName = strIconIndex;
			_sprIcon.MakePixelPerfect();
			vec = new Vector3(0.8f, 0.8f, 1f);
			_sprIcon.transform.localScale = vec;
			
			_lbCnt.gameObject.SetActive( false );
			break;
			
		case (int)RewardType.follower:		// 팔로워
			strIconIndex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", mailPartsInfo.ReceiveIndex.ToString(), "iiconindex");
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("IconFllower");
			_sprIcon.spriteName = strIconIndex;
			_sprIcon.MakePixelPerfect();
			vec = new Vector3(0.8f, 0.8f, 1f);
			_sprIcon.transform.localScale = vec;
			
			_lbCnt.gameObject.SetActive( false );
			break;
			
		case (int)RewardType.diamond:		// 다이아
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprIcon.spriteName = "Icon_Dia";
			_sprIcon.MakePixelPerfect();
			vec = new Vector3(0.6f, 0.6f, 1f);
			_sprIcon.transform.localScale = vec;
			
			sbName.Append(mailPartsInfo.ReceiveCount.ToString());
			_lbCnt.text = sbName.ToString();
			
			_lbCnt.gameObject.SetActive( true );
			break;
			
		case (int)RewardType.gold:		// 골드
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprIcon.spriteName = "Icon_Gold";
			_sprIcon.MakePixelPerfect();
			vec = new Vector3(0.6f, 0.6f, 1f);
			_sprIcon.transform.localScale = vec;
			
			sbName.Append(mailPartsInfo.ReceiveCount.ToString());
			_lbCnt.text = sbName.ToString();
			
			_lbCnt.gameObject.SetActive( true );
			break;
			
		case (int)RewardType.honorPoint:		// 명예 포인트
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprIcon.spriteName = "Icon_HonorPoint";
			_sprIcon.MakePixelPerfect();
			vec = new Vector3(0.6f, 0.6f, 1f);
			_sprIcon.transform.localScale = vec;
			
			sbName.Append(mailPartsInfo.ReceiveCount.ToString());
			_lbCnt.text = sbName.ToString();
			
			_lbCnt.gameObject.SetActive( true );
			break;
			
		case (int)RewardType.plunderTicket:		// 약탈권
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprIcon.spriteName = "Icon_PlunderPoint";
			_sprIcon.MakePixelPerfect();
			// The plunder ticket sprite is scaled up to 1.6, while the other currency icons use
			// 0.6.
			vec = new Vector3(1.6f, 1.6f, 1f);
			_sprIcon.transform.localScale = vec;
			
			sbName.Append(mailPartsInfo.ReceiveCount.ToString());
			_lbCnt.text = sbName.ToString();
			
			_lbCnt.gameObject.SetActive( true );
			break;
			
		case (int)RewardType.stamina:		// 스테미너
			_sprIcon.atlas = UIAtlasManager.my.getAtlas("Public");
			_sprIcon.spriteName = "Icon_Stamina";
			_sprIcon.MakePixelPerfect();
			vec = new Vector3(0.6f, 0.6f, 1f);
			_sprIcon.transform.localScale = vec;
			
			sbName.Append(mailPartsInfo.ReceiveCount.ToString());
			_lbCnt.text = sbName.ToString();
			
			_lbCnt.gameObject.SetActive( true );
			break;
		}
		
		_lbText.text = mailPartsInfo.Subject;
		
		// Expiry in milliseconds since the Unix epoch: registration time plus seven days of
		// 86,400,000 ms each.
		long msec = mailPartsInfo.RegDate + ( 86400000L * 7 ); // 7일  86400000 : 24H
		
		DateTime csharpDateTime = DateTime.Now.ToLocalTime();
		// Both dates are converted to local time, so the difference gives the current time in
		// milliseconds since the epoch, on the same scale as RegDate.
		TimeSpan m_timeInterval = csharpDateTime - new DateTime(1970, 1, 1, 0, 0, 0, 0).ToLocalTime();
		
		long calculateGap = (long)(msec - m_timeInterval.TotalMilliseconds);
		// Integer division truncates, so 2.5 days left (216,000,000 ms) shows as 2 days.
		int nGap = (int)(calculateGap / 86400000L);
		sbName = new StringBuilder();
		
		if(0 < (int)nGap)
		{
			sbName.Append(nGap.ToString());
			sbName.Append(LanguageMgr._Instance.getInCodeLanguageString("일 남음"));
		}
		else
		{
			// Under one full day the text switches to hours: 72,000,000 ms left gives 0 days, then
			// 20 hours.
			nGap = (int)(calculateGap / 3600000L);
			sbName.Append(nGap.ToString());
			sbName.Append(LanguageMgr._Instance.getInCodeLanguageString("시간 남음"));
		}
		
		_lbTime.text = sbName.ToString();
	}

	// 리스트 받기 통신
	private void Network_GetMail()
	{	
		// Set before the request, so repeated touches during the call return early in OnTouch.
		_bGet = true;
		string strKey = _MailPartsInfo.M_Key;
		
        // simulate returns the response body as a string; a body longer than one character counts
        // as success.
        string strJson = CLogicClients.Instance.simulate("user/mail/receive/", REST.HTTPMethod.POST, new Dictionary<string, string> { { "m_key", strKey } });       
        if (strJson.Length > 1)
        {
            Dictionary<string, object> RESULTDATA = JsonParser.jsonReader(strJson);
            // The response's type field decides how the reward is applied, not the row's
            // ReceiveType.
            switch (int.Parse(RESULTDATA["type"].ToString()))
            {
                case (int)RewardType.weapon:        // 무기    
                case (int)RewardType.armor:         // 방어구    
                case (int)RewardType.accessory:     // 장신구    
                    // Equipment and followers are added as new owned entries built from the
                    // returned index and key; the currency cases below add recivecount to the
                    // current total.
                    UserData.userInfo.hasItem.Add(new Item(int.Parse(RESULTDATA["reciveindex"].ToString()), RESULTDATA["key"].ToString(), 0.0f, 0));
                    break;

                case (int)RewardType.follower:      // 팔로워  
                    UserData.userInfo.hasMonster.Add(new Monster(int.Parse(RESULTDATA["reciveindex"].ToString()), RESULTDATA["key"].ToString(), 0.0f, 0));
                    break;

                case (int)RewardType.diamond:       // 다이아
                    UserData.userInfo.resourcesSet(ResourcesName.diamond, 
                        UserData.userInfo.resourcesGet(ResourcesName.diamond) + int.Parse(RESULTDATA["recivecount"].ToString()));
                    break;

                case (int)RewardType.gold:      // 골드    
                    UserData.userInfo.resourcesSet(ResourcesName.gold, 
                        UserData.userInfo.resourcesGet(ResourcesName.gold) + int.Parse(RESULTDATA["recivecount"].ToString()));
                    break;

                case (int)RewardType.honorPoint:        // 명예 포인트
                    UserData.userInfo.resourcesSet(ResourcesName.famePoind, 
                        UserData.userInfo.resourcesGet(ResourcesName.famePoind) + int.Parse(RESULTDATA["recivecount"].ToString()));
                    break;

                case (int)RewardType.plunderTicket:     // 약탈권
                    UserData.userInfo.resourcesSet(ResourcesName.plunderTicket, 
                        UserData.userInfo.resourcesGet(ResourcesName.plunderTicket) + int.Parse(RESULTDATA["recivecount"].ToString()));
                    break;

                case (int)RewardType.stamina:       // 스테미너
                    UserData.userInfo.resourcesSet(ResourcesName.staminaPosition, 
                        UserData.userInfo.resourcesGet(ResourcesName.staminaPosition) + int.Parse(RESULTDATA["recivecount"].ToString()));
                    break;
            }

            // Refreshes the on-screen resource counters after the totals change.
            ResLabel.labelUpdate();

            // After the popup, the ancestor four levels up gets GetMail with this row's index, so
            // the row must stay at that depth for the message to reach its list.
            PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("아이템을 수령하였습니다."));
                                /* parent.parent.parent.parent */
            transform.parent.parent.parent.parent.SendMessage("GetMail", _nIdx);
        }
        else
        {
            PublicPopup.errorPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("우편함 조회에 실패하였습니다."), string.Empty);
            // Clears the guard so the user can touch the row again to retry.
            _bGet = false;
        }
	}
}
