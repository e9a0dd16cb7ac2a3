/*
 * Runs the tutorial's provision and question steps. changeState reads the current step from SI_Mgr
 * and shows the Provision or Question panel. A touch reports the current step to the server once
 * and re-reads the step. Question receives the chosen attribute from the questionnaire, posts it,
 * adds the returned monster and item rewards to UserData and ends the tutorial step.
 */
using UnityEngine;
using System.Collections.Generic;
using REST;
using JsonFx.Json;


public class QuestionScene: MonoBehaviour
{
    private UILabel _labelSystem;

    private E_TUTORIAL_STATE _eTS_State = E_TUTORIAL_STATE.TS_PROVISION;
    
    private bool _bEnd;

    private void Awake()
    {
        // Only a NullReferenceException from closing popups is caught; the loading overlay is then
        // hidden for this scene.
        try
        {
            // 모든 힙업 윈도우를 닫는다.
            DelegateWizard.uiAllWindowClose();
        }
        catch (System.NullReferenceException ex)
        {
            // 아무런 힙업 윈도우도 존재하지 않아
        }

        GameObject.Find("GameScene").transform.FindChild("UI Root/JsonLoadingUI").gameObject.SetActive(false);
      }

    private void Start()
    {
        _labelSystem = gameObject.transform.FindChild("UI Root/Collider/SystemLabel").GetComponent<UILabel>();
        changeState();
    }

    private void OnDestroy()
    {
        _labelSystem = null;
    }

    private void OnTouch()
    {
        // _bEnd allows one report per scene instance, so later touches do nothing even after the
        // state changes.
        if (_bEnd)
        {
            return;
        }
        _bEnd = true;

        SoundManager.my.effectSoundStop();

        Dictionary<string, string> param = new Dictionary<string, string>();
        // The step's enum value is sent to the server and recorded in tutorialListInfo before
        // changeState re-reads the step from SI_Mgr.
        param.Add("index", ((int)_eTS_State).ToString());
        CLogicClients.Instance.simulate("user/tutorial/update/", HTTPMethod.HTTPMethod_PUT, param);

        UserData.userInfo.tutorialListInfo.Add(((int)_eTS_State).ToString());

        changeState();
    }

    private void changeState()
    {
        SI_Mgr._Instance.Chk_TS_State();
        _eTS_State = SI_Mgr._Instance.TS_State;
        // States other than TS_PROVISION and TS_QUESTION leave the panels unchanged.
        switch (_eTS_State)
        {
            case E_TUTORIAL_STATE.TS_PROVISION:
                transform.FindChild("UI Root/Collider").gameObject.SetActive(false);
                transform.FindChild("UI Root/Provision").gameObject.SetActive(true);
                break;
            case E_TUTORIAL_STATE.TS_QUESTION:
                SoundManager.my.bgmSoundPlay("attribute", true);
                transform.FindChild("UI Root/Collider").gameObject.SetActive(false);
                transform.FindChild("UI Root/Question").gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Question calls this by name through SendMessage, passing an attribute index from 1 to 4.
    /// </summary>
    private void Question(int nSelectIdx)
    {
        Dictionary<string, string> param = new Dictionary<string, string>();
        string          strTemp = string.Empty;
        param.Add("select", nSelectIdx.ToString());
        strTemp = CLogicClients.Instance.simulate("user/intro/selection/reward/", HTTPMethod.HTTPMethod_POST, param);

        // A response of one character or less counts as no reward and leaves the panel open,
        // because EndQuestion is reached only inside this branch.
        if (strTemp.Length > 1)
        {
            Dictionary<string, object> dicData = new Dictionary<string, object>();
            dicData = JsonParser.jsonReader(strTemp);

            if (dicData["reward1"] != null)
            {
                Dictionary<string, object> dicTemp = (Dictionary<string, object>)dicData["reward1"];
                string      strF_key = dicTemp["f_key"].ToString();
                UserData.userInfo.hasMonster.Add(new Monster(int.Parse(dicTemp["index"].ToString())
                    , strF_key, 0, 0));
                // maxStrengthenCount is written to the last list entry, which is the monster just
                // added; reward2 does the same for items.
                UserData.userInfo.hasMonster[UserData.userInfo.hasMonster.Count - 1].MaxEvolutionCount = int.Parse(dicTemp["maxStrengthenCount"].ToString());
            }
            if (dicData["reward2"] != null)
            {
                Dictionary<string, object> dicTemp = (Dictionary<string, object>)dicData["reward2"];
                string strI_key = dicTemp["i_key"].ToString();
                UserData.userInfo.hasItem.Add(new Item(int.Parse(dicTemp["index"].ToString())
                    , strI_key, 0, 0));
                UserData.userInfo.hasItem[UserData.userInfo.hasItem.Count - 1].MaxEvolutionCount = int.Parse(dicTemp["maxStrengthenCount"].ToString());
            }

            EndQuestion();
        }
    }

    private void EndQuestion()
    {
        transform.FindChild("UI Root/Question").gameObject.SetActive(false);
        SoundManager.my.effectSoundStop();
        TutorialManager.My.endTutorial(null);
    }

}
