/*
 * Holds the Monster shown by a result entry, exposed through MonInfo.
 */
using UnityEngine;

public class MonResult : MonoBehaviour {
	
	private Monster monInfo;
	
	public Monster MonInfo{
		get {return monInfo;}
		set {monInfo = value;}
	}
	



}
