/*
 * Builds a name-to-GameObject table from the inspector array in Awake and exposes it through the
 * static my. Empty slots are ignored and the array is cleared once copied.
 */
using UnityEngine;
using System.Collections.Generic;
namespace TorroRo{
[AddComponentMenu("category_LW/SpermWars3/CharGOManager")]
public class CharGOManager : MonoBehaviour {
	[System.NonSerialized]
	public static CharGOManager my;
	public GameObject[] charManager;
	public Dictionary<string,GameObject> charDic;
	public void Awake(){
		my = this;
		charDic = new Dictionary<string, GameObject>();
		
		for(int i=0; i < charManager.Length; i++){
			// Keys are GameObject names, so the names must be unique or Add throws.
			if(charManager[i] != null)charDic.Add(charManager[i].name,charManager[i]);
		}
		charManager = null;
	}
}//class
}//dllend
