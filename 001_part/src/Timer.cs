/*
 * Counts curTime up toward maxTime by frame time after timerSet and timerStart, restarting its
 * coroutine each frame.
 */
using UnityEngine;
using System.Collections;

public class Timer : MonoBehaviour
{
    public float maxTime;
    public float curTime;

    public void timerSet(float maxtime)
    {
        maxTime = maxtime;
        curTime = 0;
    }

    public void timerStart()
    {
        StartCoroutine("timer");
    }

    public void timerStop()
    {
        StopCoroutine("timer");
    }
    
    IEnumerator timer()
    {
        // Clamps and stops at the limit: with maxTime 1, curTime 0.98 and a 0.03 frame, curTime
        // becomes 1.
        if (curTime + Time.deltaTime >= maxTime)
        {
            curTime = maxTime;
        }
        else
        {
            curTime += Time.deltaTime;
            yield return null;
            StartCoroutine("timer");
        }
    }
}
