using UnityEngine;
using System.Collections.Generic;
using REST;
using PathologicalGames;
using JsonFx.Json;


public delegate void TutorialDelegate();
/// <summary>
/// 튜토리얼 정보를 설정, 관리 하는 매니저입니다.
/// </summary>
public class TutorialManager : MonoBehaviour {

	/// <summary>
	/// 자신입니다. static이 선언 되어 있으니 외부에서 TutorialManager.My로 자신에게 접근 가능합니다.
	/// </summary>
	private static TutorialManager my;

	/// <summary>
	/// 인스팩터에서 건드리면 안되고 무조건 Awake 함수로 초기화하는 배열입니다.
	/// 튜토리얼의 index와 씬 이름을 배열로 보관합니다.
	/// my가 Dictionary를 사용 해야 하기에 진행도표시가 index값을 보관하고
	/// my 내에 같은 테이블정보의 tutorialSceneName[i] 에 있는 i 와 일치하는 씬 이름을 Dictionary에 채워줍니다.
	/// some mean : my는 void가 아닌 함수에서 Dictionary에 접근하여 데이터 작업을 할 수 없고
	/// tutorialDic을 쓰려면 해당 클래스의 data 내부에 XML로 작성해 주어야 합니다. 그리고 이는 형변환을 거쳐야 합니다.
	/// 이에 따른 번거로움으로 my를 직접 Dictionary를 이용하여 작업합니다.
	/// </summary>
	[SerializeField] public string[] tutorialIndex;
	/// <summary>
	/// 인스팩터에서 건드리면 안되고 무조건 Awake 함수로 초기화하는 배열입니다.
	/// 그냥 SerializeField만 아니면 되는데 확인용으로 건드렸습니다.
	/// </summary>
	[SerializeField] public string[] tutoriaSceneName;

	/// <summary>
	/// 튜토리얼의 번호와 그에 따른 씬 이름이 담겨 있습니다.
	/// 초기화는 Awake 에서 해주며, 싱글톤 my가 저장되어 있는 씬이
	/// 튜토리얼 관련 Json API를 통해 RestClient 초기화가 끝나 외부 접근 가능 할 때 사용 하세요.
	/// 대충 UI 등록할 때 아니면 아직까지 사용한 적은 없습니다.
	/// </summary>
	[SerializeField] public Dictionary<string,string> tutorialDic;

	/// <summary>
	/// 씬 내부에서 활성화된 튜토리얼 관련 UI에 플레이어가 접근 할 때 까지 화살표와 함께 잠겨 있는 UI들을 등록할 Dictionary 입니다.
	/// 접근의 키 값은 TutorialLockIcon의 tutorialLockIconIndex 입니다.
	/// </summary>
	public Dictionary<string, GameObject> tutorialLockIconDic;

	/// <summary>
	/// 게임이 실행 되었는지 확인하는 bool 변수입니다.
	/// 씬이 바뀔  때만 true가 되며, TutorialManager를 초기화 할 때 확인해 줍니다.
	/// </summary>
	public bool isStart;

	/// <summary>
	/// Key 값을 인덱스로 정렬하여 튜토리얼 진행 여부의 확인 순서를 리스트에 담아서 for문 안돌리고 관리합니다.
	/// curTutorialIndex은 현재 튜토리얼 인덱스, curTutorialName은 현재 튜토리얼 이름입니다.
	/// </summary>
	private List<string> tutorialKeyList;
	private int curTutorialIndex = -1;
	private string curTutorialName = string.Empty;

	/// <summary>
	/// 외부에서 이 함수를 부르면 튜토리얼 진행 도중인지 확인할 수 있습니다.
	/// </summary>
	public bool IsTutorial {
		get{
			// Before goToTutorial has run, curTutorialName is empty, so this reports true until a
			// check has returned "end".
			return !curTutorialName.Equals("end");
		}

	}
	/// <summary>
	/// 외부에서 이 함수를 부르면 TutorialManager라는 싱글톤을 얻어낼 수 있습니다.
	/// TutorialManager.My.함수명(); 이런 식으로 외부의 각종 컨트롤러들에서 접근 가능합니다.
	/// 퀘스트 할 때 유용합니다.
	/// </summary>
	public static TutorialManager My {
		get {
			// The lookup runs once and then stays cached. The object must sit at
			// GameScene/SingletonObject/TutorialManager, or a null result from Find or FindChild
			// throws here.
			if (my == null) { 
				my = GameObject.Find("GameScene").transform.FindChild("SingletonObject/TutorialManager").gameObject.GetComponent<TutorialManager>();
				// The lock icon dictionary is only created through My, so code that reaches the
				// component another way may find it null.
				if(my.tutorialLockIconDic == null)
				{
					my.tutorialLockIconDic = new Dictionary<string, GameObject>();
				}
			}
			return my;
		}
	}


