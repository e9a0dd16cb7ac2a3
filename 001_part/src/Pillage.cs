/*
 * Runs the plunder opponent search: it shows the player's own ranking, plays a search animation,
 * fetches a match from the server, places the opponent's hero at a randomly chosen castle, flies
 * the camera there and then lets the player start the raid. Control passes through a chain of
 * coroutines started by name: Start, Network_UserRanking, ieSearchStart, Network_Plunder or
 * Network_Plunder_Re, Network_PlunderRanking, ieSearchEnd, castleTargeting and finally
 * PlunderInfo. reSearch stops that chain and re-enters it through ieReSearch, which rewinds the
 * camera and clouds first. The matched opponent is held in static fields, so it outlives scene
 * loads until PlunderSuccess clears it. Instance flags block repeated taps and keep the search
 * sound looping.
 */
using UnityEngine;
using System.Collections;
using TorroRo;
using System.Text;
using System.Collections.Generic;

public class Pillage : MonoBehaviour
{	
	/// <summary>
	/// Cloud objects whose named clips play forward when a search ends and backward at 1.5x speed
	/// when searching again.
	/// </summary>
	public GameObject leftCloud;
	public GameObject rightCloud;
	/// <summary>
	/// Search animation object; its first child's renderer is switched on after a 0.1 s delay and
	/// off again when the search ends.
	/// </summary>
	public GameObject searchItem;
	/// <summary>
	/// castleTargeting picks among the first 14 children, so this needs at least that many, each
	/// with Flag_1, Flag_2 and CharSet children.
	/// </summary>
	public Transform castleParent;
	
	/// <summary>
	/// Opponent hero instance spawned by PlunderChar under the chosen castle; it is destroyed and
	/// nulled when searching again.
	/// </summary>
	Transform _traChar;
	/// <summary>
	/// Castle chosen for the current search; the camera flies to a point 9 units in front of it and
	/// 3.5 units above it.
	/// </summary>
	Transform targetTarget;
	
	GameObject _objPillage;
	GameObject _objUserInfo;
	GameObject _objPunderInfo;
	GameObject _objTouch;
	
	/// <summary>
	/// Template flag, hidden in Start; its material array is indexed by the opponent's league to
	/// colour the chosen castle's flags.
	/// </summary>
	GameObject _objFlag;
	
	UILabel _lbResearchCost;
	
	UISprite _sprHonor;
	UILabel _lbNick;
	UILabel _lbHonor;
	UILabel _lbRank;
	UILabel _lbPlunderCost;
	
	UILabel _lbHasGold;
	
	
	/// <summary>
	/// _bViewInfo lets PlunderInfo run once per search, _bReSearch sends ieSearchStart to the paid
	/// re-search call, _bPlunderStart blocks repeated Plunder taps while a start is pending, and
	/// _bSearchEff keeps the search sound looping.
	/// </summary>
	bool _bViewInfo = false;
	bool _bReSearch = false;
	bool _bPlunderStart = false;
	bool _bSearchEff = false;
	
	
	/// <summary>
	/// Set in Start so PillageUI can reach this object through SendMessage.
	/// </summary>
	public static GameObject my;
	
	/// <summary>
	/// Opponent data from the match response; while it is non-null, Network_Plunder skips the
	/// server and shows this stored opponent again.
	/// </summary>
	private static Dictionary<string, object>[] _dicPlunderHeros = null;
	public static Dictionary<string, object>[] DicPlunderHeros
	{ get { return _dicPlunderHeros; } }
	
	private static Dictionary<string, object> _dicPlunderMatchUser = null;
	public static Dictionary<string, object> DicPlunderMatchUser
	{ get { return _dicPlunderMatchUser; } }
	
	/// <summary>
	/// Match type from the server, sent back unchanged as the type parameter when a plunder starts.
	/// </summary>
	private static string _plunderMatchType = string.Empty;
	public static string PlunderMathchType
	{ get { return _plunderMatchType; } }
	
