using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;

/// <summary>
/// Runs the battle tutorial. It swaps the player's roster for tutorial characters, walks a step
/// counter through dialogue and popups, and restores the player's data at the end.
/// </summary>
public class BattleTutorialControll : MonoBehaviour
{
    private List<Char> tempMyCharList;          //캐릭터 리스트 백업 데이터
    private List<Item> tempMyItemList;          //아이템 리스트 백업 데이터
    private List<Monster> tempMyFollwerList;    //수하몹 리스트 백업 데이터
    private int[] tempMyBattlePosition;         //배틀 포지션 백업 데이터

    [SerializeField]
    private GameObject textBox;                 //대사창 프리팹
    private Transform tempTextBox;              //스폰된 대사창
    private UISprite tempTextBoxSprite;         //대사창에 있는 스프라이트
    public static BattleTutorialControll my;    //인스턴스
    private int curBattleTutorialStep;          //튜토리얼 진행 단계
    private GameObject tempGO;                  //특정 단계에 나오는 설명창
    private int tempInt;                        //특정 단계에 나오는 설명창 선택시 처리를 위한 int 변수
    private bool isTextBoxIng;                  //대사가 진행 중이면 터치 안되는 장치
    private UILabel tempLabel;                  //대사를 출력하는 라벨
    private string tempText;                    //대사 참조에 사용
    private int tempIndex;                      //대사 참조에 사용
    private long lastTouchTime;                 //터치 타이머
    public static bool isBattleTutorial = false;

    
    private void OnDestroy()
    {
        tempMyCharList = null;
        tempMyItemList = null;
        tempMyFollwerList = null;
        textBox = null;
        tempTextBox = null;
        tempTextBoxSprite = null;
        // This clears the static instance so no reference outlives the object.
        my = null;
        tempGO = null;
        tempLabel = null;
    }
    
    /// <summary>
    /// CurBattleTutorialStep
    /// </summary>
    public int CurBattleTutorialStep { get { return curBattleTutorialStep; } }
    public GameObject textGo { get { return tempGO; } }

    //인스턴스 저장 및 전투튜토리얼 시작용 코루틴
    private void Start()
    {
        my = this;
        isBattleTutorial = true;
        tempTextBox = null;

        curBattleTutorialStep = -1; //튜토 시작 전에는 -1
        // Kept across loads so the step counter and backups survive each round's scene load.
        DontDestroyOnLoad(gameObject);  //파괴되지 않음
        StartCoroutine("stageStart");   //비동기로 튜토리얼을 함
    }

