using UnityEngine;
using System.Collections;
using REST;
using System;
using System.Collections.Generic;
using JsonFx.Json;
using TorroRo;

public class Gold : MonoBehaviour
{
	// 캐릭터 모델을 추가한다.
	// 저마다, 채굴하는 데이터를 가지고, 시간 업데이트에 따라서 갱신한다.
	// 업데이트된 것은 화면을 터치해서 주었을 때 올리게 된다. 결재의 개념에서와 같이.
	
	/// <summary>
	/// 광산에 추가할 수 있는 애아콘이 나타나는 메시지 박스.
	/// </summary>
	GameObject addIcons;
	
	int nGoldEffectCount = 0;
	GoldMineUI goldMineUI;
	GoldMinePopup goldMinePopup;
	
	int nMaxStorageLevel;
	
	public struct STMineLine
	{
		public bool isActive;
		public int nLine;
		public	string strLineName;
		public string strLineObjName;
		
		public long nMineStartTime;
		public int nActiveFollowerCount;
		public Mine mine;
		
		public	STMineLine(string _strLineName)
		{
			isActive = false;
			nActiveFollowerCount = 0;
			strLineName = _strLineName;
			strLineObjName = string.Empty;
			nLine = 0;
			nMineStartTime = 0;
			mine = null;
		}
		
		public void ResetActiveFollowerCount()
		{
			int nActiveCount = 0;
			
			for( int i=0; i<mine.EquipFollowerIndexs.Length; ++i )
			{
				if( mine.EquipFollowerIndexs[i] != -1 )
				{
					++nActiveCount;
				}
			}
			nActiveFollowerCount = nActiveCount;
		}
	}
		
	List<STMineLine> listMineLines = new List<STMineLine>();
	
	int nSelectedLine = -1;
	
	int nGoldEffectLine = -1;
	int nCartExtentionEffectLine = -1;
	
	Transform gameScene;
	Gold goldMine;
	
	private static CustomDelegate wm = null;
	
	// Use this for initialization
	void Start ()
	{	
		try
		{
			DelegateWizard.uiAllWindowClose();
		}
		catch(Exception ex)
		{
			Debug.LogError(ex.Message);
		}
		
		// 게임 씬 UI에 의존적인 객체의 참조를 넣어준다.
		gameScene = GameObject.Find("GameScene").transform;
		gameScene.FindChild("UI Root/MainUI").gameObject.SetActive(false);
		
		//---[ 화면에 진입 할 때의 ]-------------------------------------------
		goldMineUI = gameScene.FindChild("UI Root/BrisaDex/GoldMineUI").GetComponent<GoldMineUI>();
		goldMineUI.transform.FindChild("BackButton").gameObject.SetActive(true);
		goldMineUI.gameObject.SetActive(true);
		
		gameScene.FindChild("UI Root/BrisaDex/ResourceTap").gameObject.SetActive(true);
		Transform resourceT = gameScene.FindChild("UI Root/BrisaDex/ResourceTap/ResourceTap");
		resourceT.FindChild("Gold/GLabel").GetComponent<UILabel>().text	= SelsaTra.getResourceString(ResourcesName.gold);
		resourceT.FindChild("Honor/FLabel").GetComponent<UILabel>().text	= SelsaTra.getResourceString(ResourcesName.famePoind);		
		resourceT.FindChild("Dia/DLabel").GetComponent<UILabel>().text	= SelsaTra.getResourceString(ResourcesName.diamond);
		resourceT.FindChild("Ticket/Label").GetComponent<UILabel>().text	= SelsaTra.getResourceString(ResourcesName.plunderTicket);
		
		goldMine = GameObject.Find("GoldMine").GetComponent<Gold>();
		goldMinePopup = gameScene.FindChild("UI Root/BrisaDex/GoldMineUI/GoldMinePopup").GetComponent<GoldMinePopup>();
	}
	
	/// <summary>
	/// 이 라인의 광부들을 생성한다.
	/// </summary>
	public void CreateMiner( Transform  transLine, int nSlot, string strImageIndex )
	{
		Transform targetT = transLine.FindChild("Character/" + nSlot + "/1");
		if( targetT.childCount > 0 && targetT.GetChild(0).gameObject.activeInHierarchy )
		{
			return;
		}
		
		GameObject go = (GameObject)YMManager.my.prefabDic[strImageIndex];
		
		Transform tempItem = ((GameObject)Instantiate(go)).transform;
		tempItem.gameObject.SetActive(true);
		
		Transform gMine = GameObject.Find("GoldMine").transform;
		tempItem.transform.parent 		= targetT;
		
		tempItem.name						= strImageIndex;
		tempItem.localPosition 			= Vector3.zero;
		tempItem.localScale 				= new Vector3(0.5f, 0.5f, 0.5f);
		tempItem.localEulerAngles 		= Vector3.zero;
		
		Destroy( tempItem.gameObject.GetComponent<CharBattle>() );
		Destroy( tempItem.gameObject.GetComponent<StateMachine.StateMachineBehaviour>() );
		Destroy( tempItem.gameObject.GetComponent<NavMeshAgent>() );
		
		tempItem.gameObject.SetActive(true);
		StartCoroutine("PlayMinerAnimation", tempItem);
	}
	
