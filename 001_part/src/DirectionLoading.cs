/*
 * Shows a loading screen with a fill gauge and a device activity indicator while LevelLoader loads
 * a scene in the background. StartLoading finds the sprites and starts both coroutines. Update and
 * FixedUpdate then copy _fPercent into the gauge every frame, so they rely on StartLoading having
 * assigned _sprGauge.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DirectionLoading : MonoBehaviour {
	private UISprite _sprBackground1;
	private UISprite _sprGauge;
	private float _fPercent;

	private string _strSceneName = string.Empty;
	
	private static string[] _strarrBackground = {
		"Loading1", "Opening_Loading1", "Opening_Loading1_",
		"Loading2", "Opening_Loading2", "Opening_Loading2_",
		"Loading3", "Opening_Loading3", "Opening_Loading3_",
		"Loading4", "Opening_Loading4", "Opening_Loading4_",
		"Loading5", "Opening_Loading5", "Opening_Loading5_",
		"Loading6", "Opening_Loading6", "Opening_Loading6_"
	};

	void onEnable() {
	}
	
	void Update() {
		_sprGauge.fillAmount = _fPercent;
	}

	void FixedUpdate() {
		_sprGauge.fillAmount = _fPercent;
	}

	public void StartLoading(string strSceneName) {
		_sprBackground1 = GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/DirectionLoading/Background_1").GetComponent<UISprite>();
		_sprGauge = GameObject.Find("GameScene").transform.FindChild("UI Root/SI_UI/DirectionLoading/GaugeBack/Gauge").GetComponent<UISprite>();

		_strSceneName = strSceneName;
		_sprGauge.fillAmount = 0;
		StartCoroutine("StartLoad");
		StartCoroutine("StartIndicator");
	}
	/// <summary>
	/// Polls each frame until LevelLoader exposes its AsyncOperation, then holds scene activation.
	/// Unity stops reporting progress at 0.9 while activation is held, so 0.9 is treated as loaded.
	/// Below that, the gauge leads the real value by 0.1, capped at 1; for example, progress 0.5
	/// shows 0.6.
	/// </summary>
	private IEnumerator StartLoad() {
		LevelLoader.My.LoadLevelAsync(_strSceneName);
		AsyncOperation async = null;

		while( async == null){
			async = LevelLoader.My.ao;
			yield return null;
		}

		async.allowSceneActivation = false;

		while(async.isDone == false){
			Debug.Log (async.progress);
			_sprGauge.fillAmount = async.progress;
			if(0.9f <= async.progress) {
				StopIndicator();
				async.allowSceneActivation = true;
				// The Tutorial_001 scene hides this loading screen itself in its own Start.
				if("Tutorial_001" != _strSceneName) {
					gameObject.SetActive(false);
				}
				StopCoroutine("StartLoad");
			}
			else {
				_fPercent = async.progress + 0.1f;
				if(1 < _fPercent) {
					_fPercent = 1.0f;
				}
			}
			yield return null;
		}
		yield return null;
	}

	void ChangeBackgound()
	{
	}

	/// <summary>
	/// The indicator keeps running after this coroutine ends; only StopIndicator turns it off.
	/// </summary>
	private IEnumerator StartIndicator() {
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();
		yield return new WaitForSeconds(0);
	}
	private void StopIndicator() {
		StopCoroutine("StartIndicator");
		Handheld.StopActivityIndicator();
	}
}
