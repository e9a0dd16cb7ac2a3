/*
 * Sets up and plays one story direction scene. Start builds the cast, mirrors the first character,
 * gives each character its opening animation from the Pos/MyPos children, registers three monster
 * entries before spawning NPCs, freezes the monsters and then starts the direction. CharBehaviour
 * reads the current talk index and acts only at 6, where the first character plays a queued
 * animation pair, and at 9, where four monsters walk to MovPos targets. EndDirection clears the
 * story state, hides the camera-move object and asks SI_Mgr for the next scene.
 */
using UnityEngine;
using System.Text;

public class D_88020004 : Direction_3DBase 
{
	void Start () 
	{
		Init();
		AddCharacter(new int[] {49,46});

		// Negating localScale.x mirrors the first spawned character horizontally, e.g. a scale of
		// (1,1,1) becomes (-1,1,1).
		Vector3 charVec = _lstCharTra[0].transform.localScale;
		charVec.x *=-1f;
		_lstCharTra[0].transform.localScale =charVec;
		
		// The loop indexes _lstCharTra by child position, so it needs at least as many characters
		// as Pos/MyPos has children; the child name, passed through ChangeCharIdx, is the key for
		// the idle lookup.
		int nCharCnt = this.transform.FindChild("Pos/MyPos").childCount;
		for(int nIdx = 0; nIdx < nCharCnt; nIdx++)
		{
			string strIdx = this.transform.FindChild("Pos/MyPos").GetChild(nIdx).name;
			strIdx = ChangeCharIdx(strIdx);
			// Only the first character gets the fixed DirA01 animation; every other one gets the
			// idle state stored for its key.
			if(nIdx == 0)
				_lstCharTra[nIdx].GetComponent<KingdomCharacters>().animationPlay("DirA01");
			else
				_lstCharTra[nIdx].GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strIdx));
		}

		// These entries are filled in before AddNpc is called.
		_dicMonIdx.Add("001", "15011040");
		_dicMonIdx.Add("002", "15011040");
		_dicMonIdx.Add("003", "15011040");
		AddNpc("Idle01");

		// Every monster's legacy animation is stopped right after spawning, so they stand frozen
		// until a later talk index moves them.
		for(int i = 0; i <_lstMonTra.Count; ++i)		
			_lstMonTra[i].gameObject.animation.Stop();

		StartDirection(); 
	}

	protected override void CharBehaviour()
	{
		string strAction = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "iaction" ,_nCurTalkIdx);
		string strMove = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "imove" ,_nCurTalkIdx);

		// A row that has a move target but no action (-1) falls back to action 01.
		if("-1" != strMove && "-1" == strAction)
			strAction ="01";

		switch(_nCurTalkIdx)
		{
		case 6:
			_lstCharTra[0].GetComponent<KingdomCharacters>().animationPlay("DirA02");
			// Each child of the animation group queues DirA03 to start once its current clip ends.
			for(int i = 0; i < _lstCharTra[0].GetComponent<KingdomCharacters>().animationgroup.childCount; ++i)
			{
				_lstCharTra[0].GetComponent<KingdomCharacters>().animationgroup.GetChild(i).animation.PlayQueued(TorroRo.YMManager.my.aniDic["DirA03"]);
			}
			break;
		case 9:
			strAction=Dir_Mgr._Instance.XmlToAni(strAction);

			// Targets come from the row's imove value: monster 0 goes to Pos/MovPos/<imove> itself
			// and monsters 1 to 3 go to its children 001, 002 and 003. For example, imove 0002
			// sends monster 1 to Pos/MovPos/0002/001. _lstMonTra needs at least four entries here.
			StringBuilder sbPosName = new StringBuilder();
			sbPosName.Append("Pos/MovPos/");
			sbPosName.Append(strMove);
			StringBuilder sb = new StringBuilder();

			Vector3 vecTmp = this.transform.FindChild(sbPosName.ToString()).transform.position;
			_lstMonTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");

			sb.Append(sbPosName.ToString());
			sb.Append("/001"); 
			vecTmp = this.transform.FindChild(sb.ToString()).transform.position;
			_lstMonTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
			sb=new StringBuilder();
				
			sb.Append(sbPosName.ToString());
			sb.Append("/002"); 
			vecTmp = this.transform.FindChild(sb.ToString()).transform.position;
			_lstMonTra[2].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");

			sb=new StringBuilder();
				
			sb.Append(sbPosName.ToString());
			sb.Append("/003"); 
			vecTmp = this.transform.FindChild(sb.ToString()).transform.position;
			_lstMonTra[3].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
				
			_bMoveEndTalk =true;
			break;

		}
	}

	
	protected override void EndDirection()
	{
		// The state is reset before the camera object is hidden and the next scene is requested.
		_eState = E_STORY_STATE.QS_NONE;
		this.transform.FindChild("D_Camera_move").gameObject.SetActive(false);
		SI_Mgr._Instance.DirNextScene();
	}

}
