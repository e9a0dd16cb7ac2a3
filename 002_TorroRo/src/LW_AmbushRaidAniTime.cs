/*
 * Pairs a unit index with a millisecond value, kept as an inspector array on a component whose
 * view method only logs.
 */
using System;
using UnityEngine;
namespace TorroRo{
[Serializable]
public class AmbushRaidAniTime{
	public int unitIndex;
	public int millisecond;
}
[AddComponentMenu("category_LW/SpermWars3/AmbushRaidAniTime")]
public class LW_AmbushRaidAniTime : MonoBehaviour {
	
	public static LW_AmbushRaidAniTime my;
	
	public AmbushRaidAniTime[] item;

	public void view(){
		Debug.Log("view");
	}
}
}
