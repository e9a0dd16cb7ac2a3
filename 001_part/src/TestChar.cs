/*
 * Test character that walks 0.05 units per frame along its forward, restarting its own coroutine
 * at each step. move walks until local x reaches 0, then hides MapTexture and hands over to the
 * camera's look. move2 walks until x reaches 3.5 and then asks the camera to restart the stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestChar : MonoBehaviour
{
    Vector3 startPos;

	void Start()
    {
        startPos = transform.localPosition;
        StartCoroutine("move");
	}

    IEnumerator move ()
    {
        yield return null;
   
        if (transform.localPosition.x < 0)
        {
            transform.localPosition += transform.forward * 0.05f;
            StartCoroutine("move");
        }
        else
        {
            GameObject.Find("BattleMapRoot").transform.FindChild("MapTexture").gameObject.SetActive(false);
            GameObject.Find("BattleMapRoot").transform.FindChild("Mapinfo/Game Camera").gameObject.GetComponent<TestCamera>().StartCoroutine("look", transform);
        }
    }

    IEnumerator move2()
    {
        yield return null;
        if (transform.localPosition.x < 3.5f)
        {
            transform.localPosition += transform.forward * 0.05f;
            StartCoroutine("move2");
        }
        else
        {
            GameObject.Find("BattleMapRoot").transform.FindChild("Mapinfo/Game Camera").gameObject.GetComponent<TestCamera>().stageReStart();
        }
    }

    public void setStartPos()
    {
        // Restores the position recorded in Start; used by stageReStart.
        transform.localPosition=startPos;
    }
}
