/*
 * Carries a damage amount, a target GameObject and an event name that defaults to "getDamage", all
 * read-only after construction.
 */
using UnityEngine;

public class RangeAttackObject {
	string attEventName;
	int damage;
	GameObject targetObject;

	public RangeAttackObject(int damage, GameObject targetObject, string eventName = "getDamage") {
		this.attEventName = eventName;
		this.damage = damage;
		this.targetObject = targetObject;
	}

	// damage
	public int Damage {
		get { return damage; }
	}
	// attName
	public string AttEventName {
		get { return attEventName; }
	}
	// targetobject 
	public GameObject TargetObject {
		get { return targetObject; }
	}
}
