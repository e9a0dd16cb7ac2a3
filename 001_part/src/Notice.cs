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
	}


}