	/// <summary>
	/// 튜토리얼 아이콘의 모든 튜토리얼 락 아이콘을 한번에 끄고 켤 때 사용합니다.
	/// </summary>
	/// <param name="isEnable">是非</param>
	public void tutorialLockIconAllSetActive(bool isEnable)
	{
		// SetActive does not change the dictionary, so iterating its keys while calling it is
		// allowed.
		Dictionary<string, GameObject>.KeyCollection keyColl = tutorialLockIconDic.Keys; 
		foreach(string key in keyColl) 
		{
			tutorialLockIconDic[key].SetActive(isEnable);
		}
	}

	/// <summary>
	/// 튜토리얼 아이콘 해당 값으로 튜토리얼 락 아이콘을 끄고 켤 때 사용.
	/// </summary>
	/// <param name="isEnable">활성화 여부</param>
	/// <param name="name">정보창의 이름</param>
	public void tutorialLockIconSetActive(bool isEnable, string name)
	{
		if(tutorialLockIconDic.ContainsKey(name))
		{
			tutorialLockIconDic[name].SetActive(isEnable);
		}
	}

	public void tutorialGuideSetActive(bool isEnable, string name, bool isTouch=false)
	{
		tutorialGuideSetActive(isEnable, name, Vector3.zero, Vector3.zero, isTouch);
	}

	public void tutorialGuideSetActive(bool isEnable, string name, Vector3 localPosition, bool isTouch = false)
	{
		tutorialGuideSetActive(isEnable, name, localPosition, Vector3.zero, isTouch);
	}

	public void tutorialGuideSetActive(bool isEnable, string name, Vector3 localPosition, Vector3 localEulerAngles, bool isTouch=false)
	{
		// Names that are not registered are ignored.
		if(!tutorialLockIconDic.ContainsKey(name))
			return;
		tutorialGuideSetActive(isEnable, tutorialLockIconDic[name].transform, localPosition, localEulerAngles, isTouch);
	}
	/// <summary>
	/// 튜토리얼 가이드 생성 함수 입니다.
	/// </summary>
	/// <param name="isEnable">활성화 여부</param>
	/// <param name="targetTra">가이드를 부착할 오브젝트의 Transform</param>
	/// <param name="localPosition">해당 Transform으로부터의 가이드 LocalPosition 값</param>
	/// <param name="localEulerAngles">해당 Transform으로부터의 가이드 LocalEulerAngles 값</param>
	/// <param name="isTouch">손가락 표시 여부</param>
	public void tutorialGuideSetActive(bool isEnable, Transform targetTra, Vector3 localPosition, Vector3 localEulerAngles, bool isTouch = false)
	{
		tutorialGuideSetActive(isEnable, targetTra, localPosition, localEulerAngles, Vector3.one, isTouch);
	}

