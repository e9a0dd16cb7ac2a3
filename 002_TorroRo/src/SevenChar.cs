using UnityEngine;

namespace TorroRo
{
	[AddComponentMenu("category_LW/SevenKingdom/SevenChar")]
	public class SevenChar : MonoBehaviour
	{
		#region enum
		/// <summary>
		/// Type.
		/// </summary>
		public enum Type
		{
			/// <summary>
			/// The character.
			/// </summary>
			Character,
			/// <summary>
			/// The monster.
			/// </summary>
			Monster,
			/// <summary>
			/// The boss.
			/// </summary>
			Boss,
			/// <summary>
			/// NormalMob and BossMob are aliases with the same values as Monster (1) and Boss (2),
			/// so they cannot be separate switch cases. weapon follows BossMob and takes 3.
			/// </summary>
			NormalMob = Monster, BossMob = Boss, weapon
		}

		/// <summary>
		/// Element.
		/// </summary>
		public enum Element
		{
			/// <summary>
			/// The fire.
			/// </summary>
			Fire,
			/// <summary>
			/// The water.
			/// </summary>
			Water,
			/// <summary>
			/// The wind.
			/// </summary>
			Wind,
			/// <summary>
			/// The earth.
			/// </summary>
			Eath,
		}
		#endregion

		#region inspector 연결 변수

		/// <summary>
		/// 무조건 인스펙터로 되야하는 값들
		/// </summary>

		/// <summary>
		/// The character type.
		/// </summary>
		public Type charType;

		/// <summary>
		/// The weapon parent.
		/// </summary>
		public Transform[] weaponParent = new Transform[1];

		/// <summary>
		/// Shadow.
		/// </summary>
		public GameObject shadow;
				
		/// <summary>
		/// Bar.
		/// </summary>
		public Transform barGageTra;

		/// <summary>
		/// Damages the font.
		/// </summary>
		public Transform damageFontPos;

		/// <summary>
		/// Mannual transform
		/// </summary>
		private Transform mTra;
				
		/// <summary>
		/// 어쨌든 사용되 는 값들
		/// </summary>

		/// <summary>
		/// The element.
		/// </summary>
		[System.NonSerialized]
		public Element element;

		/// <summary>
		/// Is Enumy.
		/// </summary>
		[System.NonSerialized]
		public bool isEnumy;

		/// <summary>
		/// Is Battle Character.
		/// </summary>
		[System.NonSerialized]
		public bool isBattleChar = false;

		/// <summary>
		/// The get popup monster scale.
		/// </summary>
		[SerializeField]
		private float popupMonsterScale = 1f;
		public float PopupMonsterScale
		{
			get
			{
				return popupMonsterScale;
			}
		}

		/// <summary>
		/// The popup monster rotY.
		/// </summary>
		/// 
		[SerializeField]
		private float popupMonsterRotY = 0f;
		public float PopupMonsterRotY
		{
			get
			{
				return popupMonsterRotY;
			}
		}

		/// <summary>
		/// The popup local position
		/// </summary>
		/// 
		[SerializeField]
		private Vector3 popupLocalPos = Vector3.zero;
		public Vector3 PopupLocalPos
		{
			get
			{
				return popupLocalPos;
			}
		}

		public Transform rangeObjectStartTra;

		/// <summary>
		/// 대상 카메라 이동 trasnform
		/// </summary>
		public Transform MTransform
		{
			get
			{
				if (mTra == null)
				{
					mTra = transform;
				}
				return mTra;
			}
		}

		/// <summary>
		/// This is shared by every SevenChar. Only the object stored here may move the camera or
		/// change game speed, until it calls cameraReset or is disabled.
		/// </summary>
		public static GameObject curTweenObject;

		string aniName;

		[SerializeField]
		Vector3 moveTargetLocalPos;

		[SerializeField]
		private float moveTime;
		
		[SerializeField]
		private float shakeValue;
				
		[SerializeField]
		private float shakeTime;

		#endregion

