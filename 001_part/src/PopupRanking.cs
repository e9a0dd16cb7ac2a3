/*
 * Drives a ranking popup with five pages (profile, league, user ranking, plunder ranking,
 * territory), each paired with an enabled and a disabled left-menu button. Each time the popup is
 * enabled it returns to the profile page, clears the per-page build flags and starts a chain of
 * four leaderboard requests. Each request starts the next one when it finishes, and the last one
 * calls chkState to show the current page. Menu touches change _eState and call chkState again.
 * Ranking data is shared through the Leaderboard_Mgr singleton, which the Set* methods read after
 * the chain has stored its results.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using JsonFx.Json;
using TorroRo;

public class PopupRanking : MonoBehaviour
{
	///////////////////////////////////////////////////////////////////
	// 멤버 변수
	///////////////////////////////////////////////////////////////////
	#region Member Variable
	private E_RANKING_STATE _eState;
	/// <summary>
	/// State that was current before the last TouchBtn call; RS_END until a button is touched.
	/// </summary>
	private E_RANKING_STATE _ePreState = E_RANKING_STATE.RS_END;

	/// <summary>
	/// Page roots and button objects, indexed by E_RANKING_STATE; chkState and close loop up to
	/// RS_END, so each array needs an entry for every state below it.
	/// </summary>
	private GameObject[] _objRS;
	private GameObject[] _objBtnE;
	private GameObject[] _objBtnD;

	/// <summary>
	/// One "already built" flag per page, indexed by E_RANKING_STATE; OnEnable clears them, so each
	/// page's labels are filled at most once per opening.
	/// </summary>
	private bool[] _barrinit = new bool[5];

	private GameObject _objLeader;
	/// <summary>
	/// Leader model built by SetProfile and animated by OnTouchChar; it stays null until the
	/// profile page has been shown once.
	/// </summary>
	private Transform _traChar;

	private bool _bLoad;
	#endregion

	///////////////////////////////////////////////////////////////////
	// Unity Function
	///////////////////////////////////////////////////////////////////
	#region Unity Function
	///////////////////////////////////////////////////////////////////
	// Unity Life Cycle Start
	///////////////////////////////////////////////////////////////////
	#region Unity Life Cycle
	void Awake()
	{
		_objRS = new GameObject[5];
		_objRS[(int)E_RANKING_STATE.RS_PROFILE] = transform.FindChild("Page1").gameObject;
		_objRS[(int)E_RANKING_STATE.RS_LEAGUE] = transform.FindChild("Page2").gameObject;
		_objRS[(int)E_RANKING_STATE.RS_USER_RANKING] = transform.FindChild("Page3").gameObject;
		_objRS[(int)E_RANKING_STATE.RS_PLUNDER_RANKING] = transform.FindChild("Page4").gameObject;
		_objRS[(int)E_RANKING_STATE.RS_TERRITORY] = transform.FindChild("Page5").gameObject;

		// The enabled (_objBtnE) and disabled (_objBtnD) objects of each menu button share the
		// same state index, so chkState can toggle them as a pair.
		_objBtnE = new GameObject[5];
		_objBtnE[(int)E_RANKING_STATE.RS_PROFILE] = transform.FindChild("Left_Menu/Button1/Button1").gameObject;
		_objBtnE[(int)E_RANKING_STATE.RS_LEAGUE] = transform.FindChild("Left_Menu/Button2/Button1").gameObject;
		_objBtnE[(int)E_RANKING_STATE.RS_USER_RANKING] = transform.FindChild("Left_Menu/Button3/Button2").gameObject;
		_objBtnE[(int)E_RANKING_STATE.RS_PLUNDER_RANKING] = transform.FindChild("Left_Menu/Button4/Button3").gameObject;
		_objBtnE[(int)E_RANKING_STATE.RS_TERRITORY] = transform.FindChild("Left_Menu/Button5/Button4").gameObject;

		_objBtnD = new GameObject[5];
		_objBtnD[(int)E_RANKING_STATE.RS_PROFILE] = transform.FindChild("Left_Menu/Button1/Button1_D").gameObject;
		_objBtnD[(int)E_RANKING_STATE.RS_LEAGUE] = transform.FindChild("Left_Menu/Button2/Button1_D").gameObject;
		_objBtnD[(int)E_RANKING_STATE.RS_USER_RANKING] = transform.FindChild("Left_Menu/Button3/Button2_D").gameObject;
		_objBtnD[(int)E_RANKING_STATE.RS_PLUNDER_RANKING] = transform.FindChild("Left_Menu/Button4/Button3_D").gameObject;
		_objBtnD[(int)E_RANKING_STATE.RS_TERRITORY] = transform.FindChild("Left_Menu/Button5/Button4_D").gameObject;

		_ePreState = E_RANKING_STATE.RS_END;
	}
	// Use this for initialization
	void Start() 
	{
		// Hooks close into the global close delegate, so invoking DelegateWizard.uiAllWindowClose
		// hides every page and this popup as well.
		DelegateWizard.uiAllWindowClose += close;
	}
	#endregion

	void close()
	{
		// Puts every button back into its disabled look before deactivating, so the next chkState
		// starts from a uniform layout.
		for( int i = 0; i < (int)E_RANKING_STATE.RS_END; ++i )
		{
			// 배경화면
			_objRS[i].SetActive( false );
			_objBtnE[i].SetActive( false );
			_objBtnD[i].SetActive( true );
		}

		gameObject.SetActive( false );
	}

	void OnEnable()
	{
		// Reset on every opening: the profile page is selected and all page flags are cleared, so
		// pages are rebuilt from the leaderboard data that the chain started here fetches.
		_eState = E_RANKING_STATE.RS_PROFILE;
		Array.Clear( _barrinit, 0, _barrinit.Length );
		// No page is shown until the request chain ends in chkState, via Network_Plunder.
		StartCoroutine( "Network_UserRanking" );

		// Uses integer division, so for example a 960x640 screen gives 960 / 3 * 2 = 640 and
		// matches, but a 1000-wide screen gives 333 * 2 = 666 first.
		if( Screen.width / 3 * 2 == Screen.height )
		{
			// 4:3 배율
			Vector3 vec = Vector3.one;
			vec.x *= .9f;
			Transform tra = transform.Find( "Left_Menu" );
			tra.localScale = vec;

			vec = Vector3.zero;
			vec.x -= 20f;
			tra.localPosition = vec;
		}
	}

	public void TouchBtn( GameObject go )
	{
		// Records the current state before any change; an unknown button name leaves _eState as it
		// was.
		_ePreState = _eState;

		// Dispatches on the touched object's name; every case, including "OK", is followed by
		// chkState, which redraws the current page.
		switch( go.name )
		{
		case "OK": gameObject.SetActive( false ); break;
		case "Button1": _eState = E_RANKING_STATE.RS_PROFILE; break;
		case "Button2": _eState = E_RANKING_STATE.RS_LEAGUE; break;
		case "Button3": _eState = E_RANKING_STATE.RS_USER_RANKING; break;
		case "Button4": _eState = E_RANKING_STATE.RS_PLUNDER_RANKING; break;
		case "Button5": _eState = E_RANKING_STATE.RS_TERRITORY; break;
		}

		chkState();
	}

	public void TouchResult()
	{
		// A result popup exists only for the two ranking pages; it is activated first, then
		// SetInfo is sent the current state so that page's reward table is shown.
		switch( _eState )
		{
		case E_RANKING_STATE.RS_USER_RANKING:
		case E_RANKING_STATE.RS_PLUNDER_RANKING:
		{
			GameObject obj = transform.FindChild( "Result_Popup" ).gameObject;
			obj.SetActive( true );
			obj.SendMessage( "SetInfo", _eState );
		}
			break;
		}
	}

	void OnTouchChar()
	{
        // Plays the victory clip once and then queues the idle clip; it relies on _traChar having
        // been created by SetProfile.
        _traChar.gameObject.animation[YMManager.my.aniDic["Victory01"]].wrapMode = WrapMode.Once;
        _traChar.gameObject.animation.Play(YMManager.my.aniDic["Victory01"]);
        _traChar.gameObject.animation.PlayQueued(YMManager.my.aniDic["Idle03"]);
	}

	private bool _bPastLoad;
	public void TouchGetCompensation()
	{
		// Stops a second request from starting while one is in flight; after a successful response
		// the flag stays set, so later touches do nothing.
		if( _bPastLoad )
			return;

		_bPastLoad = true;
		StartCoroutine( "Network_PastUserRanking" );
	}

	IEnumerator Network_PastUserRanking()
	{
		// State에 따른 리더보드 형식 분류
		string strUrl = Leaderboard_Mgr._Instance.Ranking( E_LEADERBOARD_TYPE.LT_PLUNDER_RANKING, UserData.userInfo.player_name, true );
		// Requests the plunder leaderboard for the player's name, with the boolean argument set to
		// true, unlike the chain requests, which pass false.
		WWW www = new WWW( strUrl );
		yield return www;

		if( !string.IsNullOrEmpty( www.error ) )
		{
			PublicPopup.errorPopupOpen( LanguageMgr._Instance.getInCodeLanguageString( "통신 실패" ), www.error );
			// On failure the flag is cleared so the player can touch again to retry.
			_bPastLoad = false;
		}
		else
		{
			SI_Mgr.SystemLog( "User Past PlunderRanking : " + www.text );
			Dictionary<string, object> dicJson = new Dictionary<string, object>();
			dicJson = JsonParser.jsonReader( www.text );
			PublicPopup.errorPopupOpen( "미구현", string.Empty );
		}
	}

	IEnumerator Network_UserRanking()
	{
		// State에 따른 리더보드 형식 분류
		string strUrl = Leaderboard_Mgr._Instance.Ranking( E_LEADERBOARD_TYPE.LT_RANKING, string.Empty, false );
		// First request in the OnEnable chain; it fetches the ranking leaderboard with an empty
		// name and passes the raw text to setUserRanking.
		WWW www = new WWW( strUrl );
		yield return www;

		if( !string.IsNullOrEmpty( www.error ) )
			PublicPopup.errorPopupOpen( LanguageMgr._Instance.getInCodeLanguageString( "통신 실패" ), www.error );
		else
		{
			SI_Mgr.SystemLog( "User Ranking : " + www.text );
			Leaderboard_Mgr._Instance.setUserRanking( www.text );
		}

		// Started whether or not this request failed, so a failure only shows an error popup and
		// the chain still reaches chkState.
		StartCoroutine( "Network_UserPlunderRanking" );
	}

	IEnumerator Network_UserPlunderRanking()
	{
		// State에 따른 리더보드 형식 분류
		string strUrl = Leaderboard_Mgr._Instance.Ranking( E_LEADERBOARD_TYPE.LT_PLUNDER_RANKING, string.Empty, false );
		// Second request in the chain; it fetches the plunder leaderboard with an empty name and
		// passes the result to setUserPlunderRanking.
		WWW www = new WWW( strUrl );
		yield return www;

		if( !string.IsNullOrEmpty( www.error ) )
			PublicPopup.errorPopupOpen( LanguageMgr._Instance.getInCodeLanguageString( "통신 실패" ), www.error );
		else
		{
			SI_Mgr.SystemLog( "User PlunderRanking : " + www.text );
			Leaderboard_Mgr._Instance.setUserPlunderRanking( www.text );
		}

		StartCoroutine( "Network_Ranking" );
	}

	IEnumerator Network_Ranking()
	{
		// State에 따른 리더보드 형식 분류
		string strUrl = Leaderboard_Mgr._Instance.Ranking( E_LEADERBOARD_TYPE.LT_RANKING, 1, 100 );
		// Third request in the chain; it asks for the ranking leaderboard with the bounds 1 and
		// 100 and stores the list with setRankingLst.
		WWW www = new WWW( strUrl );
		yield return www;

		if( !string.IsNullOrEmpty( www.error ) )
			PublicPopup.errorPopupOpen( LanguageMgr._Instance.getInCodeLanguageString( "통신 실패" ), www.error );
		else
		{
			SI_Mgr.SystemLog( "Rankings : " + www.text );
			Leaderboard_Mgr._Instance.setRankingLst( www.text );
		}

		StartCoroutine( "Network_Plunder" );
	}

	IEnumerator Network_Plunder()
	{
		// State에 따른 리더보드 형식 분류
		string strUrl = Leaderboard_Mgr._Instance.Ranking( E_LEADERBOARD_TYPE.LT_PLUNDER_RANKING, 1, 100 );
		// Last request in the chain; it asks for the plunder leaderboard with the bounds 1 and 100
		// and stores the list with setPlunderRankingLst.
		WWW www = new WWW( strUrl );
		yield return www;

		if( !string.IsNullOrEmpty( www.error ) )
			PublicPopup.errorPopupOpen( LanguageMgr._Instance.getInCodeLanguageString( "통신 실패" ), www.error );
		else
		{
			SI_Mgr.SystemLog( "Plunder Rankings : " + www.text );
			Leaderboard_Mgr._Instance.setPlunderRankingLst( www.text );
		}

		// Only reached after all four requests have completed, so the first page is drawn once the
		// leaderboard data has been stored.
		chkState();
	}

	void chkState()
	{
		// Hides every page and shows every disabled button, then switches on only the selected
		// page and its enabled button.
		for( int i = 0; i < (int)E_RANKING_STATE.RS_END; ++i )
		{
			// 배경화면
			_objRS[i].SetActive( false );
			_objBtnE[i].SetActive( false );
			_objBtnD[i].SetActive( true );
		}

		_objRS[(int)_eState].SetActive( true );
		// 배경화면
		_objBtnE[(int)_eState].SetActive( true );
		_objBtnD[(int)_eState].SetActive( false );

		// Each Set* method checks its own _barrinit flag, except SetProfile, which rebuilds the
		// leader model on every call.
		switch( _eState )
		{
		// 나의 프로필 정보(정렬)
		case E_RANKING_STATE.RS_PROFILE:
			SetProfile();
			break;

		// 리그 정보
		case E_RANKING_STATE.RS_LEAGUE:
			SetLeagueInfo();
			break;

		// 명성 랭킹
		case E_RANKING_STATE.RS_USER_RANKING:
			SetUserRanking();
			break;

		// 약탈 랭킹
		case E_RANKING_STATE.RS_PLUNDER_RANKING:
			SetPlunderRanking();
			break;

		// 영토
		case E_RANKING_STATE.RS_TERRITORY:
			SetTerritory();
			break;

		default: break;
		}
	}
	#endregion

	void SetProfile()
	{
		// Rebuilds the leader character model under Page1/ImgPos each time the profile page is
		// shown; the text labels are filled only on the first call after OnEnable.
		int nIndex = UserData.userInfo.leadCharIndex;
		// The previous model is destroyed before the new one is created, so the slot holds only
		// the current leader.
		_objLeader = transform.FindChild( "Page1/ImgPos" ).gameObject;
		// 리더 캐릭터 오브젝트 정리
		for( int i = 0; i < _objLeader.transform.childCount; ++ i )
			Destroy( _objLeader.transform.GetChild( 0 ).gameObject );

		// The prefab key is the character's DefIndex padded to eight digits, so DefIndex 123 gives
		// "00000123".
		_traChar = ( (GameObject)Instantiate( YMManager.my.prefabDic[UserData.userInfo.charList[nIndex].DefIndex.ToString( "00000000" )] ) ).transform;
		_traChar.gameObject.SetActive( false );
		// Removes the battle, state-machine and navigation components so the clone acts only as a
		// display model.
		Destroy( _traChar.gameObject.GetComponent<CharBattle>() );
		Destroy( _traChar.gameObject.GetComponent<StateMachine.StateMachineBehaviour>() );
		Destroy( _traChar.gameObject.GetComponent<NavMeshAgent>() );

		StringBuilder sbPS = new StringBuilder();
		// Child name is "Skill" plus the leader index plus one, so index 0 removes "Skill1" if
		// present.
		sbPS.Append( "Skill" ); sbPS.Append( (nIndex + 1).ToString() );
		Transform objPS = _traChar.FindChild( sbPS.ToString() );
		if( null != objPS )
			Destroy( objPS.gameObject );

		_traChar.parent = _objLeader.transform;
		_traChar.localPosition = _traChar.gameObject.GetComponent<SevenChar>().PopupLocalPos;
		Vector3 vecRot = _traChar.gameObject.GetComponent<SevenChar>().PopupMonsterRotY * Vector3.up;
		// Adds 25 degrees to the prefab's popup Y rotation.
		vecRot.y += 25f;
		_traChar.localEulerAngles = vecRot;
		// Scales the popup scale to 80 percent in all axes.
		_traChar.localScale = _traChar.gameObject.GetComponent<SevenChar>().PopupMonsterScale * Vector3.one * 0.8f;
		// Removes the "(Clone)" suffix that Instantiate appends.
		_traChar.name = _traChar.name.Replace( "(Clone)", string.Empty );
		_traChar.gameObject.SetActive( true );
		// 무기 설정
		_traChar.gameObject.GetComponent<SevenChar>().weaponSet( UserData.userInfo.charList[nIndex].WeaponIndex.ToString( "00000000" ) );

		// Moves the model onto the UI layer, and activates it only after it has been positioned
		// and given its weapon.
		SI_Mgr.SetLayer( _traChar, LayerMask.NameToLayer( "UI" ) );
        _traChar.gameObject.animation.Play(YMManager.my.aniDic["Idle03"]);

		// 유저명 / 리그 정보 / 명성도 설정
		if( !_barrinit[(int)E_RANKING_STATE.RS_PROFILE] )
		{
			// Everything in this block reads _UserRanking and _UserPlunderRanking from
			// Leaderboard_Mgr, which were set by the request chain before chkState ran.
			transform.FindChild( "Page1/NameBox/NickLabel" ).GetComponent<UILabel>().text = UserData.userInfo.player_name;

			StringBuilder sb = new StringBuilder();
			sb.Append( "Page1/LeagueMark_Small/Mark" );
			// League values are shifted by one to match child names, so league 0 enables Mark1 and
			// Flag1.
			sb.Append( ( (int)Leaderboard_Mgr._Instance._UserRanking.League + 1 ).ToString() );
			transform.FindChild( sb.ToString() ).gameObject.SetActive( true );

			sb = new StringBuilder();
			sb.Append( "Page1/Flag/Flag" );
			sb.Append( ( (int)Leaderboard_Mgr._Instance._UserRanking.League + 1 ).ToString() );
			transform.FindChild( sb.ToString() ).gameObject.SetActive( true );

			transform.FindChild( "Page1/Label/UserRankingLabel_1" ).GetComponent<UILabel>().text = Leaderboard_Mgr._Instance._UserRanking.Score.ToString();
			// A rank of zero or less shows the localized "none" text instead of a number.
			if( 0 < Leaderboard_Mgr._Instance._UserRanking.Rank )
			{
				sb = new StringBuilder();
				sb.Append( Leaderboard_Mgr._Instance._UserRanking.Rank.ToString() ); sb.Append( LanguageMgr._Instance.getInCodeLanguageString( " 위" ) );
				transform.FindChild( "Page1/Label/UserRankingLabel_2" ).GetComponent<UILabel>().text = sb.ToString();
			}
			else
				transform.FindChild( "Page1/Label/UserRankingLabel_2" ).GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString( "없음" );

			transform.FindChild( "Page1/Label/PlunderRankingLabel_1" ).GetComponent<UILabel>().text = Leaderboard_Mgr._Instance._UserPlunderRanking.Score.ToString();
			if( 0 < Leaderboard_Mgr._Instance._UserPlunderRanking.Rank )
			{
				sb = new StringBuilder();
				sb.Append( Leaderboard_Mgr._Instance._UserPlunderRanking.Rank.ToString() ); sb.Append( LanguageMgr._Instance.getInCodeLanguageString( " 위" ) );
				transform.FindChild( "Page1/Label/PlunderRankingLabel_2" ).GetComponent<UILabel>().text = sb.ToString();
			}
			else
				transform.FindChild( "Page1/Label/PlunderRankingLabel_2" ).GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString( "없음" );

			_barrinit[(int)E_RANKING_STATE.RS_PROFILE] = true;
		}
	}

	void SetLeagueInfo()
	{
		// 리그 정보 설정(최대값)
		if( !_barrinit[(int)E_RANKING_STATE.RS_LEAGUE] )
		{
			// Fills five labels from the "ifamemax" attribute of the "plunder" sheet, one per row
			// index from 0 to 4.
			for( int i = 0; i <5; ++i )
			{
				StringBuilder sb = new StringBuilder();
				sb.Append( "Page2/SystemLabel/Label_" ); sb.Append( ( i + 1 ).ToString() );
				// 획득 가능 포인트
				transform.FindChild( sb.ToString() ).GetComponent<UILabel>().text = AutoXmlParser.Instance.getXmlAttributeIndexItem( "plunder", "ifamemax", i );
			}


			StringBuilder sb1 = new StringBuilder();
			sb1.Append( "Page2/ArrowPosition/" );
			// Places the arrow at the marker child for the user's league, using the same plus-one
			// naming as the profile marks.
			sb1.Append( (int)( Leaderboard_Mgr._Instance._UserRanking.League + 1 ) );
			Vector3 vec = transform.FindChild( sb1.ToString() ).localPosition;

			// 현재 리그 위치 표시
			GameObject objArrow = transform.FindChild( "Page2/Arrow" ).gameObject;
			objArrow.transform.localPosition = vec;
			objArrow.GetComponent<TweenPosition>().from = vec;
			objArrow.GetComponent<TweenPosition>().to = vec;
			// The tween runs from the marker position to 40 units above it, so the arrow bobs over
			// the current league.
			objArrow.GetComponent<TweenPosition>().to.y = vec.y + 40f;
			_barrinit[(int)E_RANKING_STATE.RS_LEAGUE] = true;
		}
	}

	void SetUserRanking()
	{
		if( !_barrinit[(int)E_RANKING_STATE.RS_USER_RANKING] )
		{
			// Page3 builds its own list when sent "SetRanking"; the flag keeps it from being
			// rebuilt until the next opening.
			transform.FindChild( "Page3" ).SendMessage( "SetRanking" );
			_barrinit[(int)E_RANKING_STATE.RS_USER_RANKING] = true;
		}
	}

	void SetPlunderRanking()
	{
		if( !_barrinit[(int)E_RANKING_STATE.RS_PLUNDER_RANKING] )
		{
			// Page4 is told to build its list once per opening, in the same way as Page3.
			transform.FindChild( "Page4" ).SendMessage( "SetPlunderRanking" );
			_barrinit[(int)E_RANKING_STATE.RS_PLUNDER_RANKING] = true;
		}
	}

	void SetTerritory()
	{
		if( !_barrinit[(int)E_RANKING_STATE.RS_TERRITORY] )
		{
			// Only marks the page as built; no content is set for the territory page.
			_barrinit[(int)E_RANKING_STATE.RS_TERRITORY] = true;
		}
	}
}
