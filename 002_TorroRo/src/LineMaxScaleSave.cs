/*
 * Stores the transform's authored localScale as maxScale in Start, then shrinks the object to unit
 * scale. reSet and maxSet switch between the two, and both need Start to have run first so mTra is
 * set.
 */
using UnityEngine;

namespace TorroRo{
[AddComponentMenu("category_LW/SpermWars3/LineMaxScaleSave")]
public class LineMaxScaleSave : MonoBehaviour {
	[HideInInspector]
	public Vector3 maxScale;
	
	Transform mTra;
	void OnDestroy(){
		mTra = null;
	}
	
	void Start () {
		mTra = transform;
		
		maxScale = mTra.localScale;
		reSet();
	}
	
	public void reSet(){
		mTra.localScale = Vector3.one;
	}
	
	public void maxSet(){
		mTra.localScale = maxScale;
	}
}
}
