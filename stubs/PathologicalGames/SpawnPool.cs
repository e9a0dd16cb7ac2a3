// Stand-in for PathologicalGames' SpawnPool: spawns prefabs by name (Resources.Load) and reuses despawned instances.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        readonly Dictionary<Transform, string> prefabOf = new Dictionary<Transform, string>();
        readonly List<Transform> despawned = new List<Transform>();

        public Transform Spawn(string prefabName)
        {
            despawned.RemoveAll(x => x == null);
            Transform t = despawned.Find(x => prefabOf[x] == prefabName);
            if (t != null)
            {
                despawned.Remove(t);
            }
            else
            {
                Object prefab = Resources.Load(prefabName);
                // A name that no resource matches yields an empty object here, whereas the real
                // SpawnPool spawns only prefabs registered with the pool.
                t = (prefab != null ? (GameObject)Instantiate(prefab) : new GameObject()).transform;
                t.name = prefabName;
                prefabOf[t] = prefabName;
            }
            t.parent = transform;
            t.gameObject.SetActive(true);
            return t;
        }

        public void Despawn(Transform instance)
        {
            if (instance == null || despawned.Contains(instance)) return;
            // Any transform is accepted and filed under its own name; the real pool refuses
            // instances it did not spawn.
            if (!prefabOf.ContainsKey(instance)) prefabOf[instance] = instance.name;
            instance.gameObject.SetActive(false);
            instance.parent = transform;
            despawned.Add(instance);
        }

        public void Despawn(Transform instance, float seconds) { Despawn(instance, seconds, transform); }

        public void Despawn(Transform instance, float seconds, Transform parent) { StartCoroutine(DespawnLater(instance, seconds, parent)); }

        IEnumerator DespawnLater(Transform instance, float seconds, Transform parent)
        {
            yield return new WaitForSeconds(seconds);
            Despawn(instance);
            if (instance != null) instance.parent = parent;
        }
    }
}
