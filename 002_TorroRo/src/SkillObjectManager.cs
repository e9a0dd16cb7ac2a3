/*
 * Builds the skill object table by GameObject name once in Awake and publishes it through the
 * static my. Null slots are skipped, a repeated name throws, and the array is cleared afterwards.
 */
using UnityEngine;
using System.Collections.Generic;
namespace TorroRo{
[AddComponentMenu("category_LW/SpermWars3/SkillObjectManager")]
public class SkillObjectManager : MonoBehaviour {
	[System.NonSerialized]
	public static SkillObjectManager my;
	public GameObject[] skillObjectManager;
	public Dictionary<string,GameObject> skillObjectDic;
	public void Awake(){
		my = this;
		skillObjectDic = new Dictionary<string, GameObject>();
		for(int i=0; i < skillObjectManager.Length; i++){
			if(skillObjectManager[i] != null)skillObjectDic.Add(skillObjectManager[i].name,skillObjectManager[i]);
		}
		skillObjectManager = null;
	}
}//class
}//dllend
