/*
 * Runs the character on the object just above its graphics: its animations, the weapon models it
 * holds, a per-character copy of the effect objects, and its death and respawn state. The first
 * Start builds one static, hidden effect template, and each Start, including that first one,
 * clones the template under its own character. Start hides the mesh and item holders for 0.1
 * seconds, then shows them and may loop Idle01. OnEnable picks item keys from the digits of the
 * GameObject name and passes them to itemSet. Every named animation request goes through
 * animation_Play, which maps a category to a clip through AnimationNameManager.aniDic and repeats
 * the clip on uiobject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorroRo;

namespace TorroRo
{
	///캐릭터 애니메이션 관리 스크립트
	///그래픽 오브젝트의 상위오브젝트에 위치해야한다
	
	[AddComponentMenu("category_LW/SpermWars3/UnitAniManage")]
	public class LWBattle_charManager : MonoBehaviour {
		
		/// <summary>
		/// Holds the last clip name given to Play: a mapped clip name from animation_Play, or the
		/// number string from the int overload of aniamtion_p.
		/// </summary>
		[System.NonSerialized]
		public	string playAniName;
		/// <summary>
		/// Static, so every character shares one template; only the first Start builds it, and
		/// later Starts only clone it.
		/// </summary>
		[HideInInspector]
		public	static GameObject		effectSet;
		private GameObject				uiobject;
				
		public	SkinnedMeshRenderer smr;
		public	GameObject 			shadow;
		
		/// <summary>
		/// Cached in Start; animation_Play also fetches myAnimation itself if it is called before
		/// Start has run.
		/// </summary>
		[HideInInspector]
		public	Transform 		myTansform;
		[HideInInspector]
		public	Animation		myAnimation;
		
		public	Transform		item1_parent;//invi
		public	Transform		item2_parent;//swin
		
		public	Transform		skill1;
		public	Transform		skill2;
		public	Transform		skill3;
		
		public	Transform		fireItemStartPosition;
		
		[HideInInspector]
		public	bool			isDie = false;
		
		[HideInInspector]
		public	Transform		effect;
		
		/// <summary>
		/// When this is not empty, OnEnable passes it straight to itemSet as the item key.
		/// </summary>
		public	string          weaponName = "";
		
					
		/// <summary>
		/// Decides whether Start ends by looping Idle01.
		/// </summary>
		public bool isIdle = true;
		
		/// <summary>
		/// When this is not empty, OnEnable skips all item setup.
		/// </summary>
		public string item = "";
		
		private void OnDestroy()
		{
			Destroy();
		}
		
		/// <summary>
		/// This takes no argument, so the one-argument Destroy calls in itemSet still go to the
		/// engine's object Destroy.
		/// </summary>
		public void Destroy()
		{
			uiobject = null;
			smr		= null;
			shadow		= null;
			myTansform	= null;
			myAnimation	= null;
			item1_parent= null;
			item2_parent= null;
			skill1		= null;
			skill2		= null;
			skill3		= null;
			fireItemStartPosition =  null;
			effect		= null;
			
			StopAllCoroutines();
		}
				
		
		public void uiObjectSet( GameObject go )
		{
			uiobject = go;
		}
		
		/// <summary>
		/// Each key is looked up in EffectManager.my.effectDic and cloned under an object named
		/// Effect, which is parented to the scene object named Root. The clones are renamed without
		/// "(Clone)" and deactivated, so the template shows nothing until something turns a child
		/// on.
		/// </summary>
		private void effectSetting( string[] s )
		{
			if( effectSet != null ) return;
			
			effectSet = new GameObject( "Effect" );
			Transform effectSet_transform = effectSet.transform;
			effectSet_transform.parent = GameObject.Find("Root").transform;
			for(int i = 0 ; i < s.Length ; i++ )
			{
				Transform t = ((GameObject)GameObject.Instantiate( 
					EffectManager.my.effectDic[ s[i] ] )).transform;
				t.parent = effectSet.transform;
				t.localEulerAngles = Vector3.zero;
				t.localScale		= Vector3.one;
				t.localPosition		= Vector3.zero;
				t.gameObject.name	= t.gameObject.name.Replace("(Clone)","");
				t.gameObject.SetActive( false );
			}
		}
		
		/// <summary>
		/// item2_parent is only hidden and shown when item1_parent exists, because the check for it
		/// is nested inside.
		/// </summary>
		private IEnumerator Start()
		{
			smr.enabled = false;
			if( item1_parent != null ){
				item1_parent.gameObject.SetActive( false );
				if( item2_parent != null		)
					item2_parent.gameObject.SetActive( false );
			}
			
			if( effectSet == null )
			{
				string[] s = {
					"023007","023010",
					"023001","023004",
					"023048","023050"
				};
				effectSetting( s );	
			}
			
			// Each character gets its own copy of the template, put at zero local offset, rotation
			// and unit scale, so the effects follow the character.
			effect = ((GameObject)GameObject.Instantiate(effectSet)).transform;
			effect.parent	= this.transform;
			effect.localPosition = Vector3.zero;		
			effect.localEulerAngles = Vector3.zero;
			effect.localScale	 = Vector3.one;
			myTansform = this.transform;
			myAnimation = this.gameObject.animation;
			
			yield return new WaitForSeconds( 0.1f );
			
			smr.enabled = true;
			if( item1_parent != null ){
				item1_parent.gameObject.SetActive( true );
				if( item2_parent != null		)
					item2_parent.gameObject.SetActive( true );
			}
			
			if( isIdle )
				animation_Play("Idle01",0,WrapMode.Loop);
			
		}
		
		/// <summary>
		/// Unity calls OnEnable before Start, so itemSet can run before myTansform and myAnimation
		/// are cached.
		/// </summary>
		private void OnEnable()
		{
			if( item != "" )
				return;
			
			if( weaponName != "" )
			{
				itemSet( weaponName );
			}
			else
			{
				// The third character of the name must be a digit, or int.Parse throws; a digit
				// above 5 means no items.
				if( int.Parse( gameObject.name[2].ToString() ) > 5 ){
					return ;
				}
				
				// Example: the name "033001" is six characters long and its digit is 3, so the key
				// is 40000+3000+1 = 43001, written as "043001". A digit of 5 becomes 7, giving
				// "047001".
				if( base.name.Replace("(Clone)","").Replace("_","").Length == 6 &&
					LW_itemSelectData.my != null &&
					base.name[2] != '0' )
				{
					int t = int.Parse(base.name[2].ToString()); 
					if( t == 5 ) t = 7;
					
					itemSet(( 40000 + t*1000 + 1 ).ToString("000000") );
				}
				else
					itemSet("");
			}
		}
			
		/// <summary>
		/// Swaps the first child of each holder for a new model from ItemGOManager.my.itemDic. With
		/// an empty key, the name "021003" gives 21003+10000, so "031003". The second holder is
		/// only used when the name's third character is '1' or '5'. Its key is "0" plus the name
		/// number plus 14000, so "011002" gives "025002"; a given key adds 4000, so "041001" gives
		/// "045001". The second model's scale of -1 mirrors it.
		/// </summary>
		public void itemSet( string itemName )
		{
			char index = gameObject.name[2];
			
			if( item1_parent != null )
			{
				// The engine's Destroy waits until the end of the frame, so the old child is still
				// there while the new one is being added.
				if( item1_parent.childCount > 0 )
					Destroy( item1_parent.GetChild(0).gameObject );
				
				Transform t = ((GameObject)GameObject.Instantiate( 
					ItemGOManager.my.itemDic[ 
						( itemName == "" ) ?(( int.Parse(gameObject.name.Replace("(Clone)","")) ) + 10000).ToString("000000") : itemName
							] 
					)).transform;
				t.parent = item1_parent;
				t.localPosition = Vector3.zero;
				t.localEulerAngles = Vector3.zero;
				t.localScale = Vector3.one;
			}
			
			if( ( index == '1' || index == '5') && item2_parent != null)
			{
				if( item2_parent.childCount > 0 ){
					Destroy( item2_parent.GetChild(0).gameObject );
				}
				
				Transform t = ((GameObject)GameObject.Instantiate( 
					ItemGOManager.my.itemDic[ 
						( itemName == "" ) ? "0"+( int.Parse(gameObject.name.Replace("(Clone)","")) + 14000).ToString() :
											 ( int.Parse( itemName ) + 4000 ).ToString("000000")
					 ] )).transform;
				t.parent = item2_parent;
				t.localPosition = Vector3.zero;
				t.localEulerAngles = Vector3.zero;
				t.localScale = Vector3.one * -1f;
			}
		}
		
		/// <summary>
		/// Works like itemSet, but also sets mat on the first child renderer of each new model;
		/// each model must have at least one child.
		/// </summary>
		public void itemSet( string itemName , Material mat )
		{
			char index = gameObject.name[2];
			
			if( item1_parent != null )
			{
				if( item1_parent.childCount > 0 )
					Destroy( item1_parent.GetChild(0).gameObject );
				
				Transform t = ((GameObject)GameObject.Instantiate( 
					ItemGOManager.my.itemDic[ 
						( itemName == "" ) ?(( int.Parse(gameObject.name.Replace("(Clone)","")) ) + 10000).ToString("000000") : itemName
							] 
					)).transform;
				t.parent = item1_parent;
				t.localPosition = Vector3.zero;
				t.localEulerAngles = Vector3.zero;
				t.localScale = Vector3.one;
				t.GetChild(0).gameObject.renderer.sharedMaterial = mat;
			}
			
			if( ( index == '1' || index == '5') && item2_parent != null)
			{
				if( item2_parent.childCount > 0 ){
					Destroy( item2_parent.GetChild(0).gameObject );
				}
				
				Transform t = ((GameObject)GameObject.Instantiate( 
					ItemGOManager.my.itemDic[ 
						( itemName == "" ) ? "0"+( int.Parse(gameObject.name.Replace("(Clone)","")) + 14000).ToString() :
											 ( int.Parse( itemName ) + 4000 ).ToString("000000")
					 ] )).transform;
				t.parent = item2_parent;
				t.localPosition = Vector3.zero;
				t.localEulerAngles = Vector3.zero;
				t.localScale = Vector3.one * -1f;
				t.GetChild(0).gameObject.renderer.sharedMaterial = mat;
			}
		}
		
		
		
		
		
		
		
		
		/// <summary>
		/// Needs models already attached by itemSet. The second holder is only changed when the
		/// name's third character is '1'.
		/// </summary>
		public void itemMaterialSet(Material mat)
		{
			GameObject go = item1_parent.GetChild(0).GetChild(0).gameObject;
			if( go != null ){
				go.renderer.sharedMaterial = mat;
			}
			
			char index = gameObject.name[2];
			if( index == '1'){
				GameObject go2 = item2_parent.GetChild(0).GetChild(0).gameObject;
				if( go2 != null ){
					go2.renderer.sharedMaterial = mat;
				}
			}
		}
		
		
		
		
		
		
		
		
		
		private void die()
		{
			StartCoroutine("dieCoroutine");
		}
		
		/// <summary>
		/// Static, so the deaths of all characters take turns through indexes 0, 1 and 2.
		/// </summary>
		static int deadIndex = 0;
		private string[] deadString = { "Dead01" , "Dead03" , "Dead04" };
		/// <summary>
		/// isDie is set before the clip plays, which is allowed because death clips pass
		/// animation_Play's guard. Calling this again while dead does nothing. The shadow is hidden
		/// after 2 seconds.
		/// </summary>
		private IEnumerator dieCoroutine()
		{
			if( isDie == false )
			{
				isDie = true;

				animation_Play( deadString[ deadIndex ] , 0 , WrapMode.Default );
				deadIndex++;
				if( deadIndex > 2 )
					deadIndex = 0;
				yield return new WaitForSeconds(2.0f);
				shadow.SetActive( false );
			}
		}
		
		/// <summary>
		/// Only clears the death state and shows the shadow again; it starts no animation.
		/// </summary>
		public void re_gen( )
		{ 
			if( isDie != true ) return;
			
			isDie = false;
			shadow.SetActive( true );
		}
		
		private void animation_ModeSet_Loop( string categoryName )
		{
			animation_ModeSet( categoryName , WrapMode.Loop );	
		}
		
		private void animation_ModeSet_Default( string categoryName )
		{
			animation_ModeSet( categoryName , WrapMode.Default );	
		}
		
		private void animation_ModeSet_Once( string categoryName )
		{
			animation_ModeSet( categoryName , WrapMode.Once );	
		}
		
		private void animation_ModeSet_PingPong( string categoryName )
		{
			animation_ModeSet( categoryName , WrapMode.PingPong );	
		}
		
		private void smr_MaterialSet(Material mat)
		{
			smr.sharedMaterial = mat;
		}
		
		/// <summary>
		/// Maps the category to its clip name through aniDic and sets that clip's wrap mode.
		/// </summary>
		private void animation_ModeSet( string categoryName , WrapMode mode )
		{
			myAnimation.GetClip( AnimationNameManager.my.aniDic[categoryName] ).wrapMode = mode;
		}	
		
		/// <summary>
		/// While dead, only Dead01, Dead03 and Dead04 pass. The wrap mode passed on depends on the
		/// category: Default for death and skill clips, Once for Ambrush01, and Loop for all other
		/// categories.
		/// </summary>
		public void aniamtion_p(string categoryName)
		{
			if( isDie == true && (categoryName != "Dead01" && categoryName != "Dead03" && categoryName != "Dead04" ))
				return;
			
			if( categoryName == "Dead01" || categoryName == "Dead03" || categoryName == "Dead04" )
			{
				animation_Play(categoryName,0,WrapMode.Default);
			}
			else if( categoryName == "Ambrush01" )
				animation_Play(categoryName,0,WrapMode.Once);
			else if( categoryName == "Skill01" || categoryName == "Skill02" )
			{
				animation_Play(categoryName,0,WrapMode.Default); 
			}
			else animation_Play(categoryName,0,WrapMode.Loop); 
				
		}
		
		/// <summary>
		/// Plays a clip named by the number string without going through aniDic; while dead, only 4
		/// is accepted.
		/// </summary>
		public void aniamtion_p(int aniName)
		{
			if( isDie == true && aniName != 4)
				return;
			
			myAnimation.Play(aniName.ToString());
			playAniName = aniName.ToString();
			if(uiobject != null)
			{
				uiobject.animation.Play(playAniName);
			}
		}
		
		/// <summary>
		/// If the mapped clip is already playing, this returns, so calling it again does not
		/// restart the clip. For Skill01 and Skill02, the clip length is sent as skillTimeSet to
		/// the components on this GameObject. uiobject, when set, plays the same clip name on its
		/// own Animation.
		/// </summary>
		public void animation_Play(string categoryName, int index = 0 , WrapMode mode = WrapMode.Default)
		{
			if( isDie == true && (categoryName != "Dead01" && categoryName != "Dead03" && categoryName != "Dead04" ))
				return;
			
			if( myAnimation == null )
				myAnimation = GetComponent<Animation>();
			
			string s = AnimationNameManager.my.aniDic[categoryName];
			if( s == null )
			{
				return;
			}
			
			if( myAnimation.IsPlaying( s ) )
				return;
			
			if( s != null )
			{
				if( categoryName == "Skill01" || categoryName == "Skill02" )
					SendMessage("skillTimeSet", myAnimation[s].length );
				
				myAnimation.Play(s);
				playAniName = s;
				if(uiobject != null)
				{
					uiobject.animation.Play(s);
				}
			}
		}
		
		private string aniCategoryGet( string categoryName )
		{
			string s;
			
			s = AnimationNameManager.my.aniDic[categoryName];
			return s;
		}
	}
}
