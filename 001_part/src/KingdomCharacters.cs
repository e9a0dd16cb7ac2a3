/*
 * Plays animations on a character model, attaches weapon prefabs to it and forwards animation
 * events to other components on the same object through SendMessage. weaponSet derives a possible
 * second weapon key, calls charAniSet to give each child of animationgroup its own Animation with
 * numbered clips copied from a prefab, then instantiates the weapons under weaponParent. Camera
 * moves and game-speed changes share the static curTweenObject, so only one object at a time
 * controls them; cameraReset and OnDisable release that claim.
 */
using UnityEngine;
using TorroRo;
using System;
using System.Collections.Generic;

public class KingdomCharacters : MonoBehaviour {
	public enum Element { Fire, Water, Wind, Eath }
	public enum Type {Character, Monster, Boss, Nomal = Character }

	public Type charType;
	[NonSerialized]
	public bool isEnumy;
	[NonSerialized]
	public Element element;
	public Transform animationgroup;
	public Transform[] weaponParent = new Transform[1];
	public GameObject shadow;
	public Transform barGageTra;
	public Transform damageFontPos;
	Transform mTra;
	[SerializeField]
	private float popupMonsterScale = 1f;
	public float PopupMonsterScale { get { return popupMonsterScale; } }
	[SerializeField]
	private float popupMonsterRotY;
	public float PopupMonsterRotY { get { return popupMonsterRotY; } }
	[SerializeField]
	private Vector3 popupLocalPos = Vector3.zero;
	public Vector3  PopupLocalPos { get { return popupLocalPos; } }

	/// <summary>
	/// The transform is looked up once and then served from mTra.
	/// </summary>
	public Transform MTransform {
		get {
			if( mTra == null ) { mTra = transform; }
			return mTra;
		}
	}

	public Transform rangeObjectStartTra;
	/**
	 * 이벤트에 따라서 캐릭터 애니메이션을 플레이 해줍니다.
	 * @param animationName
	 */
	public void animationPlay(string animationName) {
		try
		{
			// Each child of animationgroup has its own Animation, so each one plays the clip that
			// aniDic maps the event name to. Only a missing key is caught, and it is logged with
			// the object name.
			for (int i = 0; i < animationgroup.childCount; i++) {
				animationgroup.GetChild(i).animation.Play(YMManager.my.aniDic[animationName]);
			}          
		}
		catch( System.Collections.Generic.KeyNotFoundException error )
		{
			Debug.LogError( name + "  / " + animationName + "    " + error );
		}
	}

	void init() {
	}

	
	

	[System.NonSerialized]
	public bool isBattleChar;
	/// <summary>
	/// "sendDamage" calls CharBattle directly. The event is then still sent to every component on
	/// this object, and DontRequireReceiver keeps an unhandled name from logging an error.
	/// </summary>
	public void sevenCharEvent(string EventName) {
		if( EventName.Equals( "sendDamage" ) ) {
			GetComponent<CharBattle>().sendDamage();
		}
		gameObject.SendMessage( EventName, SendMessageOptions.DontRequireReceiver );
	}

	/// <summary>
	/// Gives each child one Animation and registers clips "01" up to aniNum, taken from the prefab
	/// keyed by this object's name plus weaponType as two digits (weaponType 3 gives "03").
	/// </summary>
	public void charAniSet( int weaponType, int aniNum ) {
		Animation[] tewAni = new Animation[animationgroup.childCount];

		//애니메이션에 애니메이션 컴퍼넌트 붙임.
		for (int i = 0; i < animationgroup.childCount; i++) {

			// If any child already has an Animation, the method returns before any clip is
			// registered.
			if( animationgroup.GetChild( i ).GetComponent<Animation>() != null ) { return; }
			
			tewAni[i] = animationgroup.GetChild( i ).gameObject.AddComponent<Animation>();
		}

		// 프리팹에 애니메이션 클립을 가져옴.
		Animation tempClip = YMManager.my.prefabDic[name + weaponType.ToString( "00" )].animation;

		// 가져온 애니메이션 클립을 등록.
		for( int i = 0; i < aniNum; i++ ) {

			// Clip keys are 1-based and two digits, so aniNum 40 tries "01" through "40".
			string tempKey = ( i + 1 ).ToString( "00" );

			// Numbers the prefab does not define are skipped, so gaps in the sequence are allowed.
			if( tempClip.GetClip( tempKey ) == null ) { continue; }

			for( int j = 0; j < tewAni.Length; j++ ) {
				tewAni[j].AddClip( tempClip.GetClip( tempKey ), tempKey );
			}
		}
	}