		/// <summary>
		/// animation 이 실행된다
		/// 
		/// 역할
		/// </summary>
		/// <param name='animationName'>
		/// Animation name.
		/// </param>
		public void animationPlay(string animationName)
		{
			try
			{
				// aniDic maps requested names to clip names. A missing key is logged and ignored;
				// other exceptions still propagate.
				animation.Play(YMManager.my.aniDic[animationName]);
			}
			catch (System.Collections.Generic.KeyNotFoundException ex)
			{
				Debug.LogError(name+"  / " +animationName+"    "+ ex);
			}
		}

		/// <summary>
		/// 변수들 초기화
		/// </summary>
		private void init()
		{
		}

		/// <summary>
		/// 씨븐킹덤 이팩트 이벤트
		/// </summary>
		/// <param name='EventName'>
		/// Event name.
		/// </param>
		public void sevenCharEvent(string EventName)
        {
            // Nothing goes wrong if no component handles the event.
            gameObject.SendMessage(EventName, SendMessageOptions.DontRequireReceiver);
        }

		/// <summary>
		/// 코딩으로 직접 넣는 애니메이션
		/// </summary>
		/// <param name='weaponType'>
		/// Weapon type.
		/// </param>
		/// <param name='aniNum'>
		/// Ani number.
		/// </param>
		private void charAniSet(int weaponType, int aniNum)
		{
			if (charType == Type.Character)
			{
				// Clips are copied only once. If an Animation component already exists, a later
				// weapon's clips are not added.
				if (gameObject.GetComponent<Animation>() != null) return;
				
				Animation newAni = gameObject.AddComponent<Animation>();
				// The source prefab is the object name plus the two-digit weapon type, e.g. "abc"
				// with 3 gives "abc03". Clips "01" up to aniNum (as "40") are copied, and absent
				// ones are skipped.
				Animation ani = YMManager.my.prefabDic[name + weaponType.ToString("00")].animation;
				
				for (int i = 0; i < aniNum; i++)
				{
					string aniClipName = (i + 1).ToString("00");
					if (ani.GetClip(aniClipName) == null)
					{
						continue;
					}
					newAni.AddClip(ani.GetClip(aniClipName), aniClipName);
				}
			}
		}

		public void weaponSet(string weaponName)
		{
			weaponSet(weaponName, 40);
		}

		/// <summary>
		/// 무기 착용
		/// </summary>
		/// <param name='weaponName'>
		/// Weapon name.
		/// </param>
		public void weaponSet(string weaponName, int aniNum)
		{
			// Replaces the character at index 5 with '1', e.g. "abcde0f" becomes "abcde1f". Names
			// shorter than six characters throw here, before the try.
			string subWeaponName = weaponName.Remove(5, 1).Insert(5, "1");

			// The fourth character must be a digit, or int.Parse throws FormatException.
			charAniSet(int.Parse(weaponName[3]+""), aniNum);

			
			
			// A second weapon is attached only when its prefab exists and the main weapon is
			// TwoDagger_5 or TwoSword_4. It goes under weaponParent[1].
			if (!YMManager.my.prefabDic.ContainsKey(subWeaponName))
				subWeaponName = "";
			else if (YMManager.my.prefabDic[weaponName].GetComponent<WeaponSupport>().Type != WeaponType.TwoDagger_5 && YMManager.my.prefabDic[weaponName].GetComponent<WeaponSupport>().Type != WeaponType.TwoSword_4)
				subWeaponName = "";
			


			Transform tra;
			Transform subTra;

			// Every exception is swallowed. A missing prefab or a one-slot weaponParent can leave
			// the character with only the main weapon, or with none.
			try
			{
				tra = ((GameObject)Instantiate(YMManager.my.prefabDic[weaponName])).transform;
				tra.parent = weaponParent[0];
				tra.localPosition = Vector3.zero;
				tra.localEulerAngles = Vector3.zero;
				tra.localScale = Vector3.one;

				if (subWeaponName != "")
				{
					subTra = ((GameObject)Instantiate(YMManager.my.prefabDic[subWeaponName])).transform;
					subTra.parent = weaponParent[1];
					subTra.localPosition = Vector3.zero;
					subTra.localEulerAngles = Vector3.zero;
					subTra.localScale = Vector3.one;
				}
			}
			catch (System.Exception)
			{

			}
		}

