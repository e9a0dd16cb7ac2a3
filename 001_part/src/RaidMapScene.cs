/*
 * Runs the raid map scene. On start it closes open windows, shows the stage-select UI with its
 * right part hidden, and records this level's name in lastStageMap. Enabling the object starts a
 * randomly chosen looping track, and disabling it stops the music. Touch callbacks either load the
 * raid room or show an OK popup, while press and release pass hover state on to a matching button.
 */
using UnityEngine;

public class RaidMapScene : MonoBehaviour
{
	/// <summary>
	/// 마지막으로 이동했던 레이드맵의 이름
	/// </summary>
	/// 
	public static string lastStageMap = null;
	
	void Start ()
	{
		try
		{
			// A NullReferenceException from closing windows is caught, so Start goes on to the map
			// setup.
			DelegateWizard.uiAllWindowClose();
		}
		catch(System.NullReferenceException e)
		{
		}

		GameObject go = GameObject.Find("GameScene").transform.FindChild("UI Root/StageSelectMapUI").gameObject;
		go.SetActive(true);
		go.transform.FindChild("right").gameObject.SetActive(false);
		
		// The static keeps the current scene's name after this scene unloads.
		lastStageMap = Application.loadedLevelName;
	}
	
	void OnEnable()
	{
		// Random.value times 10000, mod 5, plus 1 picks a track from 1 to 5; for example, 0.4567
		// gives 4567 % 5 + 1 = 3, so "Epic_3".
		SoundManager.my.bgmSoundPlay ("Epic_" + ((int)(Random.value * 10000) % 5 + 1).ToString (), true);
	}
	void OnDisable()
	{
		SoundManager.my.bgmSoundStop ();
		SoundManager.my.bgmSoundStop ();
	}


	void touchObject(GameObject go)
	{
		if (go.transform.parent == null)
			return;
		// Only an object named "1" opens the raid room; any other touched object with a parent
		// gets the popup.
		if("1" == go.name)
		{
			BlackScreenLoad.levelLoad ("Raid Room");
		}
		else
		{
			PublicPopup.okPopupOpen ("입장하실 수 없습니다.");
		}
				
	}
		
	void pressObject(GameObject go)
	{
		if (go.transform.parent == null)
			return;
		string subName = go.transform.parent.name;
		if( subName.Equals("Collider") )
		{
			// The collider and its visual button share a name. The button sits under ButtonParent,
			// beside the Collider parent, and receives OnHover true on press.
			GameObject objTempSelect = go.transform.parent.parent.FindChild("ButtonParent").FindChild(go.name).gameObject;
			
			if(objTempSelect != null)
			{
				UIButtonScale sel = objTempSelect.GetComponent<UIButtonScale>();
				sel.SendMessage("OnHover", true);
			}
		}
	}
	
	void releaseObject(GameObject go)
	{
		if (go.transform.parent == null)
			return;
		string subName = go.transform.parent.name;
		if( subName.Equals("Collider") )
		{
			GameObject objTempSelect = go.transform.parent.parent.FindChild("ButtonParent").FindChild(go.name).gameObject;
			
			if(objTempSelect != null)
			{
				UIButtonScale sel = objTempSelect.GetComponent<UIButtonScale>();
				// OnHover false undoes the press effect on the same button.
				sel.SendMessage("OnHover", false);
			}
		}
	}
	void cloudPosSet(){
		// Takes the world x of the screen's left edge from Main Camera, then places Cloud_L at x
		// and Cloud_R at -x.
		float pos = transform.FindChild ("Main Camera").gameObject.camera.ScreenToWorldPoint (Vector3.zero).x;
		transform.FindChild ("Main Camera/Cloud/Cloud_L").localPosition = new Vector3 (pos, 0, 0);
		transform.FindChild ("Main Camera/Cloud/Cloud_R").localPosition = new Vector3 (-pos, 0, 0);
	}
}
