/*
 * Static game helpers gathered on one MonoBehaviour: item grade lookups in XML sheets, re-reading
 * the player's resources and showing them on the resource tabs, transform and layer setup,
 * territory and camera-animation lookups, time stamps, tutorial progress, space stripping,
 * one-time in-app purchase setup, and free-slot searches. Most helpers read or write the shared
 * UserData.userInfo. The refresh methods store resource counts there first, and getResourceString
 * then formats them for the labels. The camera animation index comes from getTerritoryIndex, so
 * myTerritoryIndex must hold a parseable value first.
 */
using UnityEngine;
using System.Collections.Generic;
using Toast.IAP;

public class SelsaTra : MonoBehaviour
{
	/// <summary>
	/// Set once by InAppInit so the purchase library is set up only once per run.
	/// </summary>
	static bool	bIsInAppInit	= false;

	static int nTerritoryIndex	= -1;

	// 가방,착용의 Grade는 index 앞 네자리로 xml 시트를 찾아 계산
	public static string getItemGradeForXmlSheet( string index )
	{
		string strGradeResult = "1";

		// The index needs at least eight characters. For an eight-character index such as
		// "99021234", the first four characters "9902" pick the sheet. Any other prefix falls back
		// to grade "1".
		string strSheetName = index.Remove( 4, 4 );
		int nIndex = int.Parse( strSheetName );

		string strXmlSheet = string.Empty;
		if( strSheetName == "9902" ) strXmlSheet = "arms";
		else if( strSheetName == "9903" ) strXmlSheet = "armor";
		else if( strSheetName == "9904" ) strXmlSheet = "accessary";
		else return strGradeResult;

		// An empty attribute result means no matching row, so the default grade "1" is kept.
		string strTempGrade = AutoXmlParser.Instance.getAttributeFind( strXmlSheet, "iitemdataindex", index, "iclass" );
		
		if( strTempGrade.Length > 0 )
			return strTempGrade;

		return strGradeResult;
	}

	public static string getItemGradeForXmlSheet( string sheetName, string index )
	{
		// Same lookup as the overload above, with the sheet named by the caller. The grade
		// defaults to "1" when nothing is found.
		string strResult = AutoXmlParser.Instance.getAttributeFind( sheetName, "iitemdataindex", index, "iclass" );
		
		if( strResult.Length > 0 )
			return strResult;
		
		return "1";
	}

	public static void ResetPublicResource()		// ResetAltarResource()과 공유
	{
		Debug.Log( "SelsaTra.cs 72" );
		
		// Each key below must be in the parsed reply and hold a boxed int, or the cast or lookup
		// throws before any label is touched.
		string strResourceJson = CLogicClients.Instance.simulate( "user/info/00000000-0000-0000-0000-000000000000", REST.HTTPMethod.GET, new Dictionary<string, string>() );
		Dictionary<string, object> dicResourceJson = JsonParser.jsonReader( strResourceJson );

		UserData.userInfo.resourcesSet( ResourcesName.gold, (int)dicResourceJson[ "gold" ] );
		UserData.userInfo.resourcesSet( ResourcesName.famePoind, (int)dicResourceJson[ "honor" ] );
		UserData.userInfo.resourcesSet( ResourcesName.diamond, (int)dicResourceJson[ "diamond" ] );
		UserData.userInfo.resourcesSet( ResourcesName.stPoint, (int)dicResourceJson[ "statePoint" ] );
		UserData.userInfo.resourcesSet( ResourcesName.skPoint, (int)dicResourceJson[ "skillPoint" ] );
		UserData.userInfo.resourcesSet( ResourcesName.plunderTicket, (int)dicResourceJson[ "plunderTicket" ] );

		// Two resource tabs may exist. Each is updated only when it is found and active in the
		// hierarchy, so a hidden tab keeps its old text until its next refresh.
		Transform labelT = GameObject.Find( "GameScene" ).transform.FindChild( "UI Root/BrisaDex/ResourceTap" );
		ResLabel.labelUpdate();

		if( labelT != null && labelT.gameObject.activeInHierarchy )
		{
			labelT.FindChild( "ResourceTap/Gold/GLabel" ).GetComponent<UILabel>().text = getResourceString(ResourcesName.gold);
			labelT.FindChild( "ResourceTap/Honor/FLabel" ).GetComponent<UILabel>().text = getResourceString(ResourcesName.famePoind);
			labelT.FindChild( "ResourceTap/Dia/DLabel" ).GetComponent<UILabel>().text = getResourceString(ResourcesName.diamond);
			labelT.FindChild( "ResourceTap/Ticket/Label" ).GetComponent<UILabel>().text = getResourceString(ResourcesName.plunderTicket);
		}

		Transform labelTT = GameObject.Find( "GameScene" ).transform.FindChild( "UI Root/BrisaDex/AltarUI/ResourceTap" );
		if( labelTT != null && labelTT.gameObject.activeInHierarchy )
		{
			labelTT.FindChild( "ResourceTap/Gold/GLabel" ).GetComponent<UILabel>().text = getResourceString(ResourcesName.gold);
			labelTT.FindChild( "ResourceTap/Honor/FLabel" ).GetComponent<UILabel>().text = getResourceString(ResourcesName.famePoind);
			labelTT.FindChild( "ResourceTap/Dia/DLabel" ).GetComponent<UILabel>().text = getResourceString(ResourcesName.diamond);
			labelTT.FindChild( "ResourceTap/Ticket/Label" ).GetComponent<UILabel>().text = getResourceString(ResourcesName.plunderTicket);
		}
	}

