using UnityEngine;

// 유닛 체력 게이지 (풀 프리팹 unitHpGage 영웅, petHpGage 몬스터·부하·성 무기): CharBattle이 BattleUIParent 아래에 두면
// 유닛의 barGageTra를 따라가고, 맞은 뒤부터 보이며(setHpActive), 체력 비율을 Gage의 채움(fillAmount)으로 보인다.
// 유닛이 풀로 돌아갈 때(CharBattle.OnDisable) 같이 돌아간다.
public class UnitHpGage : MonoBehaviour
{
    private Transform targetTra;
    private UISprite gage;

    private UISprite Gage
    {
        get
        {
            if (gage == null)
            {
                gage = transform.FindChild("Gage").GetComponent<UISprite>();
            }
            return gage;
        }
    }

    // 풀에서 다시 나올 때: 가득 찬 채로 숨긴다
    void OnEnable()
    {
        targetTra = null;
        Gage.fillAmount = 1f;
        Gage.gameObject.SetActive(false);
    }

    void setTargetTra(Transform tra)
    {
        targetTra = tra;
    }

    void setHpActive(bool isActive)
    {
        Gage.gameObject.SetActive(isActive);
    }

    // 1이면 가득, 0이면 죽음
    void gageView(float value)
    {
        Gage.fillAmount = value;
    }

    // 부대의 대장(영웅, 성 무기)과 부하의 모양: 적과 아군
    void setCharSprite(bool isEnumy)
    {
        Gage.spriteName = isEnumy ? "HpGage_CharEnumy" : "HpGage_CharMy";
    }

    void setSprite(bool isEnumy)
    {
        Gage.spriteName = isEnumy ? "HpGage_Enumy" : "HpGage_My";
    }

    void LateUpdate()
    {
        if (targetTra != null && Gage.gameObject.activeSelf)
        {
            transform.position = DamageLabel.UIPos(targetTra.position);
        }
    }
}
