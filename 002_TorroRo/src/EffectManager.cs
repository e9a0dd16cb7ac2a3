/*
 * Makes the inspector-listed objects reachable by name through the static my and effectDic, built
 * once in Awake. Null slots are skipped and the array is cleared.
 */
using UnityEngine;
using System.Collections.Generic;
namespace TorroRo{
[AddComponentMenu("category_LW/SpermWars3/EffectManager")]
public class EffectManager : MonoBehaviour {
	[System.NonSerialized]
	public static EffectManager my;
	public GameObject[] effectManager;
	public Dictionary<string,GameObject> effectDic;
	public void Awake(){
		my = this;
		effectDic = new Dictionary<string, GameObject>();
		for(int i=0; i < effectManager.Length; i++){
			// A repeated object name throws here.
			if(effectManager[i] != null)effectDic.Add(effectManager[i].name,effectManager[i]);
		}
		effectManager = null;
	}
}//class
}
