/*
 * Fills one leaderboard row from a LeaderboardInfo. OnEnable caches the trophy and three label
 * children, and SetPlunderRankingPartsInfo writes into those references. It therefore has to be
 * called after the object has been enabled; PlunderRanking activates each clone before its
 * SendMessage. OnTouch only opens a localized "not ready" popup.
 */
using UnityEngine;
using System.Text;

public class PlunderRankingParts : MonoBehaviour
{
	/// <summary> UI - Trophy_spr </summary>
	private GameObject _objTrophy;
	
	/// <summary> UI - RankLabel_lb </summary>
	private UILabel _lbRankLabel;
	
	/// <summary> UI - NickLabel_lb </summary>
	private UILabel _lbNickLabel;
	
	/// <summary> UI - HonorLabel_lb </summary>
	private UILabel _lbHonorLabel;

	#region method OnEnable() = 생성자, 각 오브젝트 정보 초기화
	/// <summary>
	/// 생성자, 각 오브젝트 정보 초기화
	/// </summary>
	private void OnEnable()
	{
		this._objTrophy		= transform.FindChild("Trophy").gameObject;
		this._lbRankLabel	= transform.FindChild("RankLabel").GetComponent<UILabel>();
		this._lbNickLabel	= transform.FindChild("NickLabel").GetComponent<UILabel>();
		this._lbHonorLabel	= transform.FindChild("HonorLabel").GetComponent<UILabel>();
	}
	#endregion method OnEnable() = 생성자, 각 오브젝트 정보 초기화

	public void OnTouch()
	{
		PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("준비중입니다."));
	}
	
	#region method SetPlunderRankingPartsInfo(LeaderboardInfo Info) = Plunder Rank 파츠 정보 셋트
	public void SetPlunderRankingPartsInfo(LeaderboardInfo Info)
	{
		// 트로피 스프라이트 변경
		if(Info.Rank > 0 && Info.Rank < 4)
		{
			StringBuilder strbRank = new StringBuilder();
			strbRank.Append("Mark_trophy");
			strbRank.Append(Info.Rank.ToString());
			this._objTrophy.GetComponent<UISprite>().spriteName = strbRank.ToString();
			this._objTrophy.SetActive(true);
			
			// 1 ~ 3위에 대한 순위 및 닉네임 외각 컬러 셋트
			switch (Info.Rank)
			{
			case 1:
				this._lbRankLabel.gradientBottom = new Color(243.0f / 255.0f, 226.0f / 255.0f, 87.0f / 255.0f);
				this._lbNickLabel.gradientBottom = new Color(243.0f / 255.0f, 226.0f / 255.0f, 87.0f / 255.0f);
				break;
			case 2:
				this._lbRankLabel.gradientBottom = new Color(88.0f / 255.0f, 88.0f / 255.0f, 88.0f / 255.0f);
				this._lbNickLabel.gradientBottom = new Color(88.0f / 255.0f, 88.0f / 255.0f, 88.0f / 255.0f);
				break;
			case 3:
				this._lbRankLabel.gradientBottom = new Color(64.0f / 255.0f, 42.0f / 255.0f, 21.0f / 255.0f);
				this._lbNickLabel.gradientBottom = new Color(64.0f / 255.0f, 42.0f / 255.0f, 21.0f / 255.0f);
				break;
			}
		}
		// 4위 부터 비활성화
		else
		{
			this._objTrophy.SetActive(false);
		}
		
		// 해당 순위 등록
		StringBuilder strbInfo = new StringBuilder();
		// For example, Rank 5 produces "5" followed by the localized " 위" suffix.
		strbInfo.Append(Info.Rank.ToString());
		strbInfo.Append(LanguageMgr._Instance.getInCodeLanguageString(" 위"));
		this._lbRankLabel.text = strbInfo.ToString();

		// 닉네임 등록
		this._lbNickLabel.text = Info.UserId;

		// 명예 스코어 등록
		this._lbHonorLabel.text = Info.Score.ToString();
	}
	#endregion method SetPlunderRankingPartsInfo(LeaderboardInfo Info) = Plunder Rank 파츠 정보 셋트
}
