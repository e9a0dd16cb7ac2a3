using UnityEngine;

namespace TorroRo
{
    // 무기 프리팹 정보: 무기 종류와 원거리 공격 때 쏘는 오브젝트 이름
    public class WeaponSupport : MonoBehaviour
    {
        public WeaponType Type;
        public string ObjectName = string.Empty;
    }
}
