/*
 * Builds and runs one battle map. It indexes the map's marker transforms, spawns the player's
 * heroes with their followers, then the round's enemies and castle weapons, wires the battle UI
 * icons and timer, and later decides the outcome. Start, or an outside call to startSetUp during
 * the tutorial, launches StartSetUp for kingdom and boss rounds or PillageSetUp for plunder maps.
 * Both call setSMPos first, because every spawn looks up its position in StagePosDic by names such
 * as "StartPosMy3". Enemies whose round data carries a positive time are queued in
 * charUnitTimeGenDataList, and the self-restarting StageTimeGen coroutine spawns them as the
 * battle clock passes each time. The static battleStage and HeroHpSet are shared with other
 * scripts, and battleStart, stageEnd and the background-material methods are called from outside
 * once setup is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorroRo;
using System.Text;
using StateMachine;

public class BattleStage : MonoBehaviour
{
	/// <summary>
	/// Picks plunder setup in Start and the plunder result types in endEvent; set on the scene
	/// object and also read through the static IsPlunderMap.
	/// </summary>
	public bool isPlunderMap = false;
	/// <summary>
	/// Boss maps read the "bossround" sheet, use a single enemy slot placed under
	/// BattlePos/BossPos/1, show the boss gauge bar, and enable the camera moves in cameraMove.
	/// </summary>
	public bool isBossMap = false;
	string stageName;
	/// <summary>
	/// Maps a name made of three nested marker names under BattlePos to its transform; filled by
	/// setSMPos and read through StagePosDic.
	/// </summary>
	Dictionary<string, Transform> stagePosDic;
	/// <summary>
	/// Set in OnEnable and Start and cleared in OnDestroy, so other scripts and IsPlunderMap only
	/// see the live stage through it.
	/// </summary>
	public static BattleStage battleStage;
	/// <summary>
	/// Enemies whose round data gives a positive spawn time wait here until StageTimeGen spawns and
	/// removes them; replaced by a new list in every OnEnable.
	/// </summary>
	public List<CharUnitTimeGenData> charUnitTimeGenDataList;
	
	/// <summary>
	/// Created on first access, so setSMPos can clear and refill it even after OnDestroy has set
	/// the field to null.
	/// </summary>
	private Dictionary<string, Transform> StagePosDic {
		get {
			if (null == stagePosDic) {
				stagePosDic = new Dictionary<string, Transform> ();
			}
			return stagePosDic;
		}
	}
	/// <summary>
	/// Set once by battleStart and keeps it from running twice.
	/// </summary>
	bool isStart = false;
	public bool isBattleStart = false;
	Camera gameCamera;
	
	/// <summary>
	/// Works even before this stage's OnEnable has run: it falls back to the scene object named
	/// BattleMapRoot and returns false when no such object exists.
	/// </summary>
	public static bool IsPlunderMap {
		get {
			if (null != battleStage) {
				return battleStage.isPlunderMap;
			} else if (null == GameObject.Find ("BattleMapRoot")) {
				return false;
			} else {
				return GameObject.Find ("BattleMapRoot").GetComponent<BattleStage> ().isPlunderMap;
			}
		}
	}
	
	/// <summary>
	/// Looked up by path once and then cached; if the path is missing under this object, FindChild
	/// returns null and the access throws.
	/// </summary>
	public Camera GameCamera {
		get {
			if (null == gameCamera) {
				gameCamera = transform.FindChild ("Mapinfo/Camera/Game Camera").gameObject.camera;
			}		
			return gameCamera;
		}
	}
	
	public bool IsStart {
		get {
			return isStart;
		}
	}
	
	/// <summary>
	/// ContextMenu lets the move be run from the component's inspector menu; it only acts on boss
	/// maps with cameraPosIndex 1 or 2 while CameraTween.My exists.
	/// </summary>
	[ContextMenu ("cameraMove")]
	public void cameraMove ()
	{
		if (isBossMap)
        {
            if (cameraPosIndex == 1 || cameraPosIndex == 2)
            {
                CameraTween myCamera = CameraTween.My;
                if (null != myCamera)
                {
                    // iTween moves the game camera to the BattlePos/CameraPos/<index> marker over
                    // 4 seconds and then calls resetBack on the CameraTween object.
                    iTween.MoveTo (transform.FindChild ("Mapinfo/Camera/Game Camera").gameObject, iTween.Hash ("position", transform.FindChild ("BattlePos/CameraPos/" + cameraPosIndex.ToString ()).position,
					"time", 4,
					"oncomplete", "resetBack",
					"oncompletetarget", myCamera.gameObject));
                    // Hands the same target to the camera tween as its start position at once,
                    // while the move is still under way.
                    myCamera.startPosSet (transform.FindChild ("BattlePos/CameraPos/" + cameraPosIndex.ToString ()).position);
                }
            }
        }
	}
	
	/// <summary>
	/// True while the map textures show the BackScreen material; set by setBackScreen, cleared by
	/// setBackMatName and Start.
	/// </summary>
	public bool isBlackScreen = false;
	/// <summary>
	/// Keeps each MapTexture child's own material by child name while it is swapped out, so setMat
	/// can put it back.
	/// </summary>
	Dictionary<string, Material> tempMatDic;
	
	Transform tempUIParent;
	
	/// <summary>
	/// Built on first access: an empty object under Mapinfo carrying an NGUI UIPanel, scaled to
	/// five times the UI Root scale, with zero local position and rotation.
	/// </summary>
	public Transform TempUIParent {
		get {			
			if (null == tempUIParent) {
				tempUIParent = new GameObject ().transform;
				tempUIParent.parent = transform.FindChild ("Mapinfo");
				tempUIParent.localScale = GameObject.Find ("GameScene").transform.FindChild ("UI Root").localScale * 5;
				tempUIParent.localPosition = Vector3.zero;
				tempUIParent.localEulerAngles = Vector3.zero;
				tempUIParent.gameObject.AddComponent<UIPanel> ();
			}
			return tempUIParent;
		}
	}
	
	
	/// <summary>
	/// Static, so hero HP entries outlive this stage between rounds; Start clears it only in round
	/// 1. Setup indexes it with a digit taken from a hero unit's name, so that key must exist by
	/// then or the indexer throws.
	/// </summary>
	public static Dictionary<int, int> HeroHpSet {
        get {
            if (null == heroHpSet)
            {
                heroHpSet = new Dictionary<int, int>();
            }
            return heroHpSet;
        }
    }
	
	/// <summary>
	/// Number of enemy marker columns; spawn slot i maps to marker number i % 7 + i / 7, e.g. slot
	/// 3 gives 3, slot 7 gives 1, slot 8 gives 2, slot 12 gives 6.
	/// </summary>
	int maxEnumyPos = 7;
	/// <summary>
	/// Chooses which BattlePos/CameraPos child cameraMove targets.
	/// </summary>
	public int cameraPosIndex = 1;
	
	static Dictionary<int, int> heroHpSet;
	
	/// <summary>
	/// Battle clock reading at the start of this round; StageTimeGen subtracts it to get the time
	/// elapsed in the round. OnEnable records it, and round 1 and plunder setup reset it to 0.
	/// </summary>
	int roundTime;
	/// <summary>
	/// Unity calls this after OnEnable. It clears the black-screen state and material cache, then
	/// picks the music: (int)(Random.value * 10000) % 5 + 1 always lies in 1..5, e.g. 0.4321 gives
	/// 4321 % 5 = 1 and track "battle_2".
	/// </summary>
	void Start ()
	{
		isBlackScreen = false;
		tempMatDic = new Dictionary<string, Material> ();
		
		SoundManager.my.bgmSoundPlay ("battle_" + (((int)(Random.value * 10000) % 5) + 1).ToString (), true);
		
		battleStage = this;
		if (BattleUI.My.CurRound == 1) {
			// Round 1 begins a new battle, so HP carried over from an earlier battle is dropped.
			HeroHpSet.Clear ();
		}
		
		if (isPlunderMap) {
			
			// Started by name so it can be stopped by name; in the tutorial nothing starts here
			// and setup waits for a later startSetUp call.
			StartCoroutine ("PillageSetUp");
		} else if (!BattleTutorialControll.isBattleTutorial) {
			startSetUp ();
		}
	}
	
	/// <summary>
	/// Public entry to the normal setup, also used when the tutorial starts the battle itself.
	/// </summary>
	public void startSetUp ()
	{
		StartCoroutine ("StartSetUp");
	}
	
	/// <summary>
	/// Runs once per round in a fixed order: heroes, then their UI icons (which need the hero
	/// list), then enemies and castle weapons, then the timer in round 1, and finally StageTimeGen
	/// if any enemy was deferred.
	/// </summary>
	IEnumerator StartSetUp ()
	{
		
		EndFilter.My.setFilter ();
		
		// Resets the UI camera rotation before any unit is placed.
		transform.FindChild ("Mapinfo/Camera/Game Camera/UI Camera").localEulerAngles = Vector3.zero;
		
		stageName = Application.loadedLevelName;
		// Must run before any StagePosDic lookup below, because it rebuilds the marker dictionary.
		setSMPos ();
		
		// Waits 0.1 s after the markers are indexed; Unity resumes the coroutine afterwards.
		yield return new WaitForSeconds (.1f);
		
		int charIconIndex = 1;
		List<CharUnit> charunitList = new List<CharUnit> ();
		
		// Only round 1 gives heroes fresh parameters and follower stats; later rounds keep the
		// data already set and only restore HP.
		bool isRoundStart = BattleUI.My.CurRound == 1;
		
		Vector3 newScale = Vector3.one;
		
		// Formation slots 1..9 map to battlePosition[0..8]; 0 marks an empty slot, any other value
		// is a 1-based index into charList.
		for (int i = 1; i < 10; i++) {
			if (UserData.userInfo.battlePosition [i - 1] == 0) {
				continue;
			}
			
			string charIconName;
			charIconName = "CharIcon" + charIconIndex++.ToString ();

			int selectIndex = UserData.userInfo.battlePosition [i - 1] - 1;

			// The unit prefab name is the hero's DefIndex as eight digits, e.g. 1203 becomes
			// "00001203".
			string strUnitIdx = UserData.userInfo.charList [selectIndex].DefIndex.ToString ("00000000");
			
			// 유닛 생성 및 무기 정보
			Transform unit1 = BattleUnitPoolManager.my.Spawn (strUnitIdx, true).transform;
			
			// The CharUnit is registered before its Char is assigned further down.
			CharUnit charUnit = new CharUnit ();
			charUnit.UnitIndex = i;
			CharUnit.charUnitAdd (charUnit);
			
			// Heroes start at StartPosMy<slot> facing +90° in Y; setSMPosMove later sends them to
			// MovePosMy<slot>.
			unit1.position = StagePosDic ["StartPosMy" + i.ToString ()].position;
			unit1.localEulerAngles = Vector3.up * 90f;
			unit1.localScale = newScale;
						
			// A unit with a legacy Animation component has it destroyed while its state machine is
			// paused; the one-frame yield lets Destroy take effect before the machine resumes and
			// the weapon is attached.
			Animation tempAni = unit1.gameObject.GetComponent<Animation> ();
			if (null != tempAni) {
				StateMachineBehaviour USM = tempAni.GetComponent<StateMachineBehaviour> ();
				
				USM.isPaused = true;
				
				Object.Destroy (tempAni);
				unit1.SendMessage ("weaponRemove");
				yield return null;
				
				USM.isPaused = false;

				unit1.gameObject.SendMessage("weaponSet", UserData.userInfo.charList[selectIndex].WeaponIndex.ToString("00000000"));
			} else {
				unit1.gameObject.SendMessage("weaponSet", UserData.userInfo.charList[selectIndex].WeaponIndex.ToString("00000000"));
			}
			
			// Attack range comes from the "arms" row of the item in the hero's first equip slot;
			// only ranges above 2 override the state machine's AttackRange parameter.
			int range = int.Parse (AutoXmlParser.Instance.getAttributeFind ("arms", "iitemdataindex", UserData.userInfo.hasItem [UserData.userInfo.charList [selectIndex].ItemEquip [0]].Dataindex.ToString (), "iattrange"));

			if (range > 2) {
				unit1.GetComponent<StateMachineBehaviour> ().executingStateMachine.SetParameter ("AttackRange", (float)range);
			}
			
			// The fourth character of the spawned unit's name is parsed as a single digit and used
			// as the hero key here and in HeroHpSet; a non-digit there makes int.Parse throw.
			if (isRoundStart) {
				unit1.gameObject.SendMessage ("charParametersSet", int.Parse ("" + unit1.name [3]));
			} else {
				// Later rounds only restore HP, delayed by 0.6 s through Invoke.
				unit1.gameObject.GetComponent<CharBattle> ().Invoke ("hpSet", 0.6f);
			}

			charUnit.Char = unit1.gameObject.GetComponent<CharBattle> ();
			charUnit.IsEnumy = false;
			charUnit.Char.setCharInfo (UserData.userInfo.charList [selectIndex]);

			int tempPatCount = 0;
			// Followers are spawned only for a hero whose stored HP is above 0.
			if (HeroHpSet [int.Parse ("" + unit1.name [3])] > 0) {
				// Five follower slots, where 0 and -1 both mean empty. tempPatCount counts only
				// filled slots, so pat 0 is the first filled slot, not slot 0.
				for (int patIndex = 0; patIndex < 5; patIndex++) {				
					if (UserData.userInfo.getCharFollowerDataIndex (selectIndex, patIndex) == 0) {
						continue;
					}
					
					int monIndex = UserData.userInfo.getCharFollowerDataIndex (selectIndex, patIndex);
					if (monIndex == -1) {
						continue;
					}
					string monName = monIndex.ToString ("00000000");

					charUnit.addPat (YMManager.my.prefabDic [AutoXmlParser.Instance.getAttributeFind ("follower", "idataindex", monName, "iimageindex")]);
					charUnit.getPat (tempPatCount).transform.localScale = newScale;
					tempPatCount++;
				}
			}

			// Sends the hero group toward its move marker after the followers are attached.
			charUnit.setSMPosMove (StagePosDic ["MovePosMy" + i.ToString ()].position);

			// Second pass over the same five slots with the same skip rule, so tempPatCount lines
			// up with the pats added above; follower stats are sent only in round 1.
			tempPatCount = 0;
			if (HeroHpSet [int.Parse ("" + unit1.name [3])] > 0) {
				for (int patIndex = 0; patIndex < 5; patIndex++) {				
					int monIndex = UserData.userInfo.getCharFollowerDataIndex (selectIndex, patIndex);
					if (monIndex == -1 || monIndex == 0) {
						continue;
					}
					string monName = monIndex.ToString ("00000000");
					if(isRoundStart) {
						charUnit.getPat (tempPatCount).gameObject.SendMessage ("followerParameterSet", new FollowerParamInfo (monName, UserData.userInfo.getCharFollowerEvo (selectIndex, patIndex)));
					}
					tempPatCount++;
				}
			}

			charunitList.Add (charUnit);
		}
		string sheetname;
		
		// Boss and normal rounds read different sheets; the row is the one whose iroundindex
		// matches the current round's entry with spaces removed.
		if (isBossMap) {
			sheetname = "bossround";
		} else {
			sheetname = "kingdomround";
		}
		int mapIndex = AutoXmlParser.Instance.sheetAttributeFind (sheetname, "iroundindex", BattleUI.My.RoundIndexList [BattleUI.My.CurRound - 1].Replace (" ", string.Empty));
		
		// Starts at -1 so the first filled slot gets index 0 in charunitList, which holds the
		// heroes in slot order.
		int Iconindex = -1;		
		int tempIntSkillIndex = 1;

		// Counts filled formation slots; every icon receives this total along with its own index.
		int nCharCnt = 0;
		for (int i = 1; i < 10; i++) {
			if (UserData.userInfo.battlePosition [i - 1] == 0) {
				continue;
			}
			nCharCnt++;
		}

		// Each hero takes two consecutive skill icons: with heroes in slots 2 and 5 they get
		// SkillIcon1-2 and SkillIcon3-4. An empty skill slot (-1) is passed as a negative skill
		// number, -1 or -2.
		for (int i = 1; i < 10; i++) {
			if (UserData.userInfo.battlePosition [i - 1] == 0) {
				continue;
			}
			Iconindex++;
			string charIconName;
			charIconName = "CharIcon" + (Iconindex + 1).ToString ();
			int selectIndex = UserData.userInfo.battlePosition [i - 1] - 1;
			for (int skillIndex = 0; skillIndex < 2; skillIndex++) {
				if (UserData.userInfo.charList [selectIndex].SkillSet [skillIndex] != -1) {
					BattleUI.My.transform.FindChild ("SkillInfoIcon1300/SkillIcon" + (tempIntSkillIndex++).ToString ()).gameObject.GetComponent<BattleSkillIcon> ().setSkillUnit (charunitList [Iconindex].Char, UserData.userInfo.charList [selectIndex], skillIndex + 1, nCharCnt, Iconindex);
				} else {
					BattleUI.My.transform.FindChild ("SkillInfoIcon1300/SkillIcon" + (tempIntSkillIndex++).ToString ()).gameObject.GetComponent<BattleSkillIcon> ().setSkillUnit (charunitList [Iconindex].Char, UserData.userInfo.charList [selectIndex], -(skillIndex + 1), nCharCnt, Iconindex);
				}
			}
			
			GameObject.Find ("GameScene").transform.FindChild ("UI Root/BattleUI/CharInfoIcon1100").FindChild (charIconName).gameObject.GetComponent<BattleCharIcon> ().setCharUnit (charunitList [Iconindex], UserData.userInfo.charList [selectIndex], nCharCnt, Iconindex);
			
		}
		// Enemy slots run from 1 to mapEnumyNum - 1, so boss maps have one slot and other maps
		// twelve.
		int mapEnumyNum;
		
		if (isBossMap) {
			mapEnumyNum = 2;
		} else {
			mapEnumyNum = 13;
		}
		
		for (int i = 1; i < mapEnumyNum; i++) {
			List<string> getEnumDataList = new List<string> ();
			// Column names carry the slot as two digits, e.g. slot 3 reads "iposition103",
			// "inumber103" and "itime103". Boss maps read only the position and use a count of 1
			// and a time of -1.
			getEnumDataList.Add (AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetname, "iposition1" + i.ToString ("00"), mapIndex));
			if (isBossMap) {
				getEnumDataList.Add ("1");
				getEnumDataList.Add ("-1");
			} else {
				getEnumDataList.Add (AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetname, "inumber1" + i.ToString ("00"), mapIndex));
				getEnumDataList.Add (AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetname, "itime1" + i.ToString ("00"), mapIndex));
			}
			
			// A position of "-1" leaves the slot empty.
			if (getEnumDataList [0] == "-1") {
				continue;
			}
			
			string monsterName = getEnumDataList [0];
			// The count includes the leader, so monsterNum is the number of extra pats; a count of
			// 1 spawns the leader alone.
			int monsterNum = int.Parse (getEnumDataList [1]) - 1;
			int time = int.Parse (getEnumDataList [2]);
			// A positive time defers the spawn to StageTimeGen and nothing is spawned for this
			// slot now.
			if (time > 0) {
				charUnitTimeGenDataList.Add (new CharUnitTimeGenData (i, monsterName, monsterNum, time));
			} else if (monsterName [3] == '9') {
				int castleSheetIndex = AutoXmlParser.Instance.sheetAttributeFind ("ecastleweapon", "idataindex", monsterName);
				Transform castleWeaponTra = ((GameObject)Object.Instantiate (YMManager.my.prefabDic [AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "iimageindex", castleSheetIndex)])).transform;
				castleWeaponTra.gameObject.tag = "Enumy";
				castleWeaponTra.SendMessage ("setTargetTag", "My");
				castleWeaponTra.localScale = Vector3.one;
				// Castle weapons go straight onto the slot's enemy move marker, not its start
				// marker.
				castleWeaponTra.position = StagePosDic ["MovePosEnumy" + (i % maxEnumyPos + i / maxEnumyPos).ToString ()].position;
				castleWeaponTra.name = "castleweapon" + i.ToString ();
				castleWeaponTra.gameObject.SetActive (true);
				castleWeaponTra.gameObject.SendMessage ("castleWeaponParameterSet", monsterName);
				castleWeaponTra.gameObject.SendMessage ("setRot");
				castleWeaponTra.localEulerAngles = Vector3.down * 90;
				// setparam receives alternating key and value strings taken from the weapon's
				// sheet row.
				string[] tempStr = new string[]{"angle", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "iattangle", castleSheetIndex),
					"range", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "iattrange", castleSheetIndex),
					"buffindex", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "pbuff", castleSheetIndex),
					"bufftarget", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "itype1", castleSheetIndex),
					"nerfindex", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "pnerf", castleSheetIndex),
					"nerftarget", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "itype2", castleSheetIndex),
					"isenumy", "1"
				};
				castleWeaponTra.gameObject.SendMessage ("setparam", tempStr);
				
			} else {
				string monSheetName;
				// A fifth character of '9' reads the unit's image index from "eventbossmob",
				// anything else from "normalmob".
				if (monsterName [4] == '9') {
					monSheetName = "eventbossmob";
				} else {
					monSheetName = "normalmob";
				}
				
				monsterName = AutoXmlParser.Instance.getAttributeFind (monSheetName, "idataindex", monsterName, "iimageindex");

				string charIconName = "CharIcon" + i.ToString ();
				
				Transform unit2 = BattleUnitPoolManager.my.Spawn (monsterName, true).transform;
					
				unit2.gameObject.SendMessage ("monsterParameterSet", getEnumDataList [0]);
			
				CharUnit charUnit = new CharUnit ();
			
				// A boss is parented to BossPos/1 with a zeroed local transform; only if it has a
				// BossChar is it tagged "Boss", marked as enemy, moved to boss position 1 and
				// hooked to the gauge bar.
				if (isBossMap) {
					unit2.parent = transform.FindChild ("BattlePos/BossPos/" + 1);
					unit2.localPosition = Vector3.zero;
					unit2.localEulerAngles = Vector3.zero;
					unit2.localScale = Vector3.one;
					BossChar bossChar = unit2.gameObject.GetComponent<BossChar> ();
					if (null != bossChar) {
						bossChar.gameObject.tag = "Boss";
						bossChar.SevenChar.isEnumy = true;
						bossChar.SendMessage ("setTargetTag", "My");
						bossChar.bossPosMove (1);
						bossGageBarSet (bossChar, monSheetName, getEnumDataList [0], "smobname");
					}
				} else {
					// Normal enemies start at StartPosEnumy<n> facing -90° and, further down, walk
					// to MovePosEnumy<n>.
					unit2.position = StagePosDic ["StartPosEnumy" + (i % maxEnumyPos + i / maxEnumyPos).ToString ()].position;
					unit2.localEulerAngles = Vector3.up * (-90);
				}
				
				charUnit = new CharUnit ();
				charUnit.Char = unit2.gameObject.GetComponent<CharBattle> ();
				charUnit.IsEnumy = true;
				charUnit.UnitIndex = i;
		
				// Pats use the leader's prefab and data index.
				for (int patIndex = 0; patIndex < monsterNum; patIndex++) {
					charUnit.addPat (YMManager.my.prefabDic [monsterName]);
					charUnit.getPat (patIndex).gameObject.SendMessage ("monsterParameterSet", getEnumDataList [0]);
				}
		
				for (int patIndex = 0; patIndex < charUnit.PatDic.Count; patIndex++) {
					charUnit.getPat (patIndex).transform.localEulerAngles = Vector3.up * (-90);
				}
		
				// Registered after its pats exist and before the move order is given.
				CharUnit.charUnitAdd (charUnit);
		
				if (!isBossMap) {
					charUnit.setStopPos ();
					charUnit.setSMPosMove (StagePosDic ["MovePosEnumy" + (i % maxEnumyPos + i / maxEnumyPos).ToString ()].position);
				}
			}
		}

		// Barricades sit under BattlePos/WeaponPos/WP children named "1".."5". With no WP object
		// the loop stops at once; a missing child, or "-1" in column ibarricade701..705, skips
		// that slot.
		Transform castleWeaponParent = GameObject.Find ("BattleMapRoot").transform.FindChild ("BattlePos/WeaponPos/WP");
		for (int i = 1; i < 6; i++) {
			if (null == castleWeaponParent) {
				break;
			}
			if (null == castleWeaponParent.FindChild (i.ToString ())) {
				continue;
			}
			string castleWeaponDataIndex = AutoXmlParser.Instance.getXmlAttributeIndexItem (sheetname, "ibarricade7" + i.ToString ("00"), mapIndex);
			if (castleWeaponDataIndex == "-1") {
				continue;
			}
			int castleSheetIndex = AutoXmlParser.Instance.sheetAttributeFind ("ecastleweapon", "idataindex", castleWeaponDataIndex);
			Transform castleWeaponTra = ((GameObject)Object.Instantiate (YMManager.my.prefabDic [AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "iimageindex", castleSheetIndex)])).transform;
			castleWeaponTra.gameObject.tag = "Enumy";
			castleWeaponTra.SendMessage ("setTargetTag", "My");
			castleWeaponTra.localScale = Vector3.one;
			castleWeaponTra.parent = castleWeaponParent.FindChild (i.ToString ());
			castleWeaponTra.name = "castleweapon" + i.ToString ();
			castleWeaponTra.gameObject.SetActive (true);
			castleWeaponTra.gameObject.SendMessage ("castleWeaponParameterSet", castleWeaponDataIndex);
			castleWeaponTra.gameObject.SendMessage ("setRot");
			castleWeaponTra.localPosition = Vector3.zero;
			castleWeaponTra.localEulerAngles = Vector3.down * 90;
			string[] tempStr = new string[]{"angle", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "iattangle", castleSheetIndex),
					"range", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "iattrange", castleSheetIndex),
					"buffindex", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "pbuff", castleSheetIndex),
					"bufftarget", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "itype1", castleSheetIndex),
					"nerfindex", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "pnerf", castleSheetIndex),
					"nerftarget", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "itype2", castleSheetIndex),
					"isenumy", "1"
				};
			castleWeaponTra.gameObject.SendMessage ("setparam", tempStr);
			castleWeaponTra.gameObject.SendMessage ("barSpriteCharSet", true);
			castleWeaponTra.gameObject.SendMessage ("buffStart");
		}

		// Starts the HP gauge once all units exist.
		GameObject.Find ("GameScene").transform.FindChild ("UI Root/BattleUI/BattleHpBar/Battle_Gage").GetComponent<BattleHpGage> ().SendMessage ("hpGageStart");

		// The timer and star markers are set only in round 1; later rounds keep running on the
		// same clock.
		if (BattleUI.My.CurRound == 1) {
			float maxTime = 0f;
			if (BattleTutorialControll.isBattleTutorial) {
				BattleUI.My.timeReset (600f);
				BattleUI.My.transform.FindChild ("TimerBar1200/star3").gameObject.GetComponent<UIAnchor> ().relativeOffset = new Vector2 (0.25f, 0f);
				BattleUI.My.transform.FindChild ("TimerBar1200/star2").gameObject.GetComponent<UIAnchor> ().relativeOffset = new Vector2 (0.5f, 0f);
				BattleUI.My.transform.FindChild ("TimerBar1200/star1").gameObject.GetComponent<UIAnchor> ().relativeOffset = new Vector2 (0.75f, 0f);
			} else if (StageSelect.TempMapForm ["s_idx"] [0] == '5') {
				maxTime = float.Parse (AutoXmlParser.Instance.getAttributeFind ("missionstagesetup", "imissionindex", StageSelect.TempMapForm ["s_idx"], "itimegauge"));
				BattleUI.My.timeReset (maxTime);
				BattleUI.My.transform.FindChild ("TimerBar1200/star3").gameObject.GetComponent<UIAnchor> ().relativeOffset = new Vector2 ((float.Parse (AutoXmlParser.Instance.getAttributeFind ("missionstagesetup", "imissionindex", StageSelect.TempMapForm ["s_idx"], "itime1")) / maxTime), 0f);
				BattleUI.My.transform.FindChild ("TimerBar1200/star2").gameObject.GetComponent<UIAnchor> ().relativeOffset = new Vector2 ((float.Parse (AutoXmlParser.Instance.getAttributeFind ("missionstagesetup", "imissionindex", StageSelect.TempMapForm ["s_idx"], "itime2")) / maxTime), 0f);
				BattleUI.My.transform.FindChild ("TimerBar1200/star1").gameObject.GetComponent<UIAnchor> ().relativeOffset = new Vector2 ((float.Parse (AutoXmlParser.Instance.getAttributeFind ("missionstagesetup", "imissionindex", StageSelect.TempMapForm ["s_idx"], "itime3")) / maxTime), 0f);
			} else {
				maxTime = float.Parse (AutoXmlParser.Instance.getAttributeFind ("kingdomstagesetup", "istageindex", StageSelect.TempMapForm ["s_idx"], "itimegauge"));
				BattleUI.My.timeReset (maxTime);
				BattleUI.My.transform.FindChild ("TimerBar1200/star3").gameObject.GetComponent<UIAnchor> ().relativeOffset = new Vector2 ((float.Parse (AutoXmlParser.Instance.getAttributeFind ("kingdomstagesetup", "istageindex", StageSelect.TempMapForm ["s_idx"], "itime1")) / maxTime), 0f);
				BattleUI.My.transform.FindChild ("TimerBar1200/star2").gameObject.GetComponent<UIAnchor> ().relativeOffset = new Vector2 ((float.Parse (AutoXmlParser.Instance.getAttributeFind ("kingdomstagesetup", "istageindex", StageSelect.TempMapForm ["s_idx"], "itime2")) / maxTime), 0f);
				BattleUI.My.transform.FindChild ("TimerBar1200/star1").gameObject.GetComponent<UIAnchor> ().relativeOffset = new Vector2 ((float.Parse (AutoXmlParser.Instance.getAttributeFind ("kingdomstagesetup", "istageindex", StageSelect.TempMapForm ["s_idx"], "itime3")) / maxTime), 0f);
			}
			
			// In round 1, deferred spawn times are measured from 0.
			roundTime = 0;
		}

		// Started only when something is waiting.
		if (charUnitTimeGenDataList.Count > 0) {
			StartCoroutine ("StageTimeGen");
		}
	}
	
	/// <summary>
	/// Brings the earliest pending spawn forward. If any entry already has time 0 it does nothing;
	/// otherwise every entry sharing the smallest time is set to 0. Times 30, 45, 30 become 0, 45,
	/// 0, so those two spawn on the next StageTimeGen pass once the elapsed time exceeds 0.
	/// </summary>
	public void stageNextTimeGen ()
	{
		int nextTime = int.MaxValue;
		for (int i = 0; i < charUnitTimeGenDataList.Count; i++) {
			if (charUnitTimeGenDataList [i].MonGenTime == 0) {
				return;
			}
			if (nextTime > charUnitTimeGenDataList [i].MonGenTime) {
				nextTime = charUnitTimeGenDataList [i].MonGenTime;
			}
		}
		for (int i = 0; i < charUnitTimeGenDataList.Count; i++) {
			if (nextTime == charUnitTimeGenDataList [i].MonGenTime) {
				charUnitTimeGenDataList [i].MonGenTime = 0;
			}
		}
	}

	// 보스 체력바: 보이고, 보스 이름을 달고, 보스에게 넘긴다 (라운드 시작의 보스와 시간 생성 보스)
	void bossGageBarSet (BossChar bossChar, string monSheetName, string monIndex, string strRow)
	{
		// Shows the bar only on boss maps, labels it from the strRow column of the boss's sheet
		// row, and gives the bar to the boss before barSet.
		Transform bossGageBAR = GameObject.Find ("GameScene").transform.FindChild ("UI Root/BattleUI/bossGageBar");
		bossGageBAR.gameObject.SetActive (isBossMap);
		bossGageBAR.FindChild ("BossGageBarFrame/name").gameObject.GetComponent<UILabel> ().text = AutoXmlParser.Instance.getAttributeFind (monSheetName, "idataindex", monIndex, strRow);
		bossChar.HpBar = bossGageBAR.gameObject.GetComponent<BossGageBar> ();
		bossChar.barSet ();
	}

	/// <summary>
	/// One pass per run: it waits 0.1 s, spawns every queued enemy whose time is below the time
	/// elapsed in this round, then starts a new run of itself, so it polls roughly every 0.1 s.
	/// </summary>
	IEnumerator StageTimeGen ()
	{
		yield return new WaitForSeconds (.1f);

		bool isGen = false;
		// Elapsed round time; with getTime 95 and roundTime 60, entries with times under 35 spawn
		// on this pass.
		float curTime = (BattleUI.My.getTime () - roundTime);

		for (int i = 0; i < charUnitTimeGenDataList.Count; i++) {
			if (curTime > charUnitTimeGenDataList [i].MonGenTime) {
				SoundManager.my.effectSoundDelayPlay ("regeneration");
				string monIndex = charUnitTimeGenDataList [i].MonName;
				string monsterName = charUnitTimeGenDataList [i].MonName;
				int monsterNum = charUnitTimeGenDataList [i].MonNum;
				int time = charUnitTimeGenDataList [i].MonGenTime;
				int tempIntPos = charUnitTimeGenDataList [i].IntPos;
				// Same castle-weapon and unit paths as in StartSetUp, except that units are placed
				// directly on their move marker and get their bar sprite set at once.
				if (monsterName [3] == '9') {
					int castleSheetIndex = AutoXmlParser.Instance.sheetAttributeFind ("ecastleweapon", "idataindex", monsterName);
					Transform castleWeaponTra = ((GameObject)Object.Instantiate (YMManager.my.prefabDic [AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "iimageindex", castleSheetIndex)])).transform;
					castleWeaponTra.gameObject.tag = "Enumy";
					castleWeaponTra.SendMessage ("setTargetTag", "My");
					castleWeaponTra.localScale = Vector3.one;
					
					castleWeaponTra.position = StagePosDic ["MovePosEnumy" + (tempIntPos % maxEnumyPos + tempIntPos / maxEnumyPos).ToString ()].position;
					castleWeaponTra.name = "castleweapon" + tempIntPos.ToString ();
					castleWeaponTra.gameObject.SetActive (true);
					castleWeaponTra.gameObject.SendMessage ("castleWeaponParameterSet", monsterName);
					castleWeaponTra.gameObject.SendMessage ("setRot");
					castleWeaponTra.localEulerAngles = Vector3.down * 90;
					string[] tempStr = new string[]{"angle", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "iattangle", castleSheetIndex),
					"range", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "iattrange", castleSheetIndex),
					"buffindex", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "pbuff", castleSheetIndex),
					"bufftarget", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "itype1", castleSheetIndex),
					"nerfindex", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "pnerf", castleSheetIndex),
					"nerftarget", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "itype2", castleSheetIndex),
						"isenumy", "1"};
					castleWeaponTra.gameObject.SendMessage ("setparam", tempStr);
					castleWeaponTra.gameObject.SendMessage ("barSpriteCharSet", true);
					isGen = true;
					// Removing an entry shifts later entries down, so i-- makes the loop look at
					// the same index again.
					charUnitTimeGenDataList.Remove (charUnitTimeGenDataList [i]);
					i--;
				} else {
					string monSheetName, strRow = string.Empty;
					
					if (monsterName [4] == '9') {
						monSheetName = "eventbossmob";
						// The event-boss sheet is labelled from the "smobname" column, normal mobs
						// from the language-dependent column name given by LanguageMgr.
						strRow = "smobname";
					} else {
						monSheetName = "normalmob";
						strRow = LanguageMgr._Instance.getSheetLanguageString("smobname");
						
					}
					
					monsterName = AutoXmlParser.Instance.getAttributeFind (monSheetName, "idataindex", monsterName, "iimageindex");
					
					string charIconName = "CharIcon" + tempIntPos.ToString ();
					
					Transform unit2 = BattleUnitPoolManager.my.Spawn (monsterName, true).transform;
		
					unit2.gameObject.SendMessage ("monsterParameterSet", monIndex);
					unit2.gameObject.SendMessage ("barSpriteCharSet", true);
			
					CharUnit charUnit = new CharUnit ();
			
					if (isBossMap) {
						unit2.parent = transform.FindChild ("BattlePos/BossPos/" + 1);
						unit2.localPosition = Vector3.zero;
						unit2.localEulerAngles = Vector3.zero;
						unit2.localScale = Vector3.one;
						BossChar bossChar = unit2.gameObject.GetComponent<BossChar> ();
						if (null != bossChar) {
							bossChar.gameObject.tag = "Boss";
							bossChar.SevenChar.isEnumy = true;
							bossChar.SendMessage ("setTargetTag", "My");
							bossChar.bossPosMove (1);

							bossGageBarSet (bossChar, monSheetName, monIndex, strRow);
						}
					} else {
						unit2.position = StagePosDic ["MovePosEnumy" + (tempIntPos % maxEnumyPos + tempIntPos / maxEnumyPos).ToString ()].position;
						unit2.localEulerAngles = Vector3.up * (-90);
					}
				
					charUnit = new CharUnit ();
					charUnit.Char = unit2.gameObject.GetComponent<CharBattle> ();
					charUnit.IsEnumy = true;
					charUnit.UnitIndex = tempIntPos;
		
					for (int patIndex = 0; patIndex < monsterNum; patIndex++) {
						charUnit.addPat (YMManager.my.prefabDic [monsterName]);
						charUnit.getPat (patIndex).gameObject.SendMessage ("monsterParameterSet", monIndex);
					}
		
					for (int patIndex = 0; patIndex < charUnit.PatDic.Count; patIndex++) {
						charUnit.getPat (patIndex).transform.localEulerAngles = Vector3.up * (-90);
					}
		
					CharUnit.charUnitAdd (charUnit);
		
					if (!isBossMap) {
						charUnit.setStopPos ();
						charUnit.setSMPosMove (StagePosDic ["MovePosEnumy" + (tempIntPos % maxEnumyPos + tempIntPos / maxEnumyPos).ToString ()].position);
					}	

					isGen = true;
					charUnitTimeGenDataList.Remove (charUnitTimeGenDataList [i]);
					--i;
				}
			}
		}
		// Waits one frame so the new units are set up before they are told the battle is under
		// way.
		yield return null;

		// Newly spawned units join a battle already running, so every active script gets
		// timeBattleStart.
		if (isGen) {
			for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++) {
				if(SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf) {
					SevenBehaviourScript.sevenScriptList [i].SendMessage ("timeBattleStart", SendMessageOptions.DontRequireReceiver);
				}
			}
		}
		if (charUnitTimeGenDataList.Count == 0) {
			StopCoroutine ("StageTimeGen");
		}
		StartCoroutine ("StageTimeGen");
	}
	
	/// <summary>
	/// Plunder version of StartSetUp: heroes are set up as in round 1, enemies are built from the
	/// matched user's heroes and defence layout in Pillage, the timer is a fixed 600 s, and nothing
	/// is deferred.
	/// </summary>
	IEnumerator PillageSetUp ()
	{
		// The plunder gold display starts from 0.
		BattleCoin.GoldPointLabel.text = "0";
		EndFilter.My.setFilter ();
		
		transform.FindChild ("Mapinfo/Camera/Game Camera/UI Camera").localEulerAngles = Vector3.zero;
		
		stageName = Application.loadedLevelName;
		setSMPos ();
		
		yield return new WaitForSeconds (.1f);
		
		int charIconIndex = 1;
		List<CharUnit> charunitList = new List<CharUnit> ();
		
		Vector3 newScale = Vector3.one;
		
		for (int i = 1; i < 10; i++) {
			if (UserData.userInfo.battlePosition [i - 1] == 0) {
				continue;
			}
			
			string charIconName;
			charIconName = "CharIcon" + charIconIndex++.ToString ();
			
			// Here battlePosition holds CharIndex values, so the hero is found by CharIndex
			// instead of by position in charList; FindIndex returns -1 when no hero matches.
			int selectIndex = UserData.userInfo.charList.FindIndex (x => x.CharIndex == UserData.userInfo.battlePosition [i - 1]);
			string strUnitName = UserData.userInfo.charList [selectIndex].DefIndex.ToString ("00000000");
			// 유닛 생성 및 무기 정보
			Transform unit1 = BattleUnitPoolManager.my.Spawn (strUnitName, true).transform;
			
			CharUnit charUnit = new CharUnit ();
			charUnit.UnitIndex = i;
			CharUnit.charUnitAdd (charUnit);
			
			unit1.position = StagePosDic ["StartPosMy" + i.ToString ()].position;
			unit1.localEulerAngles = Vector3.up * 90f;
			unit1.localScale = newScale;
						
			Animation tempAni = unit1.gameObject.GetComponent<Animation> ();
			if (null != tempAni) {
				StateMachineBehaviour USM = tempAni.GetComponent<StateMachineBehaviour> ();
				
				USM.isPaused = true;
				
				Object.Destroy (tempAni);
				unit1.SendMessage ("weaponRemove");
				yield return null;
				
				USM.isPaused = false;
				
				unit1.gameObject.SendMessage ("weaponSet", UserData.userInfo.charList [selectIndex].WeaponIndex.ToString ("00000000"));
			} else {
				unit1.gameObject.SendMessage ("weaponSet", UserData.userInfo.charList [selectIndex].WeaponIndex.ToString ("00000000"));
			}
			
			int range = int.Parse (AutoXmlParser.Instance.getAttributeFind ("arms", "iitemdataindex", UserData.userInfo.hasItem [UserData.userInfo.charList [selectIndex].ItemEquip [0]].Dataindex.ToString (), "iattrange"));

			if (range > 2) {
				unit1.GetComponent<StateMachineBehaviour> ().executingStateMachine.SetParameter ("AttackRange", (float)range);
			}
			
			// Plunder is a single round, so parameters are always set fresh and followers always
			// spawn.
			unit1.gameObject.SendMessage ("charParametersSet", int.Parse ("" + unit1.name [3]));
			charUnit.Char = unit1.gameObject.GetComponent<CharBattle> ();
			charUnit.IsEnumy = false;
			charUnit.Char.setCharInfo (UserData.userInfo.charList [selectIndex]);

			int tempPatCount = 0;
			for (int patIndex = 0; patIndex < 5; patIndex++) {				
				if (UserData.userInfo.getCharFollowerDataIndex (selectIndex, patIndex) == 0) {
					continue;
				}
				
				int monIndex = UserData.userInfo.getCharFollowerDataIndex (selectIndex, patIndex);
				if (monIndex == -1) {
					continue;
				}
				string monName = monIndex.ToString ("00000000");
				charUnit.addPat (YMManager.my.prefabDic [AutoXmlParser.Instance.getAttributeFind ("follower", "idataindex", monName, "iimageindex")]);
				charUnit.getPat (tempPatCount).transform.localScale = newScale;
				tempPatCount++;
			}

			charUnit.setSMPosMove (StagePosDic ["MovePosMy" + i.ToString ()].position);

			tempPatCount = 0;
			for (int patIndex = 0; patIndex < 5; patIndex++) {				
				int monIndex = UserData.userInfo.getCharFollowerDataIndex (selectIndex, patIndex);
				if (monIndex == -1 || monIndex == 0) {
					continue;
				}
				string monName = monIndex.ToString ("00000000");
				charUnit.getPat (tempPatCount).gameObject.SendMessage ("followerParameterSet", new FollowerParamInfo (monName, UserData.userInfo.getCharFollowerEvo (selectIndex, patIndex)));
				tempPatCount++;
			}

			charunitList.Add (charUnit);
		}
		string sheetname;
		
		if (isBossMap) {
			sheetname = "bossround";
		} else {
			sheetname = "kingdomround";
		}
		
		int Iconindex = -1;
		int tempIntSkillIndex = 1;
		int nCharCnt = 0;
		for (int i = 1; i < 10; i++) {
			if (UserData.userInfo.battlePosition [i - 1] == 0) {
				continue;
			}
			nCharCnt++;
		}
		for (int i = 1; i < 10; i++) {
			if (UserData.userInfo.battlePosition [i - 1] == 0) {
				continue;
			}
			Iconindex++;
			string charIconName;
			charIconName = "CharIcon" + (Iconindex + 1).ToString ();
			
			int selectIndex = UserData.userInfo.charList.FindIndex (x => x.CharIndex == UserData.userInfo.battlePosition [i - 1]);
			int voidSkillSlot = 0;
			
			for (int skillIndex = 0; skillIndex < 2; skillIndex++) {
				if (UserData.userInfo.charList [selectIndex].SkillSet [skillIndex] != -1) {
					BattleUI.My.transform.FindChild ("SkillInfoIcon1300/SkillIcon" + (tempIntSkillIndex++).ToString ()).gameObject.GetComponent<BattleSkillIcon> ().setSkillUnit (charunitList [Iconindex].Char, UserData.userInfo.charList [selectIndex], skillIndex + 1, nCharCnt, Iconindex);
				} else {
					BattleUI.My.transform.FindChild ("SkillInfoIcon1300/SkillIcon" + (tempIntSkillIndex++).ToString ()).gameObject.GetComponent<BattleSkillIcon> ().setSkillUnit (charunitList [Iconindex].Char, UserData.userInfo.charList [selectIndex], -(skillIndex + 1), nCharCnt, Iconindex);
				}
			}
			tempIntSkillIndex += voidSkillSlot;
			GameObject.Find ("GameScene").transform.FindChild ("UI Root/BattleUI/CharInfoIcon1100").FindChild (charIconName).gameObject.GetComponent<BattleCharIcon> ().setCharUnit (charunitList [Iconindex], UserData.userInfo.charList [selectIndex], nCharCnt, Iconindex);
		}
		
		// Creates one Char per plunder hero with CharIndex set to the stored index plus one, plus
		// level, added stats, and end stats computed from its equipped items.
		List<Char> tempChar = new List<Char> ();
		
		Dictionary<string, string>[] tempEnumyDic = new Dictionary<string, string>[Pillage.DicPlunderHeros.Length];
		
		int[][] enumyItemInfoSet = new int[Pillage.DicPlunderHeros.Length][];
		int[][] enumyFollowInfoSet = new int[Pillage.DicPlunderHeros.Length][];
		for (int i = 0; i < Pillage.DicPlunderHeros.Length; i++) {
			tempChar.Add (new Char ());
			
			tempChar [i].CharIndex = (int)Pillage.DicPlunderHeros [i] ["index"] + 1;
			
			tempChar [i].Level = (int)Pillage.DicPlunderHeros [i] ["level"];
			
			tempChar [i].AddStat = (int[])Pillage.DicPlunderHeros [i] ["addedStat"];
			
			tempEnumyDic [i] = new Dictionary<string, string> ();
			enumyItemInfoSet [i] = (int[])Pillage.DicPlunderHeros [i] ["equipItemindexs"];
			tempEnumyDic [i] = tempChar [i].getEnumyEndStatDic (enumyItemInfoSet [i]);
			enumyFollowInfoSet [i] = (int[])Pillage.DicPlunderHeros [i] ["equipFollowerIndexs"];
		}
		
		// defPos packs the defence layout: every fourth entry from 0 (entries 0, 4, ..., 36) holds
		// the hero for enemy slot 0..9, and entries 40..95 hold castle weapon data indexes.
		int[] defPos = (int[])Pillage.DicPlunderMatchUser ["defencePosision"];
		
		int[] enumyCharIndex = new int[10];
		
		for (int i = 0; i < 10; i++) {
			enumyCharIndex [i] = defPos [i * 4];
		}
		
		for (int i = 0; i < 10; i++) {
			// A negative entry leaves that enemy slot empty.
			if (enumyCharIndex [i] < 0) {
				continue;
			}
			int enumyCharIdx = tempChar.FindIndex (x => x.CharIndex == enumyCharIndex [i]);
			
			Char enumyChar = tempChar [enumyCharIdx];
			
			// Equip entry 1 picks the unit model; entry 0 picks the weapon, whose "arms"
			// iimageindex1 is formatted as eight digits.
			string strUnitName = enumyChar.getEnumyDefIndex (enumyItemInfoSet [enumyCharIdx] [1].ToString ());
			
			Transform unit2 = BattleUnitPoolManager.my.Spawn (strUnitName, true).transform;
			
			unit2.gameObject.SendMessage ("dicCharParameterSet", tempEnumyDic [enumyCharIdx]);
			
			// Plunder enemy slot i uses the markers StartPosEnumy<i+1> and MovePosEnumy<i+1>
			// directly, without the modulo mapping.
			unit2.position = StagePosDic ["StartPosEnumy" + (i + 1).ToString ()].position;
			unit2.localEulerAngles = Vector3.up * (-90f);
			
			Animation tempAni = unit2.gameObject.GetComponent<Animation> ();
			
			if (null != tempAni) {
				StateMachineBehaviour USM = tempAni.GetComponent<StateMachineBehaviour> ();
				
				USM.isPaused = true;
				
				Object.Destroy (tempAni);
				unit2.SendMessage ("weaponRemove");
				yield return null;
				
				USM.isPaused = false;
				unit2.gameObject.SendMessage ("weaponSet", int.Parse (AutoXmlParser.Instance.getAttributeFind ("arms", "iitemdataindex", enumyItemInfoSet [enumyCharIdx] [0].ToString (), "iimageindex1")).ToString ("00000000"));
			} else {
				unit2.gameObject.SendMessage ("weaponSet", int.Parse (AutoXmlParser.Instance.getAttributeFind ("arms", "iitemdataindex", enumyItemInfoSet [enumyCharIdx] [0].ToString (), "iimageindex1")).ToString ("00000000"));
			}
			
			CharUnit charUnit = new CharUnit ();
			charUnit.Char = unit2.gameObject.GetComponent<CharBattle> ();
			charUnit.IsEnumy = true;
			charUnit.UnitIndex = i;
			
			for (int j = 0; j < enumyFollowInfoSet[enumyCharIdx].Length; j++) {
				 
				// Only follower entries above 100 are spawned; the second pass uses the same test,
				// so enumyPatCount tracks the pats added here.
				if (enumyFollowInfoSet[enumyCharIdx][j] > 100) {
					string enumyFName = AutoXmlParser.Instance.getAttributeFind ("follower", "idataindex", enumyFollowInfoSet[enumyCharIdx][j].ToString(), "iimageindex");
					charUnit.addPat (YMManager.my.prefabDic [enumyFName]);
				}
			}
					
			CharUnit.charUnitAdd (charUnit);
			
			charUnit.setStopPos ();
			charUnit.setSMPosMove (StagePosDic ["MovePosEnumy" + (i + 1).ToString ()].position);
			
			int enumyPatCount = 0;
			for (int j = 0; j < enumyFollowInfoSet[enumyCharIdx].Length && enumyPatCount < charUnit.PatDic.Count; j++) {
				if (enumyFollowInfoSet [enumyCharIdx] [j] > 100) {
					charUnit.getPat (enumyPatCount).transform.localEulerAngles = Vector3.up * (-90f);
					// Enemy followers always get an evolution value of 1.
					charUnit.getPat (enumyPatCount).gameObject.SendMessage ("followerParameterSet", new FollowerParamInfo (enumyFollowInfoSet [enumyCharIdx] [j].ToString (), 1f));
					enumyPatCount++;
				}
			}
		}
		
		Transform castleWeaponParent = GameObject.Find ("BattleMapRoot").transform.FindChild ("BattlePos/WeaponPos/WP");

		// Weapon slots are WP children named "041".."096", and slot i reads defPos[i - 1], e.g.
		// child "041" reads defPos[40].
		for (int i = 41; i < 97; i++) {
			if (null == castleWeaponParent) {
				break;
			}
			if (null == castleWeaponParent.FindChild (i.ToString ("000"))) {
				continue;
			}
			string castleWeaponDataIndex = defPos [i - 1].ToString ();
			if (castleWeaponDataIndex == "-1") {
				continue;
			}
			int castleSheetIndex = AutoXmlParser.Instance.sheetAttributeFind ("ecastleweapon", "idataindex", castleWeaponDataIndex);
			Transform castleWeaponTra = ((GameObject)Object.Instantiate (YMManager.my.prefabDic [AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "iimageindex", castleSheetIndex)])).transform;
			castleWeaponTra.gameObject.tag = "Enumy";
			castleWeaponTra.SendMessage ("setTargetTag", "My");
			castleWeaponTra.localScale = Vector3.one;
			castleWeaponTra.parent = castleWeaponParent.FindChild (i.ToString ("000"));
			castleWeaponTra.localPosition = Vector3.zero;
			castleWeaponTra.localEulerAngles = Vector3.down * 90;
			
			castleWeaponTra.name = "castleweapon" + i.ToString ();
			castleWeaponTra.gameObject.SetActive (true);
			castleWeaponTra.gameObject.SendMessage ("castleWeaponParameterSet", castleWeaponDataIndex);
			castleWeaponTra.gameObject.SendMessage ("setRot");
			string[] tempStr = new string[]{"angle", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "iattangle", castleSheetIndex),
					"range", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "iattrange", castleSheetIndex),
					"buffindex", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "pbuff", castleSheetIndex),
					"bufftarget", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "itype1", castleSheetIndex),
					"nerfindex", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "pnerf", castleSheetIndex),
					"nerftarget", AutoXmlParser.Instance.getXmlAttributeIndexItem ("ecastleweapon", "itype2", castleSheetIndex),
					"isenumy", "1"};
			castleWeaponTra.gameObject.SendMessage ("setparam", tempStr);
			castleWeaponTra.gameObject.SendMessage ("buffStart");
		}
				
		GameObject.Find ("GameScene").transform.FindChild ("UI Root/BattleUI/BattleHpBar/Battle_Gage").GetComponent<BattleHpGage> ().SendMessage ("hpGageStart");
		
		// Fixed 600 s timer with the stars at a quarter, half and three quarters of the bar.
		BattleUI.My.timeReset (600f);
		roundTime = 0;
		BattleUI.My.transform.FindChild ("TimerBar1200/star3").gameObject.GetComponent<UIAnchor> ().relativeOffset = new Vector2 (0.25f, 0f);
		BattleUI.My.transform.FindChild ("TimerBar1200/star2").gameObject.GetComponent<UIAnchor> ().relativeOffset = new Vector2 (0.5f, 0f);
		BattleUI.My.transform.FindChild ("TimerBar1200/star1").gameObject.GetComponent<UIAnchor> ().relativeOffset = new Vector2 (0.75f, 0f);
	}
	
	/// <summary>
	/// Runs before Start. It registers this stage, gives a fresh deferred-spawn list, closes open
	/// windows (ignoring a NullReferenceException there), shows the battle UI, starts buff timers,
	/// and records the clock so later rounds measure spawn times from here.
	/// </summary>
	void OnEnable ()
	{
		battleStage = this;
		
		charUnitTimeGenDataList = new List<CharUnitTimeGenData> ();
		
		try {
			DelegateWizard.uiAllWindowClose ();
		} catch (System.NullReferenceException) {
        }		
		GameObject.Find ("GameScene").transform.FindChild ("UI Root/BattleUI").gameObject.SetActive(true);
		
		BuffManager.My.buffTimeStart ();
		roundTime = (int)BattleUI.My.getTime();
		
	}
	
	/// <summary>
	/// Stops the coroutines, drops the static reference so IsPlunderMap falls back to a scene
	/// search, clears the caches and stops the music; buff timers are stopped only while
	/// BuffManager.My still exists.
	/// </summary>
	void OnDestroy ()
	{
		StopCoroutine ("StageTimeGen");
		charUnitTimeGenDataList = null;
		StopAllCoroutines ();
		stagePosDic = null;
		battleStage = null;
		gameCamera = null;
		tempMatDic.Clear ();
		tempMatDic = null;
		tempUIParent = null;
		SoundManager.my.bgmSoundStop ();
		if (null != BuffManager.My) {
			BuffManager.My.buffTimeStop ();
		}
	}
	
	/// <summary>
	/// Builds each key by joining the names of a BattlePos child, grandchild and great-grandchild,
	/// e.g. "StartPos" + "My" + "3" gives "StartPosMy3". Only third-level transforms are stored,
	/// and a repeated key makes Dictionary.Add throw.
	/// </summary>
	void setSMPos ()
	{
		StagePosDic.Clear ();
		Transform posParent = transform.FindChild ("BattlePos");
		StringBuilder tempStr = new StringBuilder ();
		for (int i = 0; i < posParent.childCount; i++) {
			Transform tempPosTra = posParent.GetChild (i);
			tempStr.Append (tempPosTra.name);
			for (int j = 0; j < tempPosTra.childCount; j++) {
				Transform tempPosTra2 = tempPosTra.GetChild (j);
				tempStr.Append (tempPosTra2.name);
				for (int l = 0; l < tempPosTra2.childCount; l++) {
					Transform tempPosTra3 = tempPosTra2.GetChild (l);
					tempStr.Append (tempPosTra3.name);
					StagePosDic.Add (tempStr.ToString (), tempPosTra3);
					// Strips the last name off the builder before the next sibling is appended.
					tempStr.Replace (tempPosTra3.name, string.Empty);
				}
				tempStr.Replace (tempPosTra2.name, string.Empty);
			}
			tempStr.Replace (tempPosTra.name, string.Empty);
		}
	}
	
	/// <summary>
	/// Acts only on its first call; it also triggers passive effects on every registered script
	/// whose class name is "CharBattle".
	/// </summary>
	public void battleStart ()
	{
		if (!isStart) {
			isStart = true;
			StartCoroutine ("battleStartView");

			for(int i = 0 ; i < SevenBehaviourScript.SevenScriptList.Count ; i++) {
				if(null == SevenBehaviourScript.SevenScriptList[i].getClassName()) {
					continue;
				}
				
				if(!SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("CharBattle")) {
					continue;
				}
				SevenBehaviourScript.SevenScriptList[i].SendMessage("passiveEffect", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Shows the start banner after 1 s for 1.3 s with the start sounds, then tells active units
	/// the battle has begun and starts the timer; isBattleStart turns true only at the very end.
	/// </summary>
	IEnumerator battleStartView ()
	{
		GameObject startViewUI = GameObject.Find ("GameScene").transform.FindChild ("UI Root/UI Camera/Start").gameObject;
		yield return new WaitForSeconds (1f);
		startViewUI.SetActive (true);
		SoundManager.my.effectSoundPlay ("battlestart");

		// The tutorial plays the battle-start voice of character 1, any other battle the current
		// party's.
		if (BattleTutorialControll.isBattleTutorial) {
            SoundManager.my.effectSoundPlay(SoundManager.my.charEffectSound(1, CharSoundType.battlestart));
		} else {
			SoundManager.my.effectSoundPlay (SoundManager.my.curSetBPCharEffectSound (CharSoundType.battlestart));
		}
		
		yield return new WaitForSeconds (1.3f);
		startViewUI.SetActive (false);

		for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++) {
			if(SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf) {
				SevenBehaviourScript.sevenScriptList [i].SendMessage ("setBattleStartParameter", true);
			}
		}
		
		BattleUI.My.timerStart ();
		isBattleStart = true;
	}

	/// <summary>
	/// Called when a side may have been wiped out; endEvent checks the result after 0.1 s.
	/// </summary>
	public void stageEnd ()
	{
		StartCoroutine ("endEvent");
	}

	IEnumerator endEvent ()
	{
		yield return new WaitForSeconds (.1f);

		// Counts active units tagged "My" and "Enumy".
		int myUnitNum = 0;
		int enumyUnitNum = 0;
		bool isResult = false;
		for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++) {
			if (SevenBehaviourScript.sevenScriptList [i].tag.Equals ("My") && SevenBehaviourScript.sevenScriptList [i].gameObject.activeSelf) {
				myUnitNum++;
			} else if (SevenBehaviourScript.sevenScriptList [i].tag.Equals ("Enumy") && SevenBehaviourScript.sevenScriptList [i].gameObject.activeSelf) {
				enumyUnitNum++;
			}
		}

		// No active hero means defeat: active enemies get endChar(false) and the defeat result
		// opens.
		if (myUnitNum == 0) {
			for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++) {
				if (SevenBehaviourScript.sevenScriptList [i].tag.Equals ("Enumy") && SevenBehaviourScript.sevenScriptList [i].gameObject.activeSelf) {
					SevenBehaviourScript.sevenScriptList [i].SendMessage ("endChar", false);
					isResult = true;
				}
			}
			if (isPlunderMap) {
				BattleResult.My.open (ResultType.PillageDefeat);
			} else {
				BattleResult.My.open (ResultType.Defeat);
			}
		} else {
			// Surviving heroes get endChar(false). A plunder battle always ends here; any other
			// ends only when the current round is at least the number of rounds, e.g. round 3 of
			// 3.
			for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++) {
				if (SevenBehaviourScript.sevenScriptList [i].tag.Equals ("My") && SevenBehaviourScript.sevenScriptList [i].gameObject.activeSelf) {
					SevenBehaviourScript.sevenScriptList [i].SendMessage ("endChar", false);
					if (isPlunderMap) {
						isResult = true;
						continue;
					} else {
						isResult = (BattleUI.My.CurRound >= BattleUI.My.RoundIndexList.Count);
					}
				}
			}

			if (isResult) {
				if (BattleTutorialControll.isBattleTutorial) {
					BattleTutorialControll.my.battleEndEvent ();
				} else {
					// An end scene plays only on the first clear of a story stage or mission,
					// outside plunder and raids; "-1" means none.
					string endEventMapIndex = "-1";
					if (!isPlunderMap && !Raid_Mgr._Instance.Raid) {
						if (StageSelect.selectStoryTap) {
							string tempStageIndex = StageSelect.StageName;
							if (UserData.userInfo.kingdomData [StageSelectMapUI.CurSelectKindomIndex].DominionList [StageSelect.CurKDindex - 1].KingdomStageList.Find (x => x.StageIndex == tempStageIndex).StageClearCount == 0) {
								endEventMapIndex = AutoXmlParser.Instance.getAttributeFind ("kingdomstagesetup", "istageindex", tempStageIndex, "iendeventindex");
							}
						} else {
							string tempMissionIndex = GameObject.Find ("GameScene").transform.FindChild ("UI Root/StageSelectMapUI/StageSelect/StageSelectPopup").gameObject.GetComponent<StageSelectPopup> ().missionName;
					
							if (UserData.userInfo.kingdomData [StageSelectMapUI.CurSelectKindomIndex].DominionList [StageSelect.CurKDindex - 1].MissionStageList.Find (x => x.StageIndex == tempMissionIndex).StageClearCount == 0) {
								endEventMapIndex = AutoXmlParser.Instance.getAttributeFind ("missionstagesetup", "imissionindex", tempMissionIndex, "iendeventindex");
							}
						}
					}
					
					// Lets the end animations play before the scene change or the result.
					yield return new WaitForSeconds (2.6f);
					
					if (endEventMapIndex != "-1") {
						// Before the end scene, every CharBattle and BossChar script is disabled
						// if active and its enemies destroyed; then the unit registry and pool are
						// cleared, and BattleUI.My.end runs when scene "D_<index>" finishes.
						for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++) {
							if (SevenBehaviourScript.sevenScriptList [i].getClassName ().Equals ("CharBattle") || SevenBehaviourScript.sevenScriptList [i].getClassName ().Equals ("BossChar")) {
								if (SevenBehaviourScript.sevenScriptList [i].gameObject.activeSelf) {
									SevenBehaviourScript.sevenScriptList [i].SendMessage ("disable", SendMessageOptions.DontRequireReceiver);
								}
								if (SevenBehaviourScript.sevenScriptList [i].getClassName ().Equals ("CharBattle")) {
									SevenBehaviourScript.sevenScriptList [i].gameObject.GetComponent<CharBattle> ().endDestoryEnumy ();
								} else {
									SevenBehaviourScript.sevenScriptList [i].gameObject.GetComponent<BossChar> ().endDestoryEnumy ();
								}
							}
						}
						CharUnit.charUnitClear ();
						BattleUnitPoolManager.my.Clear ();
						SI_Mgr._Instance.OpenDirScene ("D_" + endEventMapIndex, delegate() {
							Debug.Log("endEvent : " + endEventMapIndex);
							BattleUI.My.end ();
						});
					} else {
						BattleUI.My.end ();
					}
				}
			} else {
				// Not the last round: the UI camera is turned off and a BattleCamera added, at
				// most once because the UI camera must still be active.
				if (GameObject.Find ("BattleMapRoot").transform.FindChild ("Mapinfo/Camera/Game Camera/UI Camera").gameObject.activeSelf) {
					GameObject.Find ("BattleMapRoot").transform.FindChild ("Mapinfo/Camera/Game Camera/UI Camera").gameObject.SetActive (false);
					GameObject.Find ("BattleMapRoot").transform.FindChild ("Mapinfo/Camera/Game Camera").gameObject.AddComponent<BattleCamera> ();
				}
			}
		}
	}
	
	/// <summary>
	/// Switches every MapTexture child to the first BackScreen material, saving their own materials
	/// first.
	/// </summary>
	public void setBackScreen ()
	{
		isBlackScreen = true;
		setBackMat (BHManager.my.materialsDic ["BackScreen"] [0]);
	}
	
	/// <summary>
	/// Restores the saved map materials by calling setBackMat without a material.
	/// </summary>
	public void setBackMatName (string name)
	{
		isBlackScreen = false;
		setBackMat ();
	}
	
	/// <summary>
	/// Works on the static stage's MapTexture children; a null mat restores the saved materials.
	/// </summary>
	public void setBackMat (Material mat1 = null)
	{
		Transform mapBack = battleStage.transform.FindChild ("MapTexture");
		for (int i = 0; i < mapBack.childCount; i++) {
			setMat (mapBack.GetChild (i).name, mapBack.GetChild (i).renderer, mat1);
		}
	}
	
	/// <summary>
	/// With the BackScreen material, the first swap per child saves its current material and later
	/// swaps keep that saved one. Any other material, null included, only restores and forgets a
	/// saved material, and leaves a child with nothing saved unchanged.
	/// </summary>
	void setMat (string name, Renderer r, Material mat)
	{
		if (mat == BHManager.my.materialsDic ["BackScreen"] [0]) {
			if (!tempMatDic.ContainsKey (name)) {
				tempMatDic.Add (name, r.material);
			}
			r.material = mat;
		} else if (tempMatDic.ContainsKey (name)) {
			r.material = tempMatDic [name];
			tempMatDic.Remove (name);
		}
	}
}