	IEnumerator PlayMinerAnimation(Transform chaTra)
	{
		yield return new WaitForSeconds(0.01f);
		chaTra.gameObject.animation.Play("36");
	}
	
	public void DeleteMiner( Transform transLine, int nSlot )
	{
		Transform targetT = transLine.FindChild("Character/" + nSlot + "/1");
		for( int i=0; i<targetT.childCount; ++i )
		{
			Destroy( targetT.GetChild(i).gameObject );
		}
	}
	
	void OnEnable ()
	{
		goldMine = this;
		RequestMineInfo();
		
		nMaxStorageLevel = AutoXmlParser.Instance.getSheetAttributeList( "minebuild", "ilevel" ).Count;
	}
	
	void OnRelease()
	{
		CancelInvoke();
	}

	/// <summary>
	/// 라인 데이터를 업데이트 합니다.
	/// </summary>
	void UpdateLineData()
	{
		for( int i=0; i<listMineLines.Count; ++i )
		{
			STMineLine mineLine = listMineLines[i];
			
			mineLine.ResetActiveFollowerCount();
			setLineGuage(mineLine);
			setLineCart(mineLine);
			setLineButtons(mineLine);
		}
	}
	
	/// <summary>
	/// 카트의 값을 셋팅한다.
	/// </summary>
	void setLineCart( STMineLine mineLine )
	{
		Transform currentLine = transform.FindChild(mineLine.strLineObjName);
		Transform parentTra = currentLine.FindChild("Cart");
		Transform nowCart = null;
		
		// 현재 단계에 필요한 카트 게임오브젝트를 켜준다.
		int nNowLV = mineLine.mine.StorageLevel;
		
		if( nNowLV > 9 )
		{
			nNowLV = 9;
		}
		
		for( int i=0; i<parentTra.childCount; ++i )
		{
			Transform childT = parentTra.GetChild(i);
			
			if( childT.name.IndexOf("SK Mine Cart_") >= 0 )
			{
				if( childT.name.Equals("SK Mine Cart_" + nNowLV) == true )
				{
					nowCart = childT;
					childT.gameObject.SetActive(true);
				}
				else
				{
					childT.gameObject.SetActive(false);
				}
			}
		}
		
		//------------------------------------------------
		if( nowCart != null )
		{
			// 하위 카트 객체들을 비활성화 시켜준다.
			for( int i=0; i<nowCart.childCount; ++i )
			{
				nowCart.GetChild(i).gameObject.SetActive(false);
			}
			
			string strData	= AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", mineLine.mine.StorageLevel.ToString(), "ivisiblesupply");
			long maxData		= long.Parse( strData );
			
			long nowData	= long.Parse( getNowGold(mineLine) );
			
			//----[ 질량에 따른 애님 상태를 셋팅한다. ]---------
			if( nowData > maxData )
			{
				nowData = maxData;
			}
			
			if( nowData < 0 )
			{
				nowData = 0;
			}
			
			float nInGold	= (float)nowData;
			float nOutGold	= (float)maxData;
			
			int nIndex		= 0;
			float fPercent = nInGold / nOutGold;
			
			if( fPercent >= 1.0f )
			{
				fPercent = 1.0f;
				
				//----[ 채굴이 없어지는 시점에서 애니메이션을 꺼준다.]-------------
				if( mineLine.isActive == true )
				{
					DeActiveLineAnimation( mineLine.nLine );
					
					mineLine.isActive = false;
					listMineLines[mineLine.nLine] = mineLine;
				}
			}
			
			if( fPercent > 0.7f )
			{
				nIndex = 3;
			}
			else if( fPercent > 0.33f )
			{
				nIndex = 2;
			}
			else if( fPercent > 0.00001f )
			{
				nIndex = 1;
			}
			
			if( nIndex > 3 )
			{
				nIndex = 3;
			}
			//--------------------------------------------------
			nowCart.GetChild(nIndex).gameObject.SetActive(true);
		}
	}
	
