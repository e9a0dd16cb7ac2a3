/*
 * Shows the reward table for rank brackets of either the fame ranking or the plunder ranking.
 * PopupRanking activates this object, which runs OnEnable to cache the labels and icons, then
 * sends SetInfo with the ranking state. SetInfo chooses the data sheet, finds the bracket that
 * holds the player's rank, labels the five tabs and selects a bracket. SelectRank resets and fills
 * the currency labels, and calls SetItem, which shows the item or follower reward icon and then
 * lays out the icons with SetItemPosition. Touching a shown icon opens a detail popup built from
 * the index that SetItem stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class PopupRankingResult : MonoBehaviour 
{
	///////////////////////////////////////////////////////////////////
	// 멤버 변수
	///////////////////////////////////////////////////////////////////
	#region Member Variable
	private E_RANKING_STATE _eState;
	private UILabel _lbRank;

	/// <summary>
	/// Tab object names; an array index is also the bracket row read from the sheet.
	/// </summary>
	private string[] _strarrRank = { "Tap1", "Tap2", "Tap3", "Tap4", "Tap5" };

	/// <summary>
	/// Currently highlighted tab, or -1 when none; it keeps its value between openings, so
	/// SelectRank turns off the old highlight.
	/// </summary>
	private int _nSelectIdx = -1;

	/// <summary>
	/// Sheet that every lookup reads from: "fameranking" or "plunderranking", set by SetInfo.
	/// </summary>
	private string _strSheetName = string.Empty;

	/// <summary>
	/// Maps a shown icon's object name to its reward index string; OnTouchItem parses this string.
	/// </summary>
	private Dictionary<string, string> _dicItem;
	/// <summary>
	/// Icons shown for the current bracket, in the order SetItemPosition places them.
	/// </summary>
	private List<GameObject> _lstObj;
	private GameObject _objFollower;
	private GameObject _objArms;
	private GameObject _objArmor;
	private GameObject _objAccessary;
	private UILabel _lbGold;
	private UILabel _lbHonor;
	private UILabel _lbDia;
	private UILabel _lbPlunderP;
	private UILabel _lbStamina;
	#endregion

	///////////////////////////////////////////////////////////////////
	// Unity Function
	///////////////////////////////////////////////////////////////////
	#region Unity Function
	void OnEnable()
	{
		// Runs before SetInfo, because PopupRanking activates this object before sending the
		// message, so these references are ready when SetInfo and SelectRank use them.
		_lbRank = transform.FindChild( "RankLabel" ).GetComponent<UILabel>();

		_lbGold = transform.FindChild( "Gold/Label" ).GetComponent<UILabel>();
		_lbHonor = transform.FindChild( "Honor/Label" ).GetComponent<UILabel>();
		_lbDia = transform.FindChild( "Dia/Label" ).GetComponent<UILabel>();
		_lbPlunderP = transform.FindChild( "PlunderP/Label" ).GetComponent<UILabel>();
		_lbStamina = transform.FindChild( "Stmina/Label" ).GetComponent<UILabel>();

		_objFollower = transform.FindChild( "Icon1" ).gameObject;
		_objArms = transform.FindChild( "Icon2" ).gameObject;
		_objArmor = transform.FindChild( "Icon3" ).gameObject;
		_objAccessary = transform.FindChild( "Icon4" ).gameObject;
	}

	void OnTouch( GameObject ob )
	{
		// Reselects only when a different tab is touched; touching the highlighted tab does
		// nothing.
		for( int i = 0; i < _strarrRank.Length; ++i )
		{
			if( ob.name == _strarrRank[i] )
			{
				if( _nSelectIdx != i )
					SelectRank( i );
			}
		}
	}

	void OnTouchClose()
	{
		gameObject.SetActive( false );
	}

	void OnTouchItem( GameObject ob )
	{
		// The key is the icon name, which exists in _dicItem only if SetItem showed that icon for
		// the current bracket.
		switch( ob.name )
		{
		case "Icon1":
		{
			Monster mon = new Monster( int.Parse( _dicItem[ob.name] ), 0f, 0 );
			PublicPopup.monPublicPopupOpen( mon );
		}
			break;

		// 무기, 갑옷, 악세사리
		case "Icon2":
		case "Icon3":
		case "Icon4":
			{
				Item item = new Item( int.Parse( _dicItem[ob.name] ), 0f, 0 );
				PublicPopup.itemPublicPopupOpen( item );
			}
			break;

		}
	}
	#endregion

	public void SetInfo( E_RANKING_STATE eState )
	{
		// Any other state leaves the previous sheet name and a rank of 0, so the label reads
		// "none" and bracket 0 is selected.
		_eState = eState;

		int nMyRanking = 0;
		switch( _eState )
		{
		case E_RANKING_STATE.RS_USER_RANKING:
			_strSheetName = "fameranking";
			nMyRanking = Leaderboard_Mgr._Instance._UserRanking.Rank;
			break;

		case E_RANKING_STATE.RS_PLUNDER_RANKING:
			_strSheetName = "plunderranking";
			nMyRanking = Leaderboard_Mgr._Instance._UserPlunderRanking.Rank;
			break;
		}

		int nIdx = 0;

		// 나의 순위 라벨
		if( 0 < nMyRanking )
		{
			StringBuilder sb = new StringBuilder();
			sb.Append( LanguageMgr._Instance.getInCodeLanguageString( "나의 순위 : " ) ); sb.Append( nMyRanking.ToString() ); sb.Append( LanguageMgr._Instance.getInCodeLanguageString( " 위" ) );
			_lbRank.text = sb.ToString();

			// Each rankmax is inclusive because of the + 1. With rankmax values 10, 50, 100, 500
			// and 1000, rank 75 passes the overall check (75 < 1001), fails 11 and 51, and passes
			// 101, so nIdx is 2. A rank above the last bracket keeps nIdx at 0.
			if( nMyRanking < int.Parse( AutoXmlParser.Instance.getXmlAttributeIndexItem( _strSheetName, "rankmax", _strarrRank.Length-1 ) ) + 1 )
			{
				// 나의 순위에 따른 탭 인덱스 설정
				if( nMyRanking < int.Parse( AutoXmlParser.Instance.getXmlAttributeIndexItem( _strSheetName, "rankmax", 0 ) ) + 1)
					nIdx = 0;
				else if( nMyRanking < int.Parse( AutoXmlParser.Instance.getXmlAttributeIndexItem( _strSheetName, "rankmax", 1 ) ) + 1 )
					nIdx = 1;
				else if( nMyRanking < int.Parse( AutoXmlParser.Instance.getXmlAttributeIndexItem( _strSheetName, "rankmax", 2 ) ) + 1 )
					nIdx = 2;
				else if( nMyRanking < int.Parse( AutoXmlParser.Instance.getXmlAttributeIndexItem( _strSheetName, "rankmax", 3 ) ) + 1 )
					nIdx = 3;
				else
					nIdx = 4;
			}
		}
		else
			_lbRank.text = LanguageMgr._Instance.getInCodeLanguageString( "나의 순위 : 없음" );


		// 계급 표시
		int nMax = AutoXmlParser.Instance.getSheetAttributeList( _strSheetName, "rankmin" ).Count;
		// The tab count comes from the rankmin list, and each tab shows "min~max", for example
		// "11~50".
		for( int i = 0; i < nMax; ++i )
		{
			StringBuilder sb = new StringBuilder();
			sb.Append( "Tap" ); sb.Append( ( i + 1 ).ToString() );
			sb.Append( "/Label" );
			StringBuilder sb1 = new StringBuilder();
			sb1.Append( AutoXmlParser.Instance.getXmlAttributeIndexItem( _strSheetName, "rankmin", i ) );
			sb1.Append( "~" );
			sb1.Append( AutoXmlParser.Instance.getXmlAttributeIndexItem( _strSheetName, "rankmax", i ) );
			transform.FindChild( sb.ToString() ).GetComponent<UILabel>().text = sb1.ToString();
		}

		// Called directly, so the bracket is selected even when it matches the previous
		// _nSelectIdx.
		SelectRank( nIdx );
	}

	private void SelectRank( int nRank )
	{
		// 보상 케어
		_lbDia.text = "0";
		// Every currency label is reset to "0", so a type that the bracket does not award shows
		// zero.
		_lbGold.text = "0";
		_lbHonor.text = "0";
		_lbPlunderP.text = "0";
		_lbStamina.text = "0";

		// 선택된 랭크 취소
		if( _nSelectIdx != -1 )
		{
			// Hides the old tab's "Select" child before moving the highlight.
			StringBuilder sbSel = new StringBuilder();
			sbSel.Append( _strarrRank[_nSelectIdx] ); sbSel.Append( "/Select" );
			transform.FindChild( sbSel.ToString() ).gameObject.SetActive( false );
		}

		// 가능한 보상 계급 표시
		_nSelectIdx = nRank;
		// Shows the highlight on the chosen tab; SetItem and the loop below read _nSelectIdx, so
		// it must be assigned before them.
		StringBuilder sb = new StringBuilder();
		sb.Append( _strarrRank[_nSelectIdx] ); sb.Append( "/Select" );
		transform.FindChild( sb.ToString() ).gameObject.SetActive( true );

		// 아이템 셋팅
		SetItem();

		// Reads two extra rewards: i = 0 pairs "irewardtype2" with "ireward", and i = 1 pairs
		// "irewardtype3" with "ireward2".
		for( int i = 0; i < 2; ++i )
		{
			sb = new StringBuilder();
			sb.Append( "irewardtype" ); sb.Append( ( i + 2 ).ToString() );

			int nTyp = int.Parse( AutoXmlParser.Instance.getXmlAttributeIndexItem( _strSheetName, sb.ToString(), _nSelectIdx ) );

			sb = new StringBuilder();
			sb.Append( "ireward" );
			if( i == 1 )
				sb.Append( ( i + 1 ).ToString() );		// Index 2 = Ireward2
			int nVal = int.Parse( AutoXmlParser.Instance.getXmlAttributeIndexItem( _strSheetName, sb.ToString(), _nSelectIdx ) );

			// Type codes 4 to 8 pick the label. Other codes write nothing, and if both rewards
			// share a type, the second value overwrites the first.
			switch( nTyp )
			{
			case 4: _lbDia.text = nVal.ToString(); break;
			case 5: _lbGold.text = nVal.ToString(); break;
			case 6: _lbHonor.text = nVal.ToString(); break;
			case 7: _lbPlunderP.text = nVal.ToString(); break;
			case 8: _lbStamina.text = nVal.ToString(); break;
			}
		}
	}

	void SetItem()
	{
		// Builds a fresh dictionary and list on each selection, so no entries remain from the
		// previous bracket.
		_dicItem = null;
		_dicItem = new Dictionary<string, string>();
		_lstObj = null;
		_lstObj = new List<GameObject>();

		// 아이템 아이콘 없음
		_objArms.SetActive( false );
		_objArmor.SetActive( false );
		_objAccessary.SetActive( false );
		_objFollower.SetActive( false );

		// 보상 아이템
		int nTyp = int.Parse( AutoXmlParser.Instance.getXmlAttributeIndexItem( _strSheetName, "irewardtype", _nSelectIdx ) );
		// "irewardtype" picks the reward sheet (0 arms, 1 armor, 2 accessary, 3 follower), and
		// "irewardindex" is its row key, where "-1" means no reward.
		string strItemIcon = AutoXmlParser.Instance.getXmlAttributeIndexItem( _strSheetName, "irewardindex", _nSelectIdx );
		string strIcon = string.Empty;
		// Exactly one case runs, so each call adds at most one icon, and SetItemPosition receives
		// a count of 0 or 1 from here.
		switch( nTyp )
		{
		case 0:		// 무기
			// 아이템이 없을 경우
			if( "-1" != strItemIcon )
			{
				strIcon = string.Empty;
				_objArms.SetActive( true );
				// The sprite and class label come from the row whose "iitemdataindex" equals the
				// reward index.
				strIcon = AutoXmlParser.Instance.getAttributeFind( "arms", "iitemdataindex", strItemIcon, "iiconindex" );
				_objArms.GetComponent<UISprite>().spriteName = strIcon;
				_objArms.transform.FindChild( "Label" ).GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind( "arms", "iitemdataindex", strItemIcon, "iclass" );
				// Stores the raw index under the icon's name; OnTouchItem parses it with int.Parse
				// to build the Item.
				_dicItem.Add( _objArms.name, strItemIcon );
				_lstObj.Add( _objArms );
			}
			else
				_objArms.SetActive( false );

			break;

		case 1:		// 갑옷
			// 아이템이 없을 경우
			if( "-1" != strItemIcon )
			{
				strIcon = string.Empty;
				_objArmor.SetActive( true );
				strIcon = AutoXmlParser.Instance.getAttributeFind( "armor", "iitemdataindex", strItemIcon, "iiconindex" );
				_objArmor.GetComponent<UISprite>().spriteName = strIcon;
				_objArmor.transform.FindChild( "Label" ).GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind( "armor", "iitemdataindex", strItemIcon, "iclass" );
				_dicItem.Add( _objArmor.name, strItemIcon );
				_lstObj.Add( _objArmor );
			}
			else
				_objArmor.SetActive( false );

			break;

		case 2:		// 악세서리
			// 아이템이 없을 경우
			if( "-1" != strItemIcon )
			{
				strIcon = string.Empty;
				_objAccessary.SetActive( true );
				strIcon = AutoXmlParser.Instance.getAttributeFind( "accessary", "iitemdataindex", strItemIcon, "iiconindex" );
				_objAccessary.GetComponent<UISprite>().spriteName = strIcon;
				_objAccessary.transform.FindChild( "Label" ).GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind( "accessary", "iitemdataindex", strItemIcon, "iclass" );
				_dicItem.Add( _objAccessary.name, strItemIcon );
				_lstObj.Add( _objAccessary );
			}
			else
				_objAccessary.SetActive( false );

			break;

		case 3:		// 몬스터
			// 아이템이 없을 경우
			if( "-1" != strItemIcon )
			{
				strIcon = string.Empty;
				_objFollower.SetActive( true );
				// Follower rows are matched on "idataindex" rather than "iitemdataindex".
				strIcon = AutoXmlParser.Instance.getAttributeFind( "follower", "idataindex", strItemIcon, "iiconindex" );
				_objFollower.GetComponent<UISprite>().spriteName = strIcon;
				_objFollower.transform.FindChild( "Label" ).GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind( "follower", "idataindex", strItemIcon, "iclass" );
				_dicItem.Add( _objFollower.name, strItemIcon );
				_lstObj.Add( _objFollower );
			}
			else
				_objFollower.SetActive( false );

			break;
		}

		// Layout runs after the icons are collected, because slot positions depend on how many are
		// shown.
		SetItemPosition();
	}

	void SetItemPosition()
	{
		Transform tra = transform.FindChild( "IconPos" ).transform;

		GameObject objLabel = transform.FindChild( "NoneLabel" ).gameObject;
		objLabel.SetActive( false );

		// Icons spread around Pos4: one icon goes to Pos4, two to Pos3 and Pos5, three to Pos2,
		// Pos4 and Pos6, and four to the odd slots. With none, NoneLabel is shown.
		switch( _lstObj.Count )
		{
		case 0:
			// 표시할 것이 없을 경우
			objLabel.SetActive( true );
			break;

		case 1:
			_lstObj[0].transform.localPosition = tra.FindChild( "Pos4" ).transform.localPosition;
			break;

		case 2:
			_lstObj[0].transform.localPosition = tra.FindChild( "Pos3" ).transform.localPosition;
			_lstObj[1].transform.localPosition = tra.FindChild( "Pos5" ).transform.localPosition;
			break;

		case 3:
			_lstObj[0].transform.localPosition = tra.FindChild( "Pos2" ).transform.localPosition;
			_lstObj[1].transform.localPosition = tra.FindChild( "Pos4" ).transform.localPosition;
			_lstObj[2].transform.localPosition = tra.FindChild( "Pos6" ).transform.localPosition;
			break;

		case 4:
			_lstObj[0].transform.localPosition = tra.FindChild( "Pos1" ).transform.localPosition;
			_lstObj[1].transform.localPosition = tra.FindChild( "Pos3" ).transform.localPosition;
			_lstObj[2].transform.localPosition = tra.FindChild( "Pos5" ).transform.localPosition;
			_lstObj[3].transform.localPosition = tra.FindChild( "Pos7" ).transform.localPosition;
			break;
		}
	}
}
