/*
 * Shows an optional loading tip before a scene change, drawn from the "loading" data sheet: a
 * title, a description, a star rating and a character model or tooltip sprite. OnEnable closes
 * open windows and builds the shared row lists once. StartLoadingTip either loads the scene
 * straight away through BlackScreenLoad, or shows a tip and waits for OnTouch, which runs
 * EndLoadingTip to load the scene and hide everything. SetList groups sheet rows by iposition, and
 * SetLoadingTipInfo draws a random row from one group.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoadingTip : MonoBehaviour {

	private AsyncOperation _async   = null;

	/// <summary>
	/// Sheet row chosen by SetLoadingTipInfo; every later lookup of title, description, class,
	/// image and animation reads this row.
	/// </summary>
	private int							_nSelectIdx     = -1;

	private UISprite				_sprBackground1	= null;
	private GameObject			_objTipSprite		= null;
	/// <summary>
	/// Nine star sprites, Star/Sprite_1 to Star/Sprite_9; a class of k lights k of them centred on
	/// index 4.
	/// </summary>
	private GameObject[]		_objStar				= null;
	
	private UILabel					_lbTitle				= null;
	private UILabel					_lbDescription	= null;

	/// <summary>
	/// Its integer value indexes _lstIdx, so it must stay within the six lists SetList builds.
	/// </summary>
	private E_LOADING_TIP_STATE _eLTState = E_LOADING_TIP_STATE.LTS_END;

	private float			_fPercent		= 0;

	private string _strSceneName = string.Empty;
	/// <summary>
	/// Static, so the row lists are built once and shared by every instance, with one list per
	/// E_LOADING_TIP_STATE value.
	/// </summary>
	private static List<int>[] _lstIdx;
	void Awake()
	{
		_sprBackground1	= transform.FindChild("Background_1").GetComponent< UISprite >();

		_objTipSprite		= transform.FindChild("TipSprite").gameObject;

		_objStar			= new GameObject[ 9 ];
		for( int i = 0; i < _objStar.Length; ++i )
		{
			StringBuilder strPath = new StringBuilder();
			strPath.Append( "Star/Sprite_" );
			strPath.Append( ( i + 1 ).ToString() );

			_objStar[ i ]	= transform.FindChild( strPath.ToString() ).gameObject;
			_objStar[ i ].SetActive( false );
		}

		_lbTitle		= transform.FindChild("TitleLabel").GetComponent< UILabel >();
		_lbDescription	= transform.FindChild("DescriptionLabel").GetComponent< UILabel >();

		// Every tip element starts hidden; SetLoadingTipInfo turns on only the parts the chosen
		// row needs.
		_sprBackground1.gameObject.SetActive( false );
		_objTipSprite.SetActive( false );

		_lbTitle.gameObject.SetActive( false );
		_lbDescription.gameObject.SetActive( false );
	}

	void OnEnable()
	{
		// A NullReferenceException from closing windows is swallowed so SetList still runs.
		try
		{
			DelegateWizard.uiAllWindowClose();
		}
		catch( System.NullReferenceException )
		{
		}

		SetList();
	}

	void OnTouch()
	{
		StartCoroutine( "EndLoadingTip" );
	}

	public void StartLoadingTip( string strSceneName )
	{
		_strSceneName = strSceneName;

		int		nRandom	= UnityEngine.Random.Range( 0, 1000 );
		// The tip chance comes from the first row's iposition. A negative value becomes 200 out of
		// 1000 (20%); otherwise it is scaled by 1000, so 0.35 gives 350 and nRandom in 0..999
		// passes 35% of the time.
		float	fIPos		= float.Parse( AutoXmlParser.Instance.getSheetAttributeList( "loading" , "iposition" )[ 0 ] );
		if( fIPos < 0f )
		{
			fIPos	= 200f;
		}
		else
		{
			fIPos	*= 1000;
		}

		// A tip is shown only when the roll passes and the tutorial list holds "210001"; otherwise
		// the scene loads at once and this object deactivates.
		if( nRandom < fIPos && UserData.userInfo.tutorialListInfo.Contains( "210001" ) )
		{
			bool bIsTipInfo = SetLoadingTipInfo();

			// When a tip is shown nothing loads here; the scene change waits for OnTouch.
			if( true == bIsTipInfo )
			{
			}
			else
			{
				BlackScreenLoad.levelLoad( _strSceneName );
				
				gameObject.SetActive( false );
			}
		}
		else
		{
			BlackScreenLoad.levelLoad( _strSceneName );

			gameObject.SetActive( false );
		}
	}

	IEnumerator StartLoad()
	{
		// LevelLoader.My.ao may not be set yet, so it is polled once per frame.
		LevelLoader.My.LoadLevel( _strSceneName );
		_async	= null;

		while( null == _async )
		{
			_async	= LevelLoader.My.ao;
			yield return null;
		}

		// With activation blocked Unity holds progress at 0.9 and isDone stays false, so the loop
		// ends through StopCoroutine once 0.9 is reached, after _fPercent is set to 1.
		_async.allowSceneActivation	= false;
		while( !_async.isDone )
		{
			if( _async.progress < 0.9f )
			{
				_fPercent	= _async.progress;
			}
			else
			{
				_fPercent	= 1f;
				StopCoroutine( "StartLoad" );
			}

			yield return null;
		}

		yield return null;
	}

	IEnumerator EndLoadingTip()
	{
		// Loads the scene first, then clears the tip a frame later and deactivates this object.
		BlackScreenLoad.levelLoad( _strSceneName );

		_eLTState	= E_LOADING_TIP_STATE.LTS_END;
		yield return null;

		for( int i = 0; 9 > i; ++i )
		{
			_objStar[ i ].SetActive( false );
		}

		_sprBackground1.gameObject.SetActive( false );
		_objTipSprite.SetActive( false );

		_lbTitle.gameObject.SetActive( false );
		_lbDescription.gameObject.SetActive( false );

		gameObject.SetActive( false );
	}

	bool SetLoadingTipInfo()
	{
		String LevelName = Application.loadedLevelName;

		if( _strSceneName.Substring( 0, 4 ).Contains( "1101" ) )
		{
			if( LevelName.Substring( 0, 3 ).Contains( "111" ) || LevelName.Substring( 0, 3 ).Contains( "115" ) )
			{
				_eLTState	= E_LOADING_TIP_STATE.LTS_STAGE2TERR;
			}
			else if( LevelName.Contains( "World Map_Re" ) )
			{
				_eLTState	= E_LOADING_TIP_STATE.LTS_WORLD2TERR;
			}
			else if( LevelName.Contains( "SK_Plunder_AA" ) )
			{
				_eLTState	= E_LOADING_TIP_STATE.LTS_PLUDER2TERR;
			}
			else
			{
				_eLTState	= E_LOADING_TIP_STATE.LTS_RANDOM;
			}
		}
		else if( _strSceneName.Substring( 0, 3 ).Contains( "111" ) || _strSceneName.Substring( 0, 3 ).Contains( "115" ) )
		{
			if( LevelName.Contains( "World Map_Re" ) )
			{
				_eLTState = E_LOADING_TIP_STATE.LTS_WORLD2STAGE;
			}
			else
			{
				_eLTState	= E_LOADING_TIP_STATE.LTS_RANDOM;
			}
		}
		else if( LevelName.Contains( "World Map_Re" ) )
		{
			if( _strSceneName.Substring( 0, 3 ).Contains( "111" ) || _strSceneName.Substring( 0, 3 ).Contains( "115" ) )
			{
				_eLTState = E_LOADING_TIP_STATE.LTS_STAGE2WORLD;
			}
		}
		else
		{
			_eLTState	= E_LOADING_TIP_STATE.LTS_RANDOM;
		}
		_eLTState	= E_LOADING_TIP_STATE.LTS_RANDOM;
		
		//- 현재 LoadingState 에 보여줘야할 정보를 찾는다.
		int nIdxListCnt	= _lstIdx[ (int)_eLTState ].Count;
		// An empty list means nothing to show, and StartLoadingTip then loads the scene at once.
		if( 0 == nIdxListCnt )
		{
			return false;
		}

		// Uniform index in 0..n-1: with n = 3, Range gives 0..29 and dividing by 10 maps each
		// block of ten to 0, 1 or 2.
		int nRandom		= UnityEngine.Random.Range(0, nIdxListCnt * 10 ) / 10;
		_nSelectIdx		= _lstIdx[ (int)_eLTState ][ nRandom ];


		_sprBackground1.gameObject.SetActive( true );

		_lbTitle.gameObject.SetActive( true );
		_lbDescription.gameObject.SetActive( true );

		//- 보여줄것에 인덱스에 맞는 정보를 셋팅.
		String strSkinIdx = AutoXmlParser.Instance.getXmlAttributeIndexItem( "loading" , "iskin" , _nSelectIdx );

		StringBuilder strPath = new StringBuilder();
		//-- Star
		_lbTitle.text	= AutoXmlParser.Instance.getXmlAttributeIndexItem( "loading" , "stitle" , _nSelectIdx );
		// A title of "-1" or a skin of "4" blanks the title; the description below follows the
		// same rule.
		if( "-1" == _lbTitle.text || "4" == strSkinIdx )
		{
			_lbTitle.text	= string.Empty;
		}

		_lbDescription.text		= AutoXmlParser.Instance.getXmlAttributeIndexItem( "loading" , "sdescription" , _nSelectIdx );
		if( "-1" == _lbDescription.text || "4" == strSkinIdx )
		{
			_lbDescription.text	= string.Empty;
		}

		int nClass	= int.Parse( AutoXmlParser.Instance.getXmlAttributeIndexItem( "loading" , "iclass" , _nSelectIdx ) );
		// Class k lights k stars two slots apart around index 4: class 3 lights 2, 4 and 6, class
		// 5 lights 0, 2, 4, 6 and 8; other values light none.
		switch( nClass )
		{
		case 1	:
			_objStar[ 4 ].SetActive( true );
			break;

		case 2	:
			_objStar[ 3 ].SetActive( true );
			_objStar[ 5 ].SetActive( true );
			break;

		case 3	:
			_objStar[ 2 ].SetActive( true );
			_objStar[ 4 ].SetActive( true );
			_objStar[ 6 ].SetActive( true );
			break;

		case 4	:
			_objStar[ 1 ].SetActive( true );
			_objStar[ 3 ].SetActive( true );
			_objStar[ 5 ].SetActive( true );
			_objStar[ 7 ].SetActive( true );
			break;

		case 5	:
			_objStar[ 0 ].SetActive( true );
			_objStar[ 2 ].SetActive( true );
			_objStar[ 4 ].SetActive( true );
			_objStar[ 6 ].SetActive( true );
			_objStar[ 8 ].SetActive( true );
			break;
		}


		//-- Image
		Transform transPos	= transform.FindChild("ImgPos");

		for( int i = 0; i < transPos.childCount; ++i )
		{
			Destroy( transPos.GetChild(0).gameObject );
		}

		String strImgIdx	= AutoXmlParser.Instance.getXmlAttributeIndexItem( "loading" , "iimageindex" , _nSelectIdx );
		// An image index of "-1" means title, description and stars only.
		if( "-1" == strImgIdx )
		{
			return true;
		}
		else if( strImgIdx.Substring( 0, 4 ).Contains( "1501" ) )
		{
			// Ids starting with "1501" are spawned from YMManager's prefab dictionary. The copy
			// stays inactive while battle, state-machine, navigation and weapon components and the
			// Skill child are removed, then goes to the UI layer, takes the SevenChar popup
			// position, rotation and scale, and is turned on.
			Transform transCur = ( Instantiate( TorroRo.YMManager.my.prefabDic[ strImgIdx ] ) as GameObject ).transform;
			transCur.gameObject.SetActive( false );

			Destroy( transCur.gameObject.GetComponent<CharBattle>() );
			Destroy( transCur.gameObject.GetComponent<StateMachine.StateMachineBehaviour>() );
			Destroy( transCur.gameObject.GetComponent<UnityEngine.NavMeshAgent>() );
			Destroy( transCur.gameObject.GetComponent<TorroRo.WeaponSupport>() );

			GameObject objectUnnecessary = transCur.FindChild("Skill").gameObject;
			
			if( null != objectUnnecessary )
			{
				Destroy( objectUnnecessary );
			}

			SI_Mgr.SetLayer( transCur, LayerMask.NameToLayer( "UI" ) );

			transCur.parent	= transPos;
			transCur.localPosition			= transCur.gameObject.GetComponent<TorroRo.SevenChar>().PopupLocalPos;
			transCur.localEulerAngles		= transCur.gameObject.GetComponent<TorroRo.SevenChar>().PopupMonsterRotY * Vector3.up;
			transCur.localScale				= transCur.gameObject.GetComponent<TorroRo.SevenChar>().PopupMonsterScale * Vector3.one;

			transCur.gameObject.SetActive( true );

			string strAni  = string.Empty;
			// The animation column depends on the configured host: iani when it contains that
			// name, fani otherwise.
			if( Settings.Instance.Host.Contains( "gameservice.example" ) )
			{
				strAni  = AutoXmlParser.Instance.getXmlAttributeIndexItem( "loading", "iani", _nSelectIdx );
			}
			else
			{
				strAni  = AutoXmlParser.Instance.getXmlAttributeIndexItem( "loading", "fani", _nSelectIdx );
			}

			// An empty name falls back to "01" and one character is zero-padded, so "3" plays clip
			// "03".
			if( string.Empty == strAni )
			{
				strAni  = "01";
			}

			if( 1 == strAni.Length )
			{
				strAni  = "0" + strAni;
			}

			transCur.gameObject.animation.Play( strAni );
			transCur.gameObject.animation.wrapMode = WrapMode.Loop;
		}
		else if( strImgIdx.Substring( 0, 3 ).Contains( "130" ) )
		{
			// Ids starting with "130" are swapped to their "1001" variant before the prefab
			// lookup; the fourth character picks which child is removed, e.g. 2 removes "Skill2".
			strImgIdx	= strImgIdx.Replace( "0001", "1001" );
			Transform transCur = ( Instantiate( TorroRo.YMManager.my.prefabDic[ strImgIdx ] ) as GameObject ).transform;
			transCur.gameObject.SetActive( false );


			Destroy( transCur.gameObject.GetComponent<CharBattle>() );
			Destroy( transCur.gameObject.GetComponent<StateMachine.StateMachineBehaviour>() );
			Destroy( transCur.gameObject.GetComponent<UnityEngine.NavMeshAgent>() );
			
			strPath	= new StringBuilder();
			strPath.Append( "Skill" );
			strPath.Append( int.Parse( strImgIdx.Substring( 3, 1 ) ).ToString() );
			GameObject objectSkill	= transCur.FindChild(strPath.ToString()).gameObject;
			Destroy( objectSkill );


			transCur.parent         = transPos;
			transCur.localPosition          = transCur.gameObject.GetComponent<TorroRo.SevenChar>().PopupLocalPos;
			transCur.localEulerAngles       = transCur.gameObject.GetComponent<TorroRo.SevenChar>().PopupMonsterRotY * Vector3.up;
			transCur.localScale                     = transCur.gameObject.GetComponent<TorroRo.SevenChar>().PopupMonsterScale * Vector3.one;

			// Drops the "(Clone)" suffix Instantiate adds to the name.
			transCur.name = transCur.name.Replace( "(Clone)", string.Empty );

			transCur.gameObject.SetActive( true );

			string strImgIdx2	= AutoXmlParser.Instance.getXmlAttributeIndexItem( "loading" , "iimageindex2" , _nSelectIdx );

			// The second image column names the weapon passed to weaponSet.
			transCur.gameObject.GetComponent< TorroRo.SevenChar >().weaponSet( strImgIdx2 );

			SI_Mgr.SetLayer( transCur, LayerMask.NameToLayer( "UI" ) );

			string strAni  = AutoXmlParser.Instance.getXmlAttributeIndexItem( "loading", "iani", _nSelectIdx );

			if( string.Empty == strAni )
			{
				strAni  = "01";
			}

			if( 1 == strAni.Length )
			{
				strAni  = "0" + strAni;
			}

			transCur.gameObject.animation.Play( strAni );
			transCur.gameObject.animation.wrapMode = WrapMode.Loop;
		}
		else if( strImgIdx.Substring( 0, 7 ).Contains( "tooltip" ) )
		{
			// Ids starting with "tooltip" use a sprite. The three characters from position 8 give
			// n, and the atlas is "ToolTipImage" plus n / 2 unless that is 1, so n = 7 gives
			// "ToolTipImage3" and n = 3 gives "ToolTipImage". The sprite is "ToolTip_" plus the
			// same three characters.
			_objTipSprite.SetActive( true );

			int nNum        = int.Parse( strImgIdx.Substring( 8, 3 ) );

			int nResultNum  = nNum / 2;

			strPath	= new StringBuilder();
			strPath.Append( "ToolTipImage" );

			if( 1 != nResultNum )
			{
				strPath.Append( nResultNum.ToString() );
			}

			UISprite    sprTip          = _objTipSprite.GetComponent< UISprite >();
			UIAtlas     toolTipAnchor   = UIAtlasManager.my.getAtlas( strPath.ToString() );
			sprTip.atlas                = toolTipAnchor;

			strPath  = new StringBuilder();
			strPath.Append( "ToolTip_" );
			strPath.Append( strImgIdx.Substring( 8, 3 ) );

			sprTip.spriteName   = strPath.ToString();
		}
		return true;
	}


	void SetList()
	{
		// Built once; later enables reuse the static lists.
		if( null != _lstIdx )
		{
			return;
		}

		//- 보여줘야할 정보들을 현재 벨런스에 맞춰서 나누자.
		_lstIdx	= new List<int>[ 6 ];
		for( int i = 0; i < _lstIdx.Length; ++i )
		{
			_lstIdx[ i ]	= new List<int>();
		}

		// Rows with iposition 1 to 5 go only to that numbered list, while "-1" or any other value
		// goes to all six, so list 0 holds only those. E.g. rows "2", "-1" give list 2 = [0, 1]
		// and every other list [1].
		int nLoadingPositionCnt	= AutoXmlParser.Instance.getSheetAttributeList( "loading" , "iposition" ).Count;
		for( int i = 0; i < nLoadingPositionCnt; ++i )
		{
			switch( AutoXmlParser.Instance.getSheetAttributeList( "loading" , "iposition" )[ i ] )
			{
			case "1" :
				_lstIdx[ 1 ].Add( i );
				break;
				
			case "2" :
				_lstIdx[ 2 ].Add( i );
				break;
				
			case "3" :
				_lstIdx[ 3 ].Add( i );
				break;
				
			case "4" :
				_lstIdx[ 4 ].Add( i );
				break;
				
			case "5" :
				_lstIdx[ 5 ].Add( i );
				break;
				
			case "-1" :
				_lstIdx[ 1 ].Add( i );
				_lstIdx[ 2 ].Add( i );
				_lstIdx[ 3 ].Add( i );
				_lstIdx[ 4 ].Add( i );
				_lstIdx[ 5 ].Add( i );
				_lstIdx[ 0 ].Add( i );
				break;
				
			default :
				_lstIdx[ 1 ].Add( i );
				_lstIdx[ 2 ].Add( i );
				_lstIdx[ 3 ].Add( i );
				_lstIdx[ 4 ].Add( i );
				_lstIdx[ 5 ].Add( i );
				_lstIdx[ 0 ].Add( i );
				break;
			}
		}
	}


}