	void RequestMineInfo()
	{
		UserData.my.restClientApiMineLoad( new CustomDelegate(delegate() 
		{
			listMineLines.Clear();
			
			//----[ 소유 중인 광산 갯수를 얻어온다.]------------------
			Transform mineSample = goldMine.transform.FindChild("Production Mine_AA_1");
			List<Mine> userMines = UserData.userInfo.mineList;
			
			for( int i=0; i<userMines.Count; ++i )
			{
				STMineLine mineLine = new STMineLine( LanguageMgr._Instance.getInCodeLanguageString("생산 ") + (i+1) + LanguageMgr._Instance.getInCodeLanguageString("라인") );
				mineLine.mine = userMines[i];
				Transform lineT = mineSample;
						
				//----[ 그려진 광산 수 만큼 자동 생성하도록 하자. ]---------
				if( i >= 1 && goldMine.transform.FindChild("Production Mine_AA_" + (i+1)) != null )
				{
					lineT = goldMine.transform.FindChild("Production Mine_AA_" + (i+1));
				}
				else if( i >= 1 )
				{
					lineT = ((GameObject)Instantiate(mineSample.gameObject)).transform;
					lineT.parent					= goldMine.transform;
					lineT.localScale 				= mineSample.localScale;
					lineT.localEulerAngles 			= mineSample.localEulerAngles;
					lineT.localPosition 			= mineSample.localPosition + (i * (Vector3.back * 1440f));
					lineT.name 					= "Production Mine_AA_" + (i+1);
				}
							
				mineLine.ResetActiveFollowerCount();
				
				if( mineLine.nActiveFollowerCount > 0 )
				{
					mineLine.isActive = true;
				}
				
				mineLine.strLineObjName = lineT.name;
				mineLine.nLine = i;
				listMineLines.Add( mineLine );
				
				// 채굴 시간이 셋팅 되어있지 않다면.
				if( mineLine.mine.GatherTime == 0 )
				{	
					mineLine.nMineStartTime = -1;	
					setLineGuage(mineLine);
				}
				else
				{
					mineLine.nMineStartTime = mineLine.mine.GatherTime;				
				}
				
				listMineLines[i] = mineLine;
			}
			
			//-----[ 옆 광산을 위치 조정한다. 라인의 수에 맞추어서.]-------
			Transform sideT = goldMine.transform.FindChild("Production Mine_Side_All");
			sideT.localPosition = mineSample.localPosition + ( userMines.Count * (Vector3.back * 1440f) );
			
			float fDragLimit = (userMines.Count-2) * 1440f;
			
			if( fDragLimit < 0 )
				fDragLimit = 0;
			
			GameObject.Find("GoldMine").transform.FindChild("Camera").GetComponent<GoldMineCameraControl>().DragLimit = fDragLimit;
			
			//--------------------------------------------------
			UpdateLineData();
			
			CancelInvoke("UpdateLineData");
			InvokeRepeating("UpdateLineData", 0.0f, 1);
			StartCoroutine("CreateMiners");
		}), new CustomDelegate(delegate() {}));
	}
	
	public string getNowGold( STMineLine mineLine )
	{
		long nNowTime = SelsaTra.getNowTime();
		long nStartTime = mineLine.nMineStartTime;
		
		long nAccTime = nNowTime - nStartTime;
		
		int nSpeed = 0;
		
		for( int i=0; i<mineLine.mine.EquipFollowerIndexs.Length; ++i )
		{
			int nIndex = mineLine.mine.EquipFollowerIndexs[i];
			if( nIndex == -1 )
				continue;
			
			string strData = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", nIndex.ToString(), "itypeability");
			nSpeed = nSpeed + int.Parse(strData);
		}
		
		return (nAccTime / 60000 * nSpeed).ToString();
	}
	
	void setLineButtons(STMineLine line)
	{
		Transform currentLine = transform.FindChild(line.strLineObjName);
		
		long nGold = long.Parse(getNowGold(line));
		if( nGold <= 0 )
		{
			 // 확장 버튼을 활성화 시킨다.
			currentLine.FindChild("Cart/Extention").gameObject.SetActive(true);
			currentLine.FindChild("House/Popup").gameObject.SetActive(true);
		}
		else
		{
			// 확장 버튼을 비활성화 시킨다.
			currentLine.FindChild("Cart/Extention").gameObject.SetActive(false);
			currentLine.FindChild("House/Popup").gameObject.SetActive(false);
		}
	}
	
	void setLineGuage( STMineLine line )
	{
		int nActiveCount = line.nActiveFollowerCount;
		
		Transform currentLine = transform.FindChild(line.strLineObjName);
		//----[ 광부의 수를 보여주는 셋팅을 한다. ]---------------
		if( nActiveCount <= 0 )
		{
			Transform labelT = currentLine.FindChild("MinerGuage/Label");
			if( labelT.gameObject.activeInHierarchy == true )
			{
				labelT.GetComponent<UILabel>().text = "0/5";
			}
			
			Transform guageBarT = currentLine.FindChild("MinerGuage/GuageBar");
			if( guageBarT.gameObject.activeInHierarchy == true )
			{
				guageBarT.GetComponent<UISprite>().fillAmount = 0.0f;
			}
			
			//-------------------------------------
			string strGold = AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", line.mine.StorageLevel.ToString(), "ivisiblesupply");
			long maxGold		= long.Parse( strGold );
			
			currentLine.FindChild("GoldGuage/Label").GetComponent<UILabel>().text = "0/" + (maxGold).ToString();
			currentLine.FindChild("GoldGuage/GuageBar").GetComponent<UISprite>().fillAmount = 0.0f;
		}
		else
		{
			currentLine.FindChild("MinerGuage/Label").GetComponent<UILabel>().text = nActiveCount + "/5";
			currentLine.FindChild("MinerGuage/GuageBar").GetComponent<UISprite>().fillAmount = float.Parse(nActiveCount.ToString()) * 0.2f;
			
			//---[ 채굴 게이지를 셋팅한다. ]-------------------
			string strData	= AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", line.mine.StorageLevel.ToString(), "ivisiblesupply");
			long maxData		= long.Parse( strData );
			
			long nowData	= long.Parse( getNowGold(line) );
			
			if( nowData > maxData )
			{
				nowData = maxData;
			}
			
			if( nowData < 0 )
			{
				nowData = 0;
			}
			
			currentLine.FindChild("GoldGuage/Label").GetComponent<UILabel>().text = nowData + "/" + maxData;
			
			float nInGold	= (float)nowData;
			float nOutGold	= (float)maxData;
			currentLine.FindChild("GoldGuage/GuageBar").GetComponent<UISprite>().fillAmount = nInGold / nOutGold;
		}
	}
	
