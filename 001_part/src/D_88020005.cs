/*
 * Plays a story direction in which the first character starts mirrored on DirA03 while the others
 * idle, after which three monster entries are registered and NPCs spawned. At talk index 1, four
 * monsters turn round and walk to a MovPos point and its three children. At index 5, the first
 * character plays DirA04 with Idle03 queued and is mirrored back. Start sets _bEndBegaviour, and
 * DirEndBehaviour sends the first two characters to fixed targets, stops CameraAni and starts
 * EndAni. Scene objects are looked up through GameObject.Find on _strSceneName rather than through
 * this transform.
 */
using UnityEngine;
using System.Text;

public class D_88020005 : Direction_3DBase 
{
	void Start () 
	{
		Init();
		// Set right after Init and before StartDirection; this scene supplies its own
		// DirEndBehaviour.
		_bEndBegaviour = true;
		AddCharacter(new int[] {50,46});
		
		Vector3 charVec = _lstCharTra[0].transform.localScale;
		charVec.x *=-1f;
		_lstCharTra[0].transform.localScale =charVec;
		
		// Every lookup goes through GameObject.Find(_strSceneName), which finds only active
		// objects, so the scene root must be active and carry exactly that name.
		int nCharCnt = GameObject.Find(_strSceneName).transform.FindChild("Pos/MyPos").childCount;
		for(int nIdx = 0; nIdx < nCharCnt; nIdx++)
		{
			string strIdx = GameObject.Find(_strSceneName).transform.FindChild("Pos/MyPos").GetChild(nIdx).name;
			strIdx = ChangeCharIdx(strIdx);
			if(nIdx == 0)
				_lstCharTra[nIdx].GetComponent<KingdomCharacters>().animationPlay("DirA03");
			else
				_lstCharTra[nIdx].GetComponent<KingdomCharacters>().animationPlay(Dir_Mgr._Instance.GetCharDicIdleState(strIdx));
		}
		_dicMonIdx.Add("001", "15011040");
		_dicMonIdx.Add("002", "15011040");
		_dicMonIdx.Add("003", "15011040");
		AddNpc("Idle01");
		StartDirection(); 
	}

	protected override bool DirEndBehaviour()
	{
		// Both targets are children of MovPos/0001: 001 for the first character and 003 for the
		// second.
		Vector3 vecTmp = (GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0001/001")).transform.position;
		_lstCharTra[0].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
		vecTmp = (GameObject.Find(_strSceneName).transform.FindChild("Pos/MovPos/0001/003")).transform.position;
		_lstCharTra[1].GetComponent<Dir_NavMove>().targetRun(vecTmp,"Walk01");
		// Stopping a coroutine by name affects only coroutines started by name on this behaviour;
		// EndAni is started in its place.
		StopCoroutine("CameraAni");
		StartCoroutine("EndAni");

		return true;
	}
	protected override void CharBehaviour()
	{
		string strAction = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "iaction" ,_nCurTalkIdx);
		string strMove = AutoXmlParser.Instance.getXmlAttributeIndexItem(_strSheetName, "imove" ,_nCurTalkIdx);
		
		if("-1" != strMove && "-1" == strAction)
			strAction ="01";
		
		switch(_nCurTalkIdx)
		{

		// Each monster gets targetRun and then _bEndMove = false. Monster 0 walks to
		// Pos/MovPos/<imove> and monsters 1 to 3 walk to its children 001 to 003.
		case 1:
            StringBuilder sbPosName = new StringBuilder();
            sbPosName.Append("Pos/MovPos/");
            sbPosName.Append(strMove);

            Vector3 vecTmp = GameObject.Find(_strSceneName).transform.FindChild(sbPosName.ToString()).transform.position;
            Dir_NavMove navTemp = _lstMonTra[0].GetComponent<Dir_NavMove>();
            navTemp.targetRun(vecTmp, "Walk01");
            navTemp._bEndMove = false;

            // Adding 180 to the local Y euler angle turns the monster to face the other way before
            // it walks, e.g. 30 becomes 210.
            vecTmp = _lstMonTra[1].transform.localEulerAngles;
            vecTmp.y += 180f;
            _lstMonTra[1].transform.localEulerAngles = vecTmp;
            vecTmp = GameObject.Find(_strSceneName).transform.FindChild(sbPosName.ToString() + "/001").transform.position;
            navTemp = _lstMonTra[1].GetComponent<Dir_NavMove>();
            navTemp.targetRun(vecTmp, "Walk01");
            navTemp._bEndMove = false;

            vecTmp = _lstMonTra[2].transform.localEulerAngles;
            vecTmp.y += 180f;
            _lstMonTra[2].transform.localEulerAngles = vecTmp;
            vecTmp = GameObject.Find(_strSceneName).transform.FindChild(sbPosName.ToString() + "/002").transform.position;
            navTemp = _lstMonTra[2].GetComponent<Dir_NavMove>();
            navTemp.targetRun(vecTmp, "Walk01");
            navTemp._bEndMove = false;

            vecTmp = _lstMonTra[3].transform.localEulerAngles;
            vecTmp.y += 180f;
            _lstMonTra[3].transform.localEulerAngles = vecTmp;
            vecTmp = GameObject.Find(_strSceneName).transform.FindChild(sbPosName.ToString() + "/003").transform.position;
            navTemp = _lstMonTra[3].GetComponent<Dir_NavMove>();
            navTemp.targetRun(vecTmp, "Walk01");
            navTemp._bEndMove = false;
            break;
		case 5:
			_lstCharTra[0].GetComponent<KingdomCharacters>().animationPlay("DirA04");
			// Idle03 is queued on every child of the animation group so it follows DirA04.
			for(int i = 0; i < _lstCharTra[0].GetComponent<KingdomCharacters>().animationgroup.childCount; ++i)
			{
				_lstCharTra[0].GetComponent<KingdomCharacters>().animationgroup.GetChild(i).animation.PlayQueued(TorroRo.YMManager.my.aniDic["Idle03"]);
			}

			// Negating localScale.x a second time undoes the mirror applied in Start, e.g. -1 goes
			// back to 1.
			Vector3 charVec = _lstCharTra[0].transform.localScale;
				charVec.x *=-1f;
			_lstCharTra[0].transform.localScale = charVec;
			break;
		}
	}
}
