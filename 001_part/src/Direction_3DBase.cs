/*
 * Runs a 3D cutscene laid out by marker objects in the scene. Init binds and stops the animated
 * camera, AddCharacter places characters on the children of Pos/MyPos, and AddNpc spawns a model
 * on each child of Pos/EnumyPos plus one per grandchild, mapped through _dicMonIdx. For each talk
 * line, CameraAni starts the music and the camera clip, calls CharAniMove, then waits for the clip
 * length before the bubble fades in. CharAniMove reads the line's direction, action and move
 * attributes to turn the speaker, walk it to a Pos/MovPos marker or switch a character to battle
 * idle. Speakers are found by path from their index because each clone has "(Clone)" stripped from
 * its name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class Direction_3DBase : Direction_Base {

	/// <summary>
	/// Maps each grandchild name under Pos/EnumyPos to the prefab index to spawn there. An empty
	/// value keeps the grandchild's own name as the prefab key.
	/// </summary>
	protected Dictionary<string, string> _dicMonIdx = new Dictionary<string, string>();

	void OnDestroy(){
		_dicMonIdx = null;
	}

	protected virtual void Init(){
		InitBase();

		_cameraDir = GameObject.Find(_strSceneName).transform.FindChild("D_Camera_move").GetComponent<Camera>();
		_cameraDir.depth = 51;

		// The camera's Animation component is stopped so the camera holds still until CameraAni
		// plays a clip.
		_cameraDir.animation.Stop();
	}

	#region Character
	/// <summary>
	/// Spawns one character per child of Pos/MyPos, in child order. narrCharAniCnt needs at least
	/// as many entries as there are children.
	/// </summary>
	protected virtual void AddCharacter(int[] narrCharAniCnt){
		int cnt = GameObject.Find(_strSceneName).transform.FindChild("Pos/MyPos").childCount;
		for(int i=0; i<cnt; ++i){
			string strCharIdx = GameObject.Find(_strSceneName).transform.FindChild("Pos/MyPos").GetChild(i).name;
			strCharIdx = ChangeCharIdx(strCharIdx);
			// Fifth digit from the right; "13020001" gives type 2.
			int nType = int.Parse(strCharIdx)/10000%10;
			int nContainIdx = Dir_Mgr._Instance.GetContainCharIdx(strCharIdx);
			Transform trsCharTemp;

			// Uses the marker's index as the prefab when standing or when the manager returns -1;
			// otherwise it uses the user's matching character.
			if(_bStanding || nContainIdx == -1){
				trsCharTemp = ((GameObject)Instantiate( TorroRo.YMManager.my.prefabDic[strCharIdx.ToString()] )).transform;
			}else{
				trsCharTemp = ((GameObject)Instantiate( TorroRo.YMManager.my.prefabDic[UserData.userInfo.charList[nContainIdx].DefIndex.ToString("00000000")] )).transform;
			}
			
			_lstCharTra.Add(trsCharTemp);

			trsCharTemp.gameObject.SetActive(false);

			// Position, rotation and scale are copied from the matching marker's local values.
			GameObject trsPos = GameObject.Find(_strSceneName).transform.FindChild("Pos/MyPos").GetChild(i).gameObject;
			trsCharTemp.parent = GameObject.Find(_strSceneName).transform.FindChild("Character");
			trsCharTemp.localPosition = trsPos.transform.localPosition;
			trsCharTemp.localEulerAngles = trsPos.transform.localEulerAngles;
			trsCharTemp.localScale = trsPos.transform.localScale;

			Destroy(trsCharTemp.gameObject.GetComponent<CharBattle>());
			Destroy(trsCharTemp.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());

			// With the suffix removed, CharAniMove and BubbleChar can find the clone at
			// "Character/<idx>".
			trsCharTemp.name = trsCharTemp.name.Replace("(Clone)" , string.Empty);
			trsCharTemp.gameObject.SetActive(true);
			trsCharTemp.gameObject.AddComponent<Dir_NavMove>();
			trsCharTemp.gameObject.GetComponent<Dir_NavMove>().init();
			trsCharTemp.gameObject.GetComponent<Dir_NavMove>()._strKey = strCharIdx;
			trsCharTemp.gameObject.GetComponent<Dir_NavMove>()._bCharacter = true;

			// Default weapon by type digit; other types get no weaponSet call.
			if(_bStanding || nContainIdx == -1){
				switch(nType){
				case 1 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12021001", narrCharAniCnt[i]);
					break;
				case 2 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12081001", narrCharAniCnt[i]);
					break;
				case 3 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12071001", narrCharAniCnt[i]);
					break;
				case 4 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12051001", narrCharAniCnt[i]);
					break;
				case 5 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12061001", narrCharAniCnt[i]);
					break;
				case 6 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12081001", narrCharAniCnt[i]);
					break;
				case 7 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12021001", narrCharAniCnt[i]);
					break;
				case 8 :
					trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet("12071001", narrCharAniCnt[i]);
					break;
				}
			}else{
				trsCharTemp.gameObject.GetComponent<KingdomCharacters>().weaponSet( UserData.userInfo.charList[nContainIdx].WeaponIndex.ToString("00000000"), narrCharAniCnt[i]);
			}

			// Registers the character in the manager's dictionary with false, the same flag
			// CharDefaultStand passes.
			Dir_Mgr._Instance.AddCharDic(strCharIdx, false);
		}
	}

	/// <summary>
	/// Rebuilds keys from the marker names through ChangeCharIdx, as AddCharacter did, and pairs
	/// marker i with _lstCharTra[i].
	/// </summary>
	protected void CharDefaultStand(){
		int cnt = GameObject.Find(_strSceneName).transform.FindChild("Pos/MyPos").childCount;
		for(int i=0; i<cnt; ++i){
			string strCharIdx = GameObject.Find(_strSceneName).transform.FindChild("Pos/MyPos").GetChild(i).name;
			strCharIdx = ChangeCharIdx(strCharIdx);

			Dir_Mgr._Instance.ReplaceCharDic(strCharIdx, false);
			_lstCharTra[i].GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strCharIdx));
		}
	}

	/// <summary>
	/// Same as CharDefaultStand but passes true, so the manager returns the battle idle state.
	/// </summary>
	protected void CharBattleStand(){
		int cnt = GameObject.Find(_strSceneName).transform.FindChild("Pos/MyPos").childCount;
		for(int i=0; i<cnt; ++i){
			string strCharIdx = GameObject.Find(_strSceneName).transform.FindChild("Pos/MyPos").GetChild(i).name;
			strCharIdx = ChangeCharIdx(strCharIdx);

			Dir_Mgr._Instance.ReplaceCharDic(strCharIdx, true);
			_lstCharTra[i].GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strCharIdx));
		}
	}
	#endregion

	#region Npc
	/// <summary>
	/// Each child of Pos/EnumyPos is named by the prefab to spawn on it, and each of its own
	/// children holds one more model.
	/// </summary>
	protected virtual void AddNpc(string strAni = "Idle01"){
		GameObject objSpawn = GameObject.Find(_strSceneName).transform.FindChild("Pos/EnumyPos").gameObject;
		GameObject trsPos;
		int cnt = objSpawn.transform.childCount;
		for(int i=0; i<cnt; ++i){
			trsPos = objSpawn.transform.GetChild(i).gameObject;
			int nMonContainCnt = trsPos.transform.childCount;
			string strCharIdx = trsPos.transform.name;

			Transform trsCharTemp = ((GameObject)Instantiate( TorroRo.YMManager.my.prefabDic[strCharIdx.ToString()] )).transform;
			_lstMonTra.Add(trsCharTemp);
			trsCharTemp.gameObject.SetActive(false);

			trsCharTemp.parent = trsPos.transform;
			// The model sits at its marker's origin with zero rotation and a mirrored x scale.
			trsCharTemp.localPosition = Vector3.zero;
			trsCharTemp.localEulerAngles = Vector3.zero;
			trsCharTemp.localScale = new Vector3(-_fCharScale,_fCharScale,_fCharScale);;
			Destroy(trsCharTemp.gameObject.GetComponent<CharBattle>());
			Destroy(trsCharTemp.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());

			trsCharTemp.name = trsCharTemp.name.Replace("(Clone)" , string.Empty);
			trsCharTemp.gameObject.SetActive(true);
			trsCharTemp.gameObject.AddComponent<Dir_NavMove>();
			trsCharTemp.gameObject.GetComponent<Dir_NavMove>().init();

			// Plays the clip that aniDic maps strAni to, through the legacy Animation component.
			trsCharTemp.gameObject.animation.Play(TorroRo.YMManager.my.aniDic[strAni]);

			for(int j=0; j<nMonContainCnt; ++j){
				strCharIdx = trsPos.transform.GetChild(j).name;
				// The Dictionary indexer throws KeyNotFoundException when a grandchild name has no
				// entry in _dicMonIdx.
				string strModelIdx = _dicMonIdx[strCharIdx];
				if(string.Empty != strModelIdx && string.Empty != strModelIdx){
					strCharIdx = strModelIdx;
				}

				trsCharTemp = ((GameObject)Instantiate( TorroRo.YMManager.my.prefabDic[strCharIdx.ToString()] )).transform;
				// _lstMonTra gets each marker's model followed by its grandchild models, marker by
				// marker.
				_lstMonTra.Add(trsCharTemp);
				trsCharTemp.gameObject.SetActive(false);
				
				trsCharTemp.parent = trsPos.transform.GetChild(j);
				trsCharTemp.localPosition = Vector3.zero;
				trsCharTemp.localEulerAngles = Vector3.zero;
				trsCharTemp.localScale = new Vector3(-_fCharScale,_fCharScale,_fCharScale);;
				Destroy(trsCharTemp.gameObject.GetComponent<CharBattle>());
				Destroy(trsCharTemp.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
				
				trsCharTemp.name = trsCharTemp.name.Replace("(Clone)" , string.Empty);
				trsCharTemp.gameObject.SetActive(true);
				trsCharTemp.gameObject.AddComponent<Dir_NavMove>();
				trsCharTemp.gameObject.GetComponent<Dir_NavMove>().init();
				// Only these grandchild models get _bEndMove cleared here.
				trsCharTemp.gameObject.GetComponent<Dir_NavMove>()._bEndMove = false;
				
				trsCharTemp.gameObject.animation.Play(TorroRo.YMManager.my.aniDic[strAni]);
			}
		}
	}
	#endregion

	#region State
	// 카메라 이동
	protected override IEnumerator CameraAni(){
		// bgm
		string strBgm = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "ibgm", _nCurTalkIdx);
		if("-1" != strBgm && string.Empty != strBgm)
			SoundManager.my.bgmSoundPlay(strBgm, true);

		// "-1" means this line has no camera clip.
		string strCameraAni = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "icamera", _nCurTalkIdx);
		if("-1" != strCameraAni){
			_cameraDir.animation.Play(strCameraAni.ToString());  // 카메라 이동

			// 카메라 이동과 함께 캐릭터 이동
			CharAniMove();

			// 대화만 있고 캐릭터 이동이 없을시,
			// 마지막에 한 번 더 진행
			if(_nCurTalkIdx+1 == _nTalkTotalCnt && DirEndBehaviour()){
				// && calls DirEndBehaviour only on the last line; a true result costs one frame.
				yield return null;
			}

			// 카메라 이동 시간까지 대기
			yield return new WaitForSeconds(_cameraDir.animation[strCameraAni.ToString()].length);
		}else{	// 카메라 이동 없을시 캐릭터 이동
			// Without a clip, CharAniMove runs and the bubble follows with no wait.
			CharAniMove();
		}

		//  bubble fadein
		if(!_bMoveEndTalk){
			StartCoroutine("BubbleFadeIn");
		}
	}

	// 캐릭터 방향 전환 및 이동
	protected void CharAniMove(){
		string strCharIdx = GetCharIdx();

		string strRevision = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "idirection", _nCurTalkIdx);
		if("-1" != strRevision){
			Vector3 vecRevision = Vector3.zero;
			// The value is added to the speaker's y rotation; "90" turns it a further 90 degrees.
			vecRevision.y = float.Parse(strRevision);
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Characters are found under Character, others inside the marker of the same name;
			// "14010001" gives "Pos/EnumyPos/14010001/14010001".
			if(int.Parse(strCharIdx)/1000000 == 13){
				sb.Append("Character/");
			}else{
				sb.Append("Pos/EnumyPos/");
				sb.Append(strCharIdx);
				sb.Append("/");
			}
			sb.Append(strCharIdx);
			GameObject.Find(_strSceneName).transform.FindChild(sb.ToString()).transform.localEulerAngles += vecRevision;
		}

		// 캐릭터 대사시 등장
		CharBehaviour();

		// 마지막 대사에서는 이동 없음
		if(_nCurTalkIdx+1 == _nTalkTotalCnt){
			return;
		}

		// 캐릭터 이동 및 애니메이션
		string strAni = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "iaction", _nCurTalkIdx);
		string strDir = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "imove", _nCurTalkIdx);
		// A move target without an action defaults to action "01".
		if("-1" != strDir && "-1" == strAni){
			strAni = "01";
		}
		switch(strAni){
		case "01":
		case "02":
			// Both "01" and "02" are turned into an animation name by XmlToAni and walk the
			// speaker to the Pos/MovPos child named by imove.
			strAni = Dir_Mgr._Instance.XmlToAni(strAni);
			
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("Pos/MovPos/");
			sb.Append(strDir);
			Vector3 vecPos = GameObject.Find(_strSceneName).transform.FindChild(sb.ToString()).transform.localPosition;
			
			sb = new System.Text.StringBuilder();
			if(int.Parse(strCharIdx)/1000000 == 13){
				sb.Append("Character/");
			}else{
				sb.Append("Pos/EnumyPos/");
				sb.Append(strCharIdx);
				sb.Append("/");
			}
			sb.Append(strCharIdx);
			// targetRun on the speaker's Dir_NavMove moves it to the marker's local position with
			// that animation.
			GameObject.Find(_strSceneName).transform.FindChild(sb.ToString()).gameObject.GetComponent<Dir_NavMove>().targetRun(vecPos, strAni);
			break;
			
		// "03" switches a character speaker to battle idle; other speakers, and actions outside
		// "01" to "03", do nothing here.
		case "03":
			if("-1" != strCharIdx){
				if(int.Parse(strCharIdx)/1000000 == 13){
					// "13020001" gives 2 - 1 = 1, so _lstCharTra must be ordered by type digit for
					// this index to pick the speaker.
					int type = int.Parse(strCharIdx)/10000%10 -1;
					
					Dir_Mgr._Instance.ReplaceCharDic(strCharIdx, true);
					_lstCharTra[type].GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strCharIdx));
					_lstCharTra[type].GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strCharIdx));
				}
			}
			break;
		}
	}
	#endregion

	#region Bubble
	protected override System.Text.StringBuilder BubbleChar(){
		string strCharIdx = GetCharIdx();

		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		// Builds the same speaker path that CharAniMove uses to find the node for the bubble.
		if(int.Parse(strCharIdx)/1000000 == 13){
			sb.Append("Character/");
		}else{
			sb.Append("Pos/EnumyPos/");
			sb.Append(strCharIdx);
			sb.Append("/");
		}
		sb.Append(strCharIdx);

		return sb;
	}
	#endregion
}
