/*
 * Lets a boss be hit through this object. While enabled it is tagged "Enumy" and kept in the
 * shared script list. Each getDamage message it receives goes on to the "BossChar" object found at
 * Start, but only while that object is active.
 */
using UnityEngine;

public class BossDamageField : SevenBehaviourScript {

	private GameObject bossGO;

	public override void buffEffectUpdate(BuffEffect buffeffect = null){}
	
	public override float getRes () {return 0;}
	
	override public void setClassName() { className = "BossDamageField"; }
	
	void Start() {
		setClassName();
		bossGO = SevenBehaviourScript.sevenScriptList.Find( x => x.getClassName() == "BossChar" ).gameObject;
    }
	
	void OnEnable()
	{	
		tag = "Enumy";
		scriptListAdd();
	}

	void OnDisable()
	{
		tag = "Untagged";
		scriptListRemove();
	}
	
	private void getDamage(int f)
	{
		if (bossGO != null && bossGO.activeSelf) {
			bossGO.SendMessage("getDamage", f);
		}
	}
	
	private void setBattleStartParameter() {}
	private void endDestoryEnumy() {}
}
