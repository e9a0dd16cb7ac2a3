using UnityEngine;
using System.Text;

/// <summary>
/// Plain holder for one ranking entry. Weapon and Armor start as empty strings rather than null.
/// </summary>
public class PlunderRankingInfo
{
	/// <summary> 인덱스 </summary>
	private int _nIdx;

	/// <summary> 무기</summary>
	private string _strWeapon = string.Empty;

	/// <summary> 방어구</summary>
	private string _strArmor = string.Empty;
	
	/// <summary> 인덱스 </summary>
	public int Idx 		{ set { _nIdx = value; } get { return _nIdx; } }
	public string Weapon{ set { this._strWeapon = value; } get { return this._strWeapon; } }
	public string Armor { set { this._strArmor = value; } get { return this._strArmor; } }
}

public class PlunderRanking : MonoBehaviour
{
	/// <summary> Plunder Grid Object </summary>
	private GameObject _objGrid;
	
	/// <summary> Plunder Rank Item Object </summary>
	private GameObject _objPlunderRankTapParts;

	/// <summary> Plunder Grid 리로딩 실행여부를 체크할 플래그 </summary>
	private bool _bLoad = false;
	
	#region method OnEnable() = 오브젝트 정보 할당, 유저 랭킹 정보 셋트
	/// <summary>
	/// 오브젝트 정보 할당, 유저 랭킹 정보 셋트
	/// </summary>
	private void OnEnable()
	{
		// 필요한 오브젝트 정보 할당
		this._objGrid					= transform.FindChild("Scroll View/Grid").gameObject;
		// Hidden template row, cloned once per ranking entry in SetPlunderRanking.
		this._objPlunderRankTapParts	= transform.FindChild("PlunderRankTap").gameObject;

		// 그리드 리로딩이 필요한 경우
		if(this._bLoad == false)
		{
			// 유저의 이름 셋팅
			transform.FindChild("UserTap/NickLabel").GetComponent<UILabel>().text = UserData.userInfo.player_name;
			
			// 랭킹표에 등록되어 있는 경우
			if(Leaderboard_Mgr._Instance._UserPlunderRanking.Rank > 0)
			{
				// A rank above zero means the user is listed, and the label is built the same way
				// as in the rows.
				StringBuilder strbRank = new StringBuilder();
				strbRank.Append(Leaderboard_Mgr._Instance._UserPlunderRanking.Rank.ToString());
				strbRank.Append(LanguageMgr._Instance.getInCodeLanguageString(" 위"));
				transform.FindChild("UserTap/RankLabel").GetComponent<UILabel>().text = strbRank.ToString();

				// 1 ~ 3위 트로피 추가
				if(Leaderboard_Mgr._Instance._UserPlunderRanking.Rank > 0 && Leaderboard_Mgr._Instance._UserPlunderRanking.Rank < 4)
				{
					strbRank = new StringBuilder();
					strbRank.Append("Mark_trophy");
					strbRank.Append(Leaderboard_Mgr._Instance._UserPlunderRanking.Rank.ToString());
					
					GameObject objTrophy = transform.FindChild("UserTap/Trophy").gameObject;
					objTrophy.GetComponent<UISprite>().spriteName = strbRank.ToString();
					objTrophy.SetActive(true);
				}
				else
				{
					transform.FindChild("UserTap/Trophy").gameObject.SetActive(false);
				}
			}
			// 랭킹에 등록되지 않은 경우
			else
			{
				transform.FindChild("UserTap/RankLabel").GetComponent<UILabel>().text = LanguageMgr._Instance.getInCodeLanguageString("순위없음");
			}
				
			// 명예 스코어 셋트
			transform.FindChild("UserTap/HonorLabel").GetComponent<UILabel>().text = Leaderboard_Mgr._Instance._UserPlunderRanking.Score.ToString();
		}
	}
	#endregion method OnEnable() = 오브젝트 정보 할당, 유저 랭킹 정보 셋트

	#region method SetPlunderRanking() = 랭킹 목록 정보 셋트
	/// <summary>
	/// _bLoad is set only here and never cleared in this class. After the first call, both this
	/// method and the user-row update in OnEnable do nothing.
	/// </summary>
	public void SetPlunderRanking()
	{
		// 그리드 리로딩이 필요한 경우
		if(this._bLoad == false)
		{
			// 랭킹표 Count 확인
			int nCount = Leaderboard_Mgr._Instance._lstPlunderRanking.Count;

			// 랭킹표에 목록이 하나라도 있다면 해당 목록 만큼 그리드 생성 및 셋트
			if(nCount > 0)
			{
				// Each entry becomes one row in list order. An empty list adds no rows, but the
				// load flag is still set.
				for (int i = 0; i < nCount; i++) 
				{
					// 목록 생성
					Transform objPlunderRankParts = ((GameObject)Instantiate(this._objPlunderRankTapParts)).transform;
					
					// Activate before sending data, so the clone's OnEnable caches its labels
					// before SetPlunderRankingPartsInfo uses them.
					objPlunderRankParts.gameObject.SetActive(true);
					
					// 해당 랭킹 정보를 랭킹파츠에게 전송
					objPlunderRankParts.SendMessage("SetPlunderRankingPartsInfo", Leaderboard_Mgr._Instance._lstPlunderRanking[i]);
					
					// 해당 목록 위치 및 크기 셋트
					objPlunderRankParts.parent				= this._objGrid.transform;
					// Assigning a parent keeps the world pose, so position, rotation and scale are
					// reset locally under the grid.
					objPlunderRankParts.localPosition		= Vector3.zero;
					objPlunderRankParts.localEulerAngles	= Vector3.zero;
					objPlunderRankParts.localScale			= Vector3.one;
					// Strip "(Clone)" so every row carries the template's name.
					objPlunderRankParts.gameObject.name		= objPlunderRankParts.gameObject.name.Replace("(Clone)", string.Empty);
				}
				
				// 그리드 정렬 시작
				this._objGrid.GetComponent<UIGrid>().Reposition();
				
				// 그리드가 UIPanel을 이용하므로 해당 패널에 정리된 그리드 갱신 정보 전송
				this._objGrid.transform.parent.gameObject.GetComponent<UIPanel>().Refresh();
				
				// 그리드 활성화
				this._objGrid.SetActive(true);
				
				// 스크롤 가능상태 체크
				this._objGrid.transform.parent.GetComponent<UIScrollView>().enabled = nCount > 3 ? true : false;
			}

			// 리로딩 플래그 셋트
			this._bLoad = true;
		}
	}
	#endregion method SetPlunderRanking() = 랭킹 목록 정보 셋트
}
