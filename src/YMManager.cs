using System.Collections.Generic;
using UnityEngine;

namespace TorroRo
{
    // 리소스 매니저: 프리팹(PrefabDic), 애니메이션 이름, 머티리얼을 이름으로 찾아 준다.
    // 인스펙터 목록(LW_DataSave의 AnimationName, 머티리얼, Movie 번들 에셋)으로 채우고, 목록에 없는 것은 이름 그대로 찾는다.
    [AddComponentMenu("category_LW/SevenKingdom/YMManager")]
    public class YMManager : MonoBehaviour
    {
        private static YMManager _my;
        public static YMManager my
        {
            get
            {
                if (_my == null)
                {
                    GameObject go = new GameObject("YMManager");
                    DontDestroyOnLoad(go);
                    _my = go.AddComponent<YMManager>();
                }
                return _my;
            }
        }

        public AnimationName[] animationName = new AnimationName[0];
        public Material[] materials = new Material[0];
        public string[] movieBundleName = new string[0];
        public string[] movieAssetName = new string[0];

        public PrefabDic prefabDic;
        public AniNameDic aniDic;
        public MaterialDic materialsDic;

        void Awake()
        {
            _my = this;
            prefabDic = new PrefabDic();
            // Movie 번들 목록을 연다 (이름 없는 항목은 찾지 않는다)
            prefabDic.addAssetBundleItem("Movie", string.Empty);
            for (int i = 0; i < movieAssetName.Length; i++)
                prefabDic.addAssetBundleItem(movieBundleName[i], movieAssetName[i]);

            aniDic = new AniNameDic();
            for (int i = 0; i < animationName.Length; i++)
                aniDic[animationName[i].name] = animationName[i].aniname;

            materialsDic = new MaterialDic();
            for (int i = 0; i < materials.Length; i++)
                materialsDic[materials[i].name] = materials[i];
        }

        // 애니메이션 이름표: 등록되지 않은 이름은 클립 이름이 같다
        public class AniNameDic : Dictionary<string, string>
        {
            public new string this[string name]
            {
                get { string ani; return TryGetValue(name, out ani) ? ani : name; }
                set { base[name] = value; }
            }
        }

        // 머티리얼: 등록되지 않은 것은 YM/Material/ 에서 읽어 둔다
        public class MaterialDic : Dictionary<string, Material>
        {
            public new Material this[string name]
            {
                get
                {
                    Material mat;
                    if (!TryGetValue(name, out mat))
                    {
                        mat = (Material)Resources.Load("YM/Material/" + name, typeof(Material));
                        base[name] = mat;
                    }
                    return mat;
                }
                set { base[name] = value; }
            }
        }
    }
}