	/// <summary>
	/// Set when the start request succeeds, just before the battle scene loads; Start clears the
	/// static match data when it finds this set.
	/// </summary>
	bool _bPlunder = false;
	
	
	void Awake()
	{
		// Closing every window throws NullReferenceException when nothing is subscribed to the
		// delegate; it is caught so the scene still starts.
		try {
			DelegateWizard.uiAllWindowClose();
			
		} catch(System.NullReferenceException) {}
	}
	
	
	// Use this for initialization
	void	Start ()
	{
		// Every panel is looked up under the SK_Plunder_AA root; a missing path throws here and
		// the rest of Start does not run.
		_objPillage = GameObject.Find("SK_Plunder_AA").transform.FindChild("UI Root/Pillage").gameObject;
		_objPunderInfo = GameObject.Find("SK_Plunder_AA").transform.FindChild("UI Root/PlunderInfo").gameObject;
		_objTouch = GameObject.Find("SK_Plunder_AA").transform.FindChild("UI Root/Touch").gameObject;
		_objFlag = GameObject.Find("SK_Plunder_AA").transform.FindChild("UI Root/SW Flag AA2").gameObject;
		_objFlag.SetActive(false);
		
		_lbResearchCost = _objPillage.transform.FindChild("reSearch/Label").GetComponent<UILabel>();
		
		_sprHonor = _objPunderInfo.transform.FindChild("InfoBack/LeagueSpr").GetComponent<UISprite>();
		_lbNick = _objPunderInfo.transform.FindChild("InfoBack/NickLabel").GetComponent<UILabel>();
		_lbHonor = _objPunderInfo.transform.FindChild("InfoBack/HonorLabel").GetComponent<UILabel>();
		_lbRank = _objPunderInfo.transform.FindChild("InfoBack/RankLabel").GetComponent<UILabel>();
		_lbPlunderCost = _objPunderInfo.transform.FindChild("Plunder/Label").GetComponent<UILabel>();
		
		// Panels start hidden; ieSearchEnd shows the Pillage panel and PlunderInfo opens the
		// opponent panel.
		_objPillage.SetActive(false);
		_objPunderInfo.SetActive(false);
		_objTouch.SetActive(false);
		
		GameObject go = GameObject.Find("SK_Plunder_AA").transform.FindChild("UI Root/Pillage/ResourceTap").gameObject;
		
		// The gold label is kept so the paid re-search can refresh it after deducting its cost.
		_lbHasGold = go.transform.FindChild("Gold/GLabel").GetComponent<UILabel>();
		_lbHasGold.text = UserData.userInfo.resourcesGet(ResourcesName.gold).ToString();
		
		go.transform.FindChild("Honor/FLabel").GetComponent<UILabel>().text = UserData.userInfo.resourcesGet(ResourcesName.famePoind).ToString();
		go.transform.FindChild("Dia/DLabel").GetComponent<UILabel>().text = UserData.userInfo.resourcesGet(ResourcesName.diamond).ToString();
		go.transform.FindChild("Ticket/Label").GetComponent<UILabel>().text = UserData.userInfo.resourcesGet(ResourcesName.plunderTicket).ToString();
		
		
		if(_bPlunder)
		{
			_bPlunder = false;
			_dicPlunderHeros = null;
			_dicPlunderMatchUser = null;
		}
		
		my = this.gameObject;
		// The search chain starts only when the player's own ranking request finishes, whether or
		// not that request failed.
		StartCoroutine("Network_UserRanking");
	}
	
	
	void OnDestroy()
	{
		leftCloud = null;
		rightCloud = null;
		searchItem = null;
		castleParent = null;
		targetTarget = null;
		_objPillage = null;
		_objUserInfo = null;
		_objPunderInfo = null;
		_objTouch = null;
		_objFlag = null;
		_traChar = null;
		_lbResearchCost = null;
		_sprHonor = null;
		_lbNick = null;
		_lbHonor = null;
		_lbRank = null;
		_lbPlunderCost = null;
		_lbHasGold = null;
		
		// References are dropped and coroutines stopped so no stage of the chain keeps running
		// after the scene object is gone.
		StopAllCoroutines();
	}
	
	
	
	
	//----------------------------------------내 내업적 정보 얻기----------------------------------------
	IEnumerator	Network_UserRanking()
	{
		// Leaderboard URL for the player's own entry, built with an empty name; the opponent
		// lookup passes the nickname instead.
		string	strUrl	= Leaderboard_Mgr._Instance.Ranking(E_LEADERBOARD_TYPE.LT_RANKING, string.Empty, false);
		WWW www	= new WWW(strUrl);
		yield return www;	// 연결될때 까지 대기.
		
		// On failure an error popup appears, but the search still starts with whatever ranking
		// data Leaderboard_Mgr already holds.
		if(!string.IsNullOrEmpty(www.error))
		{
			PublicPopup.errorPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("통신 실패"), www.error);
		}
		else
		{
			SI_Mgr.SystemLog("User Ranking : " + www.text);
			Leaderboard_Mgr._Instance.setUserRanking(www.text);
			
			StringBuilder sb = new StringBuilder();
			sb.Append("LeagueMark_");
			// The sprite name is the league enum plus one, so league 0 gives LeagueMark_1.
			sb.Append((((int)Leaderboard_Mgr._Instance._UserRanking.League) + 1).ToString());
			_objPunderInfo.transform.FindChild("UserInfoBack/LeagueSpr").GetComponent<UISprite>().spriteName = sb.ToString();
			
			// Leagues 0 and 1 use scale 0.4; every higher league uses 0.3.
			if((int)Leaderboard_Mgr._Instance._UserRanking.League < 2)
			{
				Vector3 vec = new Vector3(0.4f, 0.4f, 1.0f);
				_sprHonor.transform.localScale = vec;
			}
			else
			{
				Vector3 vec = new Vector3(0.3f, 0.3f, 1.0f);
				_sprHonor.transform.localScale = vec;
			}
			
			_objPunderInfo.transform.FindChild("UserInfoBack/NickLabel").GetComponent<UILabel>().text = UserData.userInfo.player_name;
			
			// A zero score or zero rank is shown as the localized none text instead of the number.
			if(Leaderboard_Mgr._Instance._UserRanking.Score != 0)
			{
				_objPunderInfo.transform.FindChild("UserInfoBack/HonorLabel").GetComponent<UILabel>().text = Leaderboard_Mgr._Instance._UserRanking.Score.ToString();
			}
			else
			{
				_objPunderInfo.transform.FindChild("UserInfoBack/HonorLabel").GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("없음");
			}
			
			if(Leaderboard_Mgr._Instance._UserRanking.Rank != 0)
			{
				StringBuilder sb2 = new StringBuilder();
				sb2.Append(Leaderboard_Mgr._Instance._UserRanking.Rank.ToString());
				sb2.Append(LanguageMgr._Instance.getInCodeLanguageString(" 위"));
				_objPunderInfo.transform.FindChild("UserInfoBack/RankLabel").GetComponent<UILabel>().text = sb2.ToString();
			}
			else
			{
				_objPunderInfo.transform.FindChild("UserInfoBack/RankLabel").GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("없음");
			}
			
			// The re-search cost comes from the plunder sheet's imatching column at the league
			// index; reSearch checks this value and Network_Plunder_Re deducts it.
			_lbResearchCost.text = AutoXmlParser.Instance.getXmlAttributeIndexItem("plunder", "imatching", ((int)Leaderboard_Mgr._Instance._UserRanking.League));
		}
		