	public static void ResetAltarResource()
	{
		//구매 후 리소스 리셋
		Transform labelTra = GameObject.Find( "GameScene" ).transform.FindChild( "UI Root/BrisaDex/AltarUI/ResourceTap" );
		// Both early returns happen before the fetch, so when the altar tab is missing or hidden,
		// the stored resources are not refreshed either.
		if( labelTra == null )
			return;

		if( labelTra.gameObject.activeInHierarchy == false )
			return;
	
		UILabel goldLabel = labelTra.FindChild( "ResourceTap/Gold/GLabel" ).GetComponent<UILabel>();
		UILabel honLabel = labelTra.FindChild( "ResourceTap/Honor/FLabel" ).GetComponent<UILabel>();
		UILabel diaLabel = labelTra.FindChild( "ResourceTap/Dia/DLabel" ).GetComponent<UILabel>();
		UILabel ticLabel = labelTra.FindChild( "ResourceTap/Ticket/Label" ).GetComponent<UILabel>();

		// 소지 자원 갱신
		string strResourceJson = CLogicClients.Instance.simulate( "user/info/00000000-0000-0000-0000-000000000000", REST.HTTPMethod.GET, new Dictionary<string, string>() );
		Dictionary<string, object> dicResourceJson = JsonParser.jsonReader( strResourceJson );

		UserData.userInfo.resourcesSet( ResourcesName.gold, (int)dicResourceJson[ "gold" ] );
		UserData.userInfo.resourcesSet( ResourcesName.famePoind, (int)dicResourceJson[ "honor" ] );
		UserData.userInfo.resourcesSet( ResourcesName.diamond, (int)dicResourceJson[ "diamond" ] );
		UserData.userInfo.resourcesSet( ResourcesName.stPoint, (int)dicResourceJson[ "statePoint" ] );
		UserData.userInfo.resourcesSet( ResourcesName.skPoint, (int)dicResourceJson[ "skillPoint" ] );
		UserData.userInfo.resourcesSet( ResourcesName.plunderTicket, (int)dicResourceJson[ "plunderTicket" ] );

		goldLabel.text = getResourceString( ResourcesName.gold );
		honLabel.text = getResourceString( ResourcesName.famePoind );
		diaLabel.text = getResourceString( ResourcesName.diamond );
		ticLabel.text = getResourceString( ResourcesName.plunderTicket );

		Debug.Log( "SelsaTra.cs 207" );

		ResLabel.labelUpdate();
	}

	public static void setLayer( Transform tempTra, int layer )
	{
		// Sets the layer on every descendant, deepest first, but not on tempTra itself.
		for( int i = 0; i < tempTra.childCount; i++ )
		{
			if( tempTra.GetChild( i ).childCount > 0 )
			setLayer( tempTra.GetChild( i ), layer );
			
			tempTra.GetChild( i ).gameObject.layer = layer;
		}
	}

	//현재 플레이어가 앉아있는 영토번호
	public static int getTerritoryIndex()
	{
		// Every "9901" in the stored value is removed before parsing. For example, "99010005"
		// becomes "0005", which parses to 5. The local variable hides the static field of the same
		// name, which stays untouched.
		string strTerritoryIndex = UserData.userInfo.myTerritoryIndex.Replace( "9901", string.Empty );
		int nTerritoryIndex = int.Parse( strTerritoryIndex );
		
		return nTerritoryIndex;
	}

	public static bool isInCPos( Transform trans )
	{
		for( int i=0;i<trans.childCount;i++ )
		{
			// Each child name needs at least seven characters. For a seven-character name, only
			// the first four characters are compared with "CPos".
			if( trans.GetChild(i).name.Remove(4,3) == "CPos" )
			{
				return true;
			}
		}
		
		return false;
	}

	public static string getTerritoryCameraAniName( Animation anim, string strIndex )
	{
		foreach( AnimationState animState in anim )
		{
			// The first nine characters of each state name are dropped, and the rest is compared
			// with strIndex. It returns the first match, or an empty string if none matches.
			if( animState.name.Remove( 0, 9 ) == strIndex )
			{
				return animState.name;
			}
		}
		return string.Empty;
	}

