/*
 * Turns every hit kind (normal, critical, magic, magic critical) into a plain getDamage message on
 * the transform two levels up, so it cannot tell them apart.
 */
using UnityEngine;

public class BossDamagePoint : MonoBehaviour {
	
	private void getDamage(int nDamage) {
		transform.parent.parent.SendMessage("getDamage", nDamage);
	}

	private void getMagicAttDamage(int nDamage) {
		transform.parent.parent.SendMessage("getDamage", nDamage);
	}

	private void getMagicAttDamageCri(int nDamage) {
		transform.parent.parent.SendMessage("getDamage", nDamage);
	}

	private void getDamageCri(int nDamage) {
		transform.parent.parent.SendMessage("getDamage", nDamage);
	}
}
