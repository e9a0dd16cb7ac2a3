using UnityEngine;

// 대미지/회복 숫자 표시 요청 (DamageLabel에 damageMessage, healMessage로 보낸다)
public class DamageMessage
{
    public Vector3 TargetPos;
    public int Damage;
    public bool IsEnumy;
    public float RandomValue;
}
