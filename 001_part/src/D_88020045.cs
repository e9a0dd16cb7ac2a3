/*
 * Plays a one-character scene with a battle cutaway. The hero is revived at talk 8, hidden while
 * the camera plays its Camera clip at talk 11, and shown lying dead at talk 12 while the first
 * enemy turns into the second. At talk 14 the second enemy and the four after it turn around and
 * walk to MovPos/0002. AddCharacter is overridden to clone one character per Pos/MyPos child and
 * give class-specific weapons, and a local AddNpc clones one enemy per Pos/EnumyPos child.
 * ChangeCharIdx swaps indexes that start with 13 before the prefab lookup, and EndDirection calls
 * NAS_Run before the base.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorroRo;

public class D_88020045 : Direction_3DBase {
	#region Variable
	/// <summary>
	/// Child named BattleScene. Start finds and hides it, the BattleScene coroutine shows it, and
	/// case 12 hides it again.
	/// </summary>
	private GameObject _objBattleScene=null;
	#endregion
	#region Unity_CallBack
	void Start() {
		_bEndBegaviour=true;
		_objBattleScene=transform.FindChild("BattleScene").gameObject;
		_objBattleScene.SetActive(false);
		Init();
		// With _bStanding true, ChangeCharIdx always uses its fixed swap table rather than the
		// user's character list.
		_bStanding=true;
		_fRevisionBubbleY = 70f;
		int[] narrAni = new int[1]{49};	//캐릭터 액션모션을 배열로 순서대로 넘기고 대화내용에서 해당 캐릭터의 AnimationIdx 는 배열 순서입니다.
		AddCharacter(narrAni);
		_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove=false;
		CharDefaultStand();
		// Calls the parameterless AddNpc defined below.
		AddNpc();
		// The second enemy stays hidden until Polymorph shows it.
		_lstMonTra[1].gameObject.SetActive(false);
		
		StartDirection();
	}
	#endregion
	#region User_Method
	protected override void AddCharacter(int[] narrCharAniCnt) {
		// Each child of Pos/MyPos names a character index, and narrCharAniCnt[i] is paired with
		// child i. It is only read for children whose class is 1 or 7.
		int nCharCnt = transform.FindChild("Pos/MyPos").childCount;
		for (int i=0;i<nCharCnt;i++) {
			string strIdx = transform.FindChild("Pos/MyPos").GetChild(i).name;
			strIdx = ChangeCharIdx(strIdx);
			// The class is the fifth digit from the right: 13072005 / 10000 = 1307, and 1307 % 10
			// = 7.
			int nClass = int.Parse(strIdx)/10000%10;
			int nCharOrder = Dir_Mgr._Instance.GetContainCharIdx(strIdx);
			
			Transform traChar = (Instantiate (YMManager.my.prefabDic[strIdx.ToString()]) as GameObject).transform;
			_lstCharTra.Add(traChar);
			// The clone stays inactive while it is placed and its CharBattle and
			// StateMachineBehaviour are destroyed, and is switched on afterwards.
			traChar.gameObject.SetActive(false);
			GameObject objCharPos = transform.FindChild("Pos/MyPos").GetChild(i).gameObject;
			traChar.parent = transform.FindChild("Character");
			traChar.localPosition = objCharPos.transform.localPosition;
			traChar.localEulerAngles = objCharPos.transform.localEulerAngles;
			traChar.localScale = objCharPos.transform.localScale;
			Destroy(traChar.gameObject.GetComponent<CharBattle>());
			Destroy(traChar.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
			// Removes the (Clone) suffix that Instantiate adds to the name.
			traChar.name = traChar.name.Replace("(Clone)",string.Empty);
			traChar.gameObject.SetActive(true);
			traChar.gameObject.AddComponent<Dir_NavMove>();
			traChar.gameObject.GetComponent<Dir_NavMove>().init();
			traChar.gameObject.GetComponent<Dir_NavMove>()._strKey=strIdx;
			traChar.gameObject.GetComponent<Dir_NavMove>()._bCharacter=true;
			// Only classes 1 and 7 get a weapon; every other class skips weaponSet.
			switch(nClass) {
			case 1:
				traChar.gameObject.GetComponent<KingdomCharacters>().weaponSet("12011001",narrCharAniCnt[i]);
				break;
			case 7:
				traChar.gameObject.GetComponent<KingdomCharacters>().weaponSet("12021001",narrCharAniCnt[i]);
				break;
			}
			// Registers the character with false; case 8 later replaces the entry with true.
			Dir_Mgr._Instance.AddCharDic(strIdx,false);
		}
	}
	
	protected void AddNpc() {
		GameObject objPos = transform.FindChild("Pos/EnumyPos").gameObject;
		
		for (int i=0; i<objPos.transform.childCount;i++) {
			GameObject objChar = objPos.transform.GetChild(i).gameObject;
			int nCharCnt = objChar.transform.childCount;
			// The child's name is used as the prefab key, for example the 15991001 that
			// Polymorph's paths refer to.
			string strIdx = objChar.transform.name;
			Transform traChar = (Instantiate(YMManager.my.prefabDic[strIdx.ToString()]) as GameObject).transform;
			_lstMonTra.Add(traChar);
			traChar.gameObject.SetActive(false);
			traChar.parent = objChar.transform;
			traChar.localPosition = Vector3.zero;
			traChar.localEulerAngles = Vector3.zero;
			// Negative X mirrors every enemy at _fCharScale, so that field must hold its value
			// before this call.
			traChar.localScale = new Vector3(-_fCharScale,_fCharScale,_fCharScale);
			Destroy(traChar.gameObject.GetComponent<CharBattle>());
			Destroy(traChar.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
			traChar.name = traChar.name.Replace("(Clone)",string.Empty);
			traChar.gameObject.SetActive(true);
			// _lstMonTra[0] gets no Dir_NavMove; case 14 only moves indexes 1 to 5.
			if (i!=0) {
				traChar.gameObject.AddComponent<Dir_NavMove>();
				traChar.gameObject.GetComponent<Dir_NavMove>().init();
				traChar.gameObject.GetComponent<Dir_NavMove>()._bEndMove=false;
			}
			if (traChar.GetComponent<KingdomCharacters>()!=null) {
				traChar.GetComponent<KingdomCharacters>().animationPlay("Idle01");
			} else {
				traChar.gameObject.animation.Play(YMManager.my.aniDic["Idle01"]);
			}
		}
	}
	
	protected override void CharBehaviour() {
		string strIdx = GetCharIdx();
		switch (_nCurTalkIdx) {			
		//캐릭터 부활
		case 8:
			// Sets the registered flag to true, then plays whatever idle state Dir_Mgr now reports
			// for this index.
			Dir_Mgr._Instance.ReplaceCharDic(strIdx,true);
			if (_lstCharTra[0].GetComponent<KingdomCharacters>()!=null) {
				_lstCharTra[0].GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strIdx));
			} else {
				_lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic[Dir_Mgr._Instance.GetCharDicIdleState(strIdx)]);
			}
			break;
		//배틀씬으로 카메라 이동 후 캐릭 사라지고 몬스터 나타남
		case 11:
			// _bMoveEndTalk stays true until the BattleScene coroutine's camera clip has finished.
			StopCoroutine("CameraAni");
			_bMoveEndTalk = true;
			StartCoroutine("BattleScene");
			_lstCharTra[0].GetComponent<Dir_NavMove>().MoveSpd=10f;
			break;
		case 12:
			_fRevisionBubbleY = 30;
			_objBattleScene.SetActive(false);
			// Moves the hero to MovPos/0001 in local space while it is shown again.
			_lstCharTra[0].localPosition = transform.FindChild("Pos/MovPos/0001").localPosition;
			_lstCharTra[0].gameObject.SetActive(true);
			// Sets Dead01 to its end on every animationgroup child before Dead01 is played below.
			for (int i=0; i<_lstCharTra[0].GetComponent<KingdomCharacters>().animationgroup.childCount;i++) {
				_lstCharTra[0].GetComponent<KingdomCharacters>().animationgroup.GetChild(i).animation[YMManager.my.aniDic["Dead01"]].normalizedTime=1f;
			}
			if(_lstCharTra[0].GetComponent<KingdomCharacters>()!=null) {
				_lstCharTra[0].GetComponent<KingdomCharacters>().animationPlay("Dead01");
			} else {
				_lstCharTra[0].gameObject.animation.Play(YMManager.my.aniDic["Dead01"]);
			}
			_lstMonTra[0].gameObject.SetActive(true);
			if(_lstMonTra[0].GetComponent<KingdomCharacters>()!=null) {
				_lstMonTra[0].GetComponent<KingdomCharacters>().animationPlay("Idle03");
			} else {
				_lstMonTra[0].gameObject.animation.Play(YMManager.my.aniDic["Idle03"]);
			}
			// After one second, Polymorph hides enemy 0 and shows enemy 1 in Idle03.
			StartCoroutine("Polymorph");
			break;
		//몬스터 이동
		case 14:
			Vector3 vecTemp = _lstMonTra[1].localEulerAngles;
			vecTemp.y += 180f;
			_lstMonTra[1].localEulerAngles = vecTemp;
			Vector3 vecMovePos = transform.FindChild("Pos/MovPos/0002").transform.position;
			_lstMonTra[1].GetComponent<Dir_NavMove>().targetRun(vecMovePos,"Walk01");
			// Enemies 2 to 5 turn and walk to the same point, so the list needs at least six
			// entries; for example, i=3 uses _lstMonTra[5].
			for (int i=0;i<4;i++) {
				vecTemp = _lstMonTra[(i+2)].localEulerAngles;
				vecTemp.y += 180f;
				_lstMonTra[(i+2)].localEulerAngles = vecTemp;
				vecMovePos = transform.FindChild("Pos/MovPos/0002").transform.position;
				_lstMonTra[(i+2)].GetComponent<Dir_NavMove>().targetRun(vecMovePos,"Walk01",1f);
			}
			break;
		}
	}
	
	//배틀씬으로 카메라 이동
	IEnumerator BattleScene() {
		_lstCharTra[0].gameObject.SetActive(false);
		_lstMonTra[0].gameObject.SetActive(false);
		_objBattleScene.SetActive(true);
		// The Camera clip length sets how long to wait before _bMoveEndTalk clears and the bubble
		// fades in.
		_cameraDir.animation.Play("Camera");
		yield return new WaitForSeconds(_cameraDir.animation["Camera"].length);
		_bMoveEndTalk=false;
		StartCoroutine("BubbleFadeIn");
	}
	//변신 이펙트
	IEnumerator Polymorph() {
		// The effect and shadow paths are fixed to the enemy slot named 15991001.
		transform.FindChild("Pos/EnumyPos/15991001/ChangeEffect").gameObject.SetActive(true);
		yield return new WaitForSeconds(1f);
		_lstMonTra[0].gameObject.SetActive(false);
		transform.FindChild("Pos/EnumyPos/15991001/Shadow").gameObject.SetActive(false);
		_lstMonTra[1].gameObject.SetActive(true);
		if(_lstMonTra[1].GetComponent<KingdomCharacters>()!=null) {
			_lstMonTra[1].GetComponent<KingdomCharacters>().animationPlay("Idle03");
		} else {
			_lstMonTra[1].animation.Play(YMManager.my.aniDic["Idle03"]);
		}
	}
	protected override string ChangeCharIdx(string strCharIdx) {
		// -1 is returned unchanged and is never parsed.
		if (strCharIdx.Equals("-1")) {
			return strCharIdx;
		}
		int nCharIdx = int.Parse(strCharIdx);
		// Example: for 13070001, 13070001 / 10000 % 10 gives stand slot 7, and 13070001 / 1000000
		// gives item prefix 13.
		int nStandIdx = nCharIdx / 10000 % 10;
		int nItemIdx = nCharIdx / 1000000;
		if (nItemIdx==13) {
			// The fixed table is used when standing, or when the user has fewer characters than
			// the slot number; indexes not in the table pass through unchanged.
			if (_bStanding||UserData.userInfo.charList.Count<nStandIdx) {
				switch(strCharIdx) {
				case "13010001":
					strCharIdx="13011004";
					break;
				case "13010004":
					strCharIdx="13011004";
					break;
				case "13070001":
					strCharIdx="13072005";
					break;
				}
			} else {
				// Otherwise slot N takes charList[N-1]'s DefIndex, padded to eight digits.
				int baseCharIdx = UserData.userInfo.charList[nStandIdx-1].DefIndex;
				strCharIdx = baseCharIdx.ToString("00000000");
			}
		}
		return strCharIdx;
	}
	
	protected override void EndDirection() {
		// NAS_Run runs first, then the base EndDirection.
		Android_Native_Mgr.NAS_Run();
		base.EndDirection();
	}
	#endregion
}
