/*
 * Runs the raid room. Five party slots in _nCharIdx hold charList indices or -1, and the touch
 * handlers record the selected slot before opening the invite popup. Start publishes the instance
 * through my, builds the list of characters that can be invited, and puts the lead character in
 * slot 0. appearchar and disappearCha keep the slot array, the spawned model, the slot markers and
 * the RaidRoom_UI icons in step. RaidStartBtn builds the round list from XML, posts the stage
 * start, and loads the battle scene on success.
 */
using UnityEngine;
using System.Collections.Generic;


public class RaidRoomScene : MonoBehaviour
{		
	/// <summary>
	/// Display names that raidList hands out in order, starting over after the seventh.
	/// </summary>
	private string[] _strTmpName = new string[] {"Rookie", "Blaze", "Moonlit", "Pebble", 
		"Ranger", "Comet", "Drifter"};
	/// <summary>
	/// One entry per slot: -1 means empty, and any other value is an index into
	/// UserData.userInfo.charList.
	/// </summary>
	private int [] _nCharIdx = new int[]{-1, -1, -1, -1, -1};
	
	private GameObject _objLeader;
	private Transform _traChar;
	
	private RaidInfo[] _raidInfo;
	
	public static RaidRoomScene my;
	/// <summary>
	/// The slot that appearchar fills. The Touch handlers set it, and it stays 0 until one of them
	/// runs.
	/// </summary>
	private int _nSelectIdx;
	
	public int[] CharIdx {
		get { return _nCharIdx; }
		}
	public RaidInfo[] RaidInfo {
		get { return _raidInfo; }
		}
	
	void Start()
	{		
		// Set first, because the popup and its rows reach this scene only through my.
		my = this;
		
		try
		{
			DelegateWizard.uiAllWindowClose();
		}
		catch(System.NullReferenceException e)
		{
		}
		
		raidList();
		// _nSelectIdx is still 0 here, so the lead character takes the first slot.
		appearchar(UserData.userInfo.leadCharIndex, UserData.userInfo.player_name);
	}
	
	void TownBtn(GameObject obj)
	{
		BlackScreenLoad.levelLoad("RaidMap");
	}
	