	/// <summary>
	/// 튜토리얼 가이드 생성 함수 입니다.
	/// </summary>
	/// <param name="isEnable">활성화 여부</param>
	/// <param name="targetTra">가이드를 부착할 오브젝트의 Transform</param>
	/// <param name="localPosition">해당 Transform으로부터의 가이드 LocalPosition 값</param>
	/// <param name="localEulerAngles">해당 Transform으로부터의 가이드 LocalEulerAngles 값</param>
	/// <param name="localScale">해당 Transform으로부터의 가이드 LocalScale 값</param>
	/// <param name="isTouch">손가락 표시 여부</param>
	public void tutorialGuideSetActive(bool isEnable, Transform targetTra, Vector3 localPosition, Vector3 localEulerAngles, Vector3 localScale, bool isTouch=false, string layerName="UI")
	{
        if (targetTra == null)
            return;
        // The guide is attached as a sibling of the target, so a target without a parent gets no
        // guide.
        if (targetTra.parent == null)
            return;
		if(isEnable)
		{
			// Each parent keeps at most one guide. An existing child named "TutorialGuide" is
			// reused, otherwise one is spawned from the "PoolManager" pool.
			Transform guideTra = targetTra.parent.FindChild("TutorialGuide");
			if(guideTra != null)
			{
				guideTra.gameObject.SetActive(isEnable);
			} else {
				guideTra = PoolManager.Pools["PoolManager"].Spawn("TutorialGuide");
			}
			guideTra.parent = targetTra.parent;
			guideTra.localPosition = localPosition;
			guideTra.localEulerAngles = localEulerAngles;
			// The touch marker shows only with isTouch and a rotation of zero or of 180 degrees
			// around z.
			guideTra.transform.FindChild("round").gameObject.SetActive((localEulerAngles==Vector3.zero || localEulerAngles==Vector3.forward*180) && isTouch);
			guideTra.localScale = localScale;
			// The name is set so the next FindChild on this parent finds the same guide.
			guideTra.name = "TutorialGuide";
			
			guideTra.gameObject.layer = LayerMask.NameToLayer(layerName);
			guideTra.FindChild("Sprite").gameObject.layer = LayerMask.NameToLayer(layerName);
			guideTra.FindChild("Sprite").gameObject.GetComponent<UISprite>().spriteName = isTouch ? "GuideArrow" : "GuideArrowC"; 
			
		} else {
			if(targetTra.parent.FindChild("TutorialGuide") != null)
			{
				// FindChild also finds inactive children, so after Despawn the guide is moved
				// under the pool to take it off this parent.
				PoolManager.Pools["PoolManager"].Despawn(targetTra.parent.FindChild("TutorialGuide"));
				targetTra.parent.FindChild("TutorialGuide").parent = PoolManager.Pools["PoolManager"].transform;
			}
		}
	}

	/// <summary>
	/// 해당 이름의 튜토리얼 아이콘에서 
	/// 튜토리얼 아이콘을 제거하고
	/// 가이드를 지웁니다. 튜토리얼 재개 등에 사용하세요.
	/// </summary>
	/// <param name="name">튜토리얼 정보창 name</param>
	public void tutorialUnLock(string name, CustomDelegate del = null)
	{
		// Unlike the setters above, an unregistered name throws KeyNotFoundException here.
		tutorialLockIconDic[name].GetComponent<TutorialLockIcon>().StartCoroutine("unLock", del);
	}

