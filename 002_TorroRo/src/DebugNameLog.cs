/*
 * Logs the owning GameObject's name followed by a label, printing "null" when the label is empty.
 */
using UnityEngine;

namespace TorroRo{
public class DebugNameLog : MonoBehaviour {

	public void log(string name){
		if(name == string.Empty)name = "null";
		Debug.Log(gameObject.name + " : " + name);
	}
}
}
