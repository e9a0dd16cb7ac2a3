using UnityEngine;
using PathologicalGames;


public class BattleCoin : MonoBehaviour {
	private static GameObject bag;
	private Renderer shadowRenderer;
	private static UILabel goldPointLabel;
	/// <summary>
	/// This is the coin value still to collect. A Gold coin takes off 50 and any other coin takes
	/// off 1. Once it drops to zero or below, the stage ends.
	/// </summary>
	public static int coinNum = 0;
	private static Vector3 bagPos = Vector3.zero;
	private static string sceneName = string.Empty;
	
	#region Properties
	//자주 접근하기 때문에 프로퍼티로 캐시해둔다.
	public static UILabel GoldPointLabel {
		get {
			// Unity's == null is also true after a scene load destroys the cached label, so the
			// label is looked up again.
			if(goldPointLabel == null)
			{
				goldPointLabel = GameObject.Find("GameScene").transform.FindChild("UI Root/BattleUI/X_Label/GoldPointLabel").GetComponent<UILabel>();
			}
			return goldPointLabel;
		}
	}
	
	//자주 접근하기 때문에 프로퍼티로 캐시해둔다.
	private Renderer ShadowRend
	{
		get{
			if(shadowRenderer == null)
				shadowRenderer = ((MeshRenderer)transform.FindChild("Shadow").GetComponent<MeshRenderer>()).renderer;
			return shadowRenderer;
		}
	}
	
	//자주 접근하기 때문에 프로퍼티로 캐시해둔다.
	private static GameObject Bag{
		get{
			if(bag == null)
			{
				bag = BattleUI.My.transform.FindChild("Bag").gameObject;
			}
			return bag;
		}
	}
	
	//Scene이 바뀌지 않았을 때 다시 계산할 필요 없기 떄문에,
	//없을 때만 다시 계산해준다.
	public static Vector3 BagPos {
		get
		{
			// The position is worked out once per loaded scene and reused while the level name
			// stays the same.
			if(sceneName != Application.loadedLevelName)
			{
				sceneName = Application.loadedLevelName;
				//UI에서 Bag(Coin Back gameObject) 스크린 좌표를 월드좌표로 계산
				Vector3 temp = GameObject.Find("GameScene").transform.FindChild("UI Root/UI Camera").camera.WorldToViewportPoint(Bag.transform.position);
				//거리를 20미터로 지정한다.
				temp.z = 20;
				//UICamera에서 계산한 위치를 Camera기준의 월드 위치로 변환.
				bagPos = BattleStage.battleStage.transform.FindChild("Mapinfo/Camera/Game Camera/UI Camera").gameObject.camera.ViewportToWorldPoint(temp);
			}
			
			return bagPos;
		}
	}
	#endregion
	
	//ActiveOn
	//Pool에서 소환될 때 호출하는 함수인데
	//coin의 경우 그림자가 있기 때문에 그림자 메테리얼을 다시 on 해준다.
	private void OnEnable () {
		ShadowRend.enabled = true;
	}
	
	//bag에 집어넣는 동작
	private void bagGo () {
		//그림자를 끈다.
		ShadowRend.enabled = false;
		//파티클 위치문제 해결
		//풀매니저 안으로 들어감.
		this.transform.parent = GameObject.Find("PoolManager").transform;
		// Resets timeScale to 1 so the flight plays at normal speed.
		Time.timeScale = 1;
		iTween.Stop(this.gameObject);
		// Random.value is in [0,1], so the flight takes 0.25 to 0.45 seconds. iTween calls end()
		// when the coin arrives.
		iTween.MoveTo(gameObject, iTween.Hash( "position", BagPos, "time", 0.45f - UnityEngine.Random.value * 0.2f, "easetype", iTween.EaseType.easeInQuad,"oncomplete","end"));
	}
	
	//Coin인지 Gold인지에 따라 처리를 다르게 해준다.
	//다먹으면 중지하라는 메시지를 보낸다.
	private void end()
	{
		if(this.name.Contains("Gold"))
		{
			// The label text must parse as an int, or int.Parse throws.
			GoldPointLabel.text = (int.Parse(GoldPointLabel.text) + 50).ToString();
			coinNum -= 50;
		}
		else
		{
			GoldPointLabel.text = (int.Parse(GoldPointLabel.text) + 1).ToString();
			coinNum--;
		}
		
		SoundManager.my.effectSoundPlay("get_gold");
		
		// A coin landing while value remains only despawns. The coin that brings the count to zero
		// or below also ends the stage.
		if(coinNum > 0)
		{
			iTween.Stop(this.gameObject);
			BattleUI.My.timerStop();
			if(!Bag.animation.isPlaying)
			{
				Bag.animation.Play();
			}
			PoolManager.Pools["PoolManager"].Despawn(this.transform);
		}
		else
		{
			iTween.Stop(this.gameObject);
			BattleUI.My.timerStop();
			if(!Bag.animation.isPlaying)
			{
				Bag.animation.Play();
			}
			BattleStage.battleStage.stageEnd();
			PoolManager.Pools["PoolManager"].Despawn(this.transform);
		}
	}
	
	//움직임을 멈춥니다 + 코인이 이상한 곳으로 안가게 끊습니다.
	private void OnLevelWasLoaded () {
		//중지
		iTween.Stop(this.gameObject);
		PoolManager.Pools["PoolManager"].Despawn(this.transform);
	}
}