	/// <summary>
	/// 튜토리얼의 시작 또는 이어하기 등을 할 때 사용하는 외부 함수입니다.
	/// 체크는 UserInfo.tutorialListInfo.Count 값의 범위 안에서 끊어서 확인합니다.
	/// 체크 범위 이후의 체크를 진행하지 않습니다.
	/// 이후 end를 반환할 때 까지 남은 튜토리얼이 있다고 판단합니다.
	/// </summary>
	/// <returns>이동해야 할 튜토리얼 씬 이름 또는 end</returns>
	public string goToTutorial()
	{
		//List 갯수만큼 돌려서 체크
		for(int i = 0;i<tutorialKeyList.Count;i++)
		{
			// A scene name starting with '_' marks a tutorial that is chosen only when its own
			// index is already recorded and the index one below is not. The returned name has
			// every '_' removed. For example, key "5" with "_X" is chosen when "5" is recorded and
			// "4" is not, and it returns "X".
			if(tutorialDic[tutorialKeyList[i]][0] == '_')
			{
				if(UserData.userInfo.tutorialListInfo.Contains(tutorialKeyList[i]))
				{
					if(!UserData.userInfo.tutorialListInfo.Contains((int.Parse(tutorialKeyList[i])-1).ToString()))
					{
						//있는 인덱스라면 다음 인덱스와 씬 이름을 설정함.
						curTutorialIndex = int.Parse(tutorialKeyList[i]);
						curTutorialName = tutorialDic[tutorialKeyList[i]].Replace("_", string.Empty);
						GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);
						return curTutorialName;
					}
				}
			} else {
				// Unmarked entries are chosen at the first key the player has not recorded yet, so
				// the order of tutorialKeyList decides which tutorial comes next.
				if(!UserData.userInfo.tutorialListInfo.Contains(tutorialKeyList[i]))
				{
					//없는 인덱스가 이전에 있는 인덱스의 다음 인덱스를 구한 것이라면
					//다음 인덱스와 씬 이름을 설정함.
					curTutorialIndex = int.Parse(tutorialKeyList[i]);
					curTutorialName = tutorialDic[tutorialKeyList[i]];
					GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);
					return curTutorialName;
				}
			}
		}

		//체크가 끝나도록 남은 튜토리얼이 없다면 현재 튜토리얼 이름을 end로 설정후 end를 리턴
		curTutorialName = "end";
		return curTutorialName;
	}

	/// <summary>
	/// 현재 진행중인 튜토리얼 번호를 userInfo의 목록에 추가 후 자동으로 진행하기에
	/// 다음 튜토리얼 턴이 오는지 확인하여 끝일 경우 귀환 턴 씬으로
	/// 튜토리얼이 남았을 경우 다음 튜토리얼 씬으로 이동시킴니다.
	/// 어쩔 수 없이 씬 이동.. 그런데 이제 오토 타운 도는 일은 없게 만들었음 .. ㅇ..
	/// </summary>
	public void endTutorial(TutorialDelegate del=null)
	{
		// After "end" nothing is sent or recorded again.
		if(curTutorialName.Equals("end"))
			return;

		//Json Put Data
		CLogicClients.Instance.simulate("user/tutorial/update/", HTTPMethod.PUT, 
		                new Dictionary<string, string> {
			{ "index", curTutorialIndex.ToString()}
		});
		// The index is recorded locally before goToTutorial so the search treats it as done.
		UserData.userInfo.tutorialListInfo.Add(curTutorialIndex.ToString());
		string nextTutorial = goToTutorial();

		Debug.Log(nextTutorial);
		if(nextTutorial.Equals("end"))
		{
			// When no tutorial is left, the scene for the user's territory is loaded.
			BlackScreenLoad.levelLoad(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex",UserData.userInfo.myTerritoryIndex)));
			return;
		}

		if(nextTutorial.Equals("Tutorial_001")) {
			SI_Mgr.DirectionLoading_NextScene(nextTutorial);		
		} else if(nextTutorial.Equals("Tutorial_001") || nextTutorial.Equals("TutorialBattleScene")) {
			//다음 튜토리얼 씬으로 로드.
			Debug.Log(nextTutorial);
			LevelLoader.My.LoadLevelAsync(nextTutorial);
		} else {
			LevelLoader.My.LoadLevel(nextTutorial);
		}
	}

	/// <summary>
	/// 초기화 작업: TutorialKey값만을 Find하여 배열로 저장합니다.
	/// 리스트의 번호에 해당하는 TutorialSceneName을 tutorialDic[TutorialKey] = TutorialSceneName 으로 저장합니다.
	/// </summary>
	void Awake () {
		tutorialDic = new Dictionary<string,string>();
		tutorialKeyList = new List<string>();
		// tutoriaSceneName must be at least as long as tutorialIndex. Empty indexes are skipped,
		// and a duplicate index makes Dictionary.Add throw. Keys keep the inspector order because
		// nothing here sorts them.
		for(int i = 0;i<tutorialIndex.Length;i++)
		{
			if(tutorialIndex[i] != string.Empty)
			{
				tutorialKeyList.Add(tutorialIndex[i]);
				tutorialDic.Add(tutorialIndex[i], tutoriaSceneName[i]);
			}
		}
		// Once copied, the arrays are dropped, and from here on tutorialDic and tutorialKeyList
		// are the only source.
		tutorialIndex = null;
		tutoriaSceneName = null;
		isStart = true;
	}

	/// <summary>
	/// 버블 정렬입니다. TutorialManager My static 내부 정렬이요. (진행도표시 사용을 위함)
	/// </summary>
	public void tutorialSort()
	{
		// The sort is numeric, so "10" lands after "9". Scene names are swapped in step to keep
		// the pairs aligned, and a non-numeric index throws FormatException.
		for (int i=0; i<tutorialIndex.Length; i++) {	
			for(int j=i+1; j<tutorialIndex.Length; j++) {
				// 전후간에 데이터가 순서상 어긋나면
				if( (int.Parse(tutorialIndex[i]) > int.Parse(tutorialIndex[j])) ) {
					// 서로 교환(swap)함
					string temp = tutorialIndex[i];
					tutorialIndex[i] = tutorialIndex[j];
					tutorialIndex[j] = temp;

					
					temp = tutoriaSceneName[i];
					tutoriaSceneName[i] = tutoriaSceneName[j];
					tutoriaSceneName[j] = temp;
				}
			}
		}
	}
}
