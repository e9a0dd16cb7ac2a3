/*
 * Drives the battle camera with iTween. move flies it to a point offset in the target's own axes
 * while looking at the target, and shake jiggles it in local X and Y. reset tweens it back to the
 * local pose taken in OnEnable, restores game speed, and calls resetBack when done. The component
 * is added on first access to My and forgotten on disable, so the next access adds a fresh one.
 */
using UnityEngine;
using TorroRo;

public class CameraTween : MonoBehaviour {
	
	private static CameraTween my;
	
	public static CameraTween My{
		get{
				if(my == null){
								GameObject go = GameObject.Find("BattleMapRoot");
								if(go == null){
										return null;
								}
								Transform cameraTra = GameObject.Find("BattleMapRoot").transform.FindChild("Mapinfo/Camera/Game Camera");
								if(cameraTra==null){
										return null;
								}						
							my = cameraTra.gameObject.AddComponent<CameraTween>();
				}
				return my;
		}
	}
		
	private Vector3 startPos;
		
	private Vector3 rot;
	
	public void startPosSet(Vector3 v){
		startPos = v;
	}
		
	void OnEnable () {
		startPos = this.transform.localPosition;
		rot = this.transform.localEulerAngles;
	}
		
	void OnDisable()
	{
		my = null;
	}
	
	public void shake(GameObject target, ShakeLevel shakelevel){
		iTween.ShakePosition(this.gameObject, iTween.Hash("amount", new Vector3(shakelevel.ShakeValue, shakelevel.ShakeValue, 0), "islocal", true, "time", shakelevel.ShakeTime));
	}
	
	public void move(GameObject target, cameraMoveInfo moveinfo){
		iTween.Stop (this.gameObject);
		// Offsets use the target's axes, e.g. Pos (0, 2, -5) puts the camera 2 units above and 5
		// behind the target.
		iTween.MoveTo (this.gameObject, iTween.Hash ("looktime", 0.03f,"position",target.transform.position + (target.transform.right * moveinfo.Pos.x) + (target.transform.up * moveinfo.Pos.y) + (target.transform.forward * moveinfo.Pos.z),"time",moveinfo.Time,"looktarget",target.transform));
	}
	
	public void reset() {
		
		iTween.Stop (this.gameObject);
		iTween.MoveTo (this.gameObject, iTween.Hash ("islocal", true, "position", startPos, "time", 0.5f, "oncomplete", "resetBack"));
		iTween.RotateTo(this.gameObject, iTween.Hash("islocal", true, "time", 0.5f, "rotation", rot));
		Time.timeScale = UserData.userInfo.GameSpeed;
	}
	
	public void resetBack()
	{
		BattleStage.battleStage.setBackMatName(Application.loadedLevelName);
	}
	
}
