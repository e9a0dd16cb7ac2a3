/*
 * Builds the raid invite popup. On start it writes a party-count label, finds the scroll grid and
 * a row template, then clones one row for each entry of RaidRoomScene.my.RaidInfo and lays the
 * rows out. Each row gets its RaidInfo through RaidInviteParts.setInfo. This relies on
 * RaidRoomScene.my and its RaidInfo array being set before this Start runs, because it reads both
 * without checking for null.
 */
using UnityEngine;

public class PopupRaidInvite : MonoBehaviour
{
	private GameObject _objGrid;
	private GameObject _objRaidInviteParts;
	
	// Use this for initialization
	void Start () {
		
		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
		strBuilder.Append ("(");
		// Count minus one matches the size of the RaidInfo array that RaidRoomScene.raidList
		// builds, which leaves out the lead character; with 8 characters the label reads "(7/30)".
		strBuilder.Append ((UserData.userInfo.charList.Count-1).ToString());
		strBuilder.Append ("/30)");
		
		transform.FindChild ("Raid_Label03/Label").GetComponent<UILabel>().text = strBuilder.ToString ();
		

		_objGrid = transform.FindChild( "Scroll View/Grid").gameObject;
		_objRaidInviteParts = transform.FindChild ("Clan_Person").gameObject;

		setInviteList ();
	}
	
	/// <summary>
	/// Hides the popup object but keeps its rows in the grid. Start does not run again when the
	/// popup is reactivated, so the list is built only once.
	/// </summary>
	void closeBtn(GameObject obj)
	{
		gameObject.SetActive (false);
	}
	
	private void setInviteList()
	{		
		int nInfoLen = RaidRoomScene.my.RaidInfo.Length;
		if (0 < nInfoLen)
		{
			for (int i = 0 ; i < nInfoLen ; i++)
			{
				// The clone is activated explicitly, so the template's own active state does not
				// carry over. setInfo runs before the clone is reparented.
				Transform traParts = ((GameObject)GameObject.Instantiate (_objRaidInviteParts)).transform;
				traParts.gameObject.SetActive (true);
				traParts.GetComponent<RaidInviteParts>().setInfo(RaidRoomScene.my.RaidInfo[i]);
				traParts.parent = _objGrid.transform;
				traParts.localPosition = Vector3.zero;
				traParts.localEulerAngles = Vector3.zero;
				traParts.localScale = Vector3.one;
				// Replacing "(Clone)" with the loop index gives unique names, such as
				// "Clan_Person0" and "Clan_Person1".
				traParts.gameObject.name = traParts.gameObject.name.Replace ("(Clone)", i.ToString());
			}
			
			
			_objGrid.GetComponent<UIGrid> ().Reposition ();
			_objGrid.GetComponent<UIGrid>().repositionNow = true;
			_objGrid.transform.parent.GetComponent<UIScrollView>().ResetPosition();
			_objGrid.transform.parent.gameObject.GetComponent<UIPanel>().Refresh();
			// Dragging is enabled only when there are more than three rows.
			_objGrid.transform.parent.GetComponent<UIScrollView> ().enabled = 3 < nInfoLen;
		}
	}
}
