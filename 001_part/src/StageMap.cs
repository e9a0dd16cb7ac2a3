/*
 * Drives the world stage-select map scene. Start closes open windows, shows the map UI and records
 * the scene name. OnEnable starts one of five looping tracks and rebuilds each kingdom's territory
 * buttons from UserData and the AutoXmlParser tables. The touch, press and release handlers link
 * each collider to the button of the same name under its "ButtonParent". KDFilterSet marks
 * unplayable territories, and touchObject later reads those marks (an active filter, or a lock
 * renamed "Lock_") to refuse entry.
 */
using UnityEngine;
using System.Text;

public class StageMap : MonoBehaviour
{

	#region Var
	/// <summary>
	/// Static, so it outlives this component: holds the name of the level that was loaded when the
	/// map last started.
	/// </summary>
	public static string lastStageMap = null;
	public Material iconMat;
	public Material lockMat;
	#endregion
	
	#region Manage
	/// <summary>
	/// The window-closing delegate may be unassigned, so its NullReferenceException is swallowed
	/// and the map UI is still activated.
	/// </summary>
	private void Start() {
		try{
			DelegateWizard.uiAllWindowClose();
		}catch(System.NullReferenceException){
		}
		GameObject.Find("GameScene").transform.FindChild("UI Root/StageSelectMapUI").gameObject.SetActive(true);
		lastStageMap = Application.loadedLevelName;
	}
	
	private void OnEnable()
	{
		// Picks a track from 1 to 5. For example, Random.value 0.4567 gives 4567, 4567 % 5 = 2,
		// and the track is "Epic_3".
		SoundManager.my.bgmSoundPlay("Epic_" + ((int)(Random.value * 10000) % 5 + 1),true);
		#region KingdomFilter
		KDFilterSet();
		#endregion
	}

	private void OnDisable()
	{
		SoundManager.my.bgmSoundStop();
		SoundManager.my.bgmSoundStop();
	}
	#endregion
	
