/*
 * Shows the leaderboard. An enable fills the player's own row from Leaderboard_Mgr, and SetRanking
 * clones one RankTap row per entry of _lstRanking into the grid. After SetRanking sets _bLoad,
 * later enables only find the grid and template again, and later SetRanking calls do nothing.
 * SetRanking must run while the object is enabled, because OnDisable clears those references.
 */
using UnityEngine;
using System;

public class UserRanking : MonoBehaviour
{
	private GameObject _objGrid;
	private GameObject _objRankTapParts;
	private bool _bLoad = false;
	
	void OnEnable ()
	{
		_objGrid = transform.FindChild ("Scroll View/Grid").gameObject;
		
		_objRankTapParts = transform.FindChild ("RankTap").gameObject;
		
		if (!_bLoad)
		{
			transform.FindChild ("UserTap/NickLabel").GetComponent<UILabel> ().text = UserData.userInfo.player_name;
			// A rank of 0 or less shows a localized no-rank text, and the trophy keeps the state
			// it already had.
			if (0 < Leaderboard_Mgr._Instance._UserRanking.Rank)
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				sb.Append(Leaderboard_Mgr._Instance._UserRanking.Rank.ToString());
				sb.Append(LanguageMgr._Instance.getInCodeLanguageString(" 위"));
				transform.FindChild ("UserTap/RankLabel").GetComponent<UILabel> ().text = sb.ToString();
				// Ranks 1 to 3 show a "Mark_trophy" + rank sprite; higher ranks hide the trophy.
				if (0 < Leaderboard_Mgr._Instance._UserRanking.Rank && Leaderboard_Mgr._Instance._UserRanking.Rank < 4)
				{
					sb = new System.Text.StringBuilder();
					sb.Append("Mark_trophy");
					sb.Append(Leaderboard_Mgr._Instance._UserRanking.Rank.ToString());
					GameObject objTrophy = transform.FindChild ("UserTap/Trophy").gameObject;
					objTrophy.GetComponent<UISprite>().spriteName = sb.ToString();
					objTrophy.SetActive (true);
				}
				else
				{
					transform.FindChild ("UserTap/Trophy").gameObject.SetActive (false);
				}
			}
			else
			{
				transform.FindChild ("UserTap/RankLabel").GetComponent<UILabel> ().text = LanguageMgr._Instance.getInCodeLanguageString("순위없음");
			}
			
			transform.FindChild ("UserTap/HonorLabel").GetComponent<UILabel> ().text = Leaderboard_Mgr._Instance._UserRanking.Score.ToString();
		}
	}
	
	void OnDisable ()
	{
		_objGrid = null;
		_objRankTapParts = null;
	}
	
	public void SetRanking ()
	{
		if (!_bLoad)
		{
			
			int nIdx = Leaderboard_Mgr._Instance._lstRanking.Count;
			if (0 < nIdx)
			{
				for (int i = 0 ; i < nIdx ; i++)
				{
					Transform traParts = ((GameObject)GameObject.Instantiate (_objRankTapParts)).transform;
					traParts.gameObject.SetActive (true);
					// SendMessage reaches RankingParts.SetRankingPartsInfo. The clone is activated
					// first because that method uses labels cached in OnEnable.
					traParts.SendMessage ("SetRankingPartsInfo", Leaderboard_Mgr._Instance._lstRanking[i]);
					traParts.parent = _objGrid.transform;
					traParts.localPosition = Vector3.zero;
					traParts.localEulerAngles = Vector3.zero;
					traParts.localScale = Vector3.one;
					traParts.gameObject.name = traParts.gameObject.name.Replace ("(Clone)", string.Empty);
				}
			
				_objGrid.GetComponent<UIGrid> ().Reposition ();
				_objGrid.transform.parent.gameObject.GetComponent<UIPanel> ().Refresh ();
				_objGrid.SetActive (true);
				
				// Scrolling is enabled only when there are more than three rows.
				_objGrid.transform.parent.GetComponent<UIScrollView> ().enabled = 3 < nIdx;
			}
			
			// Set even when the list is empty, so entries that arrive later are not added by
			// another call.
			_bLoad = true;
		}
	}
	
}
