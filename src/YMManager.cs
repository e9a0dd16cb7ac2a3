/*
 * Lazily created singleton that holds three name lookups: prefabs, animation names and materials.
 * The tables exist only once Awake has run, and AddComponent runs it at once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TorroRo
{
    // 리소스 매니저: 프리팹(PrefabDic), 애니메이션 이름, 머티리얼을 이름으로 찾아 준다.
    // 애니메이션과 머티리얼은 이름 그대로 찾는다.
    [AddComponentMenu("category_LW/SevenKingdom/YMManager")]
    public class YMManager : MonoBehaviour
    {
        private static YMManager _my;
        public static YMManager my
        {
            get
            {
                // The object is created on first access whenever _my is null, and
                // DontDestroyOnLoad keeps it across scene loads.
                if (_my == null)
                {
                    GameObject go = new GameObject("YMManager");
                    DontDestroyOnLoad(go);
                    _my = go.AddComponent<YMManager>();
                }
                return _my;
            }
        }

        public PrefabDic prefabDic;
        public AniNameDic aniDic;
        public MaterialDic materialsDic;

        void Awake()
        {
            // Any instance that wakes later takes over the static reference and starts with empty
            // tables.
            _my = this;
            prefabDic = new PrefabDic();
            aniDic = new AniNameDic();
            materialsDic = new MaterialDic();
        }

        // 애니메이션 이름표: 클립 이름이 같다
        public class AniNameDic
        {
            public string this[string name] { get { return name; } }
        }

        // 머티리얼: YM/Material/ 에서 읽어 둔다
        public class MaterialDic : Dictionary<string, Material>
        {
            public new Material this[string name]
            {
                get
                {
                    Material mat;
                    // A name that Resources.Load cannot find is stored as null, so later lookups
                    // return that null without loading again.
                    if (!TryGetValue(name, out mat))
                    {
                        mat = (Material)Resources.Load("YM/Material/" + name, typeof(Material));
                        base[name] = mat;
                    }
                    return mat;
                }
            }
        }
    }
}
