/*
 * Loading screen that keeps the device awake and loads GameScene asynchronously one frame after
 * Start. Each frame until the load is done, it copies the load progress into the gage sprite's
 * fill amount.
 */
using UnityEngine;
using System.Collections;
using TorroRo;

public class TestScene : MonoBehaviour
{
    UISprite gageSprite;
    

    // Use this for initialization
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        gageSprite = GameObject.Find("gage").GetComponent<UISprite>();
        StartCoroutine("gameSceneLoading");
    }

    IEnumerator gameSceneLoading()
    {
        yield return null;

        AsyncOperation ao = Application.LoadLevelAsync("GameScene");
        while (ao == null)
            yield return null;
        while(!ao.isDone)
        {   
            gageSprite.fillAmount = ao.progress;
            yield return null;
        }
    }
}