	public static string getTerritoryCameraAniIndex()
	{
		string aniName = string.Empty;
		
		// Territories 1–2, 3–4 and 5–12 share one animation index each. Territories 13–17 and any
		// other value return an empty string.
		switch( getTerritoryIndex() )
		{
		case 1:
		case 2:
			aniName = "11010002";
			break;
		case 3:
		case 4:
			aniName = "11010008";
			break;
		case 5:	case 6: case 7: case 8: case 9: case 10: case 11: case 12:
			aniName = "11010010";
			break;
		case 13: case 14: case 15: case 16: case 17:
			break;
		}
		
		return aniName;
	}
	
	public static long getNowTime()
	{
		System.DateTime currentTime = System.DateTime.Now.ToLocalTime();
		// Both instants are in local time, so the zone offset mostly cancels, and the result is
		// close to milliseconds since the Unix epoch.
		System.TimeSpan timespan = currentTime - new System.DateTime( 1970, 1, 1, 0, 0, 0, 0 ).ToLocalTime();
		return (long)timespan.TotalMilliseconds;
	}

	//user/dailyaward/에서 사용하기 위해 만들어졌다.
	public static long getNowTimeYYMMDD()
	{
		System.DateTime currentTime = System.DateTime.Now.ToLocalTime();
		// 연, 월, 일, 시를 체크 한다.
		//분, 초는 체크하지 않는다.
		long curTimeMs = (currentTime.Year-2000) * 1000000 + currentTime.Month * 10000 + currentTime.Day * 100 + currentTime.Hour;

		return curTimeMs;
	}

	//튜토리얼 이펙트를 셋팅
	public static Transform setGuideEffect( Transform parent, Transform guideEffect, float fScale )
	{
		// Turning the object off before reparenting and on again afterwards makes it go through
		// disable and enable, so components that start on enable run again at the new place.
		guideEffect.gameObject.SetActive(false);
		
		guideEffect.parent = parent;
		guideEffect.localEulerAngles = Vector3.zero;
		guideEffect.localPosition = Vector3.zero;
		guideEffect.localScale = Vector3.one * fScale;
		
		guideEffect.gameObject.SetActive(true);
		
		return guideEffect;
	}

	//튜토리얼 이팩트 리셋용
	public static void ResetGuideEffect( Transform parent, Transform guideEffect)
	{
		// Returns the effect to a holder parent and hides it, ready for setGuideEffect to reuse.
		guideEffect.parent = parent;
		guideEffect.gameObject.SetActive( false );
	}

	//튜토리얼 인게임 업데이트
	public static void setTutorialListUpdate( string strTutorialNum, CustomDelegate del )
	{
		for( int i = 0; i < UserData.userInfo.tutorialListInfo.Count; ++i )
		{
			// A tutorial already in the list is skipped with no server call, and del is not
			// invoked.
			if( UserData.userInfo.tutorialListInfo[ i ] == strTutorialNum )		return;
		}

		string strUpdateTutorialData = CLogicClients.Instance.simulate( "user/tutorial/update/", REST.HTTPMethod.POST, new Dictionary<string, string>(){ { "index", strTutorialNum } } );
		// The number is added to the list only after the update call, so a later call with the
		// same number returns early.
		UserData.userInfo.tutorialListInfo.Add( strTutorialNum );

		del();
	}

	public static string subGap( string _str )
	{
		int nGap	= 0;
		string strTempGap = _str;
		string strResult = string.Empty;

		// The loop only removes a space found after position 0. "a b c" becomes "ab c" and then
		// "abc", but a string that starts with a space is returned unchanged.
		while( strTempGap.IndexOf( " " ) > 0 )
		{
			nGap	= strTempGap.IndexOf( " " );
			strResult = strTempGap.Substring( 0, nGap );
			strResult += strTempGap.Substring( nGap + 1 );
			strTempGap = strResult;
		}

		return strTempGap;
	}

	public static void InAppInit()
	{
		if( bIsInAppInit == false )
		{
			InAppPurchase.Init();
			InAppPurchase.SetDebugMode( true );

			bIsInAppInit = true;
		}
	}

	/// <summary>
	/// 자원관련
	/// </summary>
	public static string getResourceString( ResourcesName type )
	{
		// The "#,###" format writes zero as an empty string, which the check below turns into "0".
		// For example, 1234567 becomes "1,234,567", with the culture's group separator.
		string strResource = UserData.userInfo.resourcesGet(type).ToString( "#,###" );
		Debug.Log( "SelsaTra.cs getResourceString 438 strRes=" + strResource);

		if( strResource.Length <= 0 )				strResource = "0";

		return strResource;
	}

	public static int getEmptyHasItemSlot()
	{
		int size = 0;
		// Returns the index of the first null entry, or Count when the list has no nulls. An empty
		// list gives 0.
		while( size < UserData.userInfo.hasItem.Count )
		{
			if( UserData.userInfo.hasItem[size] == null )
			{
				break;
			}
			size++;
		}
		return size;
	}

	public static int getEmptyHasFollowerSlot()
	{
		int size = 0;
		// Same search as getEmptyHasItemSlot, over the follower list.
		while( size < UserData.userInfo.hasMonster.Count )
		{
			if( UserData.userInfo.hasMonster[size] == null )
			{
				break;
			}
			size++;
		}
		return size;
	}
}
