/*
 * Sets up a four-follower scene and a two-touch compose sequence. Start raises uiAllWindowClose to
 * close subscribed windows and spawns each slot's follower model walking into List1 to List4. On
 * arrival rotChange idles the model and enables touch. Touching two different objects plays one of
 * two random camera and hero animations, and after 8.5 seconds the next touch queues a follow-up.
 * touchIcon loads the player's territory level.
 */
using UnityEngine;
using TorroRo;

public class tempTest : MonoBehaviour
{
    bool isCantouch = false;

	// Use this for initialization
	void Start ()
    {
        com = 0;
        isCantouch = false;

        DelegateWizard.uiAllWindowClose();

        for (int i = 0; i < 4; i++)
        {
            Transform posT = GameObject.Find("List" + (i + 1).ToString()).transform;
            // The follower data index for slot i is zero-padded to eight digits (42 becomes
            // 00000042) and looked up for its image index, which keys prefabDic.
            string dataIndex = AutoXmlParser.Instance.getAttributeFind("follower", "idataindex", UserData.userInfo.getCharFollowerDataIndex(i, 0).ToString("00000000"), "iimageindex");
            Transform tempT = ((GameObject)Instantiate(YMManager.my.prefabDic[dataIndex])).transform;
            // Kept inactive while it is reparented and stripped of its battle, state machine and
            // navigation components, then shown again.
            tempT.gameObject.SetActive(false);
            tempT.parent = posT;
            tempT.localPosition = Vector3.left * 5;
            tempT.localEulerAngles = Vector3.zero;
            tempT.localScale = Vector3.one;
            Destroy(tempT.gameObject.GetComponent<CharBattle>());
            Destroy(tempT.gameObject.GetComponent<StateMachine.StateMachineBehaviour>());
            Destroy(tempT.gameObject.GetComponent<NavMeshAgent>());
            tempT.name = tempT.name.Replace("(Clone)", string.Empty);
            tempT.gameObject.SetActive(true);

            tempT.animation.Play(YMManager.my.aniDic["Move01"]);

            // Walks from 5 units left of the slot to its origin, facing the slot; on arrival
            // rotChange runs on this object with the character passed in.
            iTween.MoveTo(tempT.gameObject, iTween.Hash("position", Vector3.zero, "islocal", true, "speed", 2.7f, "easetype", iTween.EaseType.easeInQuad, "looktarget", posT, "oncomplete", "rotChange", "oncompletetarget", gameObject, "oncompleteparams", tempT));

        }
	}

    void rotChange(Transform chars)
    {
        // Touch opens as soon as any one character arrives.
        isCantouch = true;
        chars.animation.Play(YMManager.my.aniDic["Idle03"]);
        iTween.RotateTo(chars.gameObject, iTween.Hash("rotation", Vector3.zero, "islocal", true, "time", 1));
    }

    void touchIcon()
    {
        BlackScreenLoad.levelLoad(AutoXmlParser.Instance.getXmlAttributeIndexItem("territory",
        "iterritoryindex",
        AutoXmlParser.Instance.sheetAttributeFind("territory", "idataindex", UserData.userInfo.myTerritoryIndex)));
    }

    string curSelectObject = string.Empty;

    void touchObject(GameObject go)
    {
        if (!isCantouch)
            return;

        // The first touch stores the object's name; a second touch on the same object changes
        // nothing.
        if(curSelectObject == string.Empty)
        {
            curSelectObject = go.name;
        }
        else
        {
            if (curSelectObject != go.name)
            {
                curSelectObject = string.Empty;
                // Even odds between compose 2 and compose 4; com is set 8.5 seconds later, so
                // Update waits for a touch only after that.
                if (Random.value > 0.5f)
                {
                    transform.FindChild("Camera").animation.Play("Compose2");
                    GameObject.Find("Hero").transform.FindChild("Compose").animation.Play("2");
                    Invoke("com2", 8.5f);
                }
                else
                {
                    transform.FindChild("Camera").animation.Play("Compose4");
                    GameObject.Find("Hero").transform.FindChild("Compose").animation.Play("4");
                    Invoke("com4", 8.5f);
                }
            }
        }
        
    }

    int com = 0;

    void com2()
    {
        com = 2;
        
    }

    void com4()
    {
        com = 4;
    }

    void Update()
    {
        // com 2 or 4 queues animation 3 or 5 on the next touch, then is cleared so the follow-up
        // plays once.
        if(com == 2)
        {
            if (UICamera.touchCount > 0)
            {
                transform.FindChild("Camera").animation.PlayQueued("Compose3");
                GameObject.Find("Hero").transform.FindChild("Compose").animation.PlayQueued("3");
                com = 0;
            }
        }
        else if(com == 4)
        {
            if (UICamera.touchCount > 0)
            {
                transform.FindChild("Camera").animation.PlayQueued("Compose5");
                GameObject.Find("Hero").transform.FindChild("Compose").animation.PlayQueued("5");
                com = 0;
            }
        }
    }

}
