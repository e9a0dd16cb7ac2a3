using UnityEngine;

// 승리 화면의 영웅 정보: 영웅 레벨을 보여 준다
public class ResultCharInfo : MonoBehaviour
{
    public void nameSet(int nCharIndex)
    {
        if (nCharIndex < 0)
            return;
        transform.FindChild("Level").GetComponent<UILabel>().text = "Lv." + UserData.userInfo.charList[nCharIndex].Level;
    }
}
