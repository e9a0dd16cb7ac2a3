/*
 * Spawns three characters and the NPCs and clears _bEndMove on all of them. Every monster starts
 * on Lose01 with Lose02 queued behind it. At talk index 2 the three monsters are turned and all
 * sent to the same MovPos/0001 point. _bEndBegaviour is set before Init is called.
 */
using UnityEngine;

public class D_88020008 : Direction_3DBase 
{
	void Start () 
	{
		_bEndBegaviour = true;
		Init();
		AddCharacter(new int[] {46,46,46});
		
		_lstCharTra[0].GetComponent<Dir_NavMove>()._bEndMove = false;
		_lstCharTra[1].GetComponent<Dir_NavMove>()._bEndMove = false;
		_lstCharTra[2].GetComponent<Dir_NavMove>()._bEndMove = false;
		CharDefaultStand();
		AddNpc("Idle01");
	
		for(int i = 0; i < _lstMonTra.Count; ++i)
		{
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove = false;
			// Play starts Lose01 at once, and PlayQueued holds Lose02 until Lose01 finishes.
			_lstMonTra[i].gameObject.animation.Play(TorroRo.YMManager.my.aniDic["Lose01"]);
			_lstMonTra[i].gameObject.animation.PlayQueued(TorroRo.YMManager.my.aniDic["Lose02"]);
		}
		StartDirection(); 
	
	}
	
	protected override void CharBehaviour()
	{
		switch(_nCurTalkIdx)
		{
		case 2:
			Vector3 vecTmp = _lstMonTra[0].transform.localEulerAngles;
			vecTmp.y +=180f;
			_lstMonTra[0].transform.localEulerAngles +=vecTmp;
			// All three monsters share the one target MovPos/0001, looked up again for each of
			// them.
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0001").transform.position;			
			_lstMonTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");

			vecTmp = _lstMonTra[1].transform.localEulerAngles;
			vecTmp.y +=180f;
			_lstMonTra[1].transform.localEulerAngles +=vecTmp;
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0001").transform.position;			
			_lstMonTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");

			vecTmp = _lstMonTra[2].transform.localEulerAngles;
			vecTmp.y +=180f;
			_lstMonTra[2].transform.localEulerAngles +=vecTmp;
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0001").transform.position;			
			_lstMonTra[2].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			break;
		}
		
	}
}
