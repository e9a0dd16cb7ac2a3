using TorroRo;
using UnityEngine;

// 전시용 추종자(제단, 합성 결과): 전투 스크립트를 뗀 모델이 대기 동작만 한다
public class Cha1 : MonoBehaviour
{
    void Start()
    {
        animation.Play(YMManager.my.aniDic["Idle01"]);
    }
}
