/*
 * Pools inactive GameObject instances by name under parentObject, so that units are reused rather
 * than created on each request. Spawn creates the first instance for a new name and activates an
 * inactive one. When every instance is active, it instantiates one more. Despawn reparents and
 * deactivates an instance and can drop it from the pool. Start must run first, because it sets my,
 * the dictionary and parentObject.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using TorroRo;


public class TerritoryPoolManager : MonoBehaviour {

	public Transform parentObject;

	public static TerritoryPoolManager my;

	private Dictionary<string,List<GameObject>> unitDic;

	// Use this for initialization
	void Start () {
		my = GameObject.Find("GameScene").transform.FindChild("SingletonObject/TerritoryUnitPoolManager").GetComponent<TerritoryPoolManager>();
		unitDic = new Dictionary<string,List<GameObject>>();
		parentObject = transform.FindChild("parentObject");
	}

	private bool Add(string unitName)
	{
		if (YMManager.my.prefabDic[unitName] == null)
			return false;
		
		Add(YMManager.my.prefabDic[unitName]);

		return true;
	}



	/// <summary>
	/// Creates one inactive instance under parentObject with a reset transform and appends it to
	/// the list for the prefab's name.
	/// </summary>
	private bool Add(GameObject prefab)
	{
		if (prefab == null)
			return false;

		if (unitDic.ContainsKey(prefab.name) == false)
			unitDic.Add(prefab.name,new List<GameObject>());

		GameObject unit = (GameObject)TerritoryPoolManager.Instantiate(prefab);
		unit.transform.parent = parentObject;
		unit.transform.localPosition = Vector3.zero;
		unit.transform.localEulerAngles = Vector3.zero;
		unit.transform.localScale = Vector3.one;
		// Strips "(Clone)" so the instance name equals the dictionary key; Despawn and
		// Spawn(GameObject) look instances up by that name.
		unit.name = unit.name.Replace("(Clone)",string.Empty);
		unit.SetActive(false);
		
		unitDic[unit.name].Add(unit);
		return true;
	}
	
	public GameObject Spawn(GameObject go)
	{
		if(unitDic.ContainsKey(go.name) == false)
		{
			if(Add (go) == false)
			{
				SI_Mgr.SystemLog("TerritoryPoolManager Add " + go.name + " Failed!");
				return null;
			}
		}

		
		// Takes the first inactive instance; when all are active, the pool grows by exactly one.
		GameObject unit = unitDic[go.name].Find((x)=>{return (x.activeSelf == false);});
		
		if(unit == null)
		{
			Add(go);
			unit = unitDic[go.name].Find((x)=>{return (x.activeSelf == false);});
		}
		
		unit.SetActive(true);
		return unit;
	}
	
	public GameObject Spawn(string unitName)
	{
		if(unitDic.ContainsKey(unitName) == false)
		{
			if(Add (unitName) == false)
			{
				SI_Mgr.SystemLog("TerritoryPoolManager Add " + unitName + " Failed!");
				return null;
			}
		}

		
		GameObject unit = unitDic[unitName].Find((x)=>{return (x.activeSelf == false);});
		
		if(unit == null)
		{
			Add(unitName);
			unit = unitDic[unitName].Find((x)=>{return (x.activeSelf == false);});
		}
		
		unit.SetActive(true);
		return unit;
	}

	/// <summary>
	/// True only when the name is pooled and at least one of its instances is inactive and ready
	/// for Spawn.
	/// </summary>
	public bool isInUnit(string unitName)
	{
		if (unitDic.ContainsKey(unitName) == false) return false;

		if (unitDic[unitName] == null) return false;

		Debug.Log (unitName);
		
		if(unitDic[unitName].Find((x)=>{return (x.activeSelf == false);}) == null)
		{
			return false;
		}
				
		return true;
	}
	
	
	public bool Despawn(GameObject unit, bool isDicRemove = false)
	{
		if(unit == null) return false;
		if(unitDic.ContainsKey(unit.name) == false) return false;
		// Rejects null objects and objects not in their name's list, so only pooled instances are
		// deactivated.
		if(unitDic[unit.name].Contains(unit) == false) return false;
		
		unit.transform.parent = parentObject;
		unit.SetActive(false);

		// With isDicRemove, the instance leaves the pool but is only deactivated, not destroyed. A
		// name whose list becomes empty is removed as a key.
		if(isDicRemove == true)
		{
			unitDic[unit.name].Remove(unit);
			
			if(unitDic[unit.name].Count == 0 )
			{
				unitDic.Remove(unit.name);
			}
		}
		
		return true;
	}


	public List<string> getKeyList()
	{
		// Returns a new list, so changing it does not alter the pool's keys.
		List<string> unitNameList = new List<string>();
		Dictionary<string,List<GameObject>>.KeyCollection keys = unitDic.Keys;
		foreach (string key in keys)
		{
			unitNameList.Add(key);
		}

		return unitNameList;
	}

	public int getDicCount()
	{
		return unitDic.Count;
	}
}