		StartCoroutine("ieSearchStart");
	}
	
	
	//-------------------------------------누른 객체 확인------------------------------------
	public void	TouchPlunder(GameObject go)
	{
		// Dispatches UI taps by object name; any other name is ignored.
		switch(go.name)
		{
		case "Touch":
			if(!_bViewInfo)
			{
				_bViewInfo = true;
				PlunderInfo();
			}
			break;
		case "Plunder":
			if(!_bPlunderStart)
			{
				// Gold must be at least the league's igold cost here, and StartPlunder checks
				// again with a strict comparison against the league from getMyLeague.
				if(UserData.userInfo.resourcesGet(ResourcesName.gold) < int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("plunder", "igold", ((int)Leaderboard_Mgr._Instance._UserRanking.League))))
				{
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("보유 골드가 부족합니다."));
					return;
				}
				
				// Set before the call so a second tap while the request is pending does nothing;
				// StartPlunder's early returns and the error callback clear it.
				_bPlunderStart = true;
				StartPlunder();
			}
			break;
		}
	}
	
	
	//--------------------------------다시 상대찾기---------------------------------------
	public void	reSearch()
	{
		// Requires gold of at least the imatching cost, but the gold is deducted only after the
		// server accepts the re-search.
		if(UserData.userInfo.resourcesGet(ResourcesName.gold) < int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("plunder", "imatching", ((int)Leaderboard_Mgr._Instance._UserRanking.League))))
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("보유 골드가 부족합니다."));
			return;
		}
		
		// Must be set before ieReSearch reaches ieSearchStart, because that is where the paid call
		// is chosen.
		_bReSearch = true;
		// Stops whichever stage of the current search is running; stopping by string works only
		// because each of these was started by name.
		StopCoroutine("ieSearchStart");
		StopCoroutine("ieSearchEnd");
		StopCoroutine("castleTargeting");
		StartCoroutine("ieReSearch");
		
		// Restarts the sound loop condition in case castleTargeting had already cleared it.
		_bSearchEff = true;
	}
	
	
	IEnumerator	ieReSearch()
	{
		_objPillage.SetActive(false);
		_objPunderInfo.SetActive(false);
		_objTouch.SetActive(false);
		
		// The previous opponent hero is detached and destroyed so the next castle gets a fresh
		// one.
		if(null != _traChar)
		{
			_traChar.gameObject.SetActive(false);
			
			_traChar.parent = null;
			Destroy(_traChar.gameObject);
			_traChar = null;
		}
		
		// The camera returns to the origin in 15 equal steps, one per frame, then snaps exactly to
		// zero to remove rounding drift; a start of (30,15,0) moves by (2,1,0) each frame.
		Vector3 tempV3 = transform.localPosition;
		
		this.gameObject.GetComponent<LookAtTarget>().target = GameObject.Find("Daylight Water").transform;
		for(int i=0; i<15; i++)
		{
			yield return null;
			transform.localPosition -= tempV3 / 15.0f;
		}
		transform.localPosition = Vector3.zero;
		
		// Clouds play backward from their end at 1.5x speed, so the wait below is the clip length
		// divided by 1.5.
		leftCloud.animation["Pillage Camera Cloud Ani_L"].time = leftCloud.animation["Pillage Camera Cloud Ani_L"].length;
		leftCloud.animation["Pillage Camera Cloud Ani_L"].speed = -1.5f;
		rightCloud.animation["Pillage Camera Cloud Ani_R"].time = rightCloud.animation["Pillage Camera Cloud Ani_R"].length;
		rightCloud.animation["Pillage Camera Cloud Ani_R"].speed = -1.5f;
		
		leftCloud.animation.Play();
		rightCloud.animation.Play();
		
		_objPillage.SetActive(false);
		_objPunderInfo.SetActive(false);
		
		yield return new WaitForSeconds(leftCloud.animation["Pillage Camera Cloud Ani_L"].length / 1.5f);
		
		StartCoroutine("ieSearchStart");
	}
	
	
	//------------------------------------가상 로딩-----------------------------------------
	IEnumerator	ieSearchStart()
	{
		_objPillage.SetActive(false);
		_objPunderInfo.SetActive(false);
		_objTouch.SetActive(false);
		
		searchItem.SetActive(true);
		searchItem.animation.Play();
		_bSearchEff = true;
		StartCoroutine("SearchEffectSound");
		
		// Resetting these flags lets the next arrival open the info panel again and lets Plunder
		// taps through.
		_bViewInfo = false;
		_bPlunderStart = false;
		
		
		yield return new WaitForSeconds(0.1f);	// 애니메이션 엠티 구간
		
		searchItem.transform.GetChild(0).gameObject.renderer.enabled = true;
		
		// A normal entry uses the free match call; after reSearch the paid re-search call is used.
		if(!_bReSearch)
		{
			Network_Plunder();
		}
		else
		{
			// 다시 검색 처리
			Network_Plunder_Re();
		}
	}
	
	
	
	
	//-----------------------------------약탈 상대 리스트-------------------------------------
	void Network_Plunder()
	{
		// A stored opponent from an earlier visit is shown again without a request, and its
		// ranking is not fetched again, so PlunderInfo shows what Leaderboard_Mgr still holds.
		if(_dicPlunderHeros == null)
		{
			Dictionary<string, string> dicParam = new Dictionary<string, string>();
			
			ApiDelegate Response = delegate(int code, string text)
			{
				// The response must contain heros as an array of dictionaries, matchUser as a
				// dictionary, and type; a missing key throws inside this callback.
				Dictionary<string, object> dicJson = JsonParser.jsonReader(text);
				
				SI_Mgr.SystemLog("Plunder : " + text);
				
				_dicPlunderHeros = (Dictionary<string, object>[])dicJson["heros"];
				_dicPlunderMatchUser = (Dictionary<string, object>)dicJson["matchUser"];
				_plunderMatchType = dicJson["type"].ToString();
				
				StartCoroutine("Network_PlunderRanking");
				
			};
			
			
			// When no match can be made, the server's message is shown and confirming it loads the
			// player's territory scene.
			ApiDelegate Error = delegate(int code, string text)
			{
				Dictionary<string, object> dicJson = JsonParser.jsonReader(text);
				PublicPopup.okPopupOpen(dicJson["errMsg"].ToString(), delegate
				{
					// 타운 가자
					BlackScreenLoad.levelLoad(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex) ));
				}, null);
				
				SI_Mgr.SystemLog("Plunder error : " + code + ", " + text);
			};
			
			
			LWClientApi.api("user/plunder/match/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.GET,
				dicParam, Response, Error);
		}
		else
		{
			// 상대가 있어서 보여주기만 함
			StartCoroutine("ieSearchEnd");
		}
	}
	
	
	void Network_Plunder_Re()
	{
		// Cleared immediately so later plain searches use the free call again.
		_bReSearch = false;
		Dictionary<string, string> dicParam = new Dictionary<string, string>();
		
		ApiDelegate Response = delegate(int code, string text)
		{
			Dictionary<string, object> dicJson = JsonParser.jsonReader(text);
			
			SI_Mgr.SystemLog("Plunder : " + text);
			
			_dicPlunderHeros = (Dictionary<string, object>[])dicJson["heros"];
			_dicPlunderMatchUser = (Dictionary<string, object>)dicJson["matchUser"];
			_plunderMatchType = dicJson["type"].ToString();
			
			StartCoroutine("Network_PlunderRanking");
			
			// Gold is deducted locally by the league's imatching cost only after the server
			// accepts, and both resource displays are refreshed.
			UserData.userInfo.resourcesSet(ResourcesName.gold, UserData.userInfo.resourcesGet(ResourcesName.gold) - int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("plunder", "imatching", ((int)Leaderboard_Mgr._Instance._UserRanking.League))));
			ResLabel.labelUpdate();
			_lbHasGold.text = UserData.userInfo.resourcesGet(ResourcesName.gold).ToString();
			
		};
		
		
		// On failure nothing is charged and the previously stored opponent is revealed again.
		ApiDelegate Error = delegate(int code, string text)
		{
			StartCoroutine("ieSearchEnd");
		};
		
		
		LWClientApi.api("user/plunder/match/re-search/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.GET,
			dicParam, Response, Error);
	}
	
	
	
	//--------------------------------상대 유저 등급정보 weburl 파싱---------------------------
	IEnumerator Network_PlunderRanking()
	{
		// Looks up the opponent's leaderboard entry by nickname; its league later selects the flag
		// material and fills the info panel.
		string	strUrl	= Leaderboard_Mgr._Instance.Ranking(E_LEADERBOARD_TYPE.LT_RANKING, 
				_dicPlunderMatchUser["nickname"].ToString(), false);
		WWW www	= new WWW(strUrl);
		yield return www;	// 연결될때 까지 대기.
		
		if(!string.IsNullOrEmpty(www.error))
		{
			PublicPopup.errorPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("통신 실패"), www.error);
		}
		else
		{
			SI_Mgr.SystemLog("Plunder Ranking : " + www.text);
			Leaderboard_Mgr._Instance.setPlunderRanking(www.text);
			// PlunderInfo shows this value as the opponent's name.
			Leaderboard_Mgr._Instance._PlunderInfo.UserId = _dicPlunderMatchUser["nickname"].ToString();
		}
		
		// The search ends whether or not the ranking lookup failed.
		StartCoroutine("ieSearchEnd");
	}
	
	
	
	
	//--------------------------------------------검색 효과음--------------------------------
	IEnumerator SearchEffectSound()
	{
		// Replays every 1.5 s; once castleTargeting clears _bSearchEff, the loop ends at its next
		// check.
		SoundManager.my.effectSoundPlay("reading");
		yield return new WaitForSeconds(1.5f);
		
		if(_bSearchEff)
		{
			StartCoroutine("SearchEffectSound");
		}
	}
	
	
	//------------------------------------검색 끝났음을 알림-----------------------------------------
	IEnumerator	ieSearchEnd()
	{
		
		// A fixed 2 second delay before the result is revealed.
		yield return new WaitForSeconds(2.0f);
		
		// 돋보기 액션 없애기
		searchItem.transform.GetChild(0).gameObject.renderer.enabled = false;
		searchItem.SetActive(false);
		
		// 효과 끝나면 루프 마구 돌아주기
		leftCloud.animation["Pillage Camera Cloud Ani_L"].time = 0.0f;
		leftCloud.animation["Pillage Camera Cloud Ani_L"].speed = 1.0f;
		rightCloud.animation["Pillage Camera Cloud Ani_R"].time = 0.0f;
		rightCloud.animation["Pillage Camera Cloud Ani_R"].speed = 1.0f;
		
		// Clouds replay forward from the start at normal speed while the camera flies to the
		// castle.
		leftCloud.animation.Play();
		rightCloud.animation.Play();
		
		StartCoroutine("castleTargeting");
		
		// The Pillage panel appears only after one full cloud clip has played.
		yield return new WaitForSeconds(leftCloud.animation["Pillage Camera Cloud Ani_L"].length);
		_objPillage.gameObject.SetActive(true);
	}
	
	//---------------------------------타겟 지정----------------------
	IEnumerator castleTargeting()
	{
		// Picks one of the first 14 castles; for example, Random.value 0.5 gives 500 % 14 = 10,
		// the child at index 10.
		targetTarget = castleParent.GetChild(Mathf.FloorToInt(Random.value * 1000.0f) % 14);
		
		// One new material, copied from the template flag's material at the opponent's league
		// index, is shared by both flags of the chosen castle.
		Material[] tmpMat = new Material[]{new Material(_objFlag.GetComponent<SkinnedMeshRenderer>().materials[(int)Leaderboard_Mgr._Instance._PlunderInfo.League])};
		targetTarget.FindChild("Flag_1/SW Flag AA2").GetComponent<SkinnedMeshRenderer>().materials = tmpMat;
		targetTarget.FindChild("Flag_2/SW Flag AA2").GetComponent<SkinnedMeshRenderer>().materials = tmpMat;
		// The hero is spawned before the camera moves, so it is already in place on arrival.
		PlunderChar();
		
		_bSearchEff = false;
		SoundManager.my.effectSoundPlay("move_attack");
		
		this.gameObject.GetComponent<LookAtTarget>().target = targetTarget;
		
		// Each frame the camera covers one twelfth of the remaining distance and stops within 0.4
		// units; starting 60 units away, this takes 58 frames, because (11/12)^58 × 60 ≈ 0.38.
		while(true)
		{
			yield return null;
			this.transform.position += 
				(targetTarget.position + targetTarget.forward * 9f + targetTarget.up * 3.5f - this.transform.position) / 12.0f;
			
			if(Vector3.Distance(transform.position, targetTarget.position + targetTarget.forward * 9f + targetTarget.up * 3.5f) < 0.4f)
			{
				break;
			}
		}
		
		// Skipped if a Touch tap already opened the panel during the flight.
		if(!_bViewInfo)
		{
			_bViewInfo = true;
			PlunderInfo();
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// Tells the plunder tutorial the search has finished when that tutorial is active; this
		// requires the GameScene object to exist.
		if(GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Tuto_Plunder").gameObject.activeInHierarchy)
		{
			GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/Tuto_Plunder").SendMessage("SearchEnd");
		}
	}
	
	//------------------------------------상대 캐릭터 생성-------------------------
	void PlunderChar()
	{
		// selectedHero indexes the opponent's heros array; that hero's equipItemindexs holds the
		// weapon first and the armor second.
		int kind = int.Parse(_dicPlunderMatchUser["selectedHero"].ToString());
		
		int[] itemSet = (int[])_dicPlunderHeros[kind]["equipItemindexs"];
		string armsKey = itemSet[0].ToString();
		string armorKey = itemSet[1].ToString();
		
		// The prefab key is 130, then the hero number kind+1, then the armor's image index; kind 0
		// with image index 2 gives 13012.
		StringBuilder data = new StringBuilder();
		data.Append("130");
		data.Append(kind + 1);
		data.Append(AutoXmlParser.Instance.getAttributeFind("armor", "iitemdataindex", armorKey, "iimageindex"));
		_traChar = ((GameObject)Instantiate(YMManager.my.prefabDic[data.ToString()])).transform;
		// Kept inactive while it is reparented and stripped, so the battle components never run
		// here.
		_traChar.gameObject.SetActive(false);
		
		GameObject go = targetTarget.FindChild("CharSet").gameObject;
		_traChar.parent = go.transform;
		_traChar.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		// Placed at the castle's CharSet, turned 330 degrees and scaled to 0.6.
		_traChar.localEulerAngles = new Vector3(0.0f, 330.0f, 0.0f);
		_traChar.localScale = new Vector3(0.6f, 0.6f, 0.6f);
		
		
		// Battle and state machine components are removed, leaving a display-only model.
		Destroy(_traChar.gameObject.GetComponent<CharBattle>());
		Destroy(_traChar.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
		
		// 스킬 이펙트 지우기
		data = new StringBuilder();
		// Removes the hero's skill effect child, named Skill plus the hero number, when it exists.
		data.Append("Skill");
		data.Append(kind + 1);
		Transform traSkill = _traChar.FindChild(data.ToString());
		if(null != traSkill)
			Destroy(traSkill.gameObject);
		
		
		_traChar.name = _traChar.name.Replace("(Clone)", string.Empty);
		_traChar.gameObject.SetActive(true);
		
		
		// The weapon's look comes from the arms sheet's iimageindex1 for the weapon key, and the
		// model then plays clip 01.
		string strImgAdd = AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", armsKey, "iimageindex1");
		_traChar.gameObject.GetComponent<SevenChar>().weaponSet(strImgAdd);
		_traChar.animation.Play("01");
	}
	
	
	//-----------------------------상대 유저 정보---------------------
	public void	PlunderInfo()
	{
		// Fills the opponent panel from Leaderboard_Mgr's plunder entry, using the same sprite,
		// scale and none rules as the player's own row.
		_objPunderInfo.SetActive(true);
		
		StringBuilder sb = new StringBuilder();
		sb.Append("LeagueMark_");
		sb.Append((((int)Leaderboard_Mgr._Instance._PlunderInfo.League) + 1).ToString());
		_sprHonor.spriteName = sb.ToString();
		
		if((int)Leaderboard_Mgr._Instance._PlunderInfo.League < 2)
		{
			Vector3 vec = new Vector3(0.4f, 0.4f, 1.0f);
			_sprHonor.transform.localScale = vec;
		}
		else
		{
			Vector3 vec = new Vector3(0.3f, 0.3f, 1.0f);
			_sprHonor.transform.localScale = vec;
		}
		
		_lbNick.text = Leaderboard_Mgr._Instance._PlunderInfo.UserId;
		
		if(Leaderboard_Mgr._Instance._PlunderInfo.Score != 0)
		{
			_lbHonor.text = Leaderboard_Mgr._Instance._PlunderInfo.Score.ToString();
		}
		else
		{
			_lbHonor.text = LanguageMgr._Instance.getInCodeLanguageString("없음");
		}
		
		if(Leaderboard_Mgr._Instance._PlunderInfo.Rank != 0)
		{
			StringBuilder sb2 = new StringBuilder();
			sb2.Append(Leaderboard_Mgr._Instance._PlunderInfo.Rank.ToString());
			sb2.Append(LanguageMgr._Instance.getInCodeLanguageString(" 위"));
			_lbRank.text = sb2.ToString();
		}
		else
		{
			_lbRank.text = LanguageMgr._Instance.getInCodeLanguageString("없음");
		}
		
		// The displayed plunder cost follows the player's league, not the opponent's.
		_lbPlunderCost.text = AutoXmlParser.Instance.getXmlAttributeIndexItem("plunder", "igold", ((int)Leaderboard_Mgr._Instance._UserRanking.League));
	}
	
	
	//------------------------약탈여부에 대한 네트워크 잡기---------------
	public void	StartPlunder()
	{
		int ng = UserData.userInfo.resourcesGet(ResourcesName.gold);
		// The cost is found by matching the ileague column to getMyLeague, and gold must be
		// strictly above it, so gold equal to the cost is refused.
		int ig = int.Parse(AutoXmlParser.Instance.getAttributeFind("plunder", "ileague", UserData.userInfo.getMyLeague().ToString(), "igold"));
		if( ng <= ig )
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("약탈에 필요한 군자금 부족합니다."));
			_bPlunderStart = false;
			return;
		}
		
		if(UserData.userInfo.resourcesGet(ResourcesName.plunderTicket) <= 0)
		{
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("약탈권이 부족합니다."));
			_bPlunderStart = false;
			return;
		}
		
		
		
		// Empty inventory slots are stored as null entries; the raid needs at least one free item
		// slot and one free monster slot.
		int tmpItemCnt = 0;	// 아이템 빈 칸 수
		int tmpMonCnt = 0;	// 몹 빈 칸 수
		
		for(int i=0; i < UserData.userInfo.hasItem.Count; i++)
		{
			if(UserData.userInfo.hasItem[i] == null)
			{
				tmpItemCnt++;
			}
		}
		
		for(int i=0; i < UserData.userInfo.hasMonster.Count; i++)
		{
			if(UserData.userInfo.hasMonster[i] == null)
			{
				tmpMonCnt++;
			}
		}
		
		// With no free slot, a yes/no popup offers to buy more space and the start is abandoned
		// without sending a request.
		if(tmpItemCnt == 0)
		{
			PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("아이템 인벤토리가 부족합니다\\n아이템 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), delegate
			{
				UserData.userInfo.buyItemInv(null);
			}, null);
			return;
		}
		
		if(tmpMonCnt == 0)
		{
			PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("추종자 인벤토리가 부족합니다\\n추종자 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), delegate
			{
				UserData.userInfo.buymonInv(null);
			}, null);
			return;
		}
		
		
		Dictionary<string, string> dicParam = new Dictionary<string, string>();
		// Sends the opponent's key and the match type received with the match.
		dicParam.Add("t_key", _dicPlunderMatchUser["key"].ToString());
		dicParam.Add("type", _plunderMatchType);
		
		ApiDelegate Response = delegate(int code, string jsonString)
		{
			// On success the battle map for the opponent's territory level is loaded and one
			// ticket is consumed locally.
			string strMapIndex = AutoXmlParser.Instance.getAttributeFind("territory", "ilevel", 
				_dicPlunderMatchUser["territoryLevel"].ToString(), "ibattlemapindex");
			
			UserData.userInfo.resourcesConsume(ResourcesName.plunderTicket, 1);
				
			BlackScreenLoad.levelLoad(strMapIndex);
			_bPlunder = true;
		};
		
		
		ApiDelegate Error = delegate(int code, string jsonString)
		{
			PublicPopup.errorPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("통신 실패"), code + "  " + jsonString);
			
			// Lets Plunder be tapped again after a failed request.
			_bPlunderStart = false;
		};
		
		
		LWClientApi.api("user/plunder/start/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT,
			dicParam, Response, Error);
		
	}
	
	
	
	
	/// <summary>
	/// Clears the stored match so the next visit asks the server for a new opponent.
	/// </summary>
	public static void PlunderSuccess()
	{
		_dicPlunderHeros = null;
		_dicPlunderMatchUser = null;
		_plunderMatchType = string.Empty;
	}
	
	/// <summary>
	/// Clears _bPlunderStart so Plunder taps are accepted again.
	/// </summary>
	private void PlunderStartFail()
	{
		_bPlunderStart = false;
	}
}
