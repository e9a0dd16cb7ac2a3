/*
 * Serializable inspector containers: named groups of materials, item objects or animation names,
 * plus the name/animation-name pairs read by AnimationNameManager.
 */
using UnityEngine;
using System;

namespace TorroRo{
[Serializable]
public class Materials{
	public string materialsName;
	public Material[] material;
	/// <summary>
	/// Clears the name and nulls every slot but keeps the array length; the array itself must be
	/// non-null.
	/// </summary>
	public void value_Null(){
		materialsName = null;
		for(int i = 0;i < material.Length;i++) material[i] = null;
	}
}
[Serializable]
public class ItemManager{
	public string categoryName;
	public GameObject[] itemGo;
	public void value_Null(){
		categoryName = null;
		for(int i = 0;i < itemGo.Length;i++) itemGo[i] = null;
	}
}
[Serializable]
public class AnimationManager{
	public string categoryName;
	public string[] aniName;
	public void value_Null(){
		categoryName = null;
		for(int i = 0;i < aniName.Length;i++) aniName[i] = null;
	}
}
[Serializable]
public class AnimationName{
	public string name;
	public string aniname;
}
}
