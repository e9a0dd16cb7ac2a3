/*
 * Moves one character along a NavMesh to a target point, plays its move animation, and then
 * settles it into an idle animation once it arrives. The caller runs init() and then one of the
 * targetRun overloads, which store the move parameters in fields. A delay coroutine then sets the
 * destination and starts a half-second arrival poll. That poll calls runStop, which may apply a
 * final rotation and play the idle animation. runStop can also send EndMove to the scene object
 * named by SI_Mgr SceneName.
 */
using UnityEngine;
using System.Collections;
using TorroRo;

internal partial class Dir_NavMove : MonoBehaviour {
	public bool _bCharacter = false;
	public string _strKey = string.Empty;
	private float _fDelayTime = 0;
	public bool _bEndMove = true;
	private NavMeshAgent _nma = null;
	private Vector3 _vecTarget = Vector3.zero;
	private string _strAniIdx = string.Empty;
	/// <summary>
	/// Base agent speed; targetRun doubles it for "Move01", so the default 3 becomes 6.
	/// </summary>
	private float _fMoveSpd = 3;
	private Vector3 _vecEndRot = Vector3.zero;

	public float MoveSpd{ set { _fMoveSpd = value; } }

	private SevenChar sevenChar = null;
	private SevenChar SevenChar {
		get {
			if(null == sevenChar) {
				sevenChar = gameObject.GetComponent<SevenChar>();
			}
			return sevenChar;
		}
	}

	void OnDisable() {
		StopCoroutine("targetRunChk");
		sevenChar = null;
		_nma = null;
	}

	void OnEnable() {
		if(null == _nma) {
			_nma = gameObject.GetComponent<NavMeshAgent>();
		}
	}

	/// <summary>
	/// Must run before targetRun or runStop, since both use _nma without checking it; OnDisable
	/// clears _nma and only OnEnable refetches it.
	/// </summary>
	public void init() {
		_nma = gameObject.GetComponent<NavMeshAgent>();
		_nma.radius = 0.1f;
	}

	// 호출 순서
	// 영웅 - 이동 좌표, 모션idx
	public void targetRun(Vector3 vecTarget, string strAniIdx) {
		targetRun(vecTarget, strAniIdx, 0, Vector3.zero);
	}
		
	public void targetRun(Vector3 vecTarget, string strAniIdx, float fDelayTime) {
		targetRun(vecTarget, strAniIdx, fDelayTime, Vector3.zero);
	}

	public void targetRun(Vector3 vecTarget, string strAniIdx, Vector3 vecEndRot) {
		targetRun(vecTarget, strAniIdx, 0, vecEndRot);
	}

	/// <summary>
	/// All four parameters go into fields because the coroutines started by name take no arguments
	/// and read them later.
	/// </summary>
	public void targetRun(Vector3 vecTarget, string strAniIdx, float fDelayTime, Vector3 vecEndRot) {
		_vecTarget = vecTarget;
		_strAniIdx = strAniIdx;
		_fDelayTime = fDelayTime;
		_vecEndRot = vecEndRot;
		if("Move01" == strAniIdx) {
			_nma.speed = _fMoveSpd * 2;
		}
		else {
			_nma.speed = _fMoveSpd;
		}

		StartCoroutine("targetRunStart");
	}

	/// <summary>
	/// The destination is set only after the delay, so the character stands still for _fDelayTime
	/// seconds. The animation goes to KingdomCharacters when present, otherwise to any component
	/// handling animationPlay via SendMessage.
	/// </summary>
	private IEnumerator targetRunStart() {
		yield return new WaitForSeconds(_fDelayTime);
		_nma.SetDestination(_vecTarget);
		if(GetComponent<KingdomCharacters>() != null) {
			GetComponent<KingdomCharacters>().animationPlay(_strAniIdx);
		}
		else {
			gameObject.SendMessage("animationPlay", _strAniIdx);
		}
		StartCoroutine("targetRunChk");
	}

	/// <summary>
	/// Arrival is checked every 0.5 s against a 0.4-unit radius, so a character reaching the spot
	/// can keep moving for up to half a second before it is stopped.
	/// </summary>
	private IEnumerator targetRunChk() {
		while(true) {
			yield return new WaitForSeconds(0.5f);
			if( 0.4f > Vector3.Distance(this.transform.position, _vecTarget) ) {
				runStop(true);
				break;
			}
		}
	}

	/// <summary>
	/// A zero _vecEndRot means "keep the current facing", so an intended rotation of exactly
	/// (0,0,0) cannot be requested. Characters take their idle state from Dir_Mgr by _strKey;
	/// everything else uses "Idle03".
	/// </summary>
	public void runStop(bool bAni = true) {
		StopCoroutine("targetRunChk");
		_nma.Stop();
		string strAni = "Idle03";
		if(Vector3.zero != _vecEndRot) {
			transform.localEulerAngles = _vecEndRot;
		}
		if(_bCharacter) {
			strAni = Dir_Mgr._Instance.GetCharDicIdleState(_strKey);
		}

		if(bAni) {
			if(GetComponent<KingdomCharacters>() != null) {
				GetComponent<KingdomCharacters>().animationPlay(strAni);
			}
			else {
				gameObject.SendMessage("animationPlay", strAni);
			}
		}
		// _bEndMove starts true and is cleared here, so only the first stop sends EndMove unless a
		// caller sets the flag again.
		if(_bEndMove) {
			GameObject.Find(SI_Mgr._Instance.SceneName).SendMessage("EndMove");
			_bEndMove = false;
		}
	}
}
