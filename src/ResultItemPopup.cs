using UnityEngine;

// 결과 팝업 등장 연출: 팝업이 커진 뒤 가려 둔 그림과 빛 효과를 켜고 스스로 꺼진다.
// 다 보이면 전투 결과 화면이 다음 터치로 영지에 돌아갈 수 있다(isResultPopupEnd).
public class ResultItemPopup : MonoBehaviour
{
    void OnEnable()
    {
        Invoke("reveal", 0.5f);
    }

    void reveal()
    {
        transform.FindChild("Sprite").gameObject.SetActive(true);
        for (int i = 1; i < 4; i++)
            transform.FindChild("Flare0" + i).gameObject.SetActive(true);
        BattleResult.My.isResultPopupEnd = true;
        enabled = false;
    }
}
