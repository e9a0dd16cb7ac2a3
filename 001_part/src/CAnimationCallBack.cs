/*
 * Relays each public call on this object to the root KingdomCharacters, passing the move and shake
 * values set in the Inspector. The exception is skillEffect, which goes to the CharBattle that
 * Update looks up on the root. That lookup only happens once root is assigned, so skillEffect
 * needs at least one Update after root is set.
 */
using UnityEngine;

public class CAnimationCallBack : MonoBehaviour {
	public KingdomCharacters root;
	CharBattle battle;

    [SerializeField]
    private Vector3 moveTargetLocalPos;
    [SerializeField]
    private float moveTime;
    [SerializeField]
    private float shakeValue;
    [SerializeField]
    private float shakeTime;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// The lookup retries every frame until it succeeds, because root may be assigned after
		// this component starts.
		if(battle == null && root != null) {
			battle = root.GetComponent<CharBattle>();
		}
	}

	public void sevenCharEvent(string EventName) {
		root.sevenCharEvent(EventName);
	}

    public void cameraShake() {
        root.cameraShake(shakeValue, shakeTime);
    }

    public void cameraMove() {
        root.cameraMove(moveTime, moveTargetLocalPos);
    }

    // object target fireafter 
    public void rangeSkillObjectFireTarget() {
        root.rangeSkillObjectFireTarget();
    }

    public void rangeSkillObjectMove() {
        root.rangeSkillObjectMove(moveTime, moveTargetLocalPos);
    }

    // 새롭게 fire
    public void rangeSkillObjectFireAdd() {
        root.rangeSkillObjectFireAdd();
    }

    public void gameSpeedControl(float speed) {
        root.gameSpeedControl(speed);
    }

    public void cameraReset() {
        root.cameraReset();
    }
	 public void skillEffect(){
		battle.skillEffect();
	}
}
