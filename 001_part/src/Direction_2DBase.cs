/*
 * Runs a 2D cutscene. Init binds the scene's game camera, and AddCharacter and AddNpc clone
 * prefabs from the _tCharInfo and _tMonInfo tables into the scene's Character and Monster nodes.
 * CameraZoom only records a start size, a target size and a duration, and Update then eases the
 * camera's orthographic size between them each frame, so StartDirection and FadeFilter both zoom
 * through these shared fields. For each talk line, CameraAni plays its music, waits the time
 * DirCameraAni returns, runs the speaker's behaviour and starts the bubble fade. EndDirection
 * switches the cameras off and moves on to the next scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public partial class Direction_2DBase : Direction_Base {

	/// <summary>
	/// Spawn data for AddCharacter. CharDefaultStand and CharBattleStand take their loop count from
	/// its length, so it must be set and match the number of spawned characters.
	/// </summary>
	protected T_CHAR_INFO[] _tCharInfo;					
	/// <summary>
	/// Spawn data for AddNpc; while it is null, AddNpc spawns nothing.
	/// </summary>
	protected T_CHAR_INFO[] _tMonInfo;					
	protected GameObject _objMainCamera;				// main camera
	/// <summary>
	/// Size the current zoom starts from, taken from the camera when CameraZoom was last called.
	/// </summary>
	protected float _fCameraOrthSizeStandard;			// 카메라 기준 크기
	/// <summary>
	/// Target size, which is the start size plus the offset given to CameraZoom.
	/// </summary>
	protected float _fCameraOrthSize;					// 카메라 이동 크기
	protected float _fCameraZoomTime;					// 이동 시간
	/// <summary>
	/// Seconds since CameraZoom; the zoom runs while this is below _fCameraZoomTime.
	/// </summary>
	protected float _fCameraZoomChkTime;				// 이동시 체크 시간

	void OnDestroy(){
		_tCharInfo = null;
		_tMonInfo = null;
		_objMainCamera = null;
	}

	void Update(){
		// Both times start at zero, so nothing is touched until CameraZoom sets a duration. For
		// example, with start 4.5, target 5 and duration 2.5, the size after 1.25 s is 4.75.
		if(_fCameraZoomChkTime < _fCameraZoomTime){
			_cameraDir.orthographicSize = Mathf.Lerp(_fCameraOrthSizeStandard, _fCameraOrthSize, _fCameraZoomChkTime/_fCameraZoomTime);
			_fCameraZoomChkTime += Time.deltaTime;
		}
	}

	protected void Init(){
		InitBase();

		// The camera is looked up by path under the scene root named _strSceneName, and depth 51
		// draws it over lower-depth cameras.
		_cameraDir = GameObject.Find(_strSceneName).transform.FindChild("Mapinfo/Game Camera").GetComponent<Camera>();
		_cameraDir.depth = 51;

		// The same camera is kept as a GameObject so that EndDirection can deactivate it.
		_objMainCamera = GameObject.Find(_strSceneName).transform.FindChild("Mapinfo/Game Camera").gameObject;

		_fRevisionBubbleY = 10;
	}

	#region Character
	protected void AddCharacter(){
		if(_tCharInfo == null)
			return;

		int cnt = _tCharInfo.Length;
		for(int i=0; i<cnt; ++i){
			string strCharIdx = _tCharInfo[i].strIdx;
			strCharIdx = ChangeCharIdx(strCharIdx);
						
			// Takes the fifth digit from the right as a type; "13020001" gives 1302 % 10 = 2.
			int nType = int.Parse(strCharIdx)/10000%10;
			int nContainIdx = Dir_Mgr._Instance.GetContainCharIdx(strCharIdx);
			Transform trsCharTemp;
			
			// Uses the table index as the prefab when standing, or when the manager returns -1 for
			// it; otherwise it uses the prefab of the user's matching character, zero-padded to
			// eight digits.
			if(_bStanding || nContainIdx == -1){
				trsCharTemp = ((GameObject)Instantiate( TorroRo.YMManager.my.prefabDic[strCharIdx.ToString()] )).transform;
			}else{			
				trsCharTemp = ((GameObject)Instantiate( TorroRo.YMManager.my.prefabDic[UserData.userInfo.charList[nContainIdx].DefIndex.ToString("00000000")] )).transform;
			}
			
			_lstCharTra.Add(trsCharTemp);

			// The clone stays inactive while it is reparented, placed and stripped, and is
			// re-enabled below.
			trsCharTemp.gameObject.SetActive(false);

			trsCharTemp.parent = GameObject.Find(_strSceneName).transform.FindChild("Character");
			trsCharTemp.localPosition = _tCharInfo[i].vecPos;
			// Characters face y = 120, while NPCs use -120 with a mirrored x scale.
			trsCharTemp.localEulerAngles = new Vector3(0,120,0);
			trsCharTemp.localScale = new Vector3(_fCharScale,_fCharScale,_fCharScale);

			// Destroy removes the battle and state-machine components at the end of the frame.
			Destroy(trsCharTemp.gameObject.GetComponent<CharBattle>());
			Destroy(trsCharTemp.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());

			// Stripping the suffix makes the name equal the index, which CharDefaultStand uses as
			// a dictionary key and BubbleChar uses as a path.
			trsCharTemp.name = trsCharTemp.name.Replace("(Clone)" , string.Empty);
			trsCharTemp.gameObject.SetActive(true);
			trsCharTemp.gameObject.AddComponent<Dir_NavMove>();
			trsCharTemp.gameObject.GetComponent<Dir_NavMove>().init();
			trsCharTemp.gameObject.GetComponent<Dir_NavMove>()._strKey = strCharIdx;
			trsCharTemp.gameObject.GetComponent<Dir_NavMove>()._bCharacter = true;
			trsCharTemp.gameObject.GetComponent<Dir_NavMove>()._bEndMove = false;

			if(_bStanding || nContainIdx == -1){
				// Default weapon by type digit; types outside 1 to 8 get no weaponSet call.
				switch(nType){
				case 1 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12021001", _tCharInfo[i].nAniCnt);
					break;
				case 2 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12081001", _tCharInfo[i].nAniCnt);
					break;
				case 3 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12071001", _tCharInfo[i].nAniCnt);
					break;
				case 4 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12051001", _tCharInfo[i].nAniCnt);
					break;
				case 5 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12061001", _tCharInfo[i].nAniCnt);
					break;
				case 6 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12081001", _tCharInfo[i].nAniCnt);
					break;
				case 7 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12021001", _tCharInfo[i].nAniCnt);
					break;
				case 8 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12071001", _tCharInfo[i].nAniCnt);
					break;
				}
			}else{
				trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet( UserData.userInfo.charList[nContainIdx].WeaponIndex.ToString("00000000"), _tCharInfo[i].nAniCnt);
			}

			// Registers the character with false, the same flag that CharDefaultStand passes.
			Dir_Mgr._Instance.AddCharDic(strCharIdx, false);
		}
	}

	/// <summary>
	/// Pairs the i-th child of Character with _lstCharTra[i], so the child order and names must
	/// match the spawn order from AddCharacter.
	/// </summary>
	protected void CharDefaultStand(){
		int cnt = _tCharInfo.Length;
		for(int i=0; i<cnt; ++i){
			string strCharIdx = GameObject.Find(_strSceneName).transform.FindChild("Character").GetChild(i).name;

			Dir_Mgr._Instance.ReplaceCharDic(strCharIdx, false);
			_lstCharTra[i].gameObject.GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strCharIdx));
		}
	}

	/// <summary>
	/// Same as CharDefaultStand but passes true, so the manager returns the battle idle state.
	/// </summary>
	protected void CharBattleStand(){
		int cnt = _tCharInfo.Length;
		for(int i=0; i<cnt; ++i){
			string strCharIdx = GameObject.Find(_strSceneName).transform.FindChild("Character").GetChild(i).name;

			Dir_Mgr._Instance.ReplaceCharDic(strCharIdx, true);
			_lstCharTra[i].gameObject.GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strCharIdx));
		}
	}
	#endregion

	#region Npc
	/// <summary>
	/// Spawns each NPC under Monster, mirrored on x, playing strAni.
	/// </summary>
	protected void AddNpc(string strAni = "Idle01"){
		if(_tMonInfo == null)
			return;

		int cnt = _tMonInfo.Length;
		for(int i=0; i<cnt; ++i){
			string strCharIdx = _tMonInfo[i].strIdx;
			strCharIdx = ChangeCharIdx(strCharIdx);

			Transform trsCharTemp = ((GameObject)Instantiate( TorroRo.YMManager.my.prefabDic[strCharIdx.ToString()] )).transform;
			
			_lstMonTra.Add(trsCharTemp);

			trsCharTemp.gameObject.SetActive(false);

			trsCharTemp.parent = GameObject.Find(_strSceneName).transform.FindChild("Monster");
			trsCharTemp.localPosition = _tMonInfo[i].vecPos;
			trsCharTemp.localEulerAngles = new Vector3(0,-120,0);
			trsCharTemp.localScale = new Vector3(-_fCharScale,_fCharScale,_fCharScale);;
			
			Destroy(trsCharTemp.gameObject.GetComponent<CharBattle>());
			Destroy(trsCharTemp.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());

			trsCharTemp.name = trsCharTemp.name.Replace("(Clone)" , string.Empty);
			trsCharTemp.gameObject.SetActive(true);
			trsCharTemp.gameObject.AddComponent<Dir_NavMove>();
			trsCharTemp.gameObject.GetComponent<Dir_NavMove>().init();
			trsCharTemp.gameObject.GetComponent<Dir_NavMove>()._bEndMove = false;

			// "14010001" / 1000000 = 14. Because strAni is the parameter itself, every later NPC
			// in the same call also plays Idle03.
			if(int.Parse(strCharIdx)/1000000 == 14)
				strAni = "Idle03";

			trsCharTemp.gameObject.GetComponent<KingdomCharacters>().animationPlay(strAni);
		}
	}
	#endregion

	protected void StartDirection(){
		base.StartDirection();

		// Drops the size by 0.5 and zooms back over 2.5 s; for example, 5 goes to 4.5 and then
		// eases back to 5.
		_cameraDir.orthographicSize -= 0.5f;

		CameraZoom(2.5f, 0.5f);
	}
		
	#region State
	// 카메라 이동
	protected override IEnumerator CameraAni(){
		// bgm
		string strBgm = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "ibgm", _nCurTalkIdx);
		// A value of "-1" or an empty string means no music change on this line.
		if("-1" != strBgm && string.Empty != strBgm)
			SoundManager.my.bgmSoundPlay(strBgm, true);

		// 카메라 이동 시간까지 대기
		float fCameraAniTime = DirCameraAni();
		// Zero, the base value, skips the wait.
		if(fCameraAniTime != 0){
			yield return new WaitForSeconds(fCameraAniTime);
		}

		CharBehaviour();

		// 대화만 있고 캐릭터 이동이 없을시,
		// 마지막에 한 번 더 진행
		if(_nCurTalkIdx+1 == _nTalkTotalCnt && DirEndBehaviour()){
			yield return null;
		}

		//  bubble fadein
		if(!_bMoveEndTalk){
			StartCoroutine("BubbleFadeIn");
		}
	}
		
	protected override void FadeFilter(){
		base.FadeFilter();

		// Zooms in by 0.5 over 2.5 s from whatever size the camera has now.
		CameraZoom(2.5f, -0.5f);
	}
	
	protected override void EndDirection(){
		_objMainCamera.SetActive(false);
		GameObject.Find(_strSceneName).transform.FindChild("UI Root/Camera").gameObject.SetActive(false);

		// Both cameras are switched off before the scene change is requested.
		SI_Mgr._Instance.DirNextScene();
	}
	#endregion

	#region DirCameraAni
	/// <summary>
	/// Seconds CameraAni waits before character behaviour; 0 means no wait.
	/// </summary>
	protected virtual float DirCameraAni(){
		return 0;
	}
	#endregion

	#region Bubble
	protected override System.Text.StringBuilder BubbleChar(){
		string strCharIdx = GetCharIdx();

		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		// Picks the node by index prefix; "13020001" gives "Character/13020001", any other prefix
		// gives "Monster/<idx>".
		if(int.Parse(strCharIdx)/1000000 == 13)
			sb.Append("Character/");
		else
			sb.Append("Monster/");

		sb.Append(strCharIdx);

		return sb;
	}
	#endregion

	protected void CameraZoom(float fTime, float fSize){
		// Starting from the current size means a call during a running zoom continues from the
		// interpolated value.
		_fCameraOrthSizeStandard = _cameraDir.orthographicSize;
		_fCameraOrthSize = _cameraDir.orthographicSize + fSize;
		_fCameraZoomTime = fTime;
		_fCameraZoomChkTime = 0;
	}

	#region // Character
	/// <summary>
	/// Returns a copy of the character's local position with x replaced, and z replaced unless fZ
	/// is the default -999. For (1,0,3), MovePos(0, 5) returns (5,0,3). The transform itself is not
	/// moved.
	/// </summary>
	protected Vector3 MovePos(int nIdx, float fX, float fZ=-999){
		Vector3 vecTemp = new Vector3();
		vecTemp = _lstCharTra[nIdx].localPosition;
		vecTemp.x = fX;
		if(fZ != -999)
			vecTemp.z = fZ;
		return vecTemp;
	}

	/// <summary>
	/// Same as the other MovePos overload, but bChar selects _lstCharTra or _lstMonTra.
	/// </summary>
	protected Vector3 MovePos(int nIdx, bool bChar, float fX, float fZ=-999){
		Vector3 vecTemp = new Vector3();
		if(bChar){		
			vecTemp = _lstCharTra[nIdx].localPosition;
		}else{
			vecTemp = _lstMonTra[nIdx].localPosition;
		}
		vecTemp.x = fX;
		if(fZ != -999)
			vecTemp.z = fZ;
		return vecTemp;
	}
	#endregion
}
