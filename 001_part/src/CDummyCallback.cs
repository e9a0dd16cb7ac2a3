using UnityEngine;

/// <summary>
/// Has the same event method names as CAnimationCallBack with empty bodies, so those animation
/// events are accepted and do nothing.
/// </summary>
public class CDummyCallback : MonoBehaviour {
	// Use this for initialization
	void Start () {
        
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void sevenCharEvent(string EventName) {
	}

    public void cameraShake() {
    }

    public void cameraMove() {
    }

    // object target fireafter 
    public void rangeSkillObjectFireTarget() {
    }

    public void rangeSkillObjectMove() {
    }

    // 새롭게 fire
    public void rangeSkillObjectFireAdd() {
    }

	public void gameSpeedControl(float speed) {
	}

    public void cameraReset() {
    }
	
	public void skillEffect(){
	}
}