	/// <summary>
	/// Defaults to 40 clip slots.
	/// </summary>
	public void weaponSet(string weaponName) {
		weaponSet(weaponName, 40);
	}
	/**
	 * 무기를 붙여줌.
	 * @param weaponName
	 */
	public void weaponSet( string weaponName, int aniNum  ) {
		// Replaces the character at index 5 with "1" to form the second-hand key. For example,
		// "00012000" becomes "00012100". The name must be at least six characters long.
		string weaponName1p = weaponName.Remove( 5, 1 ).Insert(5,"1");
		// The digit at index 3 is the weapon type used to pick the animation prefab, so "00012000"
		// gives 1.
		charAniSet( int.Parse( weaponName[3].ToString()), aniNum );
		// The second weapon is kept only if its prefab exists and the main weapon's WeaponSupport
		// type is Hand or None.
		if (!YMManager.my.prefabDic.ContainsKey(weaponName1p)) {
			weaponName1p = string.Empty;
		}
		else
		{
			WeaponType wpType = YMManager.my.prefabDic[weaponName].GetComponent<WeaponSupport>().Type;
			if (wpType != WeaponType.Hand && wpType != WeaponType.None) {
				weaponName1p = string.Empty;
			}
		}
		
		// Any exception during creation is caught and ignored, such as a missing prefab key or no
		// second entry in weaponParent. Anything created before the failure stays attached.
		try {
			Transform tempobj = ((GameObject)Instantiate( YMManager.my.prefabDic[weaponName] )).transform;
			tempobj.parent = weaponParent[0];
			tempobj.localPosition = Vector3.zero;
			tempobj.localEulerAngles = Vector3.zero;
			tempobj.localScale = Vector3.one;

			if (weaponName1p != string.Empty)
			{
				tempobj = ((GameObject)Instantiate(YMManager.my.prefabDic[weaponName1p])).transform;
				tempobj.parent = weaponParent[1];
				tempobj.localPosition = Vector3.zero;
				tempobj.localEulerAngles = Vector3.zero;
				tempobj.localScale = Vector3.one;
			}
		}
		catch( System.Exception ) { }



	}

	void transformReset() {
		MTransform.localPosition = Vector3.zero;
		MTransform.localEulerAngles = Vector3.zero;
		MTransform.localScale = Vector3.one;
	}
	/// <summary>
	/// Only the first child of each slot is checked. It is destroyed only if its name contains
	/// "Clone", so children that are part of the model itself stay.
	/// </summary>
	public void weaponRemove() {
		for (int i = 0; i < weaponParent.Length; i++)
		{
			if (weaponParent[i] == null) { continue; }

			if (weaponParent[i].childCount > 0)
			{
				Transform tewTra = weaponParent[i].GetChild(0);
				if (tewTra.name.Contains("Clone"))
				{
					Destroy(tewTra.gameObject);
				}
			}
		}
	}

	void OnDestroy() {
		weaponParent = null;
		shadow = null;
		mTra = null;
		barGageTra = null;
		damageFontPos = null;
	}

	void OnDisable() {
		// Releases the shared camera claim so other characters can take it.
		if( curTweenObject == gameObject ) { curTweenObject = null; }
	}
	




	private string aniName;

	/// <summary>
	/// Static and shared by all characters; it holds the object that last claimed camera movement
	/// or a speed change.
	/// </summary>
	public static GameObject curTweenObject;
	public void cameraShake(float shakeValue, float shakeTime) {

		gameObject.SendMessage( "messageCameraShake", new ShakeLevel( shakeValue, shakeTime ), SendMessageOptions.DontRequireReceiver );
	}
	public Vector3 moveTargetLocalPos;
	public float moveTime;
	public void cameraMove(float moveTime, Vector3 moveTargetLocalPos) {
		// Another object holds the claim, so this request is dropped.
		if( curTweenObject != null && curTweenObject != gameObject ) { return; }

		curTweenObject = gameObject;

		gameObject.SendMessage( "messageCameraMove", new cameraMoveInfo( moveTime, moveTargetLocalPos ), SendMessageOptions.DontRequireReceiver );
	}
	public float shakeValue;
	public float shakeTime;
	public void rangeSkillObjectFireTarget() {
		// No DontRequireReceiver option here, so Unity reports an error when nothing handles the
		// message.
		gameObject.SendMessage( "rangeSkillObjectFire_Target" );
	}

	public void rangeSkillObjectMove( float moveTime, Vector3 moveTargetLocalPos ) {
		gameObject.SendMessage( "rangeSkillObjectMoveEvent", new cameraMoveInfo( moveTime, moveTargetLocalPos ), SendMessageOptions.DontRequireReceiver );
	}

	public void rangeSkillObjectFireAdd() {
		gameObject.SendMessage( "rangeSkillObjectFire_Add" );
	}

	public void gameSpeedControl(float speed) {
		if( curTweenObject != null && curTweenObject != gameObject ) { return; }

		// Only a speed other than 1 claims control. For example, 0.5 claims it, and a later 1 from
		// the same owner keeps the claim until cameraReset.
		if( speed != 1f ) {
			curTweenObject = gameObject;
		}

		gameObject.SendMessage( "messageSpeedControl", speed, SendMessageOptions.DontRequireReceiver );
	}

	public void cameraReset() {
		// Only the current owner can reset. Doing so both clears the claim and sends
		// messageCameraReset.
		if( curTweenObject == gameObject ) {
			curTweenObject = null;
			gameObject.SendMessage( "messageCameraReset", SendMessageOptions.DontRequireReceiver );
		}
	}

	public void aniNameBind(string aniName) {
		this.aniName = aniName;
	}
	/// <summary>
	/// Uses the name stored by aniNameBind on this object's own Animation, not on the
	/// animationgroup children, so aniNameBind must be called first.
	/// </summary>
	public void aniSpeedControl(float aniSpeed) {
		animation[aniName].speed = aniSpeed;
	}
}
