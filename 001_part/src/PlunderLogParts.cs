/*
 * Shows one entry of a plunder defence log and lets the player claim the defence reward from it.
 * SetPlunderLogInfo copies a server dictionary into the fields and sets up the child objects
 * Character, Nickname, TimeLabel, Heros, Coin, Reward, Frame and Attack, found by name. onTouch
 * later sends a PUT request built from the stored index. Its success callback,
 * responseAPI_PlunderReward, hides Reward, shows the obtained gold on Coin and adds it to the
 * local gold total. SetPlunderLogInfo has to run before onTouch, because the request path uses the
 * index it stores.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public class PlunderLogParts : MonoBehaviour
{
	/// <summary> 약탈 방어 로그 인덱스 </summary>
	private int _nIdx;

	/// <summary> 약탈 방어 성공한 플레이어의 p_key </summary>
	private string _strP_Key;

	/// <summary> 약탈 방어 성공한 플레이어의 닉네임 </summary>
	private string _strNickname;

	/// <summary> 약탈해간 골드 </summary>
	private int _nGold;

	/// <summary> 약탈해간 예치금 </summary>
	private int _nDeposit;

	/// <summary> 약탈해간 영웅 슬롯번호 (0 ~ 3) </summary>
	private int _nRepresentHero;

	/// <summary> 약탈해간 영웅들의 슬롯번호</summary>
	private int[] _narrPlunderheros;

	/// <summary> 소유중인 약탈 보상 갯수 </summary>
	private int _nReceiveReward;
	
	/// <summary> 약탈 성공 여부 </summary>
	private bool _bSuccess = false;

	/// <summary> 약탈 일시 </summary>
	private string _strRegDate;
		
	#region method responseAPI_PlunderReward(int code, string text) = 약탈 방어 보상 지급 API 통신 후 실행될 메서드
	/// <summary>
	/// Success callback of the PUT in onTouch; text is JSON whose obtainGold value must parse as an
	/// int. For example, obtainGold 16800 with 1000 gold in hand shows "+16800" on Coin and sets
	/// gold to 17800.
	/// </summary>
	private void responseAPI_PlunderReward(int code, string text)
	{
		Dictionary<string, object> dicData = JsonParser.jsonReader(text);

		SI_Mgr.SystemLog("PlunderReward : " + text);

		int nObtain = int.Parse(dicData["obtainGold"].ToString());

		StringBuilder strbInfo = new StringBuilder();
		strbInfo.Append(LanguageMgr._Instance.getInCodeLanguageString("방어 성공 보상이 지급되었습니다.\\n지급된 골드 : "));
		strbInfo.Append(nObtain.ToString());
		PublicPopup.okPopupOpen(strbInfo.ToString());
		
		// Swaps the claim button for the coin display, so the same row shows the claimed state
		// without the log being rebuilt.
		GameObject objReward = transform.FindChild("Reward").gameObject;
		objReward.SetActive(false);
		
		strbInfo = new StringBuilder();
		strbInfo.Append("+");
		strbInfo.Append(nObtain.ToString());
		GameObject objCoin = transform.FindChild("Coin").gameObject;
		objCoin.SetActive(true);
		UILabel lbCoinLabel = objCoin.transform.FindChild("Label").GetComponent<UILabel>();
		lbCoinLabel.text = strbInfo.ToString();

		// Changes only the client copy of gold; ResLabel.labelUpdate then refreshes the resource
		// labels.
		UserData.userInfo.resourcesSet(ResourcesName.gold, UserData.userInfo.resourcesGet(ResourcesName.gold) + nObtain);

		ResLabel.labelUpdate();
	}
	
	#endregion method responseAPI_PlunderReward(int code, string text) = 약탈 방어 보상 지급 API 통신 후 실행될 메서드
	
	#region method onTouch() = 해당 레이블 터치 체크, 약탈 방어 보상 지급 API 요청
	private void onTouch()
	{
		/// <summary>
		/// 약탈 방어 보상 지급 API
		/// 
		/// PATH : user/plunder/defence/reward/:log_key
		/// HTTP Request Method : PUT
		/// REQUEST :
		/// RESPONSE :
		/// - 공격이 성공한 보상이 있다면 골드로 보상이 주어지고 이에 대한 정보를 반환한다.
		/// -> {"result":"success","obtainGold":16800}
		/// </summary>
		SI_Mgr.SystemLog("=== Touch Btn ===");
		
		// The path ends with _nIdx, which stays 0 until SetPlunderLogInfo has run. The error
		// callback only logs, so a failed request leaves the row as it was.
		LWClientApi.api("user/plunder/defence/reward/" + this._nIdx,
		                REST.HTTPMethod.PUT, 
		                new Dictionary<string, string>(), 
		                responseAPI_PlunderReward,
		                delegate(int code, string text) {
			SI_Mgr.SystemLog("PlunderLog error : " + text);
		});
	}
	#endregion method onTouch() = 해당 레이블 터치 체크, 약탈 방어 보상 지급 API 요청
	
	#region method SetPlunderLogInfo(Dictionary<string, object> dicInfo) = 약탈 방어 로그 파츠 정보 셋트
	/// <summary>
	/// 약탈 방어 로그의 각 파츠 정보 셋트
	/// 
	/// 약탈 성공/실패 확인하여 방어 성공 보상 지급 여부 확인
	/// </summary>
	/// <param name="dicInfo">Dic info.</param>
	public void SetPlunderLogInfo(Dictionary<string, object> dicInfo)
	{
		// Every key read here must be present and every number must parse, or the method throws
		// before any UI is set.
		this._nIdx					= int.Parse(dicInfo["idx"].ToString());
		this._strP_Key				= dicInfo["p_key"].ToString();
		this._strNickname			= dicInfo["nickname"].ToString();
		this._nGold					= int.Parse(dicInfo["gold"].ToString());
		this._nDeposit				= int.Parse(dicInfo["deposit"].ToString());
		this._nRepresentHero		= int.Parse(dicInfo["representHero"].ToString());
		// A direct cast, so the stored value must already be an int[].
		this._narrPlunderheros		= (int[])dicInfo["plundererHeros"];
		this._nReceiveReward		= int.Parse(dicInfo["receiveReward"].ToString());
		this._bSuccess				= bool.Parse(dicInfo["isSuccess"].ToString());
		this._strRegDate			= dicInfo["regDate"].ToString();

		StringBuilder strbHero = new StringBuilder();
		strbHero.Append("Ranking_Chaicon");
		// Slot numbers start at 0 while sprite names start at 1, so representHero 2 selects
		// Ranking_Chaicon3.
		strbHero.Append((this._nRepresentHero + 1).ToString());
		transform.FindChild("Character").GetComponent<UISprite>().spriteName = strbHero.ToString();

		transform.FindChild("Nickname").GetComponent<UILabel>().text = this._strNickname;

		StringBuilder strbTime = new StringBuilder();

		// 수신된 형식은 *1000 된 sec 단위
		long lTime = long.Parse(this._strRegDate) / 1000;

		// The epoch is shifted by nine hours, so the month, day, hour and minute shown are nine
		// hours ahead of UTC.
		DateTime dtFrom = new DateTime (1970, 1, 1, 9, 0, 0, 0);
		dtFrom = dtFrom.AddSeconds (lTime);

		strbTime.Append(dtFrom.Month.ToString());
		strbTime.Append(LanguageMgr._Instance.getInCodeLanguageString("월 "));
		strbTime.Append(dtFrom.Day.ToString());
		strbTime.Append(LanguageMgr._Instance.getInCodeLanguageString("일 "));
		strbTime.Append(dtFrom.Hour.ToString());
		strbTime.Append(LanguageMgr._Instance.getInCodeLanguageString("시 "));
		strbTime.Append(dtFrom.Minute.ToString());
		strbTime.Append(LanguageMgr._Instance.getInCodeLanguageString("분 "));

		transform.FindChild("TimeLabel").GetComponent<UILabel>().text = strbTime.ToString();
		
		// Heros must have at least five children. With three plunderer heroes, children 0 to 2 are
		// shown and 3 to 4 are hidden; entries past the fifth are never shown.
		for(int i = 0; i < 5; i++)
		{
			GameObject objHero = transform.FindChild("Heros").GetChild(i).FindChild("Sprite").gameObject;
			
			if(i < this._narrPlunderheros.Length)
			{
				strbHero = new StringBuilder();
				strbHero.Append("Ranking_Chaicon");
				strbHero.Append((this._narrPlunderheros[i] + 1).ToString());
				objHero.transform.parent.gameObject.SetActive(true);
				objHero.GetComponent<UISprite>().spriteName = strbHero.ToString();
			}
			else
			{
				objHero.transform.parent.gameObject.gameObject.SetActive(false);
			}
		}

		// A successful defence shows either the deposit as a gain or the Reward claim button,
		// chosen by receiveReward.
		if(this._bSuccess == true)
		{
			// Any value other than 1, including 0, takes this branch and shows the deposit.
			if(this._nReceiveReward != 1)
			{
				StringBuilder strbInfo = new StringBuilder();
				strbInfo.Append("+");
				strbInfo.Append(this._nDeposit.ToString());
				GameObject objCoin = transform.FindChild("Coin").gameObject;
				objCoin.SetActive(true);
				UILabel lbCoinLabel = objCoin.transform.FindChild("Label").GetComponent<UILabel>();
				lbCoinLabel.text = strbInfo.ToString();
			}
			else
			{
				// Reward stays active until responseAPI_PlunderReward hides it after a claim.
				transform.FindChild("Reward").gameObject.SetActive(true);
			}
		}
		else
		{
			// A failed defence restyles the row as a defeat and shows the plundered gold as a
			// loss, so gold 500 gives "-500".
			transform.FindChild("Frame").GetComponent<UISprite>().spriteName = "DFLog_Defeat";

			GameObject objAttack = transform.FindChild("Attack").gameObject;
			objAttack.GetComponent<UISprite>().spriteName = "AttackMark";
			UILabel lbAttackLabel = objAttack.transform.FindChild("PlunderLog_Attack_Label").GetComponent<UILabel>();
			lbAttackLabel.text = LanguageMgr._Instance.getInCodeLanguageString(LanguageMgr._Instance.getInCodeLanguageString("방어실패"));
			// The colour is given as 0 to 255 RGB components divided by 255 into Unity's 0 to 1
			// range.
			lbAttackLabel.color = new Color(248.0f / 255.0f, 170.0f / 255.0f, 73.0f / 255.0f);

			StringBuilder strbInfo = new StringBuilder();
			strbInfo.Append("-");
			strbInfo.Append(this._nGold.ToString());
			GameObject objCoin = transform.FindChild("Coin").gameObject;
			objCoin.SetActive(true);
			UILabel lbCoinLabel = objCoin.transform.FindChild("Label").GetComponent<UILabel>();
			lbCoinLabel.text = strbInfo.ToString();
		}
	}
	#endregion method SetPlunderLogInfo(Dictionary<string, object> dicInfo) = 약탈 방어 로그 파츠 정보 셋트
}
