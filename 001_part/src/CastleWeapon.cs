/*
 * Sets up a castle weapon from string parameters, repeatedly buffs and nerfs nearby characters,
 * and toggles a range indicator. setparam reads name/value pairs, and buffStart then launches
 * buffEffect and nerfEffect. Each loop waits, gathers listed scripts in range whose tag matches
 * its target type, hands a new Buff to BuffManager, waits the buff's duration and restarts.
 * castleWeaponRangeView creates or toggles a red filled sprite sized by range and angle. offView
 * and OnDisable destroy that sprite.
 */
using UnityEngine;
using System.Collections;
using StateMachine;

public class CastleWeapon : MonoBehaviour {

	[SerializeField]
	private Transform rotTra;	
	private float rotAngle;
	
	private float range;
	
	private bool isViewOff;
	
	private GameObject rangeViewImgGO;
	
	private	Transform mTra;
	
	private int buffTargetType;
	
	private string buffindex;
	
	private int nerfTargetType;
	
	private string nerfindex;
	
	private bool isEnumy;
	
	private void setRot(){
		mTra = transform;
		// With a rotation transform the state machine gets it as "rotTra"; without one the state
		// machine is paused.
		if (rotTra != null) {			
			GetComponent<StateMachine.StateMachineBehaviour>().executingStateMachine.SetParameter("rotTra",rotTra.gameObject);			
		} else {
		    GetComponent<StateMachine.StateMachineBehaviour>().isPaused = true;
		}
	}
	
	public void buffStart(){
		// "-1" means no buff; the first application comes after 2 seconds.
		if(buffindex != "-1"){
			StartCoroutine ("buffEffect",2.0f);
		}
		if(nerfindex != "-1"){
			StartCoroutine ("nerfEffect", 2.0f);
		}
	}
		
	IEnumerator buffEffect(float f){
		yield return new WaitForSeconds (f);
		// While this object is "Untagged" no Buff is made, but the loop keeps waiting and
		// restarting.
		if(!tag.Equals("Untagged")){
		System.Collections.Generic.List<SevenBehaviourScript> sevenCharList = new System.Collections.Generic.List<SevenBehaviourScript> ();
		for (int i=0; i<SevenBehaviourScript.sevenScriptList.Count; i++) {
			if (SevenBehaviourScript.sevenScriptList [i].gameObject == this.gameObject) {
				continue;
			}
			
			// Other castle weapons are skipped by name, so weapons never affect each other.
			if (SevenBehaviourScript.sevenScriptList [i].name.Contains ("castleweapon")) {
				continue;
			}
			
			// Type 1 picks "Enumy"-tagged scripts and type 2 picks "My"-tagged ones; any other
			// type picks none, and an empty Buff is still added.
			if ((buffTargetType == 1 && SevenBehaviourScript.sevenScriptList [i].tag.Equals ("Enumy")) || (buffTargetType == 2 && SevenBehaviourScript.sevenScriptList [i].tag.Equals ("My"))) {
				// mTra is only assigned in setRot, so setRot must have run before this.
				if (Vector3.Distance (SevenBehaviourScript.sevenScriptList [i].transform.position, mTra.position) < range) {
					sevenCharList.Add (SevenBehaviourScript.sevenScriptList [i]);
				}
			}
		}
		BuffManager.My.newBuffAdd(new Buff(buffindex, sevenCharList));
		}
		// Waits the buff's itime seconds, then 0.4 more on restart, e.g. itime 5 yields a new Buff
		// about every 5.4 seconds.
		yield return new WaitForSeconds (float.Parse (AutoXmlParser.Instance.getAttributeFind ("buffextrardinary", "iindex", buffindex, "itime")));
		StartCoroutine ("buffEffect", 0.4f);
	}
	
	IEnumerator nerfEffect(float f){
		yield return new WaitForSeconds (f);
		if(!tag.Equals("Untagged")){
		System.Collections.Generic.List<SevenBehaviourScript> sevenCharList = new System.Collections.Generic.List<SevenBehaviourScript> ();
		for (int i=0; i<SevenBehaviourScript.sevenScriptList.Count; i++) {
			if (SevenBehaviourScript.sevenScriptList [i].gameObject == this.gameObject) {
				continue;
			}
			
			if (SevenBehaviourScript.sevenScriptList [i].name.Contains ("castleweapon")) {
				continue;
			}
			
			if ((nerfTargetType == 1 && SevenBehaviourScript.sevenScriptList [i].tag.Equals ("Enumy")) || (nerfTargetType == 2 && SevenBehaviourScript.sevenScriptList [i].tag.Equals ("My"))) {
				if (Vector3.Distance (SevenBehaviourScript.sevenScriptList [i].transform.position, mTra.position) < range) {
					sevenCharList.Add (SevenBehaviourScript.sevenScriptList [i]);
				}
			}
		}
		BuffManager.My.newBuffAdd(new Buff(nerfindex, sevenCharList));
		}
		yield return new WaitForSeconds (float.Parse (AutoXmlParser.Instance.getAttributeFind ("buffextrardinary", "iindex", nerfindex, "itime")));
		StartCoroutine ("nerfEffect", 0.4f);
	}

