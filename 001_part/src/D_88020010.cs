/*
 * Spawns three characters and the NPCs with _bEndMove cleared, and sets the monsters on Lose02. At
 * talk index 14 monster 1 is turned and walked to MovPos/0004. At 15 and 16 ReplaceCharDic is
 * called for the speaker, and character 1 or 2 switches to its idle state. At 17 monster 1's Y
 * rotation is reset to 0, and at 22 every monster replays Lose01 with Lose02 queued.
 */
using UnityEngine;

public class D_88020010 : Direction_3DBase 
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
			_lstMonTra[i].gameObject.animation.Play(TorroRo.YMManager.my.aniDic["Lose02"]);
		}
		StartDirection(); 
	
	}
	
	protected override void CharBehaviour()
	{
		string strName = GetCharIdx();
		switch(_nCurTalkIdx)
		{

		case 14:
			Vector3 vecTmp = _lstMonTra[1].transform.localEulerAngles;
			vecTmp.y +=180f;
			_lstMonTra[1].transform.localEulerAngles +=vecTmp;
			vecTmp = GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0004").transform.position;			
			_lstMonTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			break;
		case 15:
			// ReplaceCharDic is called before the idle state is looked up, so the lookup sees
			// whatever it changed. A character without KingdomCharacters plays the clip through
			// its Animation component.
			Dir_Mgr._Instance.ReplaceCharDic(strName, true);
			if(null != _lstCharTra[1].GetComponent<KingdomCharacters>())
				_lstCharTra[1].GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strName));
			else
				_lstCharTra[1].gameObject.animation.Play(TorroRo.YMManager.my.aniDic[Dir_Mgr._Instance.GetCharDicIdleState(strName)]);
			break;
		case 16:
			Dir_Mgr._Instance.ReplaceCharDic(strName, true);
			if(null != _lstCharTra[2].GetComponent<KingdomCharacters>())
				_lstCharTra[2].GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strName));
			else
				_lstCharTra[2].gameObject.animation.Play(TorroRo.YMManager.my.aniDic[Dir_Mgr._Instance.GetCharDicIdleState(strName)]);
			break;
		case 17:
			// Setting Y to 0 instead of subtracting makes the result independent of the turn made
			// at index 14.
			Vector3 rot = _lstMonTra[1].transform.localEulerAngles;
			rot.y =0;
			_lstMonTra[1].transform.localEulerAngles = rot;
			break;
		case 22:
			// Play restarts Lose01 on each monster and Lose02 is queued behind it, repeating the
			// pair after the earlier moves.
			for(int i = 0; i < _lstMonTra.Count; ++i)
			{
				_lstMonTra[i].gameObject.animation.Play(TorroRo.YMManager.my.aniDic["Lose01"]);
				_lstMonTra[i].gameObject.animation.PlayQueued(TorroRo.YMManager.my.aniDic["Lose02"]);
			}
			break;
		}
		
	}

}
