/*
 * Fills one leaderboard row. OnEnable caches the trophy object and three labels, and OnDisable
 * drops them, so SetRankingPartsInfo needs the row to be active. Ranks 1 to 3 get a trophy sprite
 * and a label gradient; rank, user id and score are written for every rank.
 */
using UnityEngine;

public class RankingParts : MonoBehaviour {

	GameObject _objTrophy;
	UILabel _lbRankLabel;
	UILabel _lbNickLabel;
	UILabel _lbHonorLabel;

	// Use this for initialization
	void OnEnable ()
	{
		_objTrophy = transform.FindChild ("Trophy").gameObject;
		_lbRankLabel = transform.FindChild ("RankLabel").GetComponent<UILabel> ();
		_lbNickLabel = transform.FindChild ("NickLabel").GetComponent<UILabel> ();
		_lbHonorLabel = transform.FindChild ("HonorLabel").GetComponent<UILabel> ();
	}
	
	void OnDisable ()
	{
		_objTrophy = null;
		_lbRankLabel = null;
		_lbNickLabel = null;
		_lbHonorLabel = null;
	}
	
	/// <summary>
	/// Tapping a row only opens a localized notice popup.
	/// </summary>
	public void OnTouch ()
	{
		PublicPopup.okPopupOpen (LanguageMgr._Instance.getInCodeLanguageString("준비중입니다."));
	}
	
	public void SetRankingPartsInfo (LeaderboardInfo Info)
	{		
		// Ranks 1 to 3 use "Mark_trophy" + rank, for example "Mark_trophy2". Zero, negative ranks
		// and ranks of 4 or more hide the trophy.
		if (0 < Info.Rank && Info.Rank < 4)	// 일등~삼등
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append("Mark_trophy");
			sb.Append(Info.Rank.ToString());
			UISprite sprite = _objTrophy.transform.GetComponent<UISprite>();
			sprite.spriteName = sb.ToString();
			_objTrophy.SetActive(true);
			
			// Only the bottom gradient colour of the rank and nick labels changes. The honor label
			// keeps its own colour, and ranks of 4 or more keep the prefab's gradient.
			switch (Info.Rank) {
			case 1:
				_lbRankLabel.gradientBottom = new Color32(243, 226, 87, 255);
				_lbNickLabel.gradientBottom = new Color32(243, 226, 87, 255);
				break;
			case 2:
				_lbRankLabel.gradientBottom = new Color32(88, 88, 88, 255);
				_lbNickLabel.gradientBottom = new Color32(88, 88, 88, 255);
				break;
			case 3:
				_lbRankLabel.gradientBottom = new Color32(64, 42, 21, 255);
				_lbNickLabel.gradientBottom = new Color32(64, 42, 21, 255);
				break;
			}
		}
		else
		{
			_objTrophy.SetActive(false);
		}
		
		System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
		strBuilder.Append(Info.Rank.ToString());
		// The rank number is followed by a localized suffix from LanguageMgr.
		strBuilder.Append(LanguageMgr._Instance.getInCodeLanguageString(" 위"));
		_lbRankLabel.text = strBuilder.ToString();
		_lbNickLabel.text = Info.UserId;
		_lbHonorLabel.text = Info.Score.ToString();
	}
}