	void MineStart( Dictionary<string, object> JsonResult )
	{
		STMineLine mineLine = listMineLines[0];
		
		mineLine.nMineStartTime = long.Parse(JsonResult[ "gatherTime" ].ToString());
		mineLine.isActive = true;
		
		listMineLines[0] = mineLine;
		
		setLineGuage(mineLine);
		setLineButtons(mineLine);
		StartCoroutine("CreateMiners");
	}
	
	//========[ 맥스 광부수를 가지고 웨이팅을 걸어서 그려준다. ]========
	IEnumerator CreateMiners()
	{
		int nFollowerCount = 0;

		while(nFollowerCount < 5)
		{
			for( int i=0; i<listMineLines.Count; ++i )
			{
				STMineLine line = listMineLines[i];
				
				if( line.isActive == true && line.mine.EquipFollowerIndexs[nFollowerCount] != -1 )
				{
					yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2.0f));
					string strImageIndex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", line.mine.EquipFollowerIndexs[nFollowerCount].ToString(), "iimageindex");
					
					Transform tempItem = goldMine.transform.FindChild("Production Mine_AA_" + (i+1));
					tempItem.FindChild("Character/" + (nFollowerCount+1)).gameObject.SetActive(true);
					
					CreateMiner( tempItem, nFollowerCount+1, strImageIndex );
				}
			}
			
