/*
 * Drives one row of the raid invite list. setInfo stores a RaidInfo and sets the row's icon and
 * name. refreshInfo then shows either the Invite or the Cancel button, depending on whether
 * RaidRoomScene already has that character in a slot. Both buttons hide the popup and then either
 * place the character with appearchar or remove it with disappearCha.
 */
using UnityEngine;

public class RaidInviteParts : MonoBehaviour
{
	private RaidInfo _raidInfo;
	
	/// <summary>
	/// Re-checks the buttons each time the popup is reopened, because slots may have changed since.
	/// Before setInfo runs, _raidInfo is null, so the Invite button is shown.
	/// </summary>
	void OnEnable()
	{
		refreshInfo ();
	}
	
	void inviteBtn(GameObject ob)
	{
		// Three parents up from the row (Grid, then Scroll View, then the popup) is the popup
		// root.
		gameObject.transform.parent.parent.parent.gameObject.SetActive (false);
		// Fills whichever slot a RaidRoomScene touch handler last stored in _nSelectIdx.
		RaidRoomScene.my.appearchar (_raidInfo.CharListIdx, _raidInfo.Name);
	}
	
	void cancelBtn(GameObject ob)
	{
		gameObject.transform.parent.parent.parent.gameObject.SetActive (false);
		// Clears the first slot that holds this character; if no slot holds it, only the popup is
		// hidden.
		for (int i = 0 ; i < RaidRoomScene.my.CharIdx.Length ; i++)
		{
			if (RaidRoomScene.my.CharIdx[i] == _raidInfo.CharListIdx)
			{
				RaidRoomScene.my.disappearCha(i);
				return;
			}
		}
	}
	
	public void setInfo(RaidInfo raidInfo)
	{

		_raidInfo = raidInfo;
		
		Transform traIcon = transform.FindChild ("Frame/ChaIcon");
		traIcon.gameObject.SetActive (true);
		UISprite spCharIcon = traIcon.GetComponent<UISprite>();
		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
		strBuilder.Append ("17090");
		strBuilder.Append (UserData.userInfo.charList[raidInfo.CharListIdx].CharIndex.ToString());
		strBuilder.Append ("01");
		// The sprite name is "17090" + CharIndex + "01", the same pattern RaidRoom_UI.setIcon
		// uses.
		spCharIcon.spriteName = strBuilder.ToString ();
		
		transform.FindChild ("ID").GetComponent<UILabel>().text = _raidInfo.Name;
		refreshInfo ();
	}
	
	private void refreshInfo()
	{
		if (_raidInfo != null && RaidRoomScene.my.chkInvite (_raidInfo.CharListIdx))
		{
			transform.FindChild ("Button/CancelButton").gameObject.SetActive (true);
			transform.FindChild ("Button/InviteButton").gameObject.SetActive (false);
		}
		else
		{
			transform.FindChild ("Button/CancelButton").gameObject.SetActive (false);
			transform.FindChild ("Button/InviteButton").gameObject.SetActive (true);
		}
	}
}
