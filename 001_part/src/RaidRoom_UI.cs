/*
 * Updates the raid room's display for each slot. setIcon shows the character icon, two skill icons
 * and the nickname for a slot. unsetIcon restores the placeholder label and the default skill
 * icons, and hides the nickname. setIcon reads the character through RaidRoomScene.my.CharIdx, so
 * appearchar stores the index before calling it.
 */
using UnityEngine;

public class RaidRoom_UI : MonoBehaviour
{
	
	public void setIcon(int nPosIdx, string strNickName)
	{
		// The slot must already hold a charList index, not -1.
		int nCharIdx = UserData.userInfo.charList[RaidRoomScene.my.CharIdx[nPosIdx]].CharIndex;
		
		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
		
		strBuilder.Append ("CharInfoIcon1100/CharIcon");
		strBuilder.Append ((nPosIdx+1).ToString());
		strBuilder.Append ("/Icon");
		
		// Raid_Label01 is the empty-slot label; it is hidden while a character is shown.
		transform.FindChild (strBuilder.ToString() + "/Raid_Label01").gameObject.SetActive (false);
		
		Transform traIcon = transform.FindChild (strBuilder.ToString() + "/Char");
		traIcon.gameObject.SetActive (true);
		UISprite spCharIcon = traIcon.GetComponent<UISprite>();
		strBuilder = new System.Text.StringBuilder();
		strBuilder.Append ("17090");
		strBuilder.Append (nCharIdx.ToString());
		strBuilder.Append ("01");
		// The CharIcon atlas is assigned before the sprite name.
		spCharIcon.atlas = UIAtlasManager.my.getAtlas("CharIcon");
		spCharIcon.spriteName = strBuilder.ToString ();
		
		for (int i = 0 ; i < 2 ; i++)
		{
			// Each character has two skill entries, shown on icons nPosIdx*2+1 and nPosIdx*2+2, so
			// slot 2 uses SkillIcon5 and SkillIcon6. An entry of -1 shows SkillIcon_Default; any
			// other entry shows the icon index from its activeskill XML row.
			int nSkilldataindex = UserData.userInfo.charList[RaidRoomScene.my.CharIdx[nPosIdx]].SkillSet[i];
			
			strBuilder = new System.Text.StringBuilder();
			strBuilder.Append ("SkillInfoIcon1300/SkillIcon");
			strBuilder.Append ((nPosIdx*2+i+1).ToString());
			strBuilder.Append ("/Skill");
			UISprite spSkillIcon = transform.FindChild (strBuilder.ToString()).GetComponent<UISprite>();
			if (nSkilldataindex != -1)
			{
				spSkillIcon.spriteName = AutoXmlParser.Instance.getAttributeFind("activeskill","idataindex",nSkilldataindex.ToString(),"iiconindex");
			}
			else
			{
				spSkillIcon.spriteName = "SkillIcon_Default";
			}
		}
		
		
		strBuilder = new System.Text.StringBuilder();
		
		strBuilder.Append ("CharInfoIcon1100/CharIcon");
		strBuilder.Append ((nPosIdx+1).ToString());
		strBuilder.Append ("/ID_Label");
		Transform traID = transform.FindChild (strBuilder.ToString());
		traID.gameObject.SetActive (true);
		// The nickname comes from the caller, not from charList.
		traID.GetComponent<UILabel>().text = strNickName;
	}
	
	public void unsetIcon(int nPosIdx)
	{		
		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
		
		strBuilder.Append ("CharInfoIcon1100/CharIcon");
		strBuilder.Append ((nPosIdx+1).ToString());
		strBuilder.Append ("/Icon");
		
		// Undoes setIcon: the label comes back, the icon is hidden, both skill icons go to the
		// default, and the nickname is hidden while its text is kept.
		transform.FindChild (strBuilder.ToString() + "/Raid_Label01").gameObject.SetActive (true);
		
		transform.FindChild (strBuilder.ToString() + "/Char").gameObject.SetActive (false);
		
		for (int i = 0 ; i < 2 ; i++)
		{			
			strBuilder = new System.Text.StringBuilder();
			strBuilder.Append ("SkillInfoIcon1300/SkillIcon");
			strBuilder.Append ((nPosIdx*2+i+1).ToString());
			strBuilder.Append ("/Skill");
			UISprite spSkillIcon = transform.FindChild (strBuilder.ToString()).GetComponent<UISprite>();
			spSkillIcon.spriteName = "SkillIcon_Default";
		}
		
		
		strBuilder = new System.Text.StringBuilder();
		
		strBuilder.Append ("CharInfoIcon1100/CharIcon");
		strBuilder.Append ((nPosIdx+1).ToString());
		strBuilder.Append ("/ID_Label");
		transform.FindChild (strBuilder.ToString()).gameObject.SetActive (false);
	}	
}
