// Stand-in for PathologicalGames' PoolManager: the spawn pools by name (a pool not yet there is made on the object of that name).
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPools Pools = new SpawnPools();
    }

    public class SpawnPools
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                if (!pools.TryGetValue(poolName, out pool) || pool == null)
                {
                    GameObject go = GameObject.Find(poolName) ?? new GameObject(poolName);
                    pool = go.GetComponent<SpawnPool>() ?? go.AddComponent<SpawnPool>();
                    pools[poolName] = pool;
                }
                return pool;
            }
        }
    }
}
