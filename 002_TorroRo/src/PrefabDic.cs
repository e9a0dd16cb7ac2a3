/*
 * Loads prefabs from Resources by name and keeps recently returned ones in a list of at most 50,
 * newest last. Names registered with addAssetBundleItem load from a Movie folder named after their
 * bundle, and other names load from a YM/Prefab folder chosen by the name's fourth character.
 * ContainsKey reports which path a name takes. Collections are created lazily, so no setup call is
 * needed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

namespace TorroRo
{
    public class PrefabDic
    {
        /// <summary>
        /// Bundles stored by name through addAssetBundle.
        /// </summary>
        private Dictionary<string, AssetBundle> assetBundleDic;
        /// <summary>
        /// Maps an asset name to the bundle name used as its folder under Movie/; whether a name is
        /// present picks the indexer's load path.
        /// </summary>
        private Dictionary<string, string> assetBundleAssetDic;
        /// <summary>
        /// Oldest first; a hit moves to the end, and the first entry is dropped once the count
        /// passes 50.
        /// </summary>
        private List<GameObject> prefabCache;

        public GameObject this[string name]
        {
            get
            {
                GameObject newPrefab;
                if (assetBundleDic == null)
                    assetBundleDic = new Dictionary<string, AssetBundle>();

                if (prefabCache == null)
                    prefabCache = new List<GameObject>();
                if (assetBundleAssetDic == null || !(assetBundleAssetDic.ContainsKey(name)))
                {
                    newPrefab = prefabCache.Find(x => x.name == name);

                    if (newPrefab != null)
                    {
                        prefabCache.Remove(newPrefab);
                        prefabCache.Add(newPrefab);

                        if (prefabCache.Count > 50)
                        {
                            prefabCache.RemoveAt(0);
                        }
                    }
                    else
                    {
                        StringBuilder stb = new StringBuilder();
                        stb.Append("YM/Prefab/");

                        // The fourth character picks a subfolder, so a name whose fourth character
                        // is '3' loads from YM/Prefab/Ely/ plus the full name; other characters
                        // add none, and a name shorter than four characters throws
                        // IndexOutOfRangeException.
                        switch (name[3])
                        {
                            case '1':
                                stb.Append("Player/");
                                break;
                            case '2':
                                stb.Append("Violet/");
                                break;
                            case '3':
                                stb.Append("Ely/");
                                break;
                            case '4':
                                stb.Append("Ayan/");
                                break;
                            case '5':
                                stb.Append("Emma/");
                                break;
                            case '6':
                                stb.Append("Sansa/");
                                break;
                            case '7':
                                stb.Append("Holly/");
                                break;
                            case '8':
                                stb.Append("Chloe/");
                                break;
                        }

                        stb.Append(name);
                        
                        // A failed load returns null and is not cached; the name is logged only on
                        // a Windows player.
                        newPrefab = (GameObject)Resources.Load(stb.ToString(), typeof(GameObject));

                        if (newPrefab != null)
                        {
                            prefabCache.Add(newPrefab);
                        }
                        else if (Application.platform == RuntimePlatform.WindowsPlayer)
                            Debug.Log(name);
                        
                    }

                    return newPrefab;
                }
                else
                {
                    #region cache code
                    // A hit here only reorders the cache; the prefab is still loaded from
                    // Movie/<bundle>/<name>, so asset X in bundle B loads Movie/B/X, and is
                    // appended when found.
                    newPrefab = prefabCache.Find(x => x.name == name);

                    if (newPrefab != null)
                    {
                        prefabCache.Remove(newPrefab);
                        prefabCache.Add(newPrefab);

                        if (prefabCache.Count > 50)
                        {
                            prefabCache.RemoveAt(0);
                        }
                    }

                    StringBuilder stb = new StringBuilder();
                    stb.Append("Movie/");
                    stb.Append(assetBundleAssetDic[name]);
                    stb.Append("/");
                    stb.Append(name);
                    

                    newPrefab = (GameObject)Resources.Load(stb.ToString(), typeof(GameObject));

                    if (newPrefab != null)
                    {
                        prefabCache.Add(newPrefab);
                    }
                    else if(Application.platform == RuntimePlatform.WindowsPlayer)
                    {
                        Debug.Log(name);
                    }
                    #endregion
                    return newPrefab;
                }
            }
        }

        /// <summary>
        /// Depth-first, children before the node, reassigning each renderer and ParticleRenderer
        /// material the shader Shader.Find returns for its current name.
        /// </summary>
        private void shaderSet(Transform tra)
        {
            for (int i = 0; i < tra.childCount; i++)
            {
                shaderSet(tra.GetChild(i));
            }

            if (tra.gameObject.renderer != null)
            {
                Material[] sharedMaterials = tra.gameObject.renderer.sharedMaterials;
                for (int i = 0; i < sharedMaterials.Length; i++)
                    sharedMaterials[i].shader = Shader.Find(sharedMaterials[i].shader.name);
            }

            ParticleRenderer pr = tra.gameObject.GetComponent<ParticleRenderer>();

            if (pr != null)
            {
                for (int i = 0; i < pr.materials.Length; i++)
                    pr.sharedMaterials[i].shader = Shader.Find(pr.sharedMaterials[i].shader.name);
            }
        }

        public void addAssetBundle(string name, AssetBundle assetBundle)
        {
            if(assetBundleDic == null)
                assetBundleDic = new Dictionary<string, AssetBundle>();

            // Dictionary.Add throws ArgumentException for an already registered name.
            assetBundleDic.Add(name, assetBundle);
        }

        /// <summary>
        /// Adds the asset bundle item.
        /// </summary>
        /// <param name='assetBundleName'>
        /// Asset bundle name.
        /// </param>
        /// <param name='assetName'>
        /// Asset name.
        /// </param>
        public void addAssetBundleItem(string assetBundleName, string assetName)
        {
            if (assetBundleAssetDic == null)
                assetBundleAssetDic = new Dictionary<string, string>();

            // Keyed by asset name, so a bundle can list many assets but each asset name can be
            // registered once.
            assetBundleAssetDic.Add(assetName, assetBundleName);
        }

        /// <summary>
        /// Determines whether this instance contains the specified key.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance contains the key specified key; otherwise, <c>false</c>.
        /// </returns>
        /// <param name='name'>
        /// Name.
        /// </param>
        public bool ContainsKey(string name)
        {
            // False until the first item is registered, since the map is created lazily.
            return assetBundleAssetDic != null && assetBundleAssetDic.ContainsKey(name);
        }
    }
}
