/*
 * Stages a scene in which the party turns toward one another, changes form and faces a summoned
 * monster, after which five more monsters appear. Start spawns six characters and one monster,
 * which stays hidden and mirrored until case 7 reveals it. Case 14 fills _vecarrMonPos and starts
 * AppearMonster; each run of AppearMonster calls CreateMonster once, counts the spawn in _nMonCnt
 * and restarts itself until five monsters exist. CreateMonster appends each new monster to
 * _lstMonTra, so the list grows from one entry to six.
 */
using UnityEngine;
using System.Collections;
using TorroRo;

public class D_88020026 : Direction_2DBase
{
	/// <summary>
	/// Counts the extra monsters spawned so far. It starts at 0, indexes _vecarrMonPos and is never
	/// reset, so at most five are ever spawned.
	/// </summary>
	int _nMonCnt;
	/// <summary>
	/// Holds the five spawn spots filled in case 14; they must be set before AppearMonster runs.
	/// </summary>
	Vector3[] _vecarrMonPos;
	
	void Start ()
	{
		base._bEndBegaviour = true;
		
		_fCharScale = 1.2f;		
		base.Init();
		
		int nCount = 6;
		
		_tCharInfo = new T_CHAR_INFO[nCount];
		_tCharInfo[0].strIdx	= "13010001";
		_tCharInfo[0].vecPos	= new Vector3(-2.3f,0.175f,-1.5f);
		_tCharInfo[0].nAniCnt	= 46;		
		_tCharInfo[1].strIdx	= "13020001";
		_tCharInfo[1].vecPos	= new Vector3(-2.5f,0.175f,-3.0f);
		_tCharInfo[1].nAniCnt	= 46;	
		_tCharInfo[2].strIdx	= "13030001";
		_tCharInfo[2].vecPos	= new Vector3(-3.3f,0.175f,-4.5f);
		_tCharInfo[2].nAniCnt	= 46;		
		_tCharInfo[3].strIdx	= "13040001";
		_tCharInfo[3].vecPos	= new Vector3(-3.1f,0.175f,-0.0f);
		_tCharInfo[3].nAniCnt	= 46;	
		_tCharInfo[4].strIdx	= "13050001";
		_tCharInfo[4].vecPos	= new Vector3(-3.6f,0.175f,-1.5f);
		_tCharInfo[4].nAniCnt	= 46;		
		_tCharInfo[5].strIdx	= "13060001";
		_tCharInfo[5].vecPos	= new Vector3(-3.6f,0.175f,-3.0f);
		_tCharInfo[5].nAniCnt	= 46;
		base.AddCharacter();
		CharDefaultStand();
		
		nCount = 1;
		
		_fCharScale = 1.4f;
		
		_tMonInfo = new T_CHAR_INFO[nCount];
		_tMonInfo[0].strIdx	= "15011077";
		_tMonInfo[0].vecPos	= new Vector3(1.7f,0.175f,-2.8f);
		_tMonInfo[0].nAniCnt	= 0;

		base.AddNpc("Idle01");
		// Monster 0 is hidden as soon as it is spawned, and case 7 reactivates it.
		_lstMonTra[0].gameObject.SetActive(false);
		
		for (int i = 0; i < _lstMonTra.Count; ++i) 
		{
			_lstMonTra[i].GetComponent<Dir_NavMove>()._bEndMove = false;
		}
		
		Vector3 v = _lstMonTra[0].transform.localScale;
		// Negating x mirrors monster 0, which matches the -1 x scale that CreateMonster gives the
		// extra monsters.
		v.x *= -1;
		_lstMonTra[0].transform.localScale = v;
		
		StartDirection();
	}
	
