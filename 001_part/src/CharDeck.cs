/*
 * Switches this object between two modes: a defence mode, where its NavMeshAgent dashes it to a
 * numbered slot under a deck, and a stay mode, where a MainNavMove or TutorialDefenceNavMove
 * component drives it. The two modes hand over to each other by toggling that component, the box
 * collider and the smMove coroutine. Set TargetDefSlot before calling SetHeroDefenceMode, because
 * the slot path uses it.
 */
using UnityEngine;
using System.Collections;
using TorroRo;
public class CharDeck : MonoBehaviour {

	Transform target;

	int nTargetDefSlot = -1;
	public int TargetDefSlot{
		get{
			return nTargetDefSlot;
		}
		set{
			nTargetDefSlot = value;
		}
	}

	NavMeshAgent nma;


	public void SetHeroDefenceMode(Transform deck){

		Transform tTemps = deck.FindChild("Arrangement/Arrangement/Pos/My/"+nTargetDefSlot);

		if(nma==null)
			nma = GetComponent<NavMeshAgent>();

		transform.parent = tTemps;
		nma.SetDestination(tTemps.position);
		// Speed scales with distance, so the dash takes about half a second; for example, 4 units
		// gives a speed of 8.
		nma.speed = Vector3.Distance(transform.position,tTemps.position)*2;

		gameObject.animation.Play(YMManager.my.aniDic["Dash01"]);
		if(GetComponent<MainNavMove>() != null)
		{
			GetComponent<MainNavMove>().enabled = false;
		}
		else
		{
			GetComponent<TutorialDefenceNavMove>().enabled = false;
		}
		StopCoroutine("smMove");
		StartCoroutine("smMove",tTemps.position);
		
	}

	IEnumerator smMove(Vector3 targetPos){
		if(nma==null)
			nma = GetComponent<NavMeshAgent>();
		float distance = nma.speed  * 0.1f;

		float fWaitTime = 1;
		// Snaps into place once within a tenth of a second's travel (speed 8 gives 0.8 units) or
		// after about one second.
		while(Vector3.Distance(transform.position,targetPos) > distance && fWaitTime>0)
		{
			yield return new WaitForSeconds(0.1f);
			fWaitTime-=0.1f;
		}
		GetComponent<BoxCollider>().enabled = true;
		GetComponent<NavMeshAgent>().speed = 0;
		transform.position = targetPos;
		transform.localEulerAngles = Vector3.zero;
		animation.Play(YMManager.my.aniDic["Idle01"]);
	}

	public void SetHeroStayMode(Transform target){
		transform.parent = target;

		GetComponent<BoxCollider>().enabled = false;
		if(GetComponent<MainNavMove>())
		{
			GetComponent<MainNavMove>().enabled = true;
			GetComponent<MainNavMove>().key = target.parent.name;
			GetComponent<MainNavMove>().Start();
		}
		else
		{
			GetComponent<TutorialDefenceNavMove>().enabled = true;
			GetComponent<TutorialDefenceNavMove>().key = target.parent.name;
			GetComponent<TutorialDefenceNavMove>().Start();
		}
		if(nma==null)
			nma = GetComponent<NavMeshAgent>();
		nma.speed = 0.35f;
		gameObject.animation.Play(YMManager.my.aniDic["Walk01"]);

		// Stopping smMove keeps a pending snap from overwriting the stay-mode speed, position and
		// animation set above.
		StopCoroutine("smMove");
	}

}
