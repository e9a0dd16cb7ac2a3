/*
 * Holds the Monster shown in one popup slot, or null when empty.
 */
using UnityEngine;

public class GoldMinePopupItemSlot : MonoBehaviour {
	Monster monsterInfo;

	public Monster MonsterInfo {
		get { return monsterInfo; }
		set { this.monsterInfo = value; }
	}
}
