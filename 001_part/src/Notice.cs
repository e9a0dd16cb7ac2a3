/*
 * While enabled, sets a label every three seconds to the next entry of NoticeManager.listMqttMsg,
 * cycling with its own counter, and skips when the list is missing or empty.
 */
using UnityEngine;

public class Notice : MonoBehaviour {

	int nCountedIndex = 0;

	void Start () {
	}
	
	void OnEnable()
	{
		InvokeRepeating("InvokeTextRepeat",0f,3);
	}
	
	void OnDisable()
	{
		CancelInvoke("InvokeTextRepeat");
	}

	void InvokeTextRepeat()
	{
		Transform title = transform.FindChild("ChatA/Clipping/view/UserName"); 
		if (NoticeManager.listMqttMsg != null && NoticeManager.listMqttMsg.Count > 0)
			title.GetComponent<UILabel>().text = NoticeManager.listMqttMsg[nCountedIndex++ % NoticeManager.listMqttMsg.Count];
	}


}