			++nFollowerCount;
		}
		
		//----[ 어떠한 라인이 채굴을 하지 않을 경우, ]--------
		for( int i=0; i<listMineLines.Count; ++i )
		{
			STMineLine line = listMineLines[i];
			if( line.isActive == false )
			{
				DeActiveLineAnimation( i );
			}
		}
	}
	
	IEnumerator CreateLineMiners( STMineLine line )
	{
		int nFollowerCount = 0;
		
		while(nFollowerCount < 5)
		{
			if( line.mine.EquipFollowerIndexs[nFollowerCount] != -1 )
			{
				yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2.0f));
				string strImageIndex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", line.mine.EquipFollowerIndexs[nFollowerCount].ToString(), "iimageindex");
				
				Transform tempItem = goldMine.transform.FindChild("Production Mine_AA_" + (line.nLine+1));
				tempItem.FindChild("Character/" + (nFollowerCount+1)).gameObject.SetActive(true);
				
				CreateMiner( tempItem, nFollowerCount+1, strImageIndex );
			}
			
			++nFollowerCount;
		}
	}
	
	void RequestEquip(string f_key, string m_seq, string eq_seq)
	{
		RESTClient.Api("user/mine/follower/equip/" + f_key, HTTPMethod.GET, 
						(Result result) => 
						{ 
							Debug.Log( "user/mine/follower/equip/" + f_key + " " + HTTPMethod.GET);
							Debug.Log( result.Text );
							if( result.StatusCode == 200 )
							{
							}
							else
							{
								PublicPopup.okPopupOpen( result.Text );
							}
						}, 
						new Dictionary<string, string>()
						{
							{"m_seq", m_seq},
							{"eq_seq", eq_seq}
						}
		);
	}
	
	void RequestEquipOff(string f_key, string m_seq, string eq_seq)
	{
		RESTClient.Api("user/mine/follower/equipOff/" + f_key, HTTPMethod.GET, 
						(Result result) => 
						{
							Debug.Log( "user/mine/follower/equipOff/" + f_key  + " " + HTTPMethod.GET);
							Debug.Log( result.Text );
							if( result.StatusCode == 200 )
							{
							}
							else
							{
								PublicPopup.okPopupOpen( result.Text );
							}
						}, 
						new Dictionary<string,string>()
						{
							{"m_seq", m_seq},
							{"eq_seq", eq_seq}
						}
		);
	}
	
	void RequestLineExtention()
	{
		RESTClient.Api("user/mine/addLine/" + UserData.UserSaveData.Uuid, HTTPMethod.GET, 
						(Result result) => 
						{ 
							Debug.Log( "user/mine/addLine/" + UserData.UserSaveData.Uuid + " " + HTTPMethod.GET);
							Debug.Log( result.Text );
							if( result.StatusCode == 200 )
							{
								Transform addtion = transform.FindChild("Addition");
								addtion.gameObject.SetActive(true);
								
								Transform side = transform.FindChild("Production Mine_Side_All");
								Vector3 localA = addtion.localPosition;
								addtion.localPosition = new Vector3( localA.x, localA.y,  side.localPosition.z );
								
								StartCoroutine("LineExtention");
								StartCoroutine("LineExtentionEnd");
							}
							else
							{
								PublicPopup.okPopupOpen( result.Text );
							}
						}, 
						new Dictionary<string, string>()
						{
						}
		);
	}
	
	IEnumerator LineExtention()
	{
		yield return new WaitForSeconds(2.2f);
		
		STMineLine mineLine = new STMineLine(LanguageMgr._Instance.getInCodeLanguageString("생산 ") + (listMineLines.Count+1) + LanguageMgr._Instance.getInCodeLanguageString("라인"));
		mineLine.mine = new Mine();
		mineLine.mine.EquipFollowerList = new string[5];
		mineLine.mine.EquipFollowerIndexs = new int[5];
		UserData.userInfo.mineList.Add(mineLine.mine);
		string[] equipfollowerList = { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
		int[] equipfollowerIndexs = { -1, -1, -1, -1, -1 };
		
		Transform mineSample 	= goldMine.transform.FindChild("Production Mine_AA_1");
		Transform tempItem 	= ((GameObject)Instantiate(mineSample.gameObject)).transform;
		tempItem.parent 		= goldMine.transform;
		
		tempItem.localScale 				= mineSample.localScale;
		tempItem.localEulerAngles 		= mineSample.localEulerAngles;
		tempItem.localPosition 			= mineSample.localPosition + (listMineLines.Count * (Vector3.back * 1440f));
		tempItem.name 						= "Production Mine_AA_" + (listMineLines.Count+1);
		
		mineLine.strLineObjName = tempItem.name;
		
		Transform character = tempItem.FindChild("Character");
		
		for( int i=0; i<character.childCount; ++i )
		{
			Transform slotParent = character.GetChild(i);
			if( slotParent.gameObject.activeInHierarchy )
			{
				Transform slot = slotParent.FindChild("1");
				if( slot != null )
				{
					for( int j=0; j<slot.childCount; ++j )
					{
						Destroy( slot.GetChild(j).gameObject );
					}
				}
			}
		}

		for( int i=0; i<equipfollowerList.Length; ++i )
		{
			mineLine.mine.EquipFollowerList[i] = equipfollowerList[i];
			mineLine.mine.EquipFollowerIndexs[i] = equipfollowerIndexs[i];
		}
		
		mineLine.mine.StorageLevel = 1;
		mineLine.nLine = listMineLines.Count;
		mineLine.nMineStartTime = SelsaTra.getNowTime();
		setLineCart(mineLine);
		listMineLines.Add(mineLine);
		
		//-----[ 옆 광산을 위치 조정한다. 라인의 수에 맞추어서.]-------
		Transform sideT = goldMine.transform.FindChild("Production Mine_Side_All");
		sideT.localPosition = mineSample.localPosition + ( listMineLines.Count * (Vector3.back * 1440f) );
		
		float fDragLimit = (listMineLines.Count-2) * 1440f;
		
		if( fDragLimit < 0 )
			fDragLimit = 0;
		
		GameObject.Find("GoldMine").transform.FindChild("Camera").GetComponent<GoldMineCameraControl>().DragLimit = fDragLimit;
		
		Transform transCharacter = tempItem.FindChild("Character");
		for( int i=0; i<transCharacter.childCount; ++i )
		{
			Transform slot = transCharacter.GetChild(i);
			if( slot.gameObject.activeInHierarchy )
			{
				slot.gameObject.SetActive(false);
			}
		}
		
		SelsaTra.ResetPublicResource();
	}
	
	IEnumerator LineExtentionEnd()
	{
		yield return new WaitForSeconds(3.2f);
		
		Transform addition = transform.FindChild("Addition");
		addition.gameObject.SetActive(false);
	}
	
	void touchItem( GameObject go )
	{
		if( go.name == "Cart" )
		{
			// 이펙트가 도는 도중이라면, 아무런 입력을 받지 않는다.
			if( nGoldEffectLine != -1 )
				return;
			
			string strSample = "Production Mine_AA_";
			
			string strTargetLine = go.transform.parent.name.Remove( 0, strSample.Length );
			
			CyvotorRequests.RequestGoldGet( int.Parse(strTargetLine)-1, new CyvotorRequestDelegate2(GoldGet) );
		}
		
		if( go.name == "House" )
		{
			// 팝업을 보여주고 값을 셋팅한다.
			goldMinePopup.gameObject.SetActive(true);
			
			// 터치한 라인 번호를 알아낸다.
			string strSample = "Production Mine_AA_";
			string strTargetLine = go.transform.parent.name.Remove( 0, strSample.Length );
			int nLineIndex = int.Parse(strTargetLine);
			
			//----[ 광산 라인별 정보를 넘겨준다. ]-----------
			STMineLine mineLine = listMineLines[nLineIndex-1]; 
			goldMinePopup.setMineInfo( mineLine );
		}
	}
	
	//---[ 광산 라인 확장 관련 부분 ]----------------------------------
	void GoldCartExtention( int nLine )
	{
		nCartExtentionEffectLine = nLine;
		STMineLine mineLine = listMineLines[nLine];
		
		Transform cartT = transform.FindChild("Production Mine_AA_" + (nLine+1) + "/Cart");
		
		int nNowLV		= mineLine.mine.StorageLevel;
		int nNextLV	= mineLine.mine.StorageLevel + 1;
		
		if( nNowLV > 9 || nNextLV > 10 )
		{
			nNowLV = 9;
			nNextLV = 10;
		}
		
		cartT.animation.Play( nNowLV + "_" + nNextLV );
		
		StartCoroutine("GoldCartExtentionEnd");
	}
	
	IEnumerator GoldCartExtentionEnd()
	{
		yield return new WaitForSeconds(2.0f);
		
		STMineLine mineLine = listMineLines[nCartExtentionEffectLine];
		
		Transform cartT = transform.FindChild("Production Mine_AA_" + (nCartExtentionEffectLine+1) + "/Cart");
		
		int beforLV		= mineLine.mine.StorageLevel;
		int afterLV		= mineLine.mine.StorageLevel + 1;
		
		if( beforLV > 9 || afterLV > 10 )
		{
			beforLV = 9;
			afterLV = 10;
		}
		
		cartT.animation.Stop(	beforLV + "_" + afterLV );
		cartT.animation.Play( afterLV.ToString() );
		
		mineLine.mine.StorageLevel++;
		listMineLines[nCartExtentionEffectLine] = mineLine;
		
		setLineCart(listMineLines[nCartExtentionEffectLine]);
		setLineGuage(listMineLines[nCartExtentionEffectLine]);
		
		setLineButtons(listMineLines[nCartExtentionEffectLine]);
		
		SelsaTra.ResetPublicResource();
		UpdateLineData();
		
		nCartExtentionEffectLine = -1;
	}
	
	void ExtendButtonTouchYes()
	{
		if( nSelectedLine != -1 )
		{
			int nIndex = nSelectedLine;
			
			// 우선 골드가 다 채워졌는지 체크해본다.
			if( getNowGold(listMineLines[nIndex-1]) == "0" )
			{
				CyvotorRequests.RequestGoldCartExtention( nIndex-1, new IndexDelegate( GoldCartExtention ) );
			}
				
			nSelectedLine = -1;
		}
	}
	
	void ExtendButtonTouch( GameObject go )
	{
		if( nCartExtentionEffectLine != -1 )
			return;
		
		// 터치한 라인 번호를 알아낸다.
		string strSample 			= "Production Mine_AA_";
		string strTargetLine 		= go.transform.parent.parent.name.Remove( 0, strSample.Length );
		int nLineIndex			= int.Parse(strTargetLine);
		
		//---[ 현재 창고레벨이 최대라면 더이상 확장이 안되도록 막는다. ]-------
		if( listMineLines[nLineIndex-1].mine.StorageLevel >= nMaxStorageLevel )
		{
			PublicPopup.okPopupOpen( LanguageMgr._Instance.getInCodeLanguageString("최대 확장 레벨입니다.") );
			return;
		}
		
		// 확장에 필요한 Gold를 불러온다.
		string strData		= AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", (listMineLines[nLineIndex-1].mine.StorageLevel + 1).ToString(), "isgolduseup");
		
		nSelectedLine = nLineIndex;
		
		PublicPopup.yesAnoPopupOpen( strData + LanguageMgr._Instance.getInCodeLanguageString("에 광산 저장고를 확장 하시겠습니까?"), new CustomDelegate(ExtendButtonTouchYes), null );
	}
	
	void PopupButtonTouch( GameObject go )
	{
		// 터치한 라인 번호를 알아낸다.
		string strSample 			= "Production Mine_AA_";
		string strTargetLine 		= go.transform.parent.parent.name.Remove( 0, strSample.Length );
		int nLineIndex				= int.Parse(strTargetLine);
		
		// 우선 골드가 다 채워졌는지 체크해본다.
		if( getNowGold(listMineLines[nLineIndex-1]) == "0" )
		{
			// 팝업을 보여주고 값을 셋팅한다.
			goldMinePopup.gameObject.SetActive(true);
			
			// 광산 라인별 정보를 넘겨준다.
			STMineLine mineLine = listMineLines[nLineIndex-1]; 
			goldMinePopup.setMineInfo( mineLine );
		}
	}
	
	IEnumerator ToastClose()
	{
		yield return new WaitForSeconds(1.0f);
		
		GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/GoldMineUI/Toast").gameObject.SetActive(false);
	}
	
	void GoldGet( int nLine, Dictionary<string, object> getDic )
	{
		STMineLine mineLine = listMineLines[nLine];
		
		int n = int.Parse(getDic[ "gatherGold" ].ToString());
		if( n <= 0 )
		{
			// 만약 표시되지 않고 있다면.
			Transform t = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/GoldMineUI/Toast");
			if( t.gameObject.activeInHierarchy == false )
			{
				t.gameObject.SetActive(true);
				StartCoroutine("ToastClose");
			}
			
			return;
		}
		
		//---[ 리프레쉬 타임을 디비에서 받아온 것으로 바꾸어준다. ]-------
		mineLine.nMineStartTime = long.Parse(getDic[ "gatherTime" ].ToString());
		
		listMineLines[nLine]	= mineLine;
		
		transform.FindChild(mineLine.strLineObjName + "/GoldGuage/GuageBar").GetComponent<UISprite>().fillAmount = 0.0f;
		
		int nCanGetGold = int.Parse( AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", mineLine.mine.StorageLevel.ToString(), "ivisiblesupply") );
		transform.FindChild(mineLine.strLineObjName + "/GoldGuage/Label").GetComponent<UILabel>().text = "0/" + nCanGetGold;
		
		//----[ 코인 만들기 ]---------------------------------
		GameObject originCoin = transform.FindChild(mineLine.strLineObjName + "/Coin01").gameObject;
		
		if( n > 1 )
		{
			for( int i=1; i<n; ++i )
			{
				Transform tempItem = ((GameObject)Instantiate(originCoin)).transform;
				tempItem.gameObject.SetActive(false);
				tempItem.parent = originCoin.transform.parent;
				
				tempItem.localScale 					= originCoin.transform.localScale;
				tempItem.localEulerAngles 				= originCoin.transform.localEulerAngles;
				tempItem.localPosition 				= originCoin.transform.localPosition;
		
				if( (i+1) >= 10 )
				{
					tempItem.name						= "Coin" + (i+1);
				}
				else
				{
					tempItem.name						= "Coin0" + (i+1);
				}
			}
		}
		
		nGoldEffectLine 		= nLine;
		nGoldEffectCount 		= n;
		
		StartCoroutine("SetManyGoldEffect");
				
		Transform fontEffect 	= transform.FindChild(mineLine.strLineObjName + "/GoldGuage/GoldFontEffect");
		fontEffect.gameObject.SetActive(true);
		fontEffect.GetComponent<UILabel>().text = "+" + n.ToString();
		
		if( mineLine.isActive == false )
		{
			StartCoroutine("ActiveLineAnimation", nLine);
			
			mineLine.isActive = true;
			listMineLines[nLine] = mineLine;
		}
		
		StartCoroutine("CreateLineMiners", mineLine);
		
		SelsaTra.ResetPublicResource();
	}
	
	IEnumerator SetManyGoldEffect()
	{
		STMineLine line = listMineLines[nGoldEffectLine];
		
		for( int i=0; i<nGoldEffectCount; ++i )
		{
			yield return new WaitForSeconds(0.1f);
			
			string name = string.Empty;
			if( (i+1) >= 10 )
			{
				name = "Coin" + (i+1);
			}
			else
			{
				name = "Coin0" + (i+1);
			}
			
			GameObject conObj = transform.FindChild(line.strLineObjName + "/" + name).gameObject;
			conObj.SetActive(true);
		}
		
		nGoldEffectLine = -1;
	}
	
	//----[ 마지막(최상위) 광산 라인의 더하기 버튼을 누르는 경우 ]-------
	void touchLineExtentionIcon( GameObject go )
	{
		int nCurrentLines = listMineLines.Count;
		
		string requestCode 			= AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", (nCurrentLines + 1).ToString(), "ilinegolduse");
		
		PublicPopup.yesAnoPopupOpen( requestCode + LanguageMgr._Instance.getInCodeLanguageString("에 확장하시겠습니까?"), new CustomDelegate(LineExtentionPopupYes), null );
	}
	
	void LineExtentionPopupYes()
	{
		int nCurrentLines = listMineLines.Count;
		string requestCode 			= AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", (nCurrentLines + 1).ToString(), "ilinegolduse");
		
		int nRequestCode				= int.Parse(requestCode);
		
		if( nRequestCode > UserData.userInfo.resourcesGet(ResourcesName.gold) )
		{
			// 금액이 부족하다는 팝업을 보여준다.
			PublicPopup.okPopupOpen( LanguageMgr._Instance.getInCodeLanguageString("금액이 부족합니다.") );
		}
		else
		{
			// 자유도에 허용하는 만큼밖에 더 늘지 못하도록 명령하자.
			string strData		= AutoXmlParser.Instance.getAttributeFind("minebuild", "ilevel", UserData.userInfo.mineLevel.ToString(), "imineex");
			long canLineEx		= long.Parse( strData );
			
			if( nCurrentLines >= 15 )
			{
				PublicPopup.okPopupOpen( LanguageMgr._Instance.getInCodeLanguageString("광산라인 최대 허용치를 초과하는 요청입니다.") );
			}
			else if( nCurrentLines >= canLineEx )
			{
				PublicPopup.okPopupOpen( LanguageMgr._Instance.getInCodeLanguageString("광산레벨이 허용하는 라인수를 벗어난 요청입니다.") );
			}
			else
			{
				RequestLineExtention();
			}
		}
	}
	//--------------------------------------------------------------
	
	
	//---[ 다른 곳으로부터 넘어온 메시지 처리 ]------------------------
	void addIcon( GameObject go )
	{
		// 1번에 배치
		if( go.name == "B" )
		{
			if( go.transform.parent.parent.name != "B" )
			{
				go.transform.parent.parent.name					= "B";
				
				go.transform.parent.parent.animation.Play("2");
				go.transform.parent.parent.animation.PlayQueued("3");
			}
		}
		// 2번에 배치
		else if( go.name == "L" )
		{
			Transform slots = go.transform.parent.parent.parent.FindChild("Character");
			
			for( int i=0; i<slots.childCount; ++i )
			{
				if( slots.GetChild(i).gameObject.activeSelf == false )
				{
					slots.GetChild(i).gameObject.SetActive(true);
					
					slots.GetChild(i).gameObject.animation.Play("1");
					slots.GetChild(i).gameObject.animation.PlayQueued("2");
					
					string strNum = go.transform.parent.parent.parent.FindChild("w").FindChild("l").gameObject.GetComponent<UILabel>().text;
					go.transform.parent.parent.parent.FindChild("w").FindChild("l").gameObject.GetComponent<UILabel>().text = (int.Parse(strNum.Replace("/3", "")) + 1).ToString() + "/3";
					break;
				}	
			}
		}
		
		if( addIcons != null )
			addIcons.SetActive(false);
		addIcons = null;
	}
	//-----------------------------------------------------------------
	
	//---[ 장착된 애들인지 검출 ]---------------------------------------------
	public bool IsEquipedFollower( Monster monster )
	{
		for( int i=0; i<listMineLines.Count; ++i )
		{
			STMineLine mineLine = listMineLines[i];
			
			for( int j=0; j<mineLine.mine.EquipFollowerList.Length; ++j )
			{
				if( mineLine.mine.EquipFollowerList[j] == monster.M_key )
				{
					return true;
				}
			}
		}
		
		return false;
	}

	//---[ 해당 팔로우의 정보를 얻고, 장착을 요청한다. ] ----------------------
	public bool EquipMiner( int nLine, int nEquipSlot, Monster monster )
	{
		// 우선 이 캐릭터가 다른 슬롯에서 장착중이라면 빠진다.
		for( int i=0; i<listMineLines.Count; ++i )
		{
			for( int j=0; j<listMineLines[i].mine.EquipFollowerList.Length; ++j )
			{
				if( listMineLines[i].mine.EquipFollowerList[j] == monster.M_key )
				{
					#if UNITY_EDITOR
					Debug.LogError("장착된 캐릭터 입니다.");
					#endif
					return false;
				}
			}
		}
		
		STMineLine	mineLine		= listMineLines[nLine];
		mineLine.ResetActiveFollowerCount();
		int nActiveCount			= mineLine.nActiveFollowerCount;
		
		if( mineLine.mine.EquipFollowerList[nEquipSlot].Length > 0 )
		{
			if( mineLine.mine.EquipFollowerList[nEquipSlot] == monster.M_key )
			{
				return false;
			}
			
			// 기존의 것을 해제해 준다.
			RequestEquipOff(mineLine.mine.EquipFollowerList[nEquipSlot], nLine.ToString(), nEquipSlot.ToString());
			mineLine.mine.EquipFollowerList[nEquipSlot] = string.Empty;
			mineLine.mine.EquipFollowerIndexs[nEquipSlot] = -1;
		}
		
		mineLine.mine.EquipFollowerList[nEquipSlot] 	= monster.M_key;
		mineLine.mine.EquipFollowerIndexs[nEquipSlot] 	= monster.Dataindex;
		
		RequestEquip(monster.M_key, nLine.ToString(), nEquipSlot.ToString());
		
		//---[ 이 라인의 팔로어가 하나도 없었다면, 채굴 시간이 없으므로 리셋팅해준다.]----
		if( nActiveCount == 0 )
		{
			mineLine.nMineStartTime = SelsaTra.getNowTime();
		}
		
		listMineLines[nLine] = mineLine;
		
		return true;
	}
	//---------------------------------------------------------------------------	
	
	//---[ 광부 생성 / 제거 ]------------------------------------------------
	IEnumerator ActiveLineAnimation( int nLine )
	{
		Transform transCharacter = transform.FindChild("Production Mine_AA_" + (nLine+1) + "/Character");
		for( int i=0; i<transCharacter.childCount; ++i )
		{
			Transform slot = transCharacter.GetChild(i);
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 2.0f));
			slot.animation.Play("2");
			
			Transform subslot = slot.GetChild(0);
			
			for( int k=0; k<subslot.childCount; ++k )
			{
				subslot.GetChild(k).animation.Play("36");
			}
		}
	}
	
	void DeActiveLineAnimation( int nLine )
	{
		Transform transCharacter = transform.FindChild("Production Mine_AA_" + (nLine+1) + "/Character");
		for( int i=0; i<transCharacter.childCount; ++i )
		{
			Transform slot = transCharacter.GetChild(i);
			slot.animation.Stop();
			
			Transform subslot = slot.GetChild(0);
			
			for( int k=0; k<subslot.childCount; ++k )
			{
				subslot.GetChild(k).animation.Stop();
				subslot.GetChild(k).animation.Play("01");
			}
		}
	}
	
	//---[ 팔로우켄이 버려질 시 해제되야 한다. ]------------------------------
	public void ReleaseEquipedMiner(Monster monster)
	{
		for( int i=0; i<listMineLines.Count; ++i )
		{
			STMineLine mineLine = listMineLines[i];
			
			for( int j=0; j<mineLine.mine.EquipFollowerList.Length; ++j )
			{
				if( mineLine.mine.EquipFollowerList[j] == monster.M_key )
				{
					mineLine.mine.EquipFollowerList[j] = string.Empty;
					mineLine.mine.EquipFollowerIndexs[j] = -1;
					
					RequestEquipOff(monster.M_key, i.ToString(), j.ToString() );
					return;
				}
			}
		}
	}
	
	//---[ 팝업을 다시 그려준다. ]---------------------------------------
	public void ReOpenPopup( int nLine )
	{
		if( nLine < 0 )
		{
			nLine = listMineLines.Count-1;
		}
		else if( nLine >= listMineLines.Count )
		{
			nLine = 0;
		}
		
		goldMinePopup.gameObject.SetActive(false);
		goldMinePopup.gameObject.SetActive(true);
		goldMinePopup.setMineInfo( listMineLines[nLine] );
	}
}
