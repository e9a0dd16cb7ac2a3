/*
 * Shows the current user's amount of one resource in the attached UILabel, with thousands
 * separators. Start adds labelSet to a static delegate and OnDestroy removes it, so labelsUpdate
 * refreshes every live label at once. OnEnable refreshes the label once Start has run.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class ResLabel : MonoBehaviour
{
	public static LabelUpdate labelUpdate;	
	public delegate void LabelUpdate();
	
    public ResourcesName type;
	
	UILabel mLabel;
	public UILabel Label
	{
		get
		{
			if(mLabel == null)
			{
				mLabel = gameObject.GetComponent<UILabel>();
			}
			return mLabel;
		}
	}
	
	public string LabelText 
	{
		set { Label.text = value; }
	}
    
	bool isInit;
	void Start()
	{
		labelUpdate += labelSet;
		labelUpdate();
		isInit = true;
	}
	
    void OnEnable()
	{
	    if(isInit) labelSet();
	}
	
	void OnDestroy()
	{
		labelUpdate -= labelSet;
	}
	
    void labelSet()
    {
		string result = UserData.userInfo.resourcesGet(type).ToString("#,###");
		
		// The format "#,###" turns zero into an empty string, so 0 shows as "0", while 1234567
		// shows as "1,234,567".
		if(result.Equals(string.Empty))
		{
			result = "0"; 
		}
		
		LabelText = result;
    }
	
	public static void labelsUpdate()
	{
		if(labelUpdate != null)
			labelUpdate();
	}
}
