/*
 * Turns the inspector list of name/animation-name pairs into a lookup table once in Awake and
 * publishes it through the static my, so other code reads aniDic instead of scanning the array.
 * The source array is then dropped.
 */
using UnityEngine;
using System.Collections.Generic;
namespace TorroRo{
[AddComponentMenu("category_LW/SpermWars3/AnimationNameManager")]
public class AnimationNameManager : MonoBehaviour {
	[System.NonSerialized]
	public static AnimationNameManager my;
	public AnimationName[] animationName;
	public Dictionary<string,string> aniDic;
	public void Awake(){
		my = this;
		aniDic = new Dictionary<string, string>();
		
		for(int i=0; i < animationName.Length; i++){
			// Dictionary.Add throws if two entries share a name, which stops the rest of Awake.
			aniDic.Add(animationName[i].name,animationName[i].aniname);
		}
		animationName = null;
	}
}//class
}//dllend