		/// <summary>
		/// 변형 초기화
		/// </summary>
		private void transformReset()
		{
			MTransform.localPosition = Vector3.zero;
			MTransform.localEulerAngles = Vector3.zero;
			MTransform.localScale = Vector3.one;
		}
		
		/// <summary>
		/// Weapons the remove.
		/// </summary>
		public void weaponRemove()
		{
			for (int i = 0; i < weaponParent.Length; i++)
			{
				if (weaponParent[i] == null)
				{
					continue;
				}

				if (weaponParent[i].childCount > 0)
				{
					// Only the first child of each parent is checked, and it is destroyed only if
					// its name contains "Clone". Instantiate gives copies that suffix, so children
					// placed in the editor stay.
					Transform targetTra = weaponParent[i].GetChild(0);

					if (targetTra.name.Contains("Clone"))
					{
						DestroyObject(targetTra.gameObject);
					}
				}
			}
		}

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		private void OnDestroy()
		{
			weaponParent = null;
			shadow = null;
			mTra = null;
			barGageTra = null;
			damageFontPos = null;
		}

		/// <summary>
		/// Raises the disable event.
		/// </summary>
		private void OnDisable()
		{
			// Releases camera ownership so another character can take it.
			if (curTweenObject == gameObject)
			{
				curTweenObject = null;
			}
		}

		/// <summary>
		/// 카메라 셰이 크
		/// </summary>
		public void cameraShake()
		{
			gameObject.SendMessage("messageCameraShake", new ShakeLevel(shakeValue, shakeTime), SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// 카메라 이동
		/// </summary>
		public void cameraMove()
		{
			// Another character already owns the camera, so this request is dropped.
			if (curTweenObject != null && curTweenObject != gameObject) return;

			curTweenObject = gameObject;

			gameObject.SendMessage("messageCameraMove", new cameraMoveInfo(moveTime, moveTargetLocalPos), SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// 범위 스킬 오브젝트
		/// </summary>
		public void rangeSkillObjectFireTarget()
		{
			// There is no DontRequireReceiver here, so Unity reports an error if nothing handles
			// the message.
			gameObject.SendMessage("rangeSkillObjectFire_Target");
		}

		public void rangeSkillObjectMove()
		{
			gameObject.SendMessage("rangeSkillObjectMoveEvent", new cameraMoveInfo(moveTime, moveTargetLocalPos), SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// 적 배열
		/// </summary>
		public void rangeSkillObjectFireAdd()
		{
			gameObject.SendMessage("rangeSkillObjectFire_Add");
		}

		public void gameSpeedControl(float speed)
		{
			if (curTweenObject != null && curTweenObject != gameObject) return;

			// A speed of 1 does not claim ownership, and any other speed does. Calling with 1 does
			// not release it either; only cameraReset or disabling does.
			if (speed != 1)
				curTweenObject = gameObject;

			gameObject.SendMessage("messageSpeedControl", speed, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// 카메라 위치로 돌아가기
		/// </summary>
		public void cameraReset()
		{
			// Only the owner can reset, and the reset message is sent only then.
			if (curTweenObject == gameObject)
			{
				curTweenObject = null;
				gameObject.SendMessage("messageCameraReset", SendMessageOptions.DontRequireReceiver);
			}
		}

		public void aniNameBind(string aniName)
		{
			this.aniName = aniName;
		}

		/// <summary>
		/// ani's speed control
		/// </summary>
		/// <param name="aniSpeed"></param>
		public void aniSpeedControl(float aniSpeed)
		{
			// aniName must have been set by aniNameBind first, or the lookup fails.
			animation[aniName].speed = aniSpeed;
		}
	}
}
