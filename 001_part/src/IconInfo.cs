/*
 * Holds the Item an icon shows, through a plain get/set property.
 */
using UnityEngine;

public class IconInfo : MonoBehaviour {
	
	private Item _targetItem;
	
	public Item TargetItem {
		get {
			return this._targetItem;
		}
		set {
			_targetItem = value;
		}
	}
}
