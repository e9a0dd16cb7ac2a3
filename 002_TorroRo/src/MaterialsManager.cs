/*
 * Indexes Materials groups by materialsName in Awake and exposes them through the static my.
 */
using UnityEngine;
using System.Collections.Generic;
namespace TorroRo{
[AddComponentMenu("category_LW/SpermWars3/MaterialManager")]
public class MaterialsManager : MonoBehaviour {
	[System.NonSerialized]
	public static MaterialsManager my;
	public Dictionary<string,Materials> matDic;
	public Materials[] materialManager;
	public void Awake(){
		my = this;
		matDic = new Dictionary<string, Materials>();
		
		// An empty array returns early, leaving matDic empty and the array in place.
		if(materialManager.Length == 0)return;
		for(int i=0; i < materialManager.Length; i++){
			// A null or repeated materialsName makes Add throw.
			matDic.Add(materialManager[i].materialsName,materialManager[i]);
		}
		materialManager = null;
	}
}
}
