/*
 * Makes a NavMeshAgent wander: every 3 to 6 seconds it picks a random child of the object named
 * key and walks there, switching back to idle two seconds later even if still moving.
 */
using System.Collections;
using TorroRo;
using UnityEngine;

// 왕국의 영웅/추종자가 자기 구역(key 이름의 오브젝트) 안의 자리들을 천천히 걸어 다닌다
public class MainNavMove : MonoBehaviour
{
    public string key;

    public void Start()
    {
        // Stopping first keeps a repeated Start call from running two loops.
        StopCoroutine("walk");
        StartCoroutine("walk");
    }

    void OnDisable()
    {
        StopCoroutine("walk");
    }

    IEnumerator walk()
    {
        NavMeshAgent nma = GetComponent<NavMeshAgent>();
        while (enabled && nma != null)
        {
            yield return new WaitForSeconds(Random.Range(3f, 6f));
            Transform area = GameObject.Find(key).transform;
            if (area.childCount == 0)
                continue;
            nma.SetDestination(area.GetChild(Random.Range(0, area.childCount)).position);
            animation.Play(YMManager.my.aniDic["Walk01"]);
            yield return new WaitForSeconds(2f);
            animation.Play(YMManager.my.aniDic["Idle01"]);
        }
    }
}
