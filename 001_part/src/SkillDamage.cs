/*
 * Holds two mutable integer damage values; the parameterless constructor leaves both at zero.
 */
using UnityEngine;

public class SkillDamage {
	int abDamage;
	int damage;

	public SkillDamage() {}

	public SkillDamage(int abDamage, int damage) {
		this.abDamage = abDamage;
		this.damage = damage;
	}

	public int AbDamage {
		get { return abDamage; }
		set { abDamage = value; }
	}

	public int Damage {
		get { return damage; }
		set { damage = value; }
	}
}