	void RaidStartBtn(GameObject obj)
	{

		string xmlFileName = "kingdomstagesetup";
		string xmlIndexName = "istageindex";
		
		// The same code is used as the XML lookup key and as the s_idx value sent to the server.
		string stageCode = "111100"; // 매인 방식
		// Round setup 1 opens the list, and rounds 2 to 5 are added unless their XML value is
		// "-1". The siege entry is appended last, after isBoss is set.
		BattleUI.My.setRoundList (new string[] { AutoXmlParser.Instance.getAttributeFind (xmlFileName, xmlIndexName, stageCode, "icamproundsetup1") });
		for (int j = 2; j < 6; j++) {
			string tmpCam = AutoXmlParser.Instance.getAttributeFind (xmlFileName, xmlIndexName, stageCode, "icamproundsetup"+j);
			if( tmpCam != "-1" )
				BattleUI.My.addRoundList (tmpCam);
		}
		string tmpBossCode = AutoXmlParser.Instance.getAttributeFind(xmlFileName, xmlIndexName, stageCode, "isiegewarfare");
		BattleUI.My.isBoss = true;
		BattleUI.My.addRoundList ( tmpBossCode );
		
		
		StageSelectPopup.TempMapForm = new Dictionary<string, string> {
				{"k_idx", "12010001"},
				{"d_idx", "12011005"},
				{"s_idx", stageCode},
		};
		
		// Only code 200 leads into battle. 401 does nothing, and 400 and 500 show a popup.
		LWClientApi.api( "user/kingdom/stage/start/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.POST, StageSelectPopup.TempMapForm, (int code, string jsonString) => {
			if (code == 200) {
				Dictionary<string, object> ssr = JsonParser.jsonReader (jsonString);
				
				// 이겼을때 라운드 정보 받아옴
				BattleUI.My.roundCoin = (int[])ssr["stageRoundRate"];	
				
				// 행동력 계산 login액션에서 timeOverCheck();
				long nowTime = (System.DateTime.UtcNow.Ticks - new System.DateTime(1970, 1, 1, 0, 0, 0).Ticks) / System.TimeSpan.TicksPerMillisecond;
				// battlePosition holds 1-based charList indices, and values of 0 or less are
				// skipped. Each placed character loses one action point, and a NextAPTime of 0 is
				// set to the current milliseconds since 1970.
				for (int i = 0; i < UserData.userInfo.battlePosition.Length; i++)
				{
					if (UserData.userInfo.battlePosition[i] > 0)
					{
						UserData.userInfo.charList [UserData.userInfo.battlePosition[i]-1].ActionPoint -= 1;
						if (UserData.userInfo.charList [UserData.userInfo.battlePosition[i]-1].NextAPTime == 0)
						{
							UserData.userInfo.charList [UserData.userInfo.battlePosition[i]-1].NextAPTime = nowTime;
						}									
					}
				}
				// The raid flag is set before the scene load starts.
				Raid_Mgr._Instance.Raid = true;
				BlackScreenLoad.levelLoad("runViewScene");
				
			} else if (code == 401) {
			
			} else if (code == 400) {
				PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString("통신 실패"));
			} else if (code == 500){ // 노드 에러
				PublicPopup.okPopupOpen (JsonParser.jsonStringReader (jsonString)["errMsg"]);
			}
		});
		
	}
	
	void TouchSkillBtn(GameObject obj)
	{
		// Skill icons come in pairs per slot. SkillIcon1 and SkillIcon2 map to slot 0, and
		// SkillIcon3 and SkillIcon4 to slot 1, since (4-1)/2 = 1.
		string strIdx = obj.transform.parent.name.Replace("SkillIcon",  string.Empty);
		_nSelectIdx = (int.Parse (strIdx) - 1) / 2;
		
		transform.FindChild("UI Root/RaidRoom_UI/Invite_Popup").gameObject.SetActive(true);
	}
	
	void TouchCharBtn(GameObject obj)
	{
		// A grandparent named "CharIcon3" selects slot 2.
		string strIdx = obj.transform.parent.parent.name.Replace("CharIcon",  string.Empty);
		_nSelectIdx = int.Parse (strIdx) - 1;
		
		transform.FindChild("UI Root/RaidRoom_UI/Invite_Popup").gameObject.SetActive(true);
	}
	
	void TouchCharCollider(GameObject obj)
	{
		// A collider named "Char5" selects slot 4.
		string strIdx = obj.transform.name.Replace("Char",  string.Empty);
		_nSelectIdx = int.Parse (strIdx) - 1;
		
		transform.FindChild("UI Root/RaidRoom_UI/Invite_Popup").gameObject.SetActive(true);
	}
		
	
	private void raidList()
	{
		// The lead character is skipped, so nJ runs to Count-1. Idx is the position in this array,
		// and CharListIdx keeps the charList index; for example, with lead 1, charList index 2
		// becomes entry 1.
		_raidInfo = new RaidInfo[UserData.userInfo.charList.Count - 1];
		
		int nJ = 0;
		for (int i = 0 ; i < UserData.userInfo.charList.Count ; i++)
		{
			if (UserData.userInfo.leadCharIndex == i)
				continue;

			_raidInfo[nJ] = new RaidInfo();
			
			_raidInfo[nJ].Idx = nJ;
			// Names wrap around, so entry 7 gets "Rookie" again.
			_raidInfo[nJ].Name = _strTmpName[nJ % _strTmpName.Length];
			_raidInfo[nJ].CharListIdx = i;
			
			nJ++;
		}
	}
	
	public void appearchar(int nCharListIdx, string strNickname)
	{
		// An occupied slot is cleared first, which removes its model and icons, before the new
		// index is stored.
		if (_nCharIdx[_nSelectIdx] != -1)
		{
			disappearCha(_nSelectIdx);
		}
		
		_nCharIdx[_nSelectIdx] = nCharListIdx;
		
		
		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();

		strBuilder.Append ("BattlePos/StartPos/My/");
		strBuilder.Append ((_nSelectIdx+1).ToString());
		strBuilder.Append ("/Char");
		_objLeader = transform.FindChild (strBuilder.ToString()).gameObject;

		// The prefab key is DefIndex padded to eight digits (1234 becomes "00001234"). The clone
		// stays inactive while components are stripped from it.
		_traChar = ((GameObject)GameObject.Instantiate (TorroRo.YMManager.my.prefabDic[UserData.userInfo.charList[nCharListIdx].DefIndex.ToString("00000000")])).transform;
		_traChar.gameObject.SetActive (false);
		
		Destroy (_traChar.gameObject.GetComponent<CharBattle>());
		Destroy (_traChar.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
		Destroy (_traChar.gameObject.GetComponent<UnityEngine.NavMeshAgent>());
		
		strBuilder = new System.Text.StringBuilder();
		strBuilder.Append ("Skill");
		strBuilder.Append ((nCharListIdx+1).ToString());
		// A child named "Skill" + (charList index + 1) is destroyed if it exists.
		Transform traSkill = _traChar.FindChild (strBuilder.ToString());
		if(null != traSkill)
		{
			Destroy (traSkill.gameObject);
		}
		
		_traChar.parent = _objLeader.transform;
		_traChar.localPosition = Vector3.zero;
		_traChar.localEulerAngles = Vector3.zero;
		_traChar.name = _traChar.name.Replace ("(Clone)", string.Empty);
		_traChar.gameObject.SetActive (true);

		// The weapon key uses the same eight-digit format as the prefab key.
		_traChar.gameObject.GetComponent<TorroRo.SevenChar> ().weaponSet ( UserData.userInfo.charList [nCharListIdx].WeaponIndex.ToString ( "00000000"));
		
		GameObject objBuff = (GameObject)GameObject.Instantiate (Resources.Load<GameObject> ("YM/Buff"));
		objBuff.transform.parent = _traChar.transform;
		objBuff.name = objBuff.name.Replace ("(Clone)", string.Empty);
		
		// Appear01 plays now, then Victory01 plays once, then Idle03 follows.
		_traChar.gameObject.animation.Play (TorroRo.YMManager.my.aniDic["Appear01"]);
		_traChar.gameObject.animation[TorroRo.YMManager.my.aniDic["Victory01"]].wrapMode = WrapMode.Once;
		_traChar.gameObject.animation.PlayQueued (TorroRo.YMManager.my.aniDic["Victory01"]);
		_traChar.gameObject.animation.PlayQueued (TorroRo.YMManager.my.aniDic["Idle03"]);
		
		strBuilder = new System.Text.StringBuilder();
		strBuilder.Append ("BattlePos/StartPos/My/");
		strBuilder.Append ((_nSelectIdx+1).ToString());
		// Markers 1 and 2 are shown. Marker 3 is hidden for every slot except 0, where it is left
		// as it was; disappearCha resets all three.
		transform.FindChild (strBuilder.ToString () + "/1").gameObject.SetActive(true);
		transform.FindChild (strBuilder.ToString () + "/2").gameObject.SetActive(true);
		if (_nSelectIdx != 0)
		{
			transform.FindChild (strBuilder.ToString () + "/3").gameObject.SetActive(false);
		}
		
		
		// 캐릭터 등록시 해당 데이터 보내기
		transform.FindChild("UI Root/RaidRoom_UI").GetComponent<RaidRoom_UI>().setIcon(_nSelectIdx, strNickname);

	}
	
	public void disappearCha(int nPosIdx)
	{
		// Expects an occupied slot, because GetChild(0) under the Char anchor is the model that
		// appearchar parented there.
		_nCharIdx[nPosIdx] = -1;
		
		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
		strBuilder.Append ("BattlePos/StartPos/My/");
		strBuilder.Append ((nPosIdx+1).ToString());
		strBuilder.Append ("/Char");
		Transform traPos = transform.FindChild (strBuilder.ToString());
		Destroy (traPos.GetChild(0).gameObject);
		
		transform.FindChild("UI Root/RaidRoom_UI").GetComponent<RaidRoom_UI>().unsetIcon(nPosIdx);
		
		strBuilder = new System.Text.StringBuilder();
		strBuilder.Append ("BattlePos/StartPos/My/");
		strBuilder.Append ((nPosIdx+1).ToString());
		transform.FindChild (strBuilder.ToString () + "/1").gameObject.SetActive(false);
		transform.FindChild (strBuilder.ToString () + "/2").gameObject.SetActive(false);
		transform.FindChild (strBuilder.ToString () + "/3").gameObject.SetActive(true);
	}
	
	public bool chkInvite (int nCharIdx)
	{
		// Checks all five slots; passing -1 returns true while any slot is empty.
		for (int i = 0 ; i < _nCharIdx.Length ; i++)
		{
			if (_nCharIdx[i] == nCharIdx)
			{
				return true;
			}				
		}
		return false;
	}
}

/// <summary>
/// Data for one character that can be invited: Idx is its position in RaidRoomScene's RaidInfo
/// array, Name is its display name, and CharListIdx is its index into charList.
/// </summary>
public class RaidInfo
{
	private int _nIdx;
	private string _strName;
	private int _nCharListIdx;
	
	public int Idx { get{ return _nIdx; } set{ _nIdx = value; } }
	public string Name { get{ return _strName; } set{ _strName = value; } }
	public int CharListIdx { get{ return _nCharListIdx; } set{ _nCharListIdx = value; } }
}
