// Stand-in for PoolManager (PathologicalGames): named spawn pools; Despawn parks an object inactive under its pool.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

        // A pool is made on first use.
        public SpawnPool this[string name]
        {
            get
            {
                // A missing name makes a new pool here, whereas PoolManager's own dictionary
                // throws KeyNotFoundException for a name that has no pool.
                if (!pools.TryGetValue(name, out var p) || p == null)
                {
                    p = new GameObject(name).AddComponent<SpawnPool>();
                    p.poolName = name;
                    pools[name] = p;
                }
                return p;
            }
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName;
        public readonly List<Transform> despawned = new List<Transform>();

        public void Despawn(Transform instance)
        {
            instance.gameObject.SendMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
            instance.parent = transform;
            instance.gameObject.SetActive(false);
            despawned.Add(instance);
        }
    }
}
