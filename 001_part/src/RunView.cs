/*
 * Coroutine Start runs a stage intro. It resets time scale, closes all UI windows, places the
 * title label to the side and sets its text to the stage, raid or mission name. For a stage or
 * mission with a clear count of zero, it looks up an opening event index. After 1.6 seconds it
 * either opens the direction scene named "D_" plus that index, loading the next map when the scene
 * ends, or loads the next map directly. labelMove1 and labelMove2 chain iTween moves that slide
 * the label to the centre and then off to the left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RunView : MonoBehaviour
{
	GameObject label;

	// Use this for initialization
	IEnumerator Start()
	{
		Time.timeScale = 1f;

		// "-1" means no event scene; it stays so for raids and for stages already cleared.
		string openEventMapIndex = "-1";

		DelegateWizard.uiAllWindowClose.Invoke();
		int[] charIndexArray = new int[5];
		int charIndex = 0;
		label = transform.FindChild("Camera/LabelParent/Label").gameObject;
		label.transform.localPosition = new Vector3(350f, 0, 0);

		// A raid or the story tab takes the name from StageSelect.StageName; otherwise the mission
		// name is read from the StageSelectPopup.
		if( Raid_Mgr._Instance.Raid || StageSelect.selectStoryTap  )
		{
			string stageName = StageSelect.StageName;

			if(!Raid_Mgr._Instance.Raid)
			{
				Debug.Log(StageSelectMapUI.CurSelectKindomIndex);
				Debug.Log(StageSelect.CurKDindex - 1);

				// CurKDindex is used one-based, hence the -1. The event index is looked up only
				// while the stage's clear count is 0.
				if(UserData.userInfo.kingdomData[StageSelectMapUI.CurSelectKindomIndex].DominionList[StageSelect.CurKDindex-1].KingdomStageList.Find(x => x.StageIndex == stageName).StageClearCount == 0)
				{
					openEventMapIndex = AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup", "istageindex", stageName, "iopeneventindex");
				}
				label.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("kingdomstagesetup", "istageindex",  stageName, LanguageMgr._Instance.getSheetLanguageString("sstagename"));
			}
			else
			{
				label.GetComponent<UILabel>().text = "레이드 - 헬카이트";
			}
		}
		else
		{
			string missionName = GameObject.Find("GameScene").transform.FindChild("UI Root/StageSelectMapUI/StageSelect/StageSelectPopup").gameObject.GetComponent<StageSelectPopup>().missionName;

			if (UserData.userInfo.kingdomData[StageSelectMapUI.CurSelectKindomIndex].DominionList[StageSelect.CurKDindex-1].MissionStageList.Find(x => x.StageIndex == missionName).StageClearCount == 0)
			{
				openEventMapIndex = AutoXmlParser.Instance.getAttributeFind("missionstagesetup", "imissionindex", GameObject.Find("GameScene").transform.FindChild("UI Root/StageSelectMapUI/StageSelect/StageSelectPopup").gameObject.GetComponent<StageSelectPopup>().missionName, "iopeneventindex");
			}

			label.GetComponent<UILabel>().text = AutoXmlParser.Instance.getAttributeFind("missionstagesetup", "imissionindex",  GameObject.Find("GameScene").transform.FindChild("UI Root/StageSelectMapUI/StageSelect/StageSelectPopup").gameObject.GetComponent<StageSelectPopup>().missionName, LanguageMgr._Instance.getSheetLanguageString("stitle"));
		}

		List<Transform> charTraList = new List<Transform>();
		for(int i=0; i < UserData.userInfo.battlePosition.Length; i++)
		{
			if(UserData.userInfo.battlePosition[i] > 0)
			{
				charIndexArray[charIndex++] = UserData.userInfo.battlePosition[i];
			}
		}

		yield return new WaitForSeconds(1.6f);

		if(openEventMapIndex != "-1")
		{
			// Builds the name from the prefix, so index 88020018 gives "D_88020018". The next map
			// loads inside the end callback.
			SI_Mgr._Instance.OpenDirScene("D_" + openEventMapIndex,
			                              new SI_Mgr.DirEnd( () => {
				Debug.Log("open : " + openEventMapIndex);
				BattleUI.My.nextMapLoad(); }));
		}
		else
		{
			BattleUI.My.nextMapLoad();
		}
	}

	void labelMove1()
	{
		// From the x of 350 set in Start, moves to local zero over 1.5 seconds after 0.6 seconds,
		// then calls labelMove2 on this object.
		iTween.MoveTo(label, iTween.Hash("position", Vector3.zero,"time", 1.5f,"delay", 0.6f,"islocal", true,
		                                 "oncomplete", "labelMove2",
		                                 "oncompletetarget", gameObject
		                                 ));
	}

	void labelMove2()
	{
		// Stops any running tween on the label, then moves local x to -700 over 3 seconds after a
		// 1 second delay.
		iTween.Stop(label);
		iTween.MoveTo(label, iTween.Hash("x", -700,"time", 3f,
		                                 "islocal", true,
		                                 "delay", 1
		                                 ));
	}
}