	private void setparam(string[] param)
	{
		// Even slots are names and the next slot is the value, e.g.
		// {"range","6","bufftarget","2"}. Unknown names are ignored, but a known name in the last
		// slot throws.
		for (int i=0; i<param.Length; i+=2) {
			switch (param [i]) {
				case "angle":
					rotAngle = float.Parse(param [i + 1]);
					break;
				case "range":
					range = float.Parse(param [i + 1]);
					break;
				case "buffindex":
					buffindex = param[i+1];
					break;
				case "bufftarget":
					buffTargetType = int.Parse(param[i+1]);
					break;
				case "nerfindex":
					nerfindex = param[i+1];
					break;
				case "nerftarget":
					nerfTargetType = int.Parse(param[i+1]);
					break;
				case "isenumy":
					// Only "1" marks the weapon as enemy.
					isEnumy = param[i+1] == "1";
					break;
			}
		}
	}
	
	private void setAngle(float angle) {
		rotAngle = angle;
	}

	private void setRange(float range) {
		this.range = range;
	}
	
	private void setBuffIndex(string index){
		buffindex = index;
	}
	
	private void setBuffTargetType(int target){
		buffTargetType = target;
	}
	
	private void setNerfIndex(string index){
		nerfindex = index;
	}
	
	private void setNerfTargetType(int target){
		nerfTargetType = target;
	}
	
	private void offView()
	{
		if (rangeViewImgGO != null) {
			rangeViewImgGO.SetActive(false);
			Destroy (rangeViewImgGO);
		}
		rotTra = null;
		rangeViewImgGO = null;
		isViewOff = true;
	}
	
	void castleWeaponRangeView() {
		if(BattleTutorialControll.isBattleTutorial){
			// In the tutorial only steps 12 and 14 let the indicator open, and both report the
			// touch to the tutorial.
			if(BattleTutorialControll.my.CurBattleTutorialStep != 12 && BattleTutorialControll.my.CurBattleTutorialStep != 14){
				return;
			}
			if(BattleTutorialControll.my.CurBattleTutorialStep == 12){
				BattleTutorialControll.my.touchTower();
			} else {
				BattleTutorialControll.my.touchTower();
			}
		}
		// After offView the indicator never shows again.
		if (isViewOff) return;
		if (rangeViewImgGO == null) {
			UISprite viewSprite = NGUITools.AddSprite(BattleStage.battleStage.TempUIParent.gameObject, UIAtlasManager.my.getAtlas("Battle"), "Tower_Range");
			viewSprite.type = UISprite.Type.Filled;
			viewSprite.fillDirection = UISprite.FillDirection.custom360;
			// A 90 degree angle gives a quarter circle.
			viewSprite.fillAmount = rotAngle/360;
			viewSprite.MakePixelPerfect();
			viewSprite.color = Color.red;
			viewSprite.alpha = 0.5f;
			rangeViewImgGO = viewSprite.gameObject;
			rangeViewImgGO.layer = LayerMask.NameToLayer("Default");
			// Scale grows with range, e.g. range 10 gives 4.
			rangeViewImgGO.transform.localScale = Vector3.one * 0.4f * range;
			// Rotates the sprite by 90 on X and -90 on Y.
			rangeViewImgGO.transform.localEulerAngles = new Vector3(1,-1,0) * 90;
			rangeViewImgGO.transform.position = transform.position;
		} else {
			rangeViewImgGO.SetActive (!rangeViewImgGO.activeSelf);
		}
		// In the tutorial the indicator stays until touched again; otherwise it hides itself after
		// 2.3 seconds.
		if(!BattleTutorialControll.isBattleTutorial)
		{
			if(rangeViewImgGO.activeSelf){
				StartCoroutine ("rangeViewOff");
			} else {
				StopCoroutine("rangeViewOff");
			}
		}
	}
	
	IEnumerator rangeViewOff(){
		yield return new WaitForSeconds (2.3f);
		if (rangeViewImgGO != null) {
			rangeViewImgGO.SetActive (false);
		}
	}					
	
	void OnDisable(){
		StopCoroutine ("buffEffect");
		StopCoroutine ("nerfEffect");
		Destroy (rangeViewImgGO);
		rotTra = null;
		rangeViewImgGO = null;
		mTra = null;
	}
}