	// 캐릭터 연출
	protected override void CharBehaviour()
	{
		string strIdx = GetCharIdx();
		
		switch(_nCurTalkIdx)
		{
			case 0:
			Vector3 v = _lstCharTra[0].transform.localEulerAngles;
			v.y = 140;
			_lstCharTra[0].transform.localEulerAngles = v;
			break;
			
			case 1:
			v = _lstCharTra[1].transform.localEulerAngles;
			v.y = 40;
			_lstCharTra[1].transform.localEulerAngles = v;
			break;
			
			case 2:
			v = _lstCharTra[2].transform.localEulerAngles;
			v.y = 140;
			_lstCharTra[2].transform.localEulerAngles = v;
			break;
			
			case 3:
			v = _lstCharTra[3].transform.localEulerAngles;
			v.y = 40;
			_lstCharTra[3].transform.localEulerAngles = v;
			break;
			
			case 4:
			v = _lstCharTra[1].transform.localEulerAngles;
			v.y = 230;
			_lstCharTra[1].transform.localEulerAngles = v;
			break;
			
			case 7:
			// The loop is fixed at six, matching the six characters added in Start. Each character
			// turns to y 120, passes its index through ChangeCharIdx and plays the idle clip
			// mapped to the changed index.
			for( int i=0; i<6; ++i )
			{
				v = _lstCharTra[i].transform.localEulerAngles;
				v.y = 120;
				_lstCharTra[i].transform.localEulerAngles = v;				
				string strChange = ChangeCharIdx( _tCharInfo[i].strIdx );

				Dir_Mgr._Instance.ReplaceCharDic( strChange, true );
				_lstCharTra[i].gameObject.animation.Play( YMManager.my.aniDic[Dir_Mgr._Instance.GetCharDicIdleState(strChange)] );
			}
			_lstMonTra[0].gameObject.SetActive(true);
			_lstMonTra[0].gameObject.animation.Play( YMManager.my.aniDic["Summon01"] );
			_lstMonTra[0].gameObject.animation.PlayQueued( YMManager.my.aniDic["Idle01"] );
			break;
			
			case 14:
			StopCoroutine("CameraAni");
			// _bMoveEndTalk stays raised while the monsters appear, and AppearMonster clears it
			// once all five exist.
			_bMoveEndTalk = true;
			
			_vecarrMonPos = new Vector3[5];
			_vecarrMonPos[0] = new Vector3(4.2f, 0.175f, -2.5f);
			_vecarrMonPos[1] = new Vector3(4.0f, 0.175f, -0.5f);
			_vecarrMonPos[2] = new Vector3(3.2f, 0.175f, -1.8f);
			_vecarrMonPos[3] = new Vector3(3.4f, 0.175f, -3.8f);
			_vecarrMonPos[4] = new Vector3(4.4f, 0.175f, -4.5f);
		
			StartCoroutine("AppearMonster");
			break;
		}	
	}
	
	IEnumerator AppearMonster()
	{
		// Each run spawns one monster, waits 0.35 s and restarts. As _nMonCnt goes from 0 to 5,
		// five monsters appear about 0.35 s apart, and the sixth run takes the else branch.
		if( _nMonCnt < 5 )
		{
			CreateMonster();
			
			yield return new WaitForSeconds(0.35f);	
			
			++_nMonCnt;
			
			// Restarting by name begins a fresh run, which sees the incremented count.
			StopCoroutine("AppearMonster");
			StartCoroutine("AppearMonster");
			yield return null;
		}
		else
		{
			// Clearing the flag and starting BubbleFadeIn resumes the dialogue after the last
			// spawn.
			_bMoveEndTalk = false;
			StartCoroutine("BubbleFadeIn");
			yield return null;
		}
	}
	
	void CreateMonster()
	{
		string strIdx = "15011001";
		// The prefab is looked up by key in YMManager.my.prefabDic and instantiated.
		Transform obj = Instantiate(YMManager.my.prefabDic[strIdx.ToString()] as GameObject).transform;
		
		_lstMonTra.Add( obj );		
		// The object stays inactive while it is parented and placed, and it is shown only after
		// its components have been adjusted.
		obj.gameObject.SetActive(false);
		
		obj.parent = GameObject.Find(_strSceneName).transform.FindChild("Monster");	
		// The position comes from _vecarrMonPos at the current count; for example, the first
		// monster lands at (4.2, 0.175, -2.5).
		obj.localPosition = _vecarrMonPos[ _nMonCnt ];
		obj.localEulerAngles = new Vector3(0.0f,-90.0f,0.0f);
		obj.localScale = new Vector3(-1.0f,1.0f,1.0f);
		
		// Removes the CharBattle and state machine components from the clone; Unity completes this
		// removal at the end of the frame.
		DestroyObject(obj.gameObject.GetComponent<CharBattle>());
		DestroyObject(obj.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
		
		// Strips the "(Clone)" suffix that Unity adds to the names of instantiated objects.
		obj.name = obj.name.Replace("(Clone)",string.Empty);

		obj.gameObject.SetActive(true);
		// Dir_NavMove is added and init() is called before _bEndMove is cleared, the same state
		// Start gives monster 0.
		obj.gameObject.AddComponent<Dir_NavMove>();
		obj.gameObject.GetComponent<Dir_NavMove>().init();
		obj.gameObject.GetComponent<Dir_NavMove>()._bEndMove = false;
		
		obj.gameObject.animation.Play( YMManager.my.aniDic["Summon01"] );
		obj.gameObject.animation.PlayQueued( YMManager.my.aniDic["Idle01"] );
	}
}
