using UnityEngine;

// 글자 표시 요청 (DamageLabel에 labelSetMessage로 보낸다)
public class LabelMessage
{
    /// <summary>
    /// TargetPos defaults to Vector3.zero and Text to null.
    /// </summary>
    public Vector3 TargetPos;
    public string Text;
}
