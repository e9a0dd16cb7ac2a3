/*
 * Shows the end-of-battle result screen for the four ResultType cases: story or mission victory,
 * defeat, pillage victory and pillage defeat. openVictory, openPillageVictory and open(type)
 * record the type and call the private open(), which hides every result panel and shows only the
 * one for Type. For every type except pillage defeat, resultOpen also builds a lineup of the
 * deployed characters through charsSet. Invoke timers set flags such as isCharView and
 * isPillageVictoryView, and those flags decide what touchChack and pillageTouchChack do. The item
 * boxes and boxPopup grant the stored reward, and rePlay, backHome and nextStage clear battle
 * units and load another scene. close, called from OnDisable, destroys the spawned character
 * models.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattleResult : MonoBehaviour {

    /// <summary>
    /// Cached instance returned by My. OnDisable sets it to null so the next access searches the
    /// scene again.
    /// </summary>
    static BattleResult my;
    /// <summary>
    /// Selects the switch branch in open() and the branches of the touch handlers, so it must be
    /// set before open() runs.
    /// </summary>
    public ResultType type;

	/// <summary>
	/// The active result panel (Victory, Defeat, PillageVictory or PillageDefeat) chosen in open()
	/// and set to null by close. getCharPos, starAnimation, animationPlay and the box handlers all
	/// dereference it, so open() must run first.
	/// </summary>
	GameObject typeObject;

	/// <summary>
	/// Set by charView 4.5 s after resultOpen and cleared by boxView. While it is true, a touch in
	/// touchChack starts the box view.
	/// </summary>
	bool isCharView;

	/// <summary>
	/// resultOpen sets this to false. touchChack only leaves the victory screen once it is true
	/// again.
	/// </summary>
	public bool isResultPopupEnd;

    public ResultType Type {
        set { 
            type = value; 
        }
        get { 
            return type; 
        }
    }


	/// <summary>
	/// Maps each hero index to the experience it gained, refilled by openVictory.
	/// </summary>
	public Dictionary<int,int> exp;

    /// <summary>
    /// Reward index and key as strings. They are filled from the server JSON and read by boxPopup
    /// or pillageBoxOpen, which both int.Parse the index.
    /// </summary>
    public string getRewardIndex;

    public string getRewardKey;

    /// <summary>
    /// Becomes true 3.5 s after openPillageVictory. pillageTouchChack consumes it once to start the
    /// reward chest animation.
    /// </summary>
    bool isPillageVictoryView;

    /// <summary>
    /// Time of the last accepted touch in milliseconds. A value of 0 means no touch has been
    /// accepted yet.
    /// </summary>
    long touchTime;

    bool isItemBoxOpenStart;


    /// <summary>
    /// Resolves the instance lazily through a fixed scene path, so GameScene and its UI
    /// Root/BattleUI/BattleResult5100 child must exist when this is first read.
    /// </summary>
    public static BattleResult My
    {
        get 
        {
			if(my == null)
			{
				my = GameObject.Find("GameScene").transform.FindChild("UI Root/BattleUI/BattleResult5100").gameObject.GetComponent<BattleResult>();
			}
			return my;
        }
    }
    /// <summary>
    /// Touch debounce shared by every button handler. Time is in milliseconds because one DateTime
    /// tick is 100 ns. Example: a touch at 1000 ms is accepted, a touch at 1300 is rejected because
    /// 1000+450 is not below 1300, and a touch at 1500 is accepted and becomes the new reference.
    /// Rejected touches leave touchTime alone, so one accepted touch blocks all handlers for 450
    /// ms.
    /// </summary>
    private bool isTouchEnable() {
        if (touchTime == 0) // 초기화 
        {
            touchTime = System.DateTime.Now.Ticks / 10000;
            return true;
        }
        // The comparison is strict, so a touch exactly 450 ms later is still rejected.
        if (touchTime + 450 < System.DateTime.Now.Ticks / 10000) {
            // 더블 클릭 시간차 이상
            touchTime = System.DateTime.Now.Ticks / 10000;
            return true;
        } else // 더블 클릭 판단 
          return false;

    }


    /// <summary>
    /// close() runs first because it returns at once when typeObject is null. The cached state is
    /// cleared only after that.
    /// </summary>
    void OnDisable()
    {
        close();
		isCharView = false;
		my = null;
		typeObject = null;
		exp = null;
    }
	/// <summary>
	/// Stores the type before resultOpen, because the panel choice in open() reads Type.
	/// </summary>
	public void open(ResultType type)
	{
		this.type = type;
		resultOpen();
	}

    /// <summary>
    /// Time.timeScale is restored before the active check, so even an ignored second call resets
    /// the game speed. When the object is already active the call does nothing more. The (int)
    /// casts require the gold, honor and score JSON values to be boxed ints. No character lineup is
    /// built here because resultOpen is not called.
    /// </summary>
    public void openPillageVictory(String jsonText){


        Time.timeScale = 1f;
        if (this.gameObject.activeSelf)
            return;

        this.gameObject.SetActive(true);
        Debug.Log(jsonText);
        Dictionary<string, object> jsonMap = JsonParser.jsonReader(jsonText);
        type = ResultType.PillageVictory;
        open();
        // These flags are reset after open(), so nothing can be touched until the 3.5 s timer
        // below fires.
        isPillageVictoryView = false;
        isPillageBoxView = false;
        isPillageBoxOpen = false;

        // PlayQueued starts Victory2 only after Victory1 has finished.
        this.transform.FindChild("PillageVictory").animation.Play("Victory1");
        this.transform.FindChild("PillageVictory").animation.PlayQueued("Victory2");

        Transform lableSet = this.transform.FindChild("PillageVictory/LabelSet");

        // The three labels get start delays of 0, 0.7 and 1.4 s, so they count up one after
        // another.
        lableSet.FindChild("PointG").gameObject.GetComponent<ResultResLabel>().labelset((int)jsonMap["gold"], 0);

        lableSet.FindChild("PointF").gameObject.GetComponent<ResultResLabel>().labelset((int)jsonMap["honor"], 0.7f);

        lableSet.FindChild("PointP").gameObject.GetComponent<ResultResLabel>().labelset((int)jsonMap["score"], 1.4f );


        getRewardIndex = jsonMap["rewardIndex"].ToString();

        getRewardKey = jsonMap["rewardKey"].ToString();


        // Invoke uses scaled time, which is why timeScale was set to 1 above.
        this.Invoke("setPillageVictoryView", 3.5f);
    }

    public void setPillageVictoryView(){
        isPillageVictoryView = true;
    }

    /// <summary>
    /// Sets isPillageBoxView. openPillageVictory resets it to false.
    /// </summary>
    public void setPillageBoxView()
    {
        this.isPillageBoxView = true;
    }
    bool isPillageBoxView;

    /// <summary>
    /// Invoked 5 s after the chest animation starts in pillageTouchChack. It plays the box sound
    /// and enables pillageTouchChack's second branch, which leaves the screen.
    /// </summary>
    public void setPillageBoxOpen()
    {
        SoundManager.my.effectSoundPlay("box_gacha");
        this.isPillageBoxOpen = true;
    }
    bool isPillageBoxOpen;

    /// <summary>
    /// Type is set to Victory before resultOpen so that open() takes the victory branch. The
    /// resource labels are staggered at 1.8, 2.1, 2.4 and 2.7 s.
    /// </summary>
    public void openVictory(String jsonText)
    {
        // The dictionary is reused between results and cleared, so entries from the previous
        // battle do not remain.
        if(exp == null)
			exp = new Dictionary<int, int>();
		exp.Clear();
        type = ResultType.Victory;
        
        Dictionary<string, object> jsonMap = JsonParser.jsonReader(jsonText);


        // The cast requires JsonParser to return exactly this array type. Dictionary.Add throws if
        // two entries share a heroIndex.
        Dictionary<string, object>[] heroExp = (Dictionary<string, object>[])jsonMap["herosExp"];

        for (int i = 0; i < heroExp.Length; i++)
        {
            exp.Add((int)heroExp[i]["heroIndex"], (int)heroExp[i]["obtainExp"]);
        }




		Transform labelSet = this.transform.FindChild("Victory/ResourcesLabel");
		
		labelSet.FindChild("PointG").gameObject.GetComponent<ResultResLabel>().labelset((int)jsonMap["gold"],1.8f);
		
		labelSet.FindChild("PointF").gameObject.GetComponent<ResultResLabel>().labelset((int)jsonMap["honor"],2.1f);
		
		labelSet.FindChild("PointST").gameObject.GetComponent<ResultResLabel>().labelset((int)jsonMap["statPoint"],2.4f);

		labelSet.FindChild("PointSK").gameObject.GetComponent<ResultResLabel>().labelset((int)jsonMap["skillPoint"],2.7f);


        getRewardIndex = jsonMap["rewardIndex"].ToString();

        getRewardKey = jsonMap["rewardKey"].ToString();


        resultOpen();
    }

    /// <summary>
    /// Schedules charView and stops the battle timer before the active check, so both happen even
    /// when the screen is already open. Setting timeScale to 1 matters because Invoke and
    /// WaitForSeconds run on scaled time and would stall at 0.
    /// </summary>
    public void resultOpen()
    {
        this.Invoke("charView", 4.5f);
        isResultPopupEnd = false;
		BattleUI.My.timerStop();

        Time.timeScale = 1f;	
		if(this.gameObject.activeSelf){
			return;
		}
		
		
		
		
		this.gameObject.SetActive(true);
		
		
		open();

        // battlePosition holds 9 slots, where 0 means empty and any other value is a 1-based index
        // into charList. DefIndex is padded to 8 digits (1234 becomes "00001234") to form the
        // prefab key. Example: slots holding 3 and 1 give count 2, and charsSet then uses
        // CharPos/2.
        if (this.type != ResultType.PillageDefeat)
        {
            String[] getCharList = new string[5];
            int count = 0;
            int listCount = 0;
            for (int i = 0; i < 9; i++)
            {
                if (UserData.userInfo.battlePosition[i] == 0)
                    continue;

                getCharList[listCount++] = UserData.userInfo.charList[ UserData.userInfo.battlePosition[i] - 1].DefIndex.ToString("00000000");
                
                
                count++;
            }

            // The array is trimmed to the number of filled slots, because charsSet uses its Length
            // to choose the CharPos group.
            String[] playCharList  = new string[count];

            for(int i = 0; i < playCharList.Length; i++)
            {
                playCharList[i] = getCharList[i];
            }


            charsSet(playCharList);
        }


    }

    /// <summary>
    /// Invoked 4.5 s after resultOpen. It lets the next touch open the box view.
    /// </summary>
    void charView()
    {
        isCharView = true;
    }



    /// <summary>
    /// Hides all four panels and the clan label, then shows and sets up only the panel for Type.
    /// Each branch first plays the result voice of the current character and then a result sound.
    /// </summary>
    void open()
    {

        this.transform.FindChild("Victory").gameObject.SetActive(false);
        this.transform.FindChild("Defeat").gameObject.SetActive(false);
        this.transform.FindChild("PillageVictory").gameObject.SetActive(false);
        this.transform.FindChild("PillageDefeat").gameObject.SetActive(false);
        this.transform.FindChild("Victory/ResourcesLabel/Clan_Label18").gameObject.SetActive(false);
        switch(Type)
        {
            case ResultType.Defeat:
                {
                    SoundManager.my.effectSoundStopPlay(SoundManager.my.curSetBPCharEffectSound(CharSoundType.resultlose));
				typeObject = this.transform.FindChild("Defeat").gameObject;
				typeObject.SetActive(true);
                
				
					
					SoundManager.my.bgmSoundStop();
					SoundManager.my.effectSoundPlay("fail");
				
				
                    
                    // In the defeat case the stage selection UI is also hidden.
                    StageSelect.My.gameObject.SetActive(false);        
                
                    break;
                }
            case ResultType.Victory:
                {
                    SoundManager.my.effectSoundStopPlay(SoundManager.my.curSetBPCharEffectSound(CharSoundType.resultwin));

                        // The story tab reads the kingdom stage sheet and its key. Any other tab
                        // reads the mission sheet.
                        string StageSetupSheet = StageSelect.selectStoryTap ? "kingdomstagesetup" : "missionstagesetup";
                        string StateKey = StageSelect.selectStoryTap ? "istageindex" : "imissionindex";

                        // A raid always reads the kingdom sheet and also shows the clan label.
                        if(Raid_Mgr._Instance.Raid)
                        {
                            StageSetupSheet = "kingdomstagesetup";
                            StateKey = "istageindex";

                            this.transform.FindChild("Victory/ResourcesLabel/Clan_Label18").gameObject.SetActive(true);
                        }

                        string medalIndex = AutoXmlParser.Instance.getAttributeFind(StageSetupSheet, StateKey, StageSelect.TempMapForm["s_idx"], "imedalindex");

                        // The medal index resolves to an icon only when it is exactly 8 characters
                        // long. Otherwise the icon name is empty.
                        string mIconNum = medalIndex.Length == 8 ? AutoXmlParser.Instance.getAttributeFind("medalofhonor", "idataindex", medalIndex, "iiconindex") : string.Empty;

                        // List.Find returns null when the user does not own the medal yet. An
                        // owned medal clears the icon, so isMedal is only true for a new medal.
                        if (UserData.userInfo.medalListInfo.Find(x => x.Equals(medalIndex)) != null)
                            mIconNum = string.Empty;

                        SoundPlayEvent.isMedal = mIconNum != string.Empty;

                        this.transform.FindChild("Victory/Order/Icon").gameObject.GetComponent<UISprite>().spriteName = mIconNum;
				typeObject = this.transform.FindChild("Victory").gameObject;
				typeObject.SetActive(true);

                
                    
					SoundManager.my.bgmSoundStop();
					SoundManager.my.effectSoundPlay("summons_gacha");
					typeObject.animation.Play("01");
				
				
			
				
				UILabel winPointLabel = typeObject.transform.FindChild("ResourcesLabel/Label").gameObject.GetComponent<UILabel>();
					// Starts at 3 stars. A BattleUI time above itime1 gives 2, and a time above
					// itime2 gives 1. The checks are separate ifs, so the later one wins. Example:
					// with itime1=60 and itime2=120, a time of 90 gives 2 stars and 150 gives 1.
					// int.Parse throws if a sheet value is not an integer.
					int getStar = 3;
				
				    winPointLabel.text = LanguageMgr._Instance.getInCodeLanguageString("압도적 대승!!!");
				
				if(BattleUI.My.getTime() > int.Parse(AutoXmlParser.Instance.getAttributeFind(StageSetupSheet, StateKey, StageSelect.TempMapForm["s_idx"], "itime1")))          
				{
					winPointLabel.text = LanguageMgr._Instance.getInCodeLanguageString("완벽한 승리!!");
						getStar = 2;
				}
					if(BattleUI.My.getTime() > int.Parse(AutoXmlParser.Instance.getAttributeFind(StageSetupSheet, StateKey, StageSelect.TempMapForm["s_idx"], "itime2")))          
				{
					winPointLabel.text = LanguageMgr._Instance.getInCodeLanguageString("평범한 승리!");
						getStar = 1;
				}
				
				// This only selects the star clip. The panel animation plays it.
				starAnimation(getStar);
				
                    break;
                }

        case ResultType.PillageVictory:
        {
            
            SoundManager.my.effectSoundStopPlay(SoundManager.my.curSetBPCharEffectSound(CharSoundType.resultwin));

                    // This branch only activates the panel and plays sounds. openPillageVictory
                    // fills its labels and runs its animations.
                    typeObject = this.transform.FindChild("PillageVictory").gameObject;

                    SoundManager.my.bgmSoundStop();
                    SoundManager.my.effectSoundPlay("summons_gacha");



                    typeObject.SetActive(true);



                    break;
            
        }
        case ResultType.PillageDefeat:
            {
                SoundManager.my.effectSoundStopPlay(SoundManager.my.curSetBPCharEffectSound(CharSoundType.resultlose));

                typeObject = this.transform.FindChild("PillageDefeat").gameObject;

                // Reports the plunder result with fixed isSuccess and cGateHp values, the match
                // type, the target key and the battle time truncated to an int. On success
                // Pillage.PlunderSuccess runs. On failure, a 400 shows a fixed popup, a 500 shows
                // the server errMsg, and any other code shows nothing.
                LWClientApi.api("user/plunder/result/" + UserData.UserSaveData.Uuid, REST.HTTPMethod.PUT, new Dictionary<string, string> { { "isSuccess", "1" }, { "cGateHp", "10" },
                                                                                                                                          { "type", Pillage.PlunderMathchType },
                                                                                                                                          { "t_key", Pillage.DicPlunderMatchUser["key"].ToString() },
                                                                                                                                          { "pTime", ((int)BattleUI.My.getTime()).ToString() } }, (returnCode, jsonString) =>
                    {
                        Pillage.PlunderSuccess();
                        
                    }, (returnCode, jsonString) =>
                    {
                        switch (returnCode)
                        {
                            case 400:
                                PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("통신 실패"));
                                break;

                            case 500:
                                PublicPopup.okPopupOpen(JsonParser.jsonStringReader(jsonString)["errMsg"]);
                                break;
                        }
                    });

                // Shows the gold lost as a negative number, looked up in the plunder sheet for the
                // user's league.
                this.transform.FindChild("PillageDefeat").FindChild("LabelSet/Res1/Label").gameObject.GetComponent<UILabel>().text = "-" + AutoXmlParser.Instance.getAttributeFind("plunder", "ileague", UserData.userInfo.getMyLeague().ToString(), "igold");


                SoundManager.my.bgmSoundStop();
                SoundManager.my.effectSoundPlay("fail");

                typeObject.SetActive(true);

                break;
            }
        }
        
    }
    /// <summary>
    /// Plays a named clip on the active panel, so open() must have set typeObject first.
    /// </summary>
    void animationPlay(string aniName)
    {
        typeObject.animation.Play(aniName);

    }

    /// <summary>
    /// Only assigns the StarPos clip, named with two digits (2 becomes "02"). Nothing is played
    /// here.
    /// </summary>
    void starAnimation(int starNum)
    {
        typeObject.transform.FindChild("Title/StarPos").gameObject.animation.clip = typeObject.transform.FindChild("Title/StarPos").gameObject.animation.GetClip(starNum.ToString("00"));
    }



    /// <summary>
    /// Returns the CharPos group for a lineup size, for example CharPos/3 for three characters, or
    /// null if that child is missing.
    /// </summary>
    Transform getCharPos(int charNum)
    {
        return typeObject.transform.FindChild("CharPos/" + charNum.ToString());
    }


    /// <summary>
    /// Walks CharPos groups 1 to 5 and, in each active slot, destroys the character model at child
    /// 0. For victories it also destroys the info panel at child 1. Destroy is deferred to the end
    /// of the frame, so child indexes stay stable during the loop. It then hides the groups and
    /// panels, clears typeObject and deactivates this object.
    /// </summary>
    void close()
    {
        if(typeObject == null)
            return;
        for (int i = 1; i < 6; i++)
        {
            Transform charPosTransform = getCharPos(i);

            if (charPosTransform == null)
                continue;

            if (charPosTransform.gameObject.activeSelf)
            {
                for (int j = 0; j < charPosTransform.childCount; j++)
                {
                    if (charPosTransform.GetChild(j).childCount > 0)
                    {
                        if (type == ResultType.Victory)
                        {
                            // charsSet parents the model first and the ResultCharInfo clone
                            // second, so in victory slots they sit at indexes 0 and 1.
                            if (charPosTransform.GetChild(j).childCount > 1)
                                Destroy(charPosTransform.GetChild(j).GetChild(1).gameObject);
                        }

					
						
						Destroy(charPosTransform.GetChild(j).GetChild(0).gameObject);
						
					}
				}
				
				
				
				charPosTransform.gameObject.SetActive(false);
			}
		}
		this.transform.FindChild("Victory").gameObject.SetActive(false);
		this.transform.FindChild("Defeat").gameObject.SetActive(false);
        this.transform.FindChild("PillageVictory").gameObject.SetActive(false);
        this.transform.FindChild("PillageDefeat").gameObject.SetActive(false);
		typeObject = null;
		this.gameObject.SetActive(false);
	}



	
	/// <summary>
	/// Activates CharPos/N for N names and fills slots 1..N in order. Each model comes from
	/// prefabDic, keyed by the 8-digit index, and has its battle components removed. Its children
	/// are moved to the UI layer, and it is scaled by 160 and parented to its slot. Victories also
	/// get a ResultCharInfo clone from the "char" template in the same slot.
	/// </summary>
	void charsSet(params string[] charNames)
	{

        getCharPos(charNames.Length).gameObject.SetActive(true);
        for (int i = 0; i < charNames.Length; i++)
        {
            // A null name is skipped but still uses up its slot number.
            if (charNames[i] == null)
                continue;

            Transform charObject = ((GameObject)Instantiate(TorroRo.YMManager.my.prefabDic[charNames[i]])).transform;
			
			charObject.gameObject.name = charObject.gameObject.name.Replace("(Clone)", string.Empty);
			
            Destroy(charObject.gameObject.GetComponent<CharBattle>());

            // The fourth character of the model name is read as a 1-based charList index. That
            // character's first equipped item then leads through hasItem to its 8-digit data index
            // and the arms sheet image. Example: the digit 2 reads charList[1].
            string weaponStr = AutoXmlParser.Instance.getAttributeFind("arms", "iitemdataindex", UserData.userInfo.hasItem[UserData.userInfo.charList[int.Parse(charObject.name[3].ToString()) - 1].ItemEquip[0]].Dataindex.ToString("00000000"), "iimageindex1");

            charObject.gameObject.SendMessage("weaponSet", weaponStr);

            charObject.parent = getCharPos(charNames.Length).FindChild((i + 1).ToString());
			charObject.localPosition = Vector3.zero;
			charObject.localEulerAngles = Vector3.zero;
			charObject.localScale = Vector3.one * 160;
			
			// The model stays inactive while its state machine is disabled, its NavMeshAgent is
			// removed and its layers change. It is activated again afterwards.
			charObject.gameObject.SetActive(false);
			StateMachine.StateMachineBehaviour seminaSMB = charObject.GetComponent<StateMachine.StateMachineBehaviour>();
			
			seminaSMB.DisableStateMachine(true);
			Destroy(charObject.gameObject.GetComponent<NavMeshAgent>());
			
			childLayerSet(charObject.transform, "UI");
			Destroy(seminaSMB);
			
			
			charObject.gameObject.SetActive(true);
			
			charObject.gameObject.AddComponent<BattleResultChar>();

            if (My.Type == ResultType.Victory)
            {
                charObject = ((GameObject)Instantiate(transform.FindChild("char").gameObject)).transform;
                charObject.parent = getCharPos(charNames.Length).FindChild((i + 1).ToString());
				charObject.localPosition = Vector3.zero;
				charObject.localEulerAngles = Vector3.zero;
				charObject.localScale = Vector3.one;
				charObject.gameObject.SetActive(true);
				
				// nameSet receives the charList position whose DefIndex equals the parsed name, or
				// -1 from FindIndex if none matches.
				charObject.gameObject.GetComponent<ResultCharInfo>().nameSet(UserData.userInfo.charList.FindIndex(x => x.DefIndex == int.Parse(charNames[i])));
            }
		}
	}
	/// <summary>
	/// Recurses through every descendant of tra but leaves tra's own layer unchanged.
	/// </summary>
	void childLayerSet(Transform tra, string name)
	{
		foreach (Transform item in tra)
		{
			item.gameObject.layer = LayerMask.NameToLayer(name);
			if (item.childCount > 0) childLayerSet(item, name);
		}
	}

	public void orderShake()
	{

        // Shakes this object by up to 15 local units in x and y for 0.8 s using iTween.
        iTween.ShakePosition(this.gameObject, iTween.Hash("amount", new Vector3(15, 15, 0), "islocal", true, "time", 0.8f));

    }

    /// <summary>
    /// Handles touches on the victory screen. The first touch after charView starts the box view. A
    /// later touch leaves the screen only when the current clip number is above 2 (a box clip from
    /// 03 to 05) and isResultPopupEnd is true. Example: after itmeOpen2 the clip is "04", so it
    /// passes, but "02" does not. int.Parse needs numeric clip names.
    /// </summary>
    public void touchChack()
    {
	
        if (!isTouchEnable())
            return;
        if (type == ResultType.Victory && isCharView)
        {
            // The coroutine is started by its name string, so that name must match the method name
            // boxView.
            StartCoroutine("boxView");
			return;
        }else
        if (type == ResultType.Victory && !isCharView && int.Parse(typeObject.animation.clip.name) > 2 && isResultPopupEnd )
        {
            // The clip is reset to "01" before the teardown starts.
            typeObject.animation.clip = typeObject.animation.GetClip("01");
            // Disables every active scripted object and ends any CharBattle, then clears the
            // pools. The user data is reloaded before the territory scene is loaded.
            for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++)
            {
                if (SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
                {
                    SevenBehaviourScript.sevenScriptList[i].SendMessage("disable", SendMessageOptions.DontRequireReceiver);
                }
                
                CharBattle tmpCharBattle = SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<CharBattle>();
                
                if (tmpCharBattle != null)
                {
                    tmpCharBattle.endDestoryEnumy();
                }
            }
            BattleUnitPoolManager.my.Clear();
            CharUnit.charUnitClear();


            string tmpStageName = StageSelect.StageName;
            UserData.my.restclientApiAllInfoLoad(() =>
            {
                BlackScreenLoad.levelLoad(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex)));
            }, null);
            StageSelect.My.gameObject.SetActive(false);
			StageSelect.isGetHeroStage = false;
            GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI/ResultButton").gameObject.SetActive(false);
        }
    }


    
    /// <summary>
    /// Invoked 4.5 s into the pillage chest animation. A key containing "item" creates an Item, and
    /// any other key creates a Monster. The reward is added to the inventory and shown in a popup.
    /// </summary>
    public void pillageBoxOpen(){
        SoundManager.my.effectSoundPlay("gacha_completion");

        if (getRewardKey.Contains("item"))
        {
            Item tmpItem = new Item(int.Parse(getRewardIndex), this.getRewardKey, 0, 0);
            UserData.userInfo.hasItem.Add(tmpItem);
            PublicPopup.itemResultItem(tmpItem);
        }
        else
        {
            Monster tmpMonster = new Monster(int.Parse(getRewardIndex), this.getRewardKey, 0, 0);
            UserData.userInfo.hasMonster.Add(tmpMonster);
            PublicPopup.monResultItem(tmpMonster);
        }
    }

    /// <summary>
    /// Handles touches on the pillage victory screen in two stages. The first stage runs once
    /// isPillageVictoryView is set: it plays Victory3 followed by Victory4 and schedules the reward
    /// at 4.5 s and the leave flag at 5 s. The second stage runs once isPillageBoxOpen is set: it
    /// tears down the battle and returns to the territory scene.
    /// </summary>
    public void pillageTouchChack()
    {

        if (!isTouchEnable())
            return;
        if (type == ResultType.PillageVictory && isPillageVictoryView)
        {

            isPillageVictoryView = false;
            //보상상자 얻기
            this.transform.FindChild("PillageVictory").animation.Play("Victory3");
            this.Invoke("pillageBoxOpen", 4.5f);
            this.Invoke("setPillageBoxOpen", 5f);
            this.transform.FindChild("PillageVictory").animation.PlayQueued("Victory4");
            this.Invoke("pillageTouchChack", 1.4f);

        }
        else if (type == ResultType.PillageVictory && isPillageBoxOpen)
        {
            for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++)
            {
                if (SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
                {
                    SevenBehaviourScript.sevenScriptList[i].SendMessage("disable", SendMessageOptions.DontRequireReceiver);
                }
                
                CharBattle tmpCharBattle = SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<CharBattle>();
                
                if (tmpCharBattle != null)
                {
                    tmpCharBattle.endDestoryEnumy();
                }
            }
            CharUnit.charUnitClear();
            BattleUnitPoolManager.my.Clear();


            // Cleared before the reload so that further touches do not start a second scene load.
            isPillageBoxOpen = false;
            UserData.my.restclientApiAllInfoLoad(() =>
            {
                SI_Mgr.LoadLevel(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex)));
            }, null);
        }

    }

	/// <summary>
	/// Before restarting the stage, it checks free inventory and action points. Null entries in
	/// hasItem and hasMonster count as free slots, and at least one of each is required. An
	/// uncleared kingdom stage listed in herodefault requires at least three of each. A shortage
	/// opens a yes/no popup whose yes buys an expansion. The function then returns.
	/// </summary>
	public void rePlay()
	{

        if (!isTouchEnable())
            return;

		int checkItemInvenCount = 0;
		int checkMonInvenCount = 0;
		
		for(int i = 0; i < UserData.userInfo.hasItem.Count; i++)
		{
			if(UserData.userInfo.hasItem[i] == null)
			{
				checkItemInvenCount++;
			}
		}
		
		for(int i = 0; i < UserData.userInfo.hasMonster.Count; i++)
		{
			if(UserData.userInfo.hasMonster[i] == null)
			{
				checkMonInvenCount++;
			}
		}
		
		if(checkItemInvenCount < 1)
		{
			PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("아이템 인벤토리가 부족합니다\\n아이템 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), () => UserData.userInfo.buyItemInv(null), null);
			return;
		}
		if(checkMonInvenCount < 1)
		{
			PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("추종자 인벤토리가 부족합니다\\n추종자 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), () => UserData.userInfo.buymonInv(null), null);
			return;
		}
		
		
        if(StageSelect.stageSetupSheetName == "kingdomstagesetup"){
		if(AutoXmlParser.Instance.sheetAttributeFind("herodefault", "istage", StageSelect.TempMapForm["s_idx"]) >= 0 &&
           UserData.userInfo.isStageClear( StageSelect.TempMapForm["s_idx"]) == false)
		{
			
			if(checkItemInvenCount < 3 || checkMonInvenCount < 3)
			{
				if(checkItemInvenCount < 3)
				{
					PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("아이템 인벤토리가 부족합니다\\n아이템 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), () => UserData.userInfo.buyItemInv(null), null);
					return;
				}
				else if(checkMonInvenCount < 3)
				{
					
					PublicPopup.yesAnoPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("추종자 인벤토리가 부족합니다\\n추종자 인벤토리를 확장하시겠습니까?\\n(다이아 x 5 소모)"), () => UserData.userInfo.buymonInv(null), null);
					return;
				}
			}
		}
        }
		
		// Any deployed character with no action points left blocks the replay.
		for(int i = 0; i < UserData.userInfo.battlePosition.Length; i++)
		{
			if(UserData.userInfo.battlePosition[i] > 0)
			{
				if(UserData.userInfo.charList.Find(x => x.CharIndex == UserData.userInfo.battlePosition[i]).ActionPoint <= 0)
				{
					PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("행동력이 0인 캐릭터는 전투에 참여할수 없습니다"));
					return;
				}
			}
		}

        
        // The gold label and the 60 s timer reset run once for every active script, inside this
        // loop.
        for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++)
        {
            if (SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
            {
                SevenBehaviourScript.sevenScriptList[i].SendMessage("disable", SendMessageOptions.DontRequireReceiver);
                BattleCoin.GoldPointLabel.text = "0";
                BattleUI.My.timeReset(60f);
            }
        }
        CharUnit.charUnitClear();
        BattleUnitPoolManager.my.Clear();

        BattleUI.My.CurRound = 0;
        if(StageSelect.stageSetupSheetName == "kingdomstagesetup")
        {
            // simulate returns a string synchronously. A result longer than one character is
            // treated as success. Otherwise no action points are charged and no scene loads.
            string restReturn = CLogicClients.Instance.simulate("user/kingdom/stage/start/", REST.HTTPMethod.POST, (Dictionary<string, string>)StageSelect.TempMapForm);
            
            if (restReturn.Length > 1)
            {
                Dictionary<string, object> restMap = JsonParser.jsonReader(restReturn);
                
                BattleUI.My.roundCoin = (int[])restMap["stageRoundRate"];
				
				
				// Milliseconds since 1970-01-01: ticks are 100 ns, so dividing by 10000 gives
				// milliseconds. NextAPTime is set only when it is 0, so a regeneration timer that
				// is already running keeps its start time.
				long nextAPTime = (System.DateTime.UtcNow.Ticks - new System.DateTime(1970, 1, 1, 0, 0 ,0).Ticks) / 10000L;
				for(int i = 0; i < UserData.userInfo.battlePosition.Length; i++)
				{
					if(UserData.userInfo.battlePosition[i] > 0 )
					{
						UserData.userInfo.charList[UserData.userInfo.battlePosition[i] -1].ActionPoint--;
						
						if(UserData.userInfo.charList[UserData.userInfo.battlePosition[i] -1].NextAPTime == 0)
							UserData.userInfo.charList[UserData.userInfo.battlePosition[i] -1].NextAPTime = nextAPTime;
					}
				}
                BlackScreenLoad.levelLoad("runViewScene");
				
            }
        }
        else
        {
            string restReturn = CLogicClients.Instance.simulate("user/kingdom/mission/start/", REST.HTTPMethod.POST, (Dictionary<string, string>)StageSelect.TempMapForm);

            if (restReturn.Length > 1)
            {
                Dictionary<string, object> restMap = JsonParser.jsonReader(restReturn);


                BattleUI.My.roundCoin = (int[])restMap["missionRoundRate"];
            
            
            

				long nextAPTime = (System.DateTime.UtcNow.Ticks - new System.DateTime(1970, 1, 1, 0, 0 ,0).Ticks) / 10000L;
				for(int i = 0; i < UserData.userInfo.battlePosition.Length; i++)
				{
					if(UserData.userInfo.battlePosition[i] > 0 )
					{
						UserData.userInfo.charList[UserData.userInfo.battlePosition[i] -1].ActionPoint--;

						if(UserData.userInfo.charList[UserData.userInfo.battlePosition[i] -1].NextAPTime == 0)
							UserData.userInfo.charList[UserData.userInfo.battlePosition[i] -1].NextAPTime = nextAPTime;
					}
				}
                // The mission path closes the result screen itself before loading. The kingdom
                // path relies on BlackScreenLoad.
                close();


				LevelLoader.My.LoadLevel("runViewScene");
            }
        }
	}
	
	/// <summary>
	/// Only objects whose getClassName is CharBattle or BossChar are disabled and ended. The user
	/// data is then reloaded, and the territory scene loads in the callback.
	/// </summary>
	public void backHome()
	{


        if (!isTouchEnable())
            return;
        for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++)
        {
            if (SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("CharBattle") || SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("BossChar"))
            {
                if (SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
                {
                    SevenBehaviourScript.sevenScriptList[i].SendMessage("disable", SendMessageOptions.DontRequireReceiver);
                }
                if (SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("CharBattle"))
                {
                    SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<CharBattle>().endDestoryEnumy();
                }
                else
                {
                    SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<BossChar>().endDestoryEnumy();
                }
            }
        }
        CharUnit.charUnitClear();
        BattleUnitPoolManager.my.Clear();
        UserData.my.restclientApiAllInfoLoad(() =>
            {
                SI_Mgr.LoadLevel(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex)));
            }, null);
    }

	/// <summary>
	/// isCharView is cleared first, so touches during the 1.3 s wait reach touchChack's other
	/// branch, which requires a box clip. appearAni is broadcast to every child before the "02"
	/// clip plays.
	/// </summary>
	IEnumerator boxView()
	{
		isCharView	= false;
        this.gameObject.BroadcastMessage("appearAni", true, SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(1.3f);

        if (type == ResultType.Victory)
        {
        typeObject.animation.clip = typeObject.animation.GetClip("02");
        typeObject.animation.Play();
        }
	}

	/// <summary>
	/// The three box handlers differ only in the clip (03, 04 or 05). Each one grants the same
	/// stored reward through boxPopup.
	/// </summary>
	public void itmeOpen1()
	{
        if (!isTouchEnable())
            return;
        SoundManager.my.effectSoundPlay("box_gacha");

		typeObject.animation.clip = typeObject.animation.GetClip("03");
        typeObject.animation.Play();
		StartCoroutine("boxPopup");
	}
	public void itmeOpen2()
	{
        if (!isTouchEnable())
            return;
        SoundManager.my.effectSoundPlay("box_gacha");
		typeObject.animation.clip = typeObject.animation.GetClip("04");
        typeObject.animation.Play();
		StartCoroutine("boxPopup");       
	}
	public void itmeOpen3()
	{
        if (!isTouchEnable())
            return;
        SoundManager.my.effectSoundPlay("box_gacha");
		typeObject.animation.clip = typeObject.animation.GetClip("05");
        typeObject.animation.Play();
		StartCoroutine("boxPopup");
	}

	/// <summary>
	/// After 1.8 s it grants the reward stored from the server. An index whose first four
	/// characters match the checked prefix is shown as a monster, and any other index as an item.
	/// Remove(4) throws when the index is shorter than 4 characters. ResultButton is then shown
	/// only when tutorial entry "33000" exists, unless one of the tutorial branches below applies.
	/// </summary>
	IEnumerator boxPopup()
	{
		yield return new WaitForSeconds(1.8f);

		bool isTeach = false;
		
		for(int i = 0; i < UserData.userInfo.tutorialListInfo.Count; i++)
		{
			if(UserData.userInfo.tutorialListInfo[i].Equals("33000"))
			{
				isTeach = true;
			}
		}
        Debug.Log("BattleResult.cs 1062 boxPopup b=" + isTeach  + " getRewardIndex=" + getRewardIndex + " getRewardKey=" + getRewardKey);
        SoundManager.my.effectSoundPlay("gacha_completion");
		if(getRewardIndex.Remove(4) == "9905")
		{
			UserData.userInfo.missionRewardAdd(getRewardIndex, getRewardKey);
            PublicPopup.monResultItem(new Monster(int.Parse(getRewardIndex), 0, 0));
		}else{
			UserData.userInfo.missionRewardAdd(getRewardIndex, getRewardKey);
			PublicPopup.itemResultItem(new Item(int.Parse(getRewardIndex), 0, 0));
		}
        string curStageName = StageSelect.StageName;
        // These branches leave the buttons hidden. The second branch parses the stage name, so
        // "111050" falls in the range from 111040 up to 500000.
        if(!UserData.userInfo.tutorialListInfo.Contains("210001") && curStageName == "111010"){
        }
        else if(!UserData.userInfo.tutorialListInfo.Contains("220001") && (curStageName == "111040" || (int.Parse(curStageName) >= 111040 && int.Parse(curStageName) < 500000))) 
        {
        }
        else if(CharRoomTutorialControll.isCharRoomTutorial){
        }
        else{
            
            GameObject.Find("GameScene").transform.FindChild("UI Root/PopUpUI/ResultButton").gameObject.SetActive(isTeach);

            // In a raid the second and third buttons and their labels are hidden.
            if (Raid_Mgr._Instance.Raid)
            {

                PublicPopup.My.transform.FindChild("ResultButton/Button2").gameObject.SetActive(false);
                PublicPopup.My.transform.FindChild("ResultButton/Button3").gameObject.SetActive(false);
                PublicPopup.My.transform.FindChild("ResultButton/Popup_label23").gameObject.SetActive(false);
                PublicPopup.My.transform.FindChild("ResultButton/Popup_label24").gameObject.SetActive(false);

            }

        }
	}

    /// <summary>
    /// Runs the same unit teardown as backHome and hides ResultButton. After the data reload, a
    /// raid clears its flag and loads RaidMap. Otherwise it loads the last stage map and reselects
    /// the current kingdom.
    /// </summary>
    void nextStage()
    {

        if (!isTouchEnable())
            return;

        for (int i = 0; i < SevenBehaviourScript.sevenScriptList.Count; i++)
        {
            if (SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("CharBattle") || SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("BossChar"))
            {
                if (SevenBehaviourScript.sevenScriptList[i].gameObject.activeSelf)
                {
                    SevenBehaviourScript.sevenScriptList[i].SendMessage("disable", SendMessageOptions.DontRequireReceiver);
                }
                if (SevenBehaviourScript.SevenScriptList[i].getClassName().Equals("CharBattle"))
                {
                    SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<CharBattle>().endDestoryEnumy();
                }
                else
                {
                    SevenBehaviourScript.sevenScriptList[i].gameObject.GetComponent<BossChar>().endDestoryEnumy();
                }
            }
        }

        PublicPopup.My.transform.FindChild("ResultButton").gameObject.SetActive(false);
        CharUnit.charUnitClear();
        BattleUnitPoolManager.my.Clear();
        UserData.my.restclientApiAllInfoLoad(() =>
            {
                
                if (Raid_Mgr._Instance.Raid)
                {
                    Raid_Mgr._Instance.Raid = false;
                    
                    BlackScreenLoad.levelLoad("RaidMap");
                }
                else
                {
                    int curCount = StageSelectMapUI.CurSelectKindomIndex;
                    SI_Mgr.LoadLevel(StageMap.lastStageMap);
                    StageSelect.My.resultNextStageSelect(StageSelectMapUI.CurSelectKindomIndex);
                }
            }, null);
    }
}