	#region Touch
	/// <summary>
	/// A hit only counts when the touched object sits under a parent named "Collider". The button
	/// with the same name is found under the currently selected kingdom's map, whose index plus one
	/// is padded to three digits (index 0 gives "WM_001"). The "Lock_" check comes first, so a
	/// territory that is both filtered and locked shows the locked message. The collider's name
	/// must parse as an int, because it becomes the stage index passed to StageSelect.
	/// </summary>
	private void touchObject(GameObject go)
	{
		if (go.transform.parent == null)
			return;
		
		string parentName = go.transform.parent.name;
		
		if(parentName.Equals("Collider")){
			GameObject go0 = GameObject.Find("WM_"+(StageSelectMapUI.CurSelectKindomIndex+1).ToString("000")).transform.FindChild("ButtonParent").FindChild(go.name).gameObject;
			if (go0.transform.FindChild("Mark/Fiter").FindChild("Lock_") != null)
			{
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("업데이트 예정중 입니다."));
				return;
			}
			else if (go0.transform.FindChild("Mark/Fiter").gameObject.activeSelf)
			{
				PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("이전 지역을 클리어해야 진행이 가능합니다."));
				return;				
			}
			if( go0 != null){
				UIButtonScale buttonScale = go0.GetComponent<UIButtonScale>();
				buttonScale.SendMessage("OnPress", true);
			}
			StageSelect.My.open(int.Parse(go.name));
						
		}
		else{
			
		}
	}

	/// <summary>
	/// Unlike touchObject, this finds the button through the collider's grandparent, not through
	/// the selected kingdom. It forwards hover-on to the button's UIButtonScale.
	/// </summary>
	private void pressObject(GameObject go)
	{
		if (go.transform.parent == null)
			return;
		
		string parentName = go.transform.parent.name;
		
		if(parentName.Equals("Collider")){
			GameObject go0 = go.transform.parent.parent.FindChild("ButtonParent").FindChild(go.name).gameObject;
			if( go0 != null){
				UIButtonScale buttonScale = go0.GetComponent<UIButtonScale>();
				buttonScale.SendMessage("OnHover", true);
			}
		}
		else{
			
		}
	}

	/// <summary>
	/// Mirrors pressObject: sends hover-off to the same button.
	/// </summary>
	private void releaseObject(GameObject go)
	{		
		if (go.transform.parent == null)
			return;
		
		string parentName = go.transform.parent.name;
		
		if(parentName.Equals("Collider")){
			GameObject go0 = go.transform.parent.parent.FindChild("ButtonParent").FindChild(go.name).gameObject;
			if( go0 != null){
				UIButtonScale buttonScale = go0.GetComponent<UIButtonScale>();
				buttonScale.SendMessage("OnHover", false);
			}	
		}
		else{
			
		}
	}
	#endregion

	#region CloudPos
	/// <summary>
	/// ScreenToWorldPoint of the screen origin gives the world x of the camera's left edge. The
	/// clouds are placed at that x and at its negation, so they sit at the two screen edges.
	/// </summary>
	private void cloudPosSet(){
		float xValue = gameObject.transform.FindChild("Main Camera").gameObject.camera.ScreenToWorldPoint(Vector3.zero).x;	
		transform.FindChild("Main Camera/Cloud/Cloud_L").localPosition = new Vector3 (xValue, 0, 0);
		transform.FindChild("Main Camera/Cloud/Cloud_R").localPosition = new Vector3 (-xValue, 0, 0);	
	}
	#endregion
	
	#region KingdomFilter
	/// <summary>
	/// kingdomDataCnt is the index of the player's last kingdom entry. Kingdoms before it show
	/// mission progress on every button. Kingdoms after it are filtered and greyed. The last
	/// kingdom is handled dominion by dominion against dominionCnt, the index of its last dominion.
	/// </summary>
	private void KDFilterSet(){
		Transform kingdomMapsTra = GameObject.Find("WorldMap Root").transform.FindChild("SK_WM_ALL");
		int kingdomDataCnt = UserData.userInfo.kingdomData.Count -1;
		int dominionCnt = UserData.userInfo.kingdomData[kingdomDataCnt].DominionList.Count - 1;
		for(int n=0; n < kingdomMapsTra.childCount; n++){
			Transform currentKingdom = kingdomMapsTra.FindChild("WM_"+(n+1).ToString("000"));
			string AutoXmlParserKey = string.Empty;
			StringBuilder sb = new System.Text.StringBuilder();
			if(currentKingdom.FindChild("ButtonParent") == null )
				continue;

			// In a reached kingdom, every child button needs a matching DominionList entry at the
			// same index.
			if(n<kingdomDataCnt){
				
				for(int o = 0; o < currentKingdom.FindChild("ButtonParent").childCount; o++){
				int missionLastStep = UserData.userInfo.kingdomData[n].DominionList[o].MissionStageList.Count;
				int missionCurStep = 0;
				for(int p = 0; p < missionLastStep; p++){
					// A mission stage counts as cleared once its clear count reaches the integer
					// "ipostcondition" looked up for that stage's index.
					bool stageClear = UserData.userInfo.kingdomData[n].DominionList[o].MissionStageList[p].StageClearCount >= int.Parse(AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",UserData.userInfo.kingdomData[n].DominionList[o].MissionStageList[p].StageIndex,"ipostcondition"));
					if(stageClear){
						missionCurStep++;
					}
				}
				sb = new System.Text.StringBuilder();
				// The territory key is "1201", then the kingdom number, then the three-digit
				// territory number. For example, n=0 and o=2 give "12011003".
				sb.Append("1201");
				sb.Append((n+1).ToString("0"));
				sb.Append((o+1).ToString("000"));
				currentKingdom.FindChild("ButtonParent").FindChild((o+1).ToString()).FindChild("Mark/Button/Name").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("territoryinfo","iterritoryindex",sb.ToString(),LanguageMgr._Instance.getSheetLanguageString("sterritoryname"));
				MissionButtonSet(currentKingdom.FindChild("ButtonParent").FindChild((o+1).ToString()),missionCurStep,missionLastStep);
			}
				WorldOnOffSet(currentKingdom,true);
			}
			else if(n>kingdomDataCnt){
				for(int p = 0; p < currentKingdom.FindChild("ButtonParent").childCount; p++){
					sb = new System.Text.StringBuilder();
					sb.Append("1201");
					sb.Append((n+1).ToString("0"));
					sb.Append((p+1).ToString("000"));
					
					currentKingdom.FindChild("ButtonParent").FindChild((p+1).ToString()).FindChild("Mark/Button/Name").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("territoryinfo","iterritoryindex",sb.ToString(),LanguageMgr._Instance.getSheetLanguageString("sterritoryname"));
					ButtonFilterSet(currentKingdom.FindChild("ButtonParent").FindChild((p+1).ToString()));
					// Renaming the lock child to "Lock_" is the marker that touchObject checks for
					// the locked message.
					if(AutoXmlParser.Instance.getAttributeFind("territoryinfo","iterritoryindex",sb.ToString(),"iopenstage").Equals("-1")){
						Transform lockTra = currentKingdom.FindChild("ButtonParent").FindChild((p+1).ToString()).FindChild("Mark/Fiter/Lock");
						if(lockTra != null)
							lockTra.name = "Lock_";
					}
				}
				WorldOnOffSet(currentKingdom,false);
			}
			else{
								
				// In the current kingdom, o above dominionCnt is unreached and filtered, o below
				// it is finished and shows mission counts, and o equal to it shows stage progress.
				for(int o = 0; o < currentKingdom.FindChild("ButtonParent").childCount; o++){
					sb = new System.Text.StringBuilder();
					sb.Append("1201");
					sb.Append((n+1).ToString("0"));
					sb.Append((o+1).ToString("000"));
						
					if(AutoXmlParser.Instance.getAttributeFind("territoryinfo","iterritoryindex",sb.ToString(),"iopenstage").Equals("-1")){
						ButtonFilterSet(currentKingdom.FindChild("ButtonParent").FindChild((o+1).ToString()));
						Transform lockTra = currentKingdom.FindChild("ButtonParent").FindChild((o+1).ToString()).FindChild("Mark/Fiter/Lock");
						if(lockTra != null)
							lockTra.name = "Lock_";
						currentKingdom.FindChild("ButtonParent").FindChild((o+1).ToString()).FindChild("Mark/Button/Name").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("territoryinfo","iterritoryindex",sb.ToString(),LanguageMgr._Instance.getSheetLanguageString("sterritoryname"));
					}
					// This test also runs after the "-1" branch, so a button that was locked there
					// can then be re-shown by the mission or stage setters.
					if(o > dominionCnt ){
						ButtonFilterSet(currentKingdom.FindChild("ButtonParent").FindChild((o+1).ToString()));
					}
					else if(o < dominionCnt){
						int missionLastStep = UserData.userInfo.kingdomData[n].DominionList[o].MissionStageList.Count;
						int missionCurStep = 0;
						for(int p = 0; p < missionLastStep; p++){
							bool stageClear = UserData.userInfo.kingdomData[n].DominionList[o].MissionStageList[p].StageClearCount >= int.Parse(AutoXmlParser.Instance.getAttributeFind("missionstagesetup","imissionindex",UserData.userInfo.kingdomData[n].DominionList[o].MissionStageList[p].StageIndex,"ipostcondition"));
							if(stageClear){
								missionCurStep++;
							}
						}
						
						MissionButtonSet(currentKingdom.FindChild("ButtonParent").FindChild((o+1).ToString()),missionCurStep,missionLastStep);
					}
					else{
						//stage
						int stageLastStep = UserData.userInfo.kingdomData[n].DominionList[o].KingdomStageList.Count;
						int stageCurStep = UserData.userInfo.kingdomData[n].DominionList[o].ProgressStage;
						// ProgressStage minus one is passed as the stage count. For example,
						// ProgressStage 4 of 10 stages displays "S 3/10".
						StageButtonSet(currentKingdom.FindChild("ButtonParent").FindChild((o+1).ToString()),(stageCurStep-1),stageLastStep);
					}
					// The name is written for every button, including locked ones whose name was
					// already set above.
					currentKingdom.FindChild("ButtonParent").FindChild((o+1).ToString()).FindChild("Mark/Button/Name").gameObject.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("territoryinfo","iterritoryindex",sb.ToString(),LanguageMgr._Instance.getSheetLanguageString("sterritoryname"));
				}
				WorldOnOffSet(currentKingdom,true);
			}
		}
		// Turns on the third kingdom's label only when the player has at least three kingdom
		// entries.
		transform.FindChild("SK_WM_ALL/WM_003/Label").gameObject.SetActive(kingdomDataCnt>=2);
	}
	
	/// <summary>
	/// Toggles the normal "Back" and the grey "Back_G" backgrounds opposite to each other. Either
	/// child may be absent.
	/// </summary>
	private void WorldOnOffSet(Transform WM_Tra,bool isOn){
		if(WM_Tra.transform.FindChild("Back") != null){
			WM_Tra.transform.FindChild("Back").gameObject.SetActive(isOn);
		}
		if(WM_Tra.transform.FindChild("Back_G") != null){
			WM_Tra.transform.FindChild("Back_G").gameObject.SetActive(!isOn);
		}
	}

	/// <summary>
	/// Shows the filter overlay and hides both progress labels. touchObject treats an active filter
	/// as not yet reachable.
	/// </summary>
	private void ButtonFilterSet(Transform buttonTra){
		buttonTra.FindChild("Mark/Fiter").gameObject.SetActive(true);
		buttonTra.FindChild("Mark/Button/StageLabelSet").gameObject.SetActive(false);
		buttonTra.FindChild("Mark/Button/MissionLabelSet").gameObject.SetActive(false);
	}

	/// <summary>
	/// Hides the filter and shows the stage label as "S current/last".
	/// </summary>
	private void StageButtonSet(Transform buttonTra,int stageCurStep,int stageLastStep){
		buttonTra.FindChild("Mark/Fiter").gameObject.SetActive(false);
		buttonTra.FindChild("Mark/Button/StageLabelSet").gameObject.SetActive(true);
		buttonTra.FindChild("Mark/Button/MissionLabelSet").gameObject.SetActive(false);
		StringBuilder sb = new StringBuilder();
		sb.Append ("S ");
		sb.Append(stageCurStep);
		sb.Append("/");
		sb.Append(stageLastStep);
		buttonTra.FindChild("Mark/Button/StageLabelSet/Label").gameObject.GetComponent<UILabel>().text = sb.ToString();
	}
	
	/// <summary>
	/// Same layout as StageButtonSet, but shows the mission label as "M cleared/total".
	/// </summary>
	private void MissionButtonSet(Transform buttonTra,int missionCurStep,int missionLastStep){
		buttonTra.FindChild("Mark/Fiter").gameObject.SetActive(false);
		buttonTra.FindChild("Mark/Button/StageLabelSet").gameObject.SetActive(false);
		buttonTra.FindChild("Mark/Button/MissionLabelSet").gameObject.SetActive(true);
		StringBuilder sb = new StringBuilder();
		sb.Append ("M ");
		sb.Append(missionCurStep);
		sb.Append("/");
		sb.Append(missionLastStep);
		buttonTra.FindChild("Mark/Button/MissionLabelSet/Label").gameObject.GetComponent<UILabel>().text = sb.ToString();
	}
	#endregion
	
	#region Destroy
	/// <summary>
	/// Drops the references to the two materials when the component is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		iconMat = null;
		lockMat = null;
	}
	#endregion
}
