/*
 * Indexes the inspector-assigned GameObjects by their object name in Awake and exposes the table
 * through the static my. Null slots are skipped and the array is released afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
namespace TorroRo{
[AddComponentMenu("category_LW/SpermWars3/AppearManager")]
public class AppearManager : MonoBehaviour {
	[System.NonSerialized]
	public static AppearManager my;
	public GameObject[] appearManager;
	public Dictionary<string,GameObject> appearDic;
	public void Awake(){
		my = this;
		appearDic = new Dictionary<string, GameObject>();
		for(int i=0; i < appearManager.Length; i++){
			// Two objects with the same name make Add throw and leave the table partly filled.
			if(appearManager[i] != null)appearDic.Add(appearManager[i].name,appearManager[i]);
		}
		appearManager = null;
	}
}//class
}//dllend