    /// <summary>
    /// StageStart
    /// </summary>
    IEnumerator stageStart()
    {
        //전투튜토리얼 임시 챕터 설정
        BattleUI.My.setRoundList(new string[] { 
            AutoXmlParser.Instance.getAttributeFind("missionstagesetup", "imissionindex", "511001", "icamproundsetup1") });   //라운드 리스트를 전투튜토리얼용으로 초장화
        // Rounds 2 to 5 are optional. A value of "-1" marks a round that does not exist.
        for (int i = 2; i < 6; i++)   //2번부터 라운드 수 체크
        {
            string tempStageName = AutoXmlParser.Instance.getAttributeFind("missionstagesetup", "imissionindex", "511001", "icamproundsetup" + i);
            if (tempStageName != "-1") //라운드가 존재한다면
            {
                BattleUI.My.addRoundList(tempStageName);    //라운드 추가
            }
        }
        // Sized only after the round list is complete, so there is one coin entry per round.
        BattleUI.My.roundCoin = new int[BattleUI.My.RoundIndexList.Count];  //라운드의 코인 수 만큼 배열생성
        for (int i = 0; i < BattleUI.My.roundCoin.Length; i++)
        {
            BattleUI.My.roundCoin[i] = 10;  //코인 10 적용
        }
        BattleUI.My.isBoss = false;  //보스스테이지가 아니라 설정
        BattleUI.My.nextMapLoad();   //맵 설정


        //백업 데이터 저장
        tempMyCharList = UserData.userInfo.charList;
        tempMyFollwerList = UserData.userInfo.hasMonster;
        tempMyItemList = UserData.userInfo.hasItem;
        tempMyBattlePosition = UserData.userInfo.battlePosition;


        //백업 데이터 초기화
        UserData.userInfo.battlePosition = new int[9];
        UserData.userInfo.charList = new List<Char>();
        UserData.userInfo.hasMonster = new List<Monster>();
        UserData.userInfo.hasItem = new List<Item>();

        //튜토리얼 테이블 참조
        int tutoCharDataCount = AutoXmlParser.Instance.getSheetAttributeList("tutodata", "icharacterindex").Count;
        for (int i = 0; i < tutoCharDataCount; i++)
        {
            Char tempChar = new Char(); //생성

            // The table value is stored plus one. TextViewOn looks characters up with charIndex +
            // 1, so a dialogue row with icharacter 0 finds the character whose table value is 0
            // (CharIndex 1).
            tempChar.CharIndex = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("tutodata", "icharacterindex", i)) + 1; //캐릭터 인덱스 설정
            // Each tutorial character takes every third of the nine slots: rows 0, 1 and 2 go to
            // slots 1, 4 and 7. A fourth tutodata row would index slot 10 and throw, so the sheet
            // may hold at most three rows.
            UserData.userInfo.battlePosition[1 + i * 3] = i + 1;    //배치 포지션 강제 설정
            // Two empty slots are appended per character so that hasItem[i * 2] and hasItem[i * 2
            // + 1] exist before they are assigned below.
            for (int j = 0; j < 2; j++)
                UserData.userInfo.hasItem.Add(null); //아이템 2칸 강제 설정
            tempChar.Level = 20;    //레벨 20으로 설정


            // Item keys are numbered from the slot index. Character 1 gets "itme:2" and "itme:3",
            // and the equip keys below are read back from these items.
            UserData.userInfo.hasItem[i * 2] = new Item(int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("tutodata", "iarms", i)), "itme:" + (i * 2).ToString(), 0, 0);//강제 아이템 설정
            UserData.userInfo.hasItem[1 + i * 2] = new Item(int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("tutodata", "iarmor", i)), "itme:" + (i * 2 + 1).ToString(), 0, 0);//강제 아이템 설정
            tempChar.ItemEquip_Key[0] = UserData.userInfo.hasItem[i * 2].I_key;//임시 아이템 착용
            tempChar.ItemEquip_Key[1] = UserData.userInfo.hasItem[1 + i * 2].I_key;//임시 아이템 착용 

            tempChar.SkillSet[0] = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("tutodata", "iskill1", i)); //캐릭터 스킬1 설정
            tempChar.SkillSet[1] = int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("tutodata", "iskill2", i)); //캐릭터 스킬 2 설정

            // Five empty follower slots are added per character, so three characters give fifteen.
            for (int j = 0; j < 5; j++) //수하수용
                UserData.userInfo.hasMonster.Add(null); //수하몹 슬롯 5개 강제 설정


            UserData.userInfo.charList.Add(tempChar); //캐릭터를 임시로 설정하기
        }
        
        UserData.UserSaveData.sortInvenItem(invenSortItemType.Class);//아이템 리스트 수정
        UserData.UserSaveData.sortInvenMon(invenSortMonType.Class);//수하수 리스트 수정

        //조작할 아이콘 스킬 잠금
        Transform charIconParent = BattleUI.My.transform.FindChild("CharInfoIcon1100"); //캐릭터 아이콘 게임오브젝트
        for (int i = 0; i < charIconParent.childCount; i++)
        {
            // Touch is disabled so the player can only press what the tutorial enables.
            // battleTutorialEnd restores it.
            charIconParent.GetChild(i).FindChild("Back").collider.enabled = false;      //터치저지
        }
        Transform skillIconParent = BattleUI.My.transform.FindChild("SkillInfoIcon1300"); //스킬 아이콘 게임오브젝트
        for (int i = 0; i < skillIconParent.childCount; i++)
        {
            if (skillIconParent.GetChild(i).name.Contains("SkillIcon"))
                skillIconParent.GetChild(i).FindChild("Skill").collider.enabled = false;    //터치저지
            // SkillIcon4's button calls touch. The handler is removed in touch and again in
            // battleTutorialEnd.
            if (skillIconParent.GetChild(i).name == "SkillIcon4")
                EventDelegate.Add(skillIconParent.GetChild(i).FindChild("Skill").gameObject.GetComponent<UIButton>().onClick, new EventDelegate(this, "touch"));
        }
        
        //대사창 생성
        EndFilter.My.setFilter();

        yield return new WaitForSeconds(0.1f); //UI 스킬바 로딩 딜레이
        
        //전투 시작
        BattleStage.battleStage.startSetUp();
    }

    /// <summary>
    ///  nextTutorial
    /// </summary>
    public void nextBattleTutoral()
    {
        //텍스트 박스 연결
        if (tempTextBox == null)
        {
            // The dialogue box is created once and reused for every line.
            tempTextBox = ((GameObject)Instantiate(textBox)).transform;
            tempTextBox.gameObject.AddComponent<NcBillboard>().m_FrontAxis = NcBillboard.AXIS_TYPE.AXIS_BACK;
            tempTextBoxSprite = tempTextBox.FindChild("BubbleSprite").gameObject.GetComponent<UISprite>();
            tempTextBox.gameObject.SetActive(false);
            tempTextBox.parent = GameObject.Find("GameScene").transform.FindChild("UI Root/BattleUIParent");
            // Setting the parent keeps the world rotation and scale, so both are reset to local
            // defaults afterwards.
            tempTextBox.localEulerAngles = Vector3.zero;
            tempTextBox.localScale = Vector3.one;
            tempTextBox.gameObject.SetActive(true);
        }

        //다음턴
        if (curBattleTutorialStep == -1)
        {
            BattleStage.battleStage.battleStart();
        }
        else if (curBattleTutorialStep == 0)
        {
            curBattleTutorialStep = 1; //임시 발급
            Invoke("round1_1", 0.4f);
        }
        else if (curBattleTutorialStep == 7)
            round2_1();
    }

    /// <summary>
    /// 1라운 중단
    /// </summary>
    void round1_1()
    {
        nextTextView(0);
    }

    /// <summary>
    /// 2라운 시작
    /// </summary>
    void round2_1()
    {
        // This raises step 7 to 8 before dialogue row 6, and the fade-in then makes it 9.
        curBattleTutorialStep++;
        nextTextView(6);
    }

    /// <summary>
    /// 테이블을 검색해서 다음 대사로 넘어간다
    /// </summary>
    /// <param name="i">디렉션 테이블을 참조하는 인덱스 값</param>
    void nextTextView(int i)
    {
        // Every dialogue raises the step by one when its 1 s fade-in completes. That is why Update
        // derives the next row from the current step.
        TextViewOn(
            int.Parse(AutoXmlParser.Instance.getXmlAttributeIndexItem("88010001", "icharacter", i)),
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010001", LanguageMgr._Instance.getSheetLanguageString("sname"), i),
            AutoXmlParser.Instance.getXmlAttributeIndexItem("88010001", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), i),
            "curBattleTutorialStepUp"
            );
    }

    /// <summary>
    /// 튜토리얼에서 사용할 나레이션 텍스트 박스 (캐릭터 선택하면 그 캐릭터 위로 텍스트 박스 표기)
    /// </summary>
    /// <param name="charIndex">캐릭터 인덱스</param>
    /// <param name="name">해당 캐릭터 이름</param>
    /// <param name="text">대사</param>
    /// <param name="complete">대사 후 이벤트</param>
    void TextViewOn(int charIndex, string name, string text, string complete = "")
    {
        isTextBoxIng = true;

        //변경 위치 이동
        tempTextBox.position = GameObject.Find(UserData.userInfo.charList.Find(
            x => x.CharIndex == charIndex + 1).DefIndex.ToString()).transform.position + new Vector3(2.3f, 2.6f, 0);

        //이름/대사 변경
        if (name == LanguageMgr._Instance.getInCodeLanguageString("마이어스") || charIndex == 0) //임시 하드 코딩
            tempTextBoxSprite.transform.FindChild("NameLabel").gameObject.GetComponent<UILabel>().text = UserData.userInfo.player_name;
        else
            tempTextBoxSprite.transform.FindChild("NameLabel").gameObject.GetComponent<UILabel>().text = name;
        tempLabel = tempTextBoxSprite.transform.FindChild("TalkLabel").gameObject.GetComponent<UILabel>();
        tempLabel.text = string.Empty;
        tempText = text;
        tempIndex = 1;
        StartCoroutine("textView", 0.7f);


        //마지막은 텍스트뷰를 여기다 적용
        if (complete == string.Empty)
        {
            // Without a completion call the step does not advance after this line.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "onupdate", "textBoxAlphaValue"));
        }
        else
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 0f, "to", 1f, "time", 1f, "onupdate", "textBoxAlphaValue", "oncomplete", complete));
        }

    }

    /// <summary>
    /// 대사창 출력
    /// </summary>
    /// <param name="time">출력 딜레이 변수</param>
    /// <returns></returns>
    IEnumerator textView(float time)
    {
        yield return new WaitForSeconds(time);
        StringBuilder sb = new StringBuilder();
        // Remove keeps the first tempIndex characters, so each call shows one more character. For
        // a five-character text the label shows 1, 2 and 3 characters, then the full text. An
        // empty text makes Remove throw, so dialogue must not be empty.
        string tempStr = this.tempText.Remove(tempIndex);
        if (tempText.Length > tempIndex + 1)
        {
            sb.Append(tempStr);

            //대사 개행문자 출력
            if (tempStr[tempStr.Length - 1] == '\\')
                sb.Append("n");

            tempLabel.text = sb.ToString();
            tempIndex++;
            StartCoroutine("textView", 0.05f);
        }
        else
        {
            tempLabel.text = tempText;
            tempLabel = null;
            // Input in Update stays blocked until the whole line has been typed out.
            isTextBoxIng = false;
        }
    }

    /// <summary>
    /// 대사 출력 후 끄기
    /// </summary>
    /// <param name="complete">끝나면 호출하는 문자열</param>
    /// <param name="oncompleteparams">끝나면 호출하는 문자열에 param값</param>
    void TextVoewOff(string complete, object oncompleteparams)
    {
        SoundManager.my.effectSoundPlay("scripttap");
        if (complete == string.Empty)
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "onupdate", "textBoxAlphaValue"));
        }
        else  //결과 함수가 null이 아닐 경우
        {
            iTween.ValueTo(gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "onupdate", "textBoxAlphaValue", "oncomplete", complete, "oncompleteparams", oncompleteparams));
        }
    }

    /// <summary>
    /// curBattleTutorialStep 1 증가
    /// </summary>
    void curBattleTutorialStepUp()
    {
        curBattleTutorialStep++;
    }

    /// <summary>
    /// 나레이션 알파값 조정하기 , InvokeNumberString
    /// </summary>
    /// <param name="f">나레이션 텍스트 알파</param>
    void textBoxAlphaValue(float f)
    {
        tempTextBoxSprite.alpha = f;
    }

    /// <summary>
    /// 특정 단계에 나오는 텍스트 박스 인덱스로 배정
    /// </summary>
    /// <param name="index">안내창 표시 인덱스</param>
    void publicPopup(int index)
    {
        if (index == 9)
        {
            Transform charIconParent = BattleUI.My.transform.FindChild("CharInfoIcon1100"); //캐릭터 아이콘 게임오브젝트
            for (int i = 0; i < charIconParent.childCount; i++)
            {
                if (charIconParent.GetChild(i).name == "CharIcon1")
                {
                    charIconParent.GetChild(i).FindChild("Back").collider.enabled = false;      //터치저지
                    charIconParent.GetChild(i).FindChild("Back").gameObject.GetComponent<UIButton>().onClick.Remove(new EventDelegate(this, "touch2")); //버튼 내림
                    charIconParent.GetChild(i).FindChild("TG").gameObject.SetActive(false);//TG 끄기

                    //팁 스폰
                    Transform tempTransform = ((GameObject)Instantiate(charIconParent.GetChild(i).FindChild("TG").gameObject)).transform;
                    tempTransform.name = "Tower1TG";
                    tempTransform.parent = GameObject.Find("GameScene").transform.FindChild("UI Root/BattleUIParent");
                    // This resets the scale taken over from the world transform when parenting.
                    tempTransform.localScale = Vector3.one;
                    tempTransform.position = GameObject.Find("castleweapon1").transform.position + new Vector3(0, 2, 0);
                    tempTransform.gameObject.SetActive(true);
                }
            }
        }

        // The popup's text comes from the same dialogue sheet as the spoken lines. It is kept in
        // tempGO so touches can despawn it.
        tempGO = PublicUILabelView.publicLabelView(AutoXmlParser.Instance.getXmlAttributeIndexItem("88010001", LanguageMgr._Instance.getSheetLanguageString("sdialogue"), index), UICamera.currentCamera, new Vector2(0.5f, 0.73f));
    }

    /// <summary>
    /// 캐릭터 선택 후 타워 공격 튜토리얼용
    /// </summary>
    public void touchTower()
    {
        // The popup row is always step - 3. At step 15 the character icon is re-enabled and the
        // tower guide is removed.
        curBattleTutorialStep++;
        tempGO.SendMessage("despawn");
        tempGO = null;
        if (curBattleTutorialStep == 13)
            publicPopup(curBattleTutorialStep - 3);//10->7
        else
            publicPopup(curBattleTutorialStep - 3);//10->7
        if (curBattleTutorialStep == 15)
        {
            //캐릭터 선택 해제
            Transform charIconParent = BattleUI.My.transform.FindChild("CharInfoIcon1100"); //캐릭터 아이콘 게임오브젝트
            for (int i = 0; i < charIconParent.childCount; i++)
            {
                if (charIconParent.GetChild(i).name == "CharIcon1")
                {
                    charIconParent.GetChild(i).FindChild("Back").collider.enabled = true;  //추가 했다가 수동으로 다시 끄는건 무의미하다.
                    EventDelegate.Add(charIconParent.GetChild(i).FindChild("Back").gameObject.GetComponent<UIButton>().onClick, new EventDelegate(this, "touch2"));
                    charIconParent.GetChild(i).FindChild("TG").gameObject.SetActive(true);
                    Destroy(GameObject.Find("Tower1TG"));//tg 파괴
                }
            }
        }
    }

    /// <summary>
    /// 터치해서 특정 단계에 나오는 텍슽트 박스 지움
    /// </summary>
    public void publicPopupClose()
    {
        if (tempGO != null)
            tempGO.SendMessage("despawn");

        tempGO = null;
    }

    /// <summary>
    /// 1캐릭터 스킬사용 터치
    /// </summary>
    public void touch()
    {
        //규격설명창 사라짐
        tempGO.SendMessage("despawn");
        tempGO = null;

        //스킬 핸들러 수정 1300UI,1100UI을 찾아서 건들여햐함
        Transform skillIconParent = GameObject.Find("GameScene/UI Root/BattleUI/SkillInfoIcon1300").transform; //스킬 아이콘 게임오브젝트
        for (int i = 0; i < skillIconParent.childCount; i++)
        {
            if (skillIconParent.GetChild(i).name == "SkillIcon4")
            {
                skillIconParent.GetChild(i).FindChild("Skill").collider.enabled = false;
                // The handler is removed so the tutorial hook fires only once.
                skillIconParent.GetChild(i).FindChild("Skill").gameObject.GetComponent<UIButton>().onClick.Remove(new EventDelegate(this, "touch"));
                skillIconParent.GetChild(i).FindChild("TG").gameObject.SetActive(false);    //TGOff

                //스킬 TG 생성
                Transform tempTransform = ((GameObject)Instantiate(skillIconParent.GetChild(i).FindChild("TG").gameObject)).transform;
                tempTransform.name = "SkillTG";
                tempTransform.parent = GameObject.Find("GameScene").transform.FindChild("UI Root/BattleUIParent");
                tempTransform.localScale = Vector3.one;
                // The skill guide goes over the character with CharIndex 1, which is the first
                // tutodata row.
                tempTransform.position = GameObject.Find(UserData.userInfo.charList.Find(x => x.CharIndex == 1).DefIndex.ToString()).transform.position + new Vector3(0, 1, 0);
                tempTransform.gameObject.SetActive(true);
            }
        }

    }

    /// <summary>
    /// 타워 팁 이후 
    /// </summary>
    public void touch2()
    {
        tempGO.SendMessage("despawn");
        tempGO = null;

        //타워시설을 터치해달라는걸로 바꿈
        //캐릭터 아이콘 게임오브젝트
        Transform charIconParent = BattleUI.My.transform.FindChild("CharInfoIcon1100");
        for (int i = 0; i < charIconParent.childCount; i++)
        {
            if (charIconParent.GetChild(i).name == "CharIcon1")
            {
                charIconParent.GetChild(i).FindChild("Back").collider.enabled = false;      //터치저지
                charIconParent.GetChild(i).FindChild("Back").gameObject.GetComponent<UIButton>().onClick.Remove(new EventDelegate(this, "touch2")); //버튼 내림
                charIconParent.GetChild(i).FindChild("TG").gameObject.SetActive(false);    //TG Off

                //타워 TG 스폰해줌
                Transform tempTransform = ((GameObject)Instantiate(charIconParent.GetChild(i).FindChild("TG").gameObject)).transform;
                tempTransform.name = "TowerTG";
                tempTransform.parent = GameObject.Find("GameScene").transform.FindChild("UI Root/BattleUIParent");
                tempTransform.localScale = Vector3.one;
                tempTransform.position = GameObject.Find("castleweapon1").transform.position + new Vector3(0, 2, 0);
                tempTransform.gameObject.SetActive(true);
            }
        }
        // The step is raised before the popup, so the popup row is taken from the new step.
        curBattleTutorialStepUp();
        publicPopup(curBattleTutorialStep - 3);//11->8
    }

    /// <summary>
    /// 캐릭터가 스킬 사용 후
    /// </summary>
    public void skillEnd()
    {
        // The next dialogue row is the step after this increment, shown 3 s later.
        curBattleTutorialStep++;
        Invoke("skillEnd2", 3);
    }

    /// <summary>
    /// skillEnd 2
    /// </summary>
    public void skillEnd2()
    {
        nextTextView(curBattleTutorialStep);
    }

    /// <summary>
    /// 터치시 특정 상황 체크
    /// </summary>
    void Update()
    {
        // Step -1 means before the tutorial or after it ended, so touches are ignored.
        if (curBattleTutorialStep == -1)
            return;
        if (isTextBoxIng)
            return;

        //터치하면, 텍스트가 지워짐
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
        {
            // DateTime ticks are 100 ns, so 5,000,000 ticks is half a second between handled
            // touches.
            if (lastTouchTime + 5000000 < System.DateTime.Now.Ticks) //터치 딜레이 1/2초
            {
                lastTouchTime = System.DateTime.Now.Ticks;
                if (tempTextBoxSprite.gameObject.activeSelf)    //대사창이 켜져있으면
                {
                    // Each step reacts to touch only once. A later touch needs the step to change
                    // first, which the dialogue fade-in or an Invoke does.
                    if (tempInt == curBattleTutorialStep) //중복 터치에 의한 증복 처리 방지
                        return;
                    tempInt = curBattleTutorialStep;

                    if (curBattleTutorialStep == 4) //보스의 기믹을 설명함
                    {
                        TextVoewOff("publicPopup", curBattleTutorialStep - 1); //대사창 끄기
                        //스킬UI터치 켜줌
                        Transform skillIconParent = BattleUI.My.transform.FindChild("SkillInfoIcon1300"); //스킬 아이콘 게임오브젝트
                        for (int i = 0; i < skillIconParent.childCount; i++)
                        {
                            if (skillIconParent.GetChild(i).name == "SkillIcon4")
                            {
                                skillIconParent.GetChild(i).FindChild("Skill").collider.enabled = true; //버튼 활성화
                                skillIconParent.GetChild(i).FindChild("TG").gameObject.SetActive(true); //TGOn
                            }
                        }
                        return;
                    }
                    else if (curBattleTutorialStep == 5)//캐릭터를 선택시킴
                    {
                        return;
                    }
                    else if (curBattleTutorialStep == 6) //스킬을 사용시킴
                    {
                        // Step 6 moves to 7 and resumes the battle, then falls through to the step
                        // 7 check below and returns.
                        curBattleTutorialStep++;
                        TextVoewOff(string.Empty, null);
                        BattleStage.battleStage.battleStart(); //TG To Stage
                    }
                    if (curBattleTutorialStep == 7) //스킬 사용시마다 다음 대사로 가는것 스탑
                    {
                        return;
                    }
                    else if (curBattleTutorialStep == 11) //타워에 표지시킴
                    {
                        // publicPopup(9) also moves the character guide onto the tower. The step
                        // advances after 1.8 s, once the 1 s fade-out has finished.
                        TextVoewOff("publicPopup", curBattleTutorialStep - 2);
                        Invoke("curBattleTutorialStepUp", 1.8f);
                        return;
                    }
                    else if (curBattleTutorialStep == 13) //타워에 표지시킴
                    {
                        tempGO.SendMessage("despawn");
                        tempGO = null;
                        publicPopup(curBattleTutorialStep - 2);
                        Invoke("curBattleTutorialStepUp", 0.5f);
                    }
                    // Steps 12 and up take no dialogue from touch. They advance through
                    // touchTower, touch2 and the Invokes.
                    if (curBattleTutorialStep > 11)
                        return;

                    // Dialogue row = step - 1 below step 8 and step - 2 from then on. Step 2 shows
                    // row 1, and step 9 shows row 7.
                    if (curBattleTutorialStep < 8)
                        TextVoewOff("nextTextView", curBattleTutorialStep - 1);
                    else
                        TextVoewOff("nextTextView", curBattleTutorialStep - 2);
                }
            }
        }
    }

    /// <summary>
    /// 레벨로드 후 커스텀 배치 명령
    /// </summary>
    void OnLevelWasLoaded()
    {
        // Loading round 2 puts the step back to 0, so the next nextBattleTutoral call schedules
        // dialogue row 0.
        if (BattleUI.My.CurRound == 2) //2로드 시에만
        {
            curBattleTutorialStep = 0;
        }

        // Rounds after the first only set up the map while the tutorial is running.
        if (BattleUI.My.CurRound > 1 && curBattleTutorialStep >= 0) //튜토리얼 중간에만
        {
            GameObject.Find("BattleMapRoot").gameObject.SendMessage("startSetUp");
        }
    }

    /// <summary>
    /// 전투튜토리얼 종료 이벤트
    /// </summary>
    public void battleEndEvent()
    {
        // Step -1 stops Update from handling touches during the ending.
        curBattleTutorialStep = -1; //-1단계 은 True
        StartCoroutine("endEvent");
    }

    /// <summary>
    /// 전투튜토리얼 종료 이벤트
    /// </summary>
    IEnumerator endEvent()
    {
        yield return new WaitForSeconds(1.5f);

        List<SevenBehaviourScript> tempSevenCharList =
            SevenBehaviourScript.sevenScriptList.FindAll(x => x.tag.Equals("My") && x.gameObject.activeSelf);
        for (int i = 0; i < tempSevenCharList.Count; i++)
        {
            tempSevenCharList[i].SendMessage("battleEndRun");
        }

        yield return new WaitForSeconds(2f);

        //적 캐릭터 끄기
        for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++)
        {
            if (SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf == false)
                continue;
            SevenBehaviourScript.sevenScriptList[i].SendMessage("disable");
        }

        CharUnit.charUnitClear();

        //UI 끄기
        GameObject.Find("GameScene").transform.FindChild("UI Root/UI Camera/Start").gameObject.SetActive(false);
        DelegateWizard.uiAllWindowClose();

        //전투튜토리얼 캐릭터 끈다
        for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++)
        {
            if (SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
                SevenBehaviourScript.sevenScriptList[i].SendMessage("disable", SendMessageOptions.DontRequireReceiver); //나머지 끄기

            CharBattle tempCharBattle = SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<CharBattle>();
            if (tempCharBattle != null)
                tempCharBattle.endDestoryEnumy();
        }
        CharUnit.charUnitClear();
        BattleUnitPoolManager.my.Clear();


        //엔딩씬 재생
        SI_Mgr._Instance.OpenDirScene("D_" + AutoXmlParser.Instance.getAttributeFind("missionstagesetup", "imissionindex", "511001", "iendeventindex"), 
            battleTutorialEnd);
    }



    /// <summary>
    /// fin. 튜토리얼이 종료되면 버튼들을 원상복귀시킴
    /// </summary>
    private void battleTutorialEnd()
    {
        Transform charIconParent = BattleUI.My.transform.FindChild("CharInfoIcon1100"); //캐릭터 아이콘 게임오브젝트
        for (int i = 0; i < charIconParent.childCount; i++)
        {
            charIconParent.GetChild(i).FindChild("Back").collider.enabled = true;      //터치저지
        }
        Transform skillIconParent = BattleUI.My.transform.FindChild("SkillInfoIcon1300"); //스킬 아이콘 게임오브젝트
        for (int i = 0; i < skillIconParent.childCount; i++)
        {
            if (skillIconParent.GetChild(i).name.Contains("SkillIcon"))
                skillIconParent.GetChild(i).FindChild("Skill").collider.enabled = true; //터치저지
            if (skillIconParent.GetChild(i).name == "SkillIcon4")
                skillIconParent.GetChild(i).FindChild("Skill").gameObject.GetComponent<UIButton>().onClick.Remove(new EventDelegate(this, "touch"));   //2번째 갭지기 삭제
        }

        // Restores the player's own data. Only the item list is sorted again here.
        isBattleTutorial = false;   //플래그 off

        //백업 데이터 교환
        UserData.userInfo.hasItem = tempMyItemList;
        UserData.userInfo.hasMonster = tempMyFollwerList;
        UserData.userInfo.charList = tempMyCharList;
        UserData.userInfo.battlePosition = tempMyBattlePosition;
        UserData.UserSaveData.sortInvenItem(invenSortItemType.Class);//아이템 리스트 복구

        // The object survives scene loads, so it must destroy itself explicitly.
        TutorialManager.My.endTutorial(null);

        //각자 파괴
        Destroy(gameObject);
    }
}
