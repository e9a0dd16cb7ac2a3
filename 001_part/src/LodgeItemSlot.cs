/*
 * Lets a non-clone slot whose StarBox is active be dragged only after a 0.6 second press;
 * releasing cancels the wait and disables the drag component again.
 */
using UnityEngine;
using System.Collections;

public class LodgeItemSlot : MonoBehaviour {

	void Start () {
		if(name.Contains("(Clone)")){}
	}

	void OnPress(bool isPress){
		if(name.Contains("(Clone)")){return;}
		if(!transform.FindChild("StarBox").gameObject.activeSelf){return;}
		if(isPress){
			StartCoroutine("pressEvent");
		}else{
			StopCoroutine("pressEvent");
			GetComponent<SevenCharRoomDragDropItem>().enabled = false;
		}
	}

	IEnumerator pressEvent(){
		yield return new WaitForSeconds(0.6f);
		GetComponent<SevenCharRoomDragDropItem>().enabled = true;
	}
}
