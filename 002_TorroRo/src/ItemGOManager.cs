/*
 * Builds the name-keyed item prefab table in Awake and exposes it through the static my;
 * LW_itemSetUp instantiates from it. Null slots are skipped and names must be unique.
 */
using UnityEngine;
using System.Collections.Generic;
namespace TorroRo{
[AddComponentMenu("category_LW/SpermWars3/ItemGOManager")]
public class ItemGOManager : MonoBehaviour {
	[System.NonSerialized]
	public static ItemGOManager my;
	public GameObject[] itemManager;
	public Dictionary<string,GameObject> itemDic;
	public void Awake(){
		my = this;
		itemDic = new Dictionary<string, GameObject>();
		
		for(int i=0; i < itemManager.Length; i++){
			if(itemManager[i] != null)itemDic.Add(itemManager[i].name,itemManager[i]);
		}
		itemManager = null;
	}
}
}
