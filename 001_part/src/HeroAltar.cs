/*
 * Runs the altar scene where the player moves between three summoners (compose, normal and
 * legend), draws followers from the server, strengthens or combines owned followers, and shows the
 * results with animations, sounds and NGUI panels. UI callbacks such as SummonerTouch,
 * MoveSummonerToSummoner, ResultTouch and BackButtonTouch play a clip on this object's Animation,
 * hide controls, and start a timed coroutine by name that brings the right panel back once the
 * clip has had time to run. RequestGacha, RequestEvo and RequestCombine send a request and write
 * new or changed monsters into UserData.userInfo.hasMonster and
 * UserData.UserSaveData.invenMonIndexDic. They then save and keep the parsed reply in
 * lastRecvedPacket or lastRecvedPackets, which the result coroutines read later. The active
 * summoner field is the state that the touch handlers and coroutines branch on, so it has to match
 * the clip that is playing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using StateMachine;
using REST;
using TorroRo;

public class HeroAltar : MonoBehaviour {

	/// <summary>
	/// Which summoner view is open; none is the main view with all three shown. Compose goes with
	/// Summoner01, the Summoner_A panel and Button_SummonerA. Normal goes with Summoner02,
	/// Summoner_B and the Honor buttons. Legend goes with Summoner03, Summoner_C and the Dia
	/// buttons.
	/// </summary>
	public enum ActiveSummoner
    {
        none,
        Compose,
        Normal,
        Legend,
    }

    /// <summary>
    /// Panel root found under the scene's UI Root in Start; the handlers use it without a null
    /// check, so none of the public methods may run before Start.
    /// </summary>
    private AltarUI altarUI;
    /// <summary>
    /// Filled lazily from Summoner_A/AltarMixPopup by the first path that needs it (opening the
    /// compose view, a request, or a result coroutine). startMixAnimation, startEvoAnimation and
    /// AltarMixPopupReset use it without that lookup, so one of those paths must have run first.
    /// </summary>
    private AltarMixPopup altarMixPopup;
    /// <summary>
    /// Read and then cleared by PopupCloseAltarActivate: if it is true at that moment, the active
    /// summoner is kept instead of being reset to none, and the flag covers only that one
    /// activation.
    /// </summary>
    public bool bIsRetry = false;
    private ActiveSummoner m_eActiveSummoner = ActiveSummoner.none;
    public ActiveSummoner m_ActiveSummoner
    {
        get { return m_eActiveSummoner; }
        set { m_eActiveSummoner = value; }
    }	

    /// <summary>
    /// Result object last tapped after a five-draw; BackToResultInfo builds its return clip name
    /// from this object's name, so ResultTouch must run before it.
    /// </summary>
    private GameObject activeResult = null;
    //-----------------------------------------------------------------
    stSummoner m_stMyFollower1;
    stSummoner m_stMyFollower2;

    public stSummoner MyFollower1
    {
        get { return m_stMyFollower1; }
    }

    public stSummoner MyFollower2
    {
        get { return m_stMyFollower2; }
    }
    //-----------------------------------------------------------------
    // Use this for initialization
    void Start () {
        // Starts on the main view; AltarActivate, started at the end of Start, enables taps,
        // labels and the back button after a four second delay.
        m_eActiveSummoner = ActiveSummoner.none;

		DelegateWizard.uiAllWindowClose();
		try{
			DelegateWizard.uiAllWindowClose();
		}catch(System.Exception e){
			
		}
		
		SoundManager.my.bgmSoundPlay("altar",true);
        altarUI = GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/AltarUI").GetComponent<AltarUI>();
        altarUI.gameObject.SetActive(true);


        // Fills the resource bar (gold, honor, diamond and ticket labels) from SelsaTra's
        // formatted resource strings.
        Transform trans = altarUI.transform.FindChild("ResourceTap/ResourceTap");
        trans.FindChild("Gold/GLabel").GetComponent<UILabel>().text = SelsaTra.getResourceString(ResourcesName.gold);
        trans.FindChild("Honor/FLabel").GetComponent<UILabel>().text = SelsaTra.getResourceString(ResourcesName.famePoind);
		trans.FindChild("Dia/DLabel").GetComponent<UILabel>().text = SelsaTra.getResourceString(ResourcesName.diamond);
        trans.FindChild("Ticket/Label").GetComponent<UILabel>().text = SelsaTra.getResourceString(ResourcesName.plunderTicket);

        //------------------------------------------------------
        string strSummonerIndex = AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ifollower1" );
        m_stMyFollower1.strSummonerIndex = strSummonerIndex;
        m_stMyFollower1.strSummonerName = AutoXmlParser.Instance.getAttributeFind("followergacha", "idataindex", m_stMyFollower1.strSummonerIndex, "sartisan");
        
        strSummonerIndex = AutoXmlParser.Instance.getAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex, "ifollower2");
        m_stMyFollower2.strSummonerIndex = strSummonerIndex;
        m_stMyFollower2.strSummonerName = AutoXmlParser.Instance.getAttributeFind("followergacha", "idataindex", m_stMyFollower2.strSummonerIndex, "sartisan");
        //------------------------------------------------------
        StartCoroutine("AltarActivate", 4.0f);
    }

    // SummonerTouch
    public void SummonerTouch(GameObject go)
    {
        // Maps the tapped object to a view by name: Summoner01 opens compose, Summoner02 normal
        // and Summoner03 legend. Any other name plays nothing and leaves the active summoner
        // unchanged, but the cleanup below still runs.
        if (go.name.Equals("Summoner01"))
        {
            animation.Play("Compose Start");
            m_eActiveSummoner = ActiveSummoner.Compose;
        }
        else if (go.name.Equals("Summoner02"))
        {
            animation.Play("Normal Start");
            m_eActiveSummoner = ActiveSummoner.Normal;
        }

        if (go.name.Equals("Summoner03"))
        {
            animation.Play("Legend Start");
            m_eActiveSummoner = ActiveSummoner.Legend;
        }

        // While the opening clip plays, the labels, back button and talk box are hidden;
        // AltarUIActivateForStart brings up the chosen panel two seconds later.
        SetActiveAllSummonerLabel(false, false, false);
        altarUI.transform.FindChild("BackButton").gameObject.SetActive(false);
        altarUI.setTalkBoxForActiveSummoner(false);
        StartCoroutine("AltarUIActivateForStart");
    }

    // MoveSummonerToSummoner
    public void MoveSummonerToSummoner(GameObject go)
    {
        // Switches directly between summoner views, with the transition clip picked from the
        // current and target view. For example, with Normal active, tapping Button_SummonerA plays
        // "Normal Movie Compose". Tapping the button of the view that is already active plays no
        // clip but still sets the state.
        if (go.name.Equals("Button_SummonerA"))
        {
            if (m_eActiveSummoner == ActiveSummoner.Normal)
            {   // Normal - Compose
                animation.Play("Normal Movie Compose");
            }
            else if (m_eActiveSummoner == ActiveSummoner.Legend)
            {   // Legend - Compose
                animation.Play("Legend Movie Compose");
            }
            m_eActiveSummoner = ActiveSummoner.Compose;
        }
        else if (go.name.Equals("Button_SummonerB"))
        {
            if (m_eActiveSummoner == ActiveSummoner.Compose)
            {   // Compose - Normal
                animation.Play("Compose Movie Normal");
            }
            else if (m_eActiveSummoner == ActiveSummoner.Legend)
            {   // Legend - Normal
                animation.Play("Legend Movie Normal");
            }
            m_eActiveSummoner = ActiveSummoner.Normal;
        }

        if (go.name.Equals("Button_SummonerC"))
        {
            if (m_eActiveSummoner == ActiveSummoner.Compose)
            {   // Compose - Legend
                animation.Play("Compose Movie Legend");
            }
            else if (m_eActiveSummoner == ActiveSummoner.Normal)
            {   // Normal - Legend
                animation.Play("Normal Movie Legend");
            }
            m_eActiveSummoner = ActiveSummoner.Legend;
        }

        // Hides every button, panel and label and destroys the models on the compose stage so
        // nothing from the old view stays visible; SummonerToSummonerEnd restores the buttons for
        // the other two views after two seconds.
        SetActiveAllSummonerLabel(false, false, false);

        ClearComposePlatform();
        altarUI.SetAllSummonerButton(false, false, false);
        altarUI.SetAllSummonerUI(false,false,false);
        altarUI.setTalkBoxForActiveSummoner(false);

        StartCoroutine("SummonerToSummonerEnd",go.name);
    }

    // ResultTouch
    public void ResultTouch(GameObject go)
    {
        // Stored before the checks so BackToResultInfo can later rebuild the return clip name from
        // this object.
        activeResult = go;
        if (AltarUI.pressedSummonButton != null)
        {
            // Single draws (the A buttons) have no zoom on a single result, so the tap only
            // records the object.
            if (AltarUI.pressedSummonButton.name.Equals("HonorSummonA"))
            {
                return;
            }
            else if (AltarUI.pressedSummonButton.name.Equals("DiaSummonA"))
            {
                return;
            }

            // Five-draw clips are named from the summon type and the tapped object; for example,
            // HonorSummonB with an object named Result2 would give "Normal 5 Movie Result2".
            // BackToResultInfo plays the mirrored name.
            string strAnimation = null;
            if (AltarUI.pressedSummonButton.name.Equals("HonorSummonB"))
            {
                strAnimation = "Normal 5 Movie " + go.name;
            }
            if (AltarUI.pressedSummonButton.name.Equals("DiaSummonB"))
            {
                strAnimation = "Legend 5 Movie " + go.name;
            }

            altarUI.transform.FindChild("BackButton").gameObject.SetActive(false);
            altarUI.setTalkBoxForActiveSummoner(false);
            // Sets normal forward speed before the clip starts; ResultInfoEnd then opens the
            // follower popup after one second.
            animation[strAnimation].speed = 1.0f;
            animation.Play(strAnimation);
            StartCoroutine("ResultInfoEnd", go);
        }
    }

    /// <summary>
    /// Reverses ResultTouch for five-draw results. It builds "&lt;result name&gt; Movie Normal 5"
    /// or "&lt;result name&gt; Movie Legend 5" from activeResult, stops the running clip, plays the
    /// reverse one, and gives the back button back after one second through BackResultInfoEnd.
    /// Single draws return early.
    /// </summary>
    public void BackToResultInfo()
    {
        if (AltarUI.pressedSummonButton != null)
        {
            if (AltarUI.pressedSummonButton.name.Equals("HonorSummonA"))
            {
                return;
            }
            else if (AltarUI.pressedSummonButton.name.Equals("DiaSummonA"))
            {
                return;
            }

            string strAnimation = null;
            if (AltarUI.pressedSummonButton.name.Equals("HonorSummonB"))
            {
                strAnimation = activeResult.name + " Movie Normal 5";
            }
            if (AltarUI.pressedSummonButton.name.Equals("DiaSummonB"))
            {
                strAnimation = activeResult.name + " Movie Legend 5";
            }
            animation.Stop();
            animation.Play(strAnimation);
            StartCoroutine("BackResultInfoEnd");
            altarUI.setTalkBoxForActiveSummoner(false);
        }
    }

    /// <summary>
    /// Empties the compose stage: clears both selections in the mix popup if it exists, then
    /// destroys the Pallower children under Select1, Select2 and Result. Destroy only removes
    /// objects at the end of the frame, so a FindChild for Pallower later in the same frame still
    /// finds them.
    /// </summary>
    public void ClearComposePlatform()
    {
        // 선택 초기화
        if (altarMixPopup != null)
        {
            altarMixPopup.curSelectedItemA = null;
            altarMixPopup.curSelectedItemB = null;
        }

        // 합성 플랫폼 팔로워 파괴
        Transform thisTrans = this.transform;
        Transform select1 = thisTrans.FindChild("Select1");
        if (select1.FindChild("Pallower") != null)
        {
            Destroy(select1.FindChild("Pallower").gameObject);
        }

        Transform select2 = thisTrans.FindChild("Select2");
        if (select2.FindChild("Pallower") != null)
        {
            Destroy(select2.FindChild("Pallower").gameObject);
        }

        // 결과값 Pallower 도 파괴.
        if ( GameObject.Find("HeroAltar").transform.FindChild("Result/Pallower") )
        {
            Destroy(GameObject.Find("HeroAltar").transform.FindChild("Result/Pallower").gameObject);
        }
    }

    // BackButtonTouch
    public void BackButtonTouch(GameObject go)
    {
        // From the main view the back button leaves the altar: the territory row for the player's
        // index gives an iterritoryindex value, which is passed to BlackScreenLoad.levelLoad, and
        // the altar panel is hidden.
        string searchKey = "idataindex";
        if (m_eActiveSummoner == ActiveSummoner.none)
        {
            string strIterritoryIndex = UserData.userInfo.myTerritoryIndex;

            int nIterritoryItemIndex = AutoXmlParser.Instance.sheetAttributeFind("territory", searchKey, strIterritoryIndex);
            string strIterritoryConValue = AutoXmlParser.Instance.getXmlAttributeIndexItem("territory", "iterritoryindex", nIterritoryItemIndex);
            BlackScreenLoad.levelLoad(strIterritoryConValue);

            altarUI.gameObject.SetActive(false);
        }
        else
        {
            // From a summoner view it plays that view's return clip and hides its panel; the
            // compose view also resets the mix and evolution popups and clears the stage. The
            // state goes back to none before AltarUIActivateForMain runs one second later.
            if (m_eActiveSummoner == ActiveSummoner.Compose)
            {
                altarUI.resetMixEvoPopup();
                ClearComposePlatform();

                altarUI.transform.FindChild("Summoner_A").gameObject.SetActive(false);
                animation.Play("Compose Movie Main");
            }
            else if (m_eActiveSummoner == ActiveSummoner.Normal)
            {
                altarUI.transform.FindChild("Summoner_B").gameObject.SetActive(false);
                animation.Play("Normal Movie Main");
            }
            else if (m_eActiveSummoner == ActiveSummoner.Legend)
            {
                altarUI.transform.FindChild("Summoner_C").gameObject.SetActive(false);
				animation.Play("Legend Movie Main");
            }

            altarUI.SetAllSummonerButton(false, false, false);
            altarUI.transform.FindChild("BackButton").gameObject.SetActive(false);
            altarUI.setTalkBoxForActiveSummoner(false);

            m_eActiveSummoner = ActiveSummoner.none;

            StartCoroutine("AltarUIActivateForMain");

            // Hides every star on LabelPos1 to LabelPos5 so grades from the last results do not
            // stay on the main view.
            for (int i = 0; i < 5; ++i)
            {
                Transform result = this.transform.FindChild("LabelPos" + (i + 1) + "/StarClass");
                for (int j = 0; j < result.childCount; ++j)
                {
                    result.GetChild(j).gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides the three summoner buttons, the back button and the talk box together; the
    /// summoner voice plays only when they are shown.
    /// </summary>
    public void setAltarUIActive(bool bIsActive)
    {
        altarUI.SetAllSummonerButton(bIsActive, bIsActive, bIsActive);
        altarUI.transform.FindChild("BackButton").gameObject.SetActive(bIsActive);
        altarUI.setTalkBoxForActiveSummoner(bIsActive);
        if (bIsActive)
        {
            PlayNPCTalkSound();
        }
    }

    // DestroyAllResultObject
    public void DestroyAllResultObject()
    {
        // Five result slots: slot 0 is named Result and the others Result2 to Result5, while the
        // labels run from LabelPos1 to LabelPos5. For example, i = 3 clears Result4 and LabelPos4.
        // In each slot the Class children are hidden, any Pallower is destroyed and all StarClass
        // stars are hidden.
        for (int i = 0; i < 5; ++i)
        {
            Transform result = null;
            if (i == 0)
            {
                result = this.transform.FindChild("Result");
            }
            else
            {
                result = this.transform.FindChild("Result" + (i + 1));
            }

            Transform resultClass = result.FindChild("Class");
            for (int j = 0; j < resultClass.childCount; ++j)
            {
				resultClass.GetChild(j).gameObject.SetActive(false);
            }

            Transform resultPallower = result.FindChild("Pallower");
            if (resultPallower != null)
            {
                Destroy(resultPallower.gameObject);
            }

            Transform resultLabelStar = this.transform.FindChild("LabelPos" + (i + 1) + "/StarClass");
            for (int j = 0; j < resultLabelStar.childCount; ++j)
            {
                resultLabelStar.GetChild(j).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Clears the result stage for the summon button that made it and plays that summon's
    /// return-to-main clip. All four branches turn taps, the back button and the labels back on
    /// after one second through AltarActivate. Only the five-draw branches also reset the active
    /// summoner to none.
    /// </summary>
    public void BackFromResult(GameObject pressedSummonButton)
    {
        if (pressedSummonButton.name.Equals("HonorSummonA"))
        {
            if (this.transform.FindChild("Result/Pallower") != null)
            {
                Destroy(this.transform.FindChild("Result/Pallower").gameObject);
            }

            animation.Play("Normal Loop Movie Main");
            StartCoroutine("AltarActivate", 1.0f);
        }
        else if (pressedSummonButton.name.Equals("DiaSummonA"))
        {
            if (this.transform.FindChild("Result/Pallower") != null)
            {
                Destroy(this.transform.FindChild("Result/Pallower").gameObject);
            }
			animation.Play("Legend Loop Movie Main");
            StartCoroutine("AltarActivate", 1.0f);
        }
        else if (pressedSummonButton.name.Equals("HonorSummonB"))
        {
            Destroy(this.transform.FindChild("Result/Pallower").gameObject);
            // Five-draw results also fill Result2 to Result5, so each of those is checked and
            // cleared.
            for (int i = 2; i <= 5; ++i)
            {
                if (this.transform.FindChild("Result" + i + "/Pallower"))
                {
                    Destroy(this.transform.FindChild("Result" + i + "/Pallower").gameObject);
                }
            }
            animation.Play("Normal 5 Movie Main");
            m_eActiveSummoner = ActiveSummoner.none;
            StartCoroutine("AltarActivate", 1.0f);
        }
        else if (pressedSummonButton.name.Equals("DiaSummonB"))
        {
            for (int i = 0; i < 5; ++i)
            {
                Transform trans = null;
                if (i == 0)
                {
                    trans = this.transform.FindChild("Result/Pallower");
                }
                else
                {
                    trans = this.transform.FindChild("Result" + (i+1) + "/Pallower");
                }
                
                if (trans != null)
                {
                    Destroy(trans.gameObject);
                }
            }

            animation.Play("Legend 5 Movie Main");
            m_eActiveSummoner = ActiveSummoner.none;
            StartCoroutine("AltarActivate", 1.0f);
        }
    }
    //--------Evolution--------
    public delegate void tempMonGenDelegate(int i, Monster mon);

    /// <summary>
    /// Starts the combine sequence: clears the popup's selection, restarts the compose loop clip,
    /// turns off taps on the summoners, and hides the back button and talk box. MixAnimationEnd
    /// shows the new follower about five seconds later.
    /// </summary>
    public void startMixAnimation(int i, Monster item)
    {
        altarMixPopup.initSelected();

        animation.Stop();
        animation.Play("Compose Loop");
        StartCoroutine("MixAnimationEnd", item);
        setActiveSummonerTouch(false);
        altarUI.transform.FindChild("BackButton").gameObject.SetActive(false);
        altarUI.setTalkBoxForActiveSummoner(false);
    }

    public void startEvoAnimation(int i, Monster item)
    {
        // 팝업선택 초기화
        altarMixPopup.initSelected();

        // 모든 UI 비활성
		BrisaDex.SetActiveAllChild(GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex"),false);

        // 제목 라벨 비활성
        SetActiveAllSummonerLabel(false, false, false);

        // 진화 선택창을 비활성화합니다.
        altarMixPopup.transform.parent.parent.gameObject.SetActive(false);

        // The compose loop is restarted from the beginning, and EvoAnimationEnd takes over the
        // timing from here.
        animation.Stop();
        animation.Play("Compose Loop");
        StartCoroutine("EvoAnimationEnd", item);

        SetActiveAllSummonerLabel(true, false, false);
        altarUI.transform.FindChild("BackButton").gameObject.SetActive(false);
        altarUI.setTalkBoxForActiveSummoner(false);
        SetSummonerColliderActive(false);
        GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/WaitFilter").gameObject.SetActive(false);
    }

    public void SetSummonerColliderActive(bool isActive)
    {
        // 합성 서머너는 다른 서머너 이동시 합성 충돌시키지 않도록 비활성 처리.
        for (int i = 0; i < 3; ++i)
        {
            transform.FindChild("Summoner"+(i+1).ToString("00")).GetComponent<BoxCollider>().enabled = false;
        }
    }


    /// <summary>
    /// Spawns the model for follower data index targetIndex on the Result stage. The follower row's
    /// iimageindex picks a prefab from YMManager.my.prefabDic, and the instance stays inactive
    /// while it is placed. Any earlier Result/Pallower is destroyed first, and the new model is
    /// named Pallower so that ClearComposePlatform, DestroyAllResultObject and BackFromResult can
    /// find and remove it.
    /// </summary>
    private Transform CreateMixedPallower(string targetIndex)
    {
		string strMixedFallower_index = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", targetIndex, "iimageindex");
		Transform follower = ((GameObject)Instantiate(YMManager.my.prefabDic[strMixedFallower_index])).transform;
		follower.gameObject.SetActive(false);

		Transform targetObject = GameObject.Find("HeroAltar").transform;

		if (targetObject.FindChild("Result/Pallower") != null)
		{
            Destroy(targetObject.FindChild("Result/Pallower").gameObject);
		}

        // 합성된 팔로워를 생성합니다.
		follower.transform.parent = targetObject.FindChild("Result");
        follower.name = "Pallower";
        follower.transform.localPosition = Vector3.zero;
        follower.transform.localScale = Vector3.one;
        follower.transform.localEulerAngles = Vector3.zero;

        // 기능제한 스크립트 비활성
        Destroy(follower.gameObject.GetComponent<CharBattle>());
        Destroy(follower.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
        // Removes the battle, state machine and navigation components from the model while it
        // stands on the altar stage.
        Destroy(follower.gameObject.GetComponent<NavMeshAgent>());


        // 경험치 축적 막음. 팔로워는 계승이 되면 안됨.
        follower.gameObject.AddComponent<Cha1>();

        follower.gameObject.SetActive(true);

        return follower;
    }

    /// <summary>
    /// Close callback for the follower popup opened by ResultInfoEnd: hides the back button and
    /// talk box and plays the reverse result clip through BackToResultInfo on the object named
    /// HeroAltar.
    /// </summary>
    private void MonPopupDelegate()
    {
        SI_Mgr.SystemLog("HeroAltar.cs 308 MonPopupDelegate");
        altarUI.transform.FindChild("BackButton").gameObject.SetActive(false);
        altarUI.setTalkBoxForActiveSummoner(false);
        
		HeroAltar heroAltar = GameObject.Find("HeroAltar").GetComponent<HeroAltar>();
		heroAltar.BackToResultInfo();
    }

    //------------Evolution-----------
    //-----------------------------------------------------------------
    public void SetActiveAllSummonerLabel(bool bLabel1, bool bLabel2, bool bLabel3)
    {
        transform.FindChild("Summoner01/Label").gameObject.SetActive(bLabel1);
        transform.FindChild("Summoner02/Label").gameObject.SetActive(bLabel2);
        transform.FindChild("Summoner03/Label").gameObject.SetActive(bLabel3);
    }

    //-[ 서머너 이동 애니메이션 코루틴 ]-----------------------------------------------------
    private IEnumerator SummonerToSummonerEnd(string strSummoner)
    {
        yield return new WaitForSeconds(2.0f);
        bool[] bSummons = new bool[3];
        if (strSummoner.Equals("Button_SummonerA"))
        {
            bSummons[0] = true;
            altarUI.SetAllSummonerButton(false, true, true);

            SetActiveAllSummonerLabel(true, false, false);
        }
        else if (strSummoner.Equals("Button_SummonerB"))
        {
            bSummons[1] = true;
            altarUI.SetAllSummonerButton(true, false, true);

            SetActiveAllSummonerLabel(false, true, false);
        }
        else if (strSummoner.Equals("Button_SummonerC"))
        {
            bSummons[2] = true;
            altarUI.SetAllSummonerButton(true, true, false);

            SetActiveAllSummonerLabel(false, false, true);
        }

        altarUI.SetAllSummonerUI(bSummons[0], bSummons[1], bSummons[2]);
        altarUI.setTalkBoxForActiveSummoner(true);
        PlayNPCTalkSound();
    }
    //-[ 진화 애니메이션 코루틴 ]-------------------------------------------------------------
    private IEnumerator EvoAnimationEnd(Monster item)
    {
		yield return new WaitForSeconds(1.0f);
        SoundManager.my.effectSoundPlay("defeat");
        yield return new WaitForSeconds(4.0f);

        Transform transSelect1 = this.transform.FindChild("Select1");
        if (transSelect1.FindChild("Pallower") != null)
        {
            Destroy(transSelect1.FindChild("Pallower").gameObject);
        }
        Transform transSelect2 = this.transform.FindChild("Select2");
        if (transSelect2.FindChild("Pallower") != null)
        {
            Destroy(transSelect2.FindChild("Pallower").gameObject);
        }

        // 합성된 팔로워 생성.
        Transform follower = CreateMixedPallower(item.Dataindex.ToString());

        GameObject labelEffect = Instantiate(YMManager.my.prefabDic["LabelEffect 1"]) as GameObject;
		labelEffect.transform.parent = altarUI.transform.parent;
        labelEffect.transform.localEulerAngles = new Vector3(0, 0, 0);
        labelEffect.transform.localPosition = Vector3.zero;
        labelEffect.transform.localScale = Vector3.one * 0.005f;
        // rateOfIncrease is a fraction shown as a whole percent, cut toward zero: 0.125 gives 12.5
        // and the label "+12%".
        float fIncrease = float.Parse(lastRecvedPacket["rateOfIncrease"].ToString()) * 100;
        int nIncrease = (int)fIncrease;

        labelEffect.GetComponent<UILabel>().text = "+" + nIncrease + "%";
        labelEffect.SetActive(true);

        // 삽입음(.
        SoundManager.my.effectSoundPlay("landing");

        yield return new WaitForSeconds(3.0f);

        labelEffect.transform.localPosition = Vector3.zero;
        labelEffect.gameObject.SetActive(false);

        // Checks every 0.05 seconds until this object's Animation stops, so the UI comes back only
        // after the compose clip ends.
        while (animation.isPlaying)
        {
            yield return new WaitForSeconds(0.05f);
        }

		altarUI.transform.gameObject.SetActive(true);
        if (altarMixPopup == null)
        {
            altarMixPopup = altarUI.transform.FindChild("Summoner_A/AltarMixPopup").GetComponent<AltarMixPopup>();
        }
        altarMixPopup.transform.parent.gameObject.SetActive(true);
        // Releases the popup list and sets it up again once its items are gone.
        StartCoroutine("AltarMixPopupReset");

        altarUI.transform.FindChild("BackButton").gameObject.SetActive(true);
        altarUI.setTalkBoxForActiveSummoner(true);

        PublicPopup.monPublicPopupOpen(item);
        SoundManager.my.effectSoundPlay("gacha_completion");


		
        // 등급별 별 갱신
        Transform PopupCha = PublicPopup.My.transform.FindChild("Fallower_Popup_Cha/Main/Star");
        for (int i = 0; i < PopupCha.childCount; ++i)
        {
            PopupCha.GetChild(i).gameObject.SetActive(false);
        }

        int nGrade = int.Parse(lastRecvedPacket["grade"].ToString()) - 1;
        PopupCha.FindChild("Star_" + (char)((int)'A' + nGrade)).gameObject.SetActive(true);

        animation.Play("Compose Default");
        // Turns off the Great or Success marker that StartSuccessAni turned on.
        transform.FindChild("Success").gameObject.SetActive(false);
        transform.FindChild("Great").gameObject.SetActive(false);
        Destroy(labelEffect);
        SetActiveAllSummonerLabel(true, false, false);
        SetSummonerColliderActive(true);
		SelsaTra.ResetAltarResource();
    }
    //-[ 합성 애니메이션 코루틴 ]-------------------------------------------------------------
    private IEnumerator MixAnimationEnd(Monster item)
    {
        yield return new WaitForSeconds(1.0f);
        SoundManager.my.effectSoundPlay("defeat");
        yield return new WaitForSeconds(4.0f);

        Transform transSelect1 = this.transform.FindChild("Select1");
        if (transSelect1.FindChild("Pallower") != null)
        {
            Destroy(transSelect1.FindChild("Pallower").gameObject);
        }
        Transform transSelect2 = this.transform.FindChild("Select2");
        if (transSelect2.FindChild("Pallower") != null)
        {
            Destroy(transSelect2.FindChild("Pallower").gameObject);
        }

        // 합성된 팔로워 생성.
        CreateMixedPallower(item.Dataindex.ToString());

        // 삽입음(.
        SoundManager.my.effectSoundPlay("landing");

        while (animation.isPlaying)
        {
            yield return new WaitForSeconds(0.05f);
        }

		altarUI.transform.gameObject.SetActive(true);
        if (altarMixPopup == null)
        {
            altarMixPopup = altarUI.transform.FindChild("Summoner_A/AltarMixPopup").GetComponent<AltarMixPopup>();
        }

        altarMixPopup.transform.parent.gameObject.SetActive(true);

        StartCoroutine("AltarMixPopupReset");

        altarUI.transform.FindChild("BackButton").gameObject.SetActive(true);
        altarUI.setTalkBoxForActiveSummoner(true);

        PublicPopup.monPublicPopupOpen(item);
        SoundManager.my.effectSoundPlay("gacha_completion");
		
		
        // 등급별 별 갱신
        Transform PopupCha = PublicPopup.My.transform.FindChild("Fallower_Popup_Cha/Main/Star");
        for (int i = 0; i < PopupCha.childCount; ++i)
        {
            PopupCha.GetChild(i).gameObject.SetActive(false);
        }

        // Same letter rule as the evolution path: grade 2 gives 1 here and Star_B.
        int nGrade = int.Parse(lastRecvedPacket["grade"].ToString()) - 1;

		Debug.Log("Star_" + (char)((int)'A' + nGrade) );
		
		
		
        PopupCha.FindChild("Star_" + (char)((int)'A' + nGrade)).gameObject.SetActive(true);
		PopupCha.FindChild("Star_" + (char)((int)'A' + nGrade)).animation.Play("Popup Star1");

        animation.Play("Compose Default");
        transform.FindChild("Success").gameObject.SetActive(false);
        transform.FindChild("Great").gameObject.SetActive(false);

        SetActiveAllSummonerLabel(true, false, false);
        SetSummonerColliderActive(true);
		SelsaTra.ResetAltarResource();
    }

    /// <summary>
    /// Calls setRelease, then waits in 0.1 second steps until Scroll ItemParent has at most one
    /// child before calling setInit; if the count never drops that far, setInit never runs.
    /// </summary>
    public IEnumerator AltarMixPopupReset()
    {
        altarMixPopup.setRelease();
        Transform ItemParent = altarMixPopup.transform.FindChild("Scroll View/Scroll ItemParent");
        while (ItemParent.childCount > 1)
        {
            yield return new WaitForSeconds(0.1f);
        }
        altarMixPopup.setInit();
    }

    /// <summary>
    /// Returns the altar to its idle main state after fTime seconds: summoner taps, the back button
    /// and all three labels on, the talk box off, and the Gacha5 object hidden if it is showing.
    /// </summary>
    private IEnumerator AltarActivate(float fTime)
    {
        yield return new WaitForSeconds(fTime);

        setActiveSummonerTouch(true);
        altarUI.transform.FindChild("BackButton").gameObject.SetActive(true);
        GameObject gatcha5 = transform.FindChild("Gacha5").gameObject;
        if (gatcha5.activeInHierarchy)
        {
            gatcha5.SetActive(false);
        }
        SetActiveAllSummonerLabel(true, true, true);
        altarUI.setTalkBoxForActiveSummoner(false);
    }

    /// <summary>
    /// Does the same as AltarActivate, then applies and clears bIsRetry: without a pending retry
    /// the active summoner goes back to none. It uses the property setter, which writes the same
    /// field.
    /// </summary>
    private IEnumerator PopupCloseAltarActivate(float fTime)
    {
        yield return new WaitForSeconds(fTime);

        setActiveSummonerTouch(true);
        altarUI.transform.FindChild("BackButton").gameObject.SetActive(true);
        GameObject gatcha5 = transform.FindChild("Gacha5").gameObject;
        if (gatcha5.activeInHierarchy)
        {
            gatcha5.SetActive(false);
        }

        SetActiveAllSummonerLabel(true, true, true);
        altarUI.setTalkBoxForActiveSummoner(false);

        if (!bIsRetry)
        {
            m_ActiveSummoner = ActiveSummoner.none;
        }
        bIsRetry = false;
    }

    /// <summary>
    /// Runs two seconds after SummonerTouch and opens the panel of the active summoner. The three
    /// flags end with the opened view set to false so its own button stays hidden; for example,
    /// Normal gives (true, false, true). Taps on the summoner models are turned off while a panel
    /// is open.
    /// </summary>
    private IEnumerator AltarUIActivateForStart()
    {
        yield return new WaitForSeconds(2.0f);

		//0,1,2는 서머너 a,b,c를 의미함.
        bool[] bSummonerIcons = { true, true, true };
        if (m_eActiveSummoner == ActiveSummoner.Compose)
        {
            GameObject summonerA = altarUI.transform.FindChild("Summoner_A").gameObject;
            summonerA.SetActive(true);

            // Looked up on first use and initialised every time the compose view opens.
            if (altarMixPopup == null)
            {
                altarMixPopup = altarUI.transform.FindChild("Summoner_A/AltarMixPopup").GetComponent<AltarMixPopup>();
            }
            altarMixPopup.setInit();

            bSummonerIcons[0] = false;

            SetActiveAllSummonerLabel(false, false, false);
        }
        else if (m_eActiveSummoner == ActiveSummoner.Normal)
        {
            Transform summonerB = altarUI.transform.FindChild("Summoner_B");
            summonerB.gameObject.SetActive(true);
            bSummonerIcons[1] = false;

            SetActiveAllSummonerLabel(false, false, false);

			/*갖고있는 서머너 중 무슨 서머너인지에 따라 가챠코스트를 표시함.
			 * 
			 */
            string strCost = AutoXmlParser.Instance.getAttributeFind("followergacha", "idataindex", m_stMyFollower1.strSummonerIndex, "iarmscost1");
            summonerB.FindChild("ButtonA/FrameA/PriceLabel").GetComponent<UILabel>().text = strCost;
            strCost = AutoXmlParser.Instance.getAttributeFind("followergacha", "idataindex", m_stMyFollower1.strSummonerIndex, "iarmscost2");
            summonerB.FindChild("ButtonB/FrameB/PriceLabel").GetComponent<UILabel>().text = strCost;
        }
        else if (m_eActiveSummoner == ActiveSummoner.Legend)
        {
            Transform summonerC = altarUI.transform.FindChild("Summoner_C");
            summonerC.gameObject.SetActive(true);
            bSummonerIcons[2] = false;

            SetActiveAllSummonerLabel(false, false, false);

			/*갖고있는 서머너 중 무슨 서머너인지에 따라 가챠코스트를 표시함.(캐쉬 비용)
			 * 
			 */
			 
			 
			 
            string strCost = AutoXmlParser.Instance.getAttributeFind("followergacha", "idataindex", m_stMyFollower2.strSummonerIndex, "iarmscash1");
            summonerC.FindChild("ButtonA/FrameA/PriceLabel").GetComponent<UILabel>().text = strCost;
            strCost = AutoXmlParser.Instance.getAttributeFind("followergacha", "idataindex", m_stMyFollower2.strSummonerIndex, "iarmscash2");
            summonerC.FindChild("ButtonB/FrameB/PriceLabel").GetComponent<UILabel>().text = strCost;
        }

        altarUI.SetAllSummonerButton(bSummonerIcons[0], bSummonerIcons[1], bSummonerIcons[2]);
        setActiveSummonerTouch(false);

        // 배경버튼
        altarUI.transform.FindChild("BackButton").gameObject.SetActive(true);
        altarUI.setTalkBoxForActiveSummoner(true);
        PlayNPCTalkSound();
    }

    /// <summary>
    /// Runs one second after BackButtonTouch and plays the default clip that matches the active
    /// summoner at that moment, then turns taps, all labels and the back button back on with the
    /// talk box hidden.
    /// </summary>
    private IEnumerator AltarUIActivateForMain()
    {
        yield return new WaitForSeconds(1.0f);

        if (m_eActiveSummoner == ActiveSummoner.Compose)
        {
            animation.Play("Compose Default");
        }
        else if (m_eActiveSummoner == ActiveSummoner.Normal)
        {
            animation.Play("Normal Default");
        }
        else if (m_eActiveSummoner == ActiveSummoner.Legend)
        {
            animation.Play("Legend Default");
        }
        setActiveSummonerTouch(true);
        SetActiveAllSummonerLabel(true, true, true);

        altarUI.transform.FindChild("BackButton").gameObject.SetActive(true);
        altarUI.setTalkBoxForActiveSummoner(false);
    }

    /// <summary>
    /// One second after the result zoom starts, opens the follower popup for the tapped result's
    /// MonResult data with MonPopupDelegate as its callback, and hides the popup's ResultButton and
    /// the altar back button.
    /// </summary>
    private IEnumerator ResultInfoEnd(GameObject result)
    {
		yield return new WaitForSeconds(1.0f);
        PublicPopup.monPublicPopupOpen(result.GetComponent<MonResult>().MonInfo, MonPopupDelegate);
        PublicPopup.My.transform.FindChild("Fallower_Popup_Cha/ResultButton").gameObject.SetActive(false);
        altarUI.transform.FindChild("BackButton").gameObject.SetActive(false);
    }

    /// <summary>
    /// Gives the back button back once the reverse clip from BackToResultInfo has had a second to
    /// play.
    /// </summary>
    private IEnumerator BackResultInfoEnd()
    {
        yield return new WaitForSeconds(1.0f);
        altarUI.transform.FindChild("BackButton").gameObject.SetActive(true);
    }

    /// <summary>
    /// Turns the BoxCollider on Summoner01 to Summoner03 on or off (i runs from 1 to 3); this is
    /// how taps on the models are blocked during clips and requests.
    /// </summary>
    public void setActiveSummonerTouch(bool bIsTouch)
    {
        for (int i = 1; i < 4; ++i)
        {
            transform.FindChild("Summoner0" + i).GetComponent<BoxCollider>().enabled = bIsTouch;
        }
    }

	/// <summary>
	/// Last single reply from RequestEvo or RequestCombine. EvoAnimationEnd, MixAnimationEnd and
	/// StartSuccessAni read its grade or rateOfIncrease keys, so it must be filled before they run.
	/// </summary>
	public Dictionary<string, object> lastRecvedPacket;
	/// <summary>
	/// Replies from the last RequestGacha, one dictionary per drawn follower; StartGatchaSuccessAni
	/// reads the grade of the first one.
	/// </summary>
	public Dictionary<string, object>[] lastRecvedPackets;
    /// <summary>
    /// Sends a draw request with a_type and m_type. On a reply longer than one character it plays
    /// the draw clip, writes each drawn follower into an empty inventory slot, saves, and starts
    /// AltarUI's Summon1End or Summon5End. The bIsRetry parameter hides the field of the same name
    /// inside this method.
    /// </summary>
    public void RequestGacha(bool bIsRetry, int a_type, int m_type, tempMonGenDelegate del = null)
    {
        //내 ID 와 서머너 타입을 보내면 알아서 5장의 카드를 뿌려줌.

		string strRes = CLogicClients.Instance.simulate("user/follower/altar/gacha/USER_KEY_PLACEHOLDER", HTTPMethod.POST, new Dictionary<string, string>() { 
			{ "a_type", ""+a_type },
			{ "m_type", ""+m_type }
		});
        
		// A reply of one character or less goes to the else branch, which shows the
		// not-enough-cost popup.
		if (strRes.Length > 1)        
        {
            // Taps on the models stay off until the result flow turns them back on, for example
            // through AltarActivate from BackFromResult.
            setActiveSummonerTouch(false);
            Dictionary<string, object>[] recvedArr = JsonParser.jsonArrayReader(strRes);
			lastRecvedPackets = recvedArr;

            // The clip is chosen from the two codes: a_type 1 plays Normal clips and 2 Legend
            // clips, m_type 1 is a single draw and 2 a five-draw, and a retry uses the Replay
            // variant. For example, a_type 2 and m_type 2 on a retry play "Legend 5 Loop Replay".
            // Other code pairs play nothing.
            if (bIsRetry)
            {
                if (a_type == 1 && m_type == 1)
                {   // 일반 가챠 다시뽑기.
                    animation.Play("Normal Loop Replay");
                }
                else if (a_type == 1 && m_type == 2)
                {   // 일반 가챠 다시뽑기.
                    animation.Play("Normal 5 Loop Replay");
                }
                else if (a_type == 2 && m_type == 1)
                {   // 프리미엄 가챠 다시뽑기.
                    animation.Play("Legend Loop Replay");
                }
                else if (a_type == 2 && m_type == 2)
                {   // 프리미엄 가챠 다시뽑기.
                    animation.Play("Legend 5 Loop Replay");
                }
            }
            else
            {
                if (a_type == 1 && m_type == 1)
                {   // 일반 가챠.
                    animation.Play("Normal Loop");
                }
                else if (a_type == 1 && m_type == 2)
                {   // 일반 5연챠.
                    animation.Play("Normal 5 Loop");
                }
                else if (a_type == 2 && m_type == 1)
                {   // 프리미엄 가챠.
                    animation.Play("Legend Loop");
                }
                else if (a_type == 2 && m_type == 2)
                {   // 프리미엄 5 연챠.
                    animation.Play("Legend 5 Loop");
                }
            }

			
			
			// Each drawn follower goes into the first null slot of hasMonster; when no slot is
			// left, the loop stops and the remaining entries of the reply are not stored locally.
			for (int i = 0; i < recvedArr.Length; ++i)
			{
				//가챠에 신규로 들어온 팔로워를 하나 배정해줌.
				int nEmpty = 0;
				for (; nEmpty < UserData.userInfo.hasMonster.Count; ++nEmpty)
				{
				    if (UserData.userInfo.hasMonster[nEmpty] == null)
						break;
				}
				if (nEmpty >= UserData.userInfo.hasMonster.Count)
					break;

				// The reply's index and f_key form the new Monster, with its strengthen counts
				// copied over. The f_key-to-slot entry lets IsSelectedSlot and RequestEvo find the
				// slot later, and Dictionary.Add throws if the same f_key is already present.
				UserData.userInfo.hasMonster[nEmpty] = new Monster(int.Parse(recvedArr[i]["index"].ToString()), recvedArr[i]["f_key"].ToString(), 0, 0);
				UserData.userInfo.hasMonster[nEmpty].EvolutionCount = int.Parse(recvedArr[i]["strengthenCount"].ToString());
				UserData.userInfo.hasMonster[nEmpty].MaxEvolutionCount = int.Parse(recvedArr[i]["maxStrengthenCount"].ToString());
				Debug.Log(recvedArr[i]["f_key"]);
				UserData.UserSaveData.invenMonIndexDic.Add(recvedArr[i]["f_key"].ToString(),nEmpty);


				
				if( altarMixPopup == null)
				{
				    altarMixPopup = altarUI.transform.FindChild("Summoner_A/AltarMixPopup").GetComponent<AltarMixPopup>();
                }
            

				int nGrade = int.Parse(recvedArr[i]["grade"].ToString());
				
				// The delegate gets the draw's position in the reply and the stored monster; for
				// example, the third of five draws gives i = 2.
				if(del != null)
				{
					del(i,UserData.userInfo.hasMonster[nEmpty] as Monster);
				}

			}

            Transform trans1 = this.transform.FindChild("LabelPos1/StarClass");
            for (int j = 0; j < trans1.childCount; ++j)
            {
                trans1.GetChild(j).gameObject.SetActive(false);
            }

            // Only replies of exactly one or five entries start a result coroutine on AltarUI; any
            // other length starts neither.
            if (recvedArr.Length == 1)
            {
                altarUI.StartCoroutine("Summon1End");
            }
            else if (recvedArr.Length == 5)
            {
                altarUI.StartCoroutine("Summon5End");
            }

			UserData.LoginDataSave();
			SelsaTra.ResetAltarResource();
		}
		else
		{
			// On failure, the panel of the summoner whose button was pressed is shown again: both
			// Honor buttons reopen Summoner_B and both Dia buttons reopen Summoner_C. The back
			// button and talk box then come back, and a localised message popup opens.
			string strNui = "";
			GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/AltarUI").gameObject.SetActive(true);
			if( AltarUI.pressedSummonButton.name == "HonorSummonA" ){
				strNui = "Summoner_B";
			}else if( AltarUI.pressedSummonButton.name == "HonorSummonB" ){
				strNui = "Summoner_B";
			}else if( AltarUI.pressedSummonButton.name == "DiaSummonA" ){
				strNui = "Summoner_C";
			}else if( AltarUI.pressedSummonButton.name == "DiaSummonB" ){
				strNui = "Summoner_C";
			}
			
			GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/AltarUI/"+strNui).gameObject.SetActive(true);
			GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/AltarUI/BackButton").gameObject.SetActive(true);
			altarUI.setTalkBoxForActiveSummoner(true);
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("가챠에 필요한 비용(골드 및 다이아)\\n이 충분하지 않습니다."));
		}
    }

    /// <summary>
    /// Strengthens one selected follower with another. It sends both keys, finds the kept
    /// follower's slot by the returned data index, and removes the lower-graded item from the
    /// popup. It then copies the new strengthen count and rate into the kept Monster, saves, and
    /// plays the Great or Success effect. A short reply hides the wait filter and shows a localised
    /// popup instead.
    /// </summary>
    public void RequestEvo(int nResultIndex, GameObject curSelectedItemA, GameObject curSelectedItemB,tempMonGenDelegate del = null)
    {
        if (altarMixPopup == null)
        {
            altarMixPopup = altarUI.transform.FindChild("Summoner_A/AltarMixPopup").GetComponent<AltarMixPopup>();
        }

        int gradeA = altarMixPopup.GetItemGrade("follower", curSelectedItemA);
        int gradeB = altarMixPopup.GetItemGrade("follower", curSelectedItemB);

		// The popup maps each selected UI object to its Monster, whose M_key is the f_key sent to
		// the server.
		string fKeyA = altarMixPopup.GetKeyFromFallowerObject(curSelectedItemA).M_key;
		string fKeyB = altarMixPopup.GetKeyFromFallowerObject(curSelectedItemB).M_key;

        string rate;
        if (gradeA > gradeB)
        {
            rate = AutoXmlParser.Instance.getAttributeFind("followerstrengthen", "imixclass", gradeB.ToString(), "pprobability1");
        }
        else
        {
            rate = AutoXmlParser.Instance.getAttributeFind("followerstrengthen", "imixclass", gradeA.ToString(), "pprobability1");
        }
        
		int nResult = -1;//다른 분기에 걸리지 않음을 확인
        
		//=====================
		string strRes = CLogicClients.Instance.simulate("user/follower/strengthen", HTTPMethod.POST, new Dictionary<string, string>() { 
			{ "f_keyA", fKeyA },
			{ "f_keyB", fKeyB }
		});
		if (strRes.Length > 1)
		{
			Dictionary<string, object> recv = JsonParser.jsonReader(strRes);
			lastRecvedPacket = recv;
			
			string strIndex = recv["index"].ToString();
			int nIndex = int.Parse(strIndex);
			
			nResult = 0;
			
			Monster empty = null;
			// The kept slot must hold a monster with the returned data index and belong to fKeyA
			// or fKeyB; a slot with the same data index but another key is skipped. If nothing
			// matches, nResult ends equal to hasMonster.Count.
			for( ;nResult < UserData.userInfo.hasMonster.Count; ++nResult)
			{
			    empty = UserData.userInfo.hasMonster[nResult] as Monster;
			    if (empty != null && empty.Dataindex == nIndex && IsSelectedSlot(nResult, fKeyA, fKeyB))
			        break;
			}

			//강화되어서 교체되는 팔로워는 지워줌.
            if (gradeA > gradeB)
			{
				altarMixPopup.deletePopupItemForHasFallower(curSelectedItemB);
			}
			else if(gradeA < gradeB)
			{
				altarMixPopup.deletePopupItemForHasFallower(curSelectedItemA);
			}//같으면 알아서 UI가 교체됨.
            altarMixPopup.curSelectedItemA = null;
            altarMixPopup.curSelectedItemB = null;

            altarUI.SetAllSummonerUI(false, false, false);
			// Returns before saving when no kept slot was found; by this point the selection and
			// panels have already been cleared.
			if(empty == null || nResult >= UserData.userInfo.hasMonster.Count)
				return;
			//진화도는 강화될 팔로워에 진화의 결과값만 대입함.
			empty.EvolutionCount = int.Parse(recv["strengthenCount"].ToString());
			// Only the kept follower's strengthen count and rate come from the reply; its other
			// fields stay as they were.
			empty.Evolution = float.Parse(recv["rateOfIncrease"].ToString());

			UserData.LoginDataSave();
			if(del != null){
				del(nResultIndex,UserData.userInfo.hasMonster[nResult] as Monster);
			}			

			Transform trans1 = this.transform.FindChild("LabelPos1/StarClass");
            for (int i = 0; i < trans1.childCount; ++i)
            {
                trans1.GetChild(i).gameObject.SetActive(false);
            }

			// The last entry of strengthenHistory picks the effect: 1 plays Great and any other
			// value plays Success. For example, [0, 1] counts as a success.
			int[] strengthenHistory = (int[])recv["strengthenHistory"];
			if(strengthenHistory[ strengthenHistory.Length -1] == 1){
				StartCoroutine("StartSuccessAni",true);
			}
			else{
				StartCoroutine("StartSuccessAni",false);
			}
			
			SelsaTra.ResetAltarResource();
		}
		else
		{
			GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/WaitFilter").gameObject.SetActive(false);
			altarUI.gameObject.SetActive(true);
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("합성에 필요한 소유주의 명예가 충분하지 않거나,\\n합성 한계등급을 초과하는 요청입니다."));
        }
		
    }


    /// <summary>
    /// True when nSlot is the inventory slot recorded for either key in invenMonIndexDic, and a key
    /// missing from the map never matches. For example, with fKeyA recorded at slot 7, nSlot 7
    /// gives true.
    /// </summary>
    private bool IsSelectedSlot(int nSlot, string fKeyA, string fKeyB)
    {
        return (UserData.UserSaveData.invenMonIndexDic.ContainsKey(fKeyA) && UserData.UserSaveData.invenMonIndexDic[fKeyA] == nSlot)
            || (UserData.UserSaveData.invenMonIndexDic.ContainsKey(fKeyB) && UserData.UserSaveData.invenMonIndexDic[fKeyB] == nSlot);
    }

    /// <summary>
    /// Combines two followers into a new one. On a reply longer than one character it hides the
    /// altar UI, removes both selected items from the popup, stores the result in the first empty
    /// slot, saves, calls del, and plays Great when the new grade is above nOrgGrade. With a full
    /// inventory it returns after clearing the UI, without storing the result or saving.
    /// </summary>
    public void RequestCombine(int nResultIndex, int nOrgGrade, string strKeyA, string strKeyB,tempMonGenDelegate del = null)
    {
		string strRes = CyvotorRequests.RequestFollowerCombine(-1,strKeyA, strKeyB,null,null);
		if (strRes.Length > 1)
		{
			Dictionary<string, object> recv = JsonParser.jsonReader(strRes);
			lastRecvedPacket = recv;

			SetActiveAllSummonerLabel(false, false, false);

			BrisaDex.SetActiveAllChild(GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex"),false);
			if (altarMixPopup == null)
			{
				altarMixPopup = altarUI.transform.FindChild("Summoner_A/AltarMixPopup").GetComponent<AltarMixPopup>();
			}
			altarMixPopup.transform.parent.parent.gameObject.SetActive(false);



			if(altarMixPopup == null)
			{
			    altarMixPopup = altarUI.transform.FindChild("Summoner_A/AltarMixPopup").GetComponent<AltarMixPopup>();
			}
            altarMixPopup.gameObject.SetActive(true);

			// A combine uses up both inputs, so both items leave the popup, whereas RequestEvo
			// removes only the lower-graded one.
			altarMixPopup.deletePopupItemForHasFallower(altarMixPopup.curSelectedItemA);
			altarMixPopup.deletePopupItemForHasFallower(altarMixPopup.curSelectedItemB);
            
            altarMixPopup.curSelectedItemA = null;
            altarMixPopup.curSelectedItemB = null;
            
            altarUI.SetAllSummonerUI(false, false, false);


			// Same first-null-slot search as RequestGacha; the f_key entry is added to
			// invenMonIndexDic only after a slot is found.
			int nEmpty = 0;
			for (; nEmpty < UserData.userInfo.hasMonster.Count; ++nEmpty)
			{
				if (UserData.userInfo.hasMonster[nEmpty] == null)
					break;
			}
			if (nEmpty >= UserData.userInfo.hasMonster.Count)
				return;

			string strIndex = recv["index"].ToString();
			int nIndex = int.Parse(strIndex);
			UserData.userInfo.hasMonster[nEmpty] = new Monster(nIndex, recv["f_key"].ToString(), 0, 0);
			UserData.userInfo.hasMonster[nEmpty].MaxEvolutionCount = int.Parse(recv["maxStrengthenCount"].ToString());

			UserData.UserSaveData.invenMonIndexDic.Add(recv["f_key"].ToString(),nEmpty);
            

			UserData.LoginDataSave();

			if(del != null)
				del(nResultIndex,UserData.userInfo.hasMonster[nEmpty] as Monster);

			Transform trans1 = this.transform.FindChild("LabelPos1/StarClass");
			for (int i = 0; i < trans1.childCount; ++i)
			{
				trans1.GetChild(i).gameObject.SetActive(false);
			}

			//합성 성공 실패
			int nLoadGrade = int.Parse(recv["grade"].ToString());
			// Great only for a strict rise in grade: nOrgGrade 3 with a reply grade of 4 gives
			// true, while an equal grade of 3 gives false.
			if (nLoadGrade > nOrgGrade)
			{
				StartCoroutine("StartSuccessAni",true);
			}
			else
			{
				StartCoroutine("StartSuccessAni",false);
			}
			
			SelsaTra.ResetAltarResource();
			GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/WaitFilter").gameObject.SetActive(false);
		}
		else
		{
			GameObject.Find("GameScene").transform.FindChild("UI Root/BrisaDex/WaitFilter").gameObject.SetActive(false);
			altarUI.gameObject.SetActive(true);
			PublicPopup.okPopupOpen(LanguageMgr._Instance.getInCodeLanguageString("합성에 필요한 소유주의 명예가 충분하지 않거나,\\n합성 한계등급을 초과하는 요청입니다."));
		}
    }

    /// <summary>
    /// Gacha version of StartSuccessAni: shows Great or Success at once, then after five seconds
    /// plays one of three gacha voice clips and marks LabelPos1 with the star for the first drawn
    /// follower's grade.
    /// </summary>
    private IEnumerator StartGatchaSuccessAni(bool bIsSuccess)
    {
        if (bIsSuccess)
        {
            transform.FindChild("Great").gameObject.SetActive(true);
        }
        else
        {
            transform.FindChild("Success").gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(5.0f);

        if (bIsSuccess)
        {
            // Random.Range with int arguments excludes the upper bound, so nRand is 1 to 3 and the
            // clip name runs from "01_gachasuccess" to "03_gachasuccess".
            int nRand = Random.Range(0, 3) + 1;
            SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_gachasuccess");
        }
        else
        {
            int nRand = Random.Range(0, 3) + 1;
            SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_gachasuccess");
        }

		Transform trans1 = this.transform.FindChild("LabelPos1/StarClass");
        for (int i = 0; i < trans1.childCount; ++i)
        {
            trans1.GetChild(i).gameObject.SetActive(false);
        }

        int nGrade = int.Parse(lastRecvedPackets[0]["grade"].ToString());
        Transform star = trans1.FindChild("Star_" + (char)((int)'A' + nGrade - 1));
        star.gameObject.SetActive(true);
    }

    /// <summary>
    /// Started by RequestEvo and RequestCombine. After half a second it shows Great or Success,
    /// after five more seconds it plays a mix success or fail clip, and then it marks LabelPos1
    /// with the star for lastRecvedPacket's grade. The Great and Success objects stay on until
    /// EvoAnimationEnd or MixAnimationEnd hides them.
    /// </summary>
    private IEnumerator StartSuccessAni(bool bIsSuccess)
    {
        yield return new WaitForSeconds(0.5f);

        if (bIsSuccess)
        {
            transform.FindChild("Great").gameObject.SetActive(true);
        }
        else
        {
            transform.FindChild("Success").gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(5.0f);

        if (bIsSuccess)
        {
            int nRand = Random.Range(0, 3) + 1;
            // nRand is 1 to 3, so the clip is one of "01_mixsuccess" to "03_mixsuccess", and the
            // fail branch picks from "01_mixfail" to "03_mixfail" the same way.
            SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_mixsuccess");
        }
        else
        {
            int nRand = Random.Range(0, 3) + 1;
            SoundManager.my.effectSoundPlay(nRand.ToString("00") + "_mixfail");
        }

        Transform trans1 = this.transform.FindChild("LabelPos1/StarClass");
        for (int i = 0; i < trans1.childCount; ++i)
        {
            trans1.GetChild(i).gameObject.SetActive(false);
        }

        // Grade 5 gives 'A' plus 4, so Star_E is shown; a grade with no matching child leaves star
        // null, and the next line throws.
        int nGrade = int.Parse(lastRecvedPacket["grade"].ToString());
        Transform star = trans1.FindChild("Star_" + (char)((int)'A' + nGrade - 1));
        star.gameObject.SetActive(true);
    }

    /// <summary>
    /// Turns on the follower popup's ResultButton and points its Back and Reset UIButtonMessage
    /// targets at the altar UI object, so those taps go to AltarUI; the altar back button is hidden
    /// meanwhile.
    /// </summary>
    public void setResultButtonFromFollowerPopup()
    {
        Transform trans = PublicPopup.My.transform.FindChild("Fallower_Popup_Cha");
        Transform resultButton = trans.FindChild("ResultButton");
        resultButton.gameObject.SetActive(true);
        resultButton.FindChild("Back").GetComponent<UIButtonMessage>().target = altarUI.gameObject;
        resultButton.FindChild("Reset").GetComponent<UIButtonMessage>().target = altarUI.gameObject;

        altarUI.transform.FindChild("BackButton").gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays the voice of the summoner in the open view: the normal view uses summoner 1's index
    /// and the legend view summoner 2's. Each listed index maps to one summoner clip through
    /// effectSoundStopPlay, and an index that is not listed plays nothing.
    /// </summary>
    public void PlayNPCTalkSound()
    {
        string strSummonerKey = string.Empty;
        if (m_eActiveSummoner == ActiveSummoner.Normal)
        {
            strSummonerKey = m_stMyFollower1.strSummonerIndex;
        }
        else if (m_eActiveSummoner == ActiveSummoner.Legend)
        {
            strSummonerKey = m_stMyFollower2.strSummonerIndex;
        }

        switch( strSummonerKey )
        {
            case "99075004":
                SoundManager.my.effectSoundStopPlay("summoner_01");
                break;
            case "99075005":
                SoundManager.my.effectSoundStopPlay("summoner_02");
                break;
            case "99075006":
                SoundManager.my.effectSoundStopPlay("summoner_03");
                break;
            case "99075007":
                SoundManager.my.effectSoundStopPlay("summoner_04");
                break;
            case "99075008":
                SoundManager.my.effectSoundStopPlay("summoner_05");
                break;
            case "99075009":
                SoundManager.my.effectSoundStopPlay("summoner_06");
                break;
            case "99075010":
                SoundManager.my.effectSoundStopPlay("summoner_07");
                break;
            case "99075011":
                SoundManager.my.effectSoundStopPlay("summoner_08");
                break;
            case "99075012":
                SoundManager.my.effectSoundStopPlay("summoner_09");
                break;
            case "99075001":
                SoundManager.my.effectSoundStopPlay("summoner_10");
                break;
            case "99075002":
                SoundManager.my.effectSoundStopPlay("summoner_11");
                break;
            case "99075003":
                SoundManager.my.effectSoundStopPlay("summoner_12");
                break;
        }
    }
}
