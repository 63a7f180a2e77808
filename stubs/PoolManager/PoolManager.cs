// Stand-in for PoolManager (PathologicalGames): named spawn pools that reuse instances of their
// prefabs. An instance is made with Instantiate (or the instantiate delegates) the first time,
// deactivated on despawn and activated again on the next spawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>The registry of the spawn pools that are awake, by pool name.</summary>
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>The spawn pools by name, with the delegates waiting for a pool to be created.</summary>
    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> _pools = new Dictionary<string, SpawnPool>();
        private readonly Dictionary<string, Action<SpawnPool>> _onCreated = new Dictionary<string, Action<SpawnPool>>();

        public SpawnPool this[string key]
        {
            get
            {
                SpawnPool pool;
                if (!_pools.TryGetValue(key, out pool) || pool == null)
                {
                    throw new KeyNotFoundException("[SpawnPoolsDict] A pool with the name '" + key + "' does not exist.");
                }
                return pool;
            }
        }

        /// <summary>Runs createdDelegate when a pool with this name is created.</summary>
        public void AddOnCreatedDelegate(string poolName, Action<SpawnPool> createdDelegate)
        {
            Action<SpawnPool> existing;
            _onCreated[poolName] = _onCreated.TryGetValue(poolName, out existing) ? existing + createdDelegate : createdDelegate;
        }

        /// <summary>Destroys the pool with this name and its instances; false if there is none.</summary>
        public bool Destroy(string poolName)
        {
            SpawnPool pool;
            if (!_pools.TryGetValue(poolName, out pool))
            {
                Debug.LogError("[SpawnPoolsDict] Unable to destroy '" + poolName + "'. Not in the pool list.");
                return false;
            }
            _pools.Remove(poolName);
            if (pool != null) UnityEngine.Object.Destroy(pool.gameObject);
            return true;
        }

        public void DestroyAll()
        {
            foreach (var pool in _pools.Values.ToList())
            {
                if (pool != null) UnityEngine.Object.Destroy(pool.gameObject);
            }
            _pools.Clear();
        }

        internal void Add(SpawnPool pool)
        {
            SpawnPool existing;
            if (_pools.TryGetValue(pool.poolName, out existing) && existing != null && existing != pool)
            {
                Debug.LogError("[SpawnPoolsDict] A pool with the name '" + pool.poolName + "' already exists.");
                return;
            }
            _pools[pool.poolName] = pool;
            Action<SpawnPool> created;
            if (_onCreated.TryGetValue(pool.poolName, out created) && created != null) created(pool);
        }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool existing;
            if (_pools.TryGetValue(pool.poolName, out existing) && ReferenceEquals(existing, pool)) _pools.Remove(pool.poolName);
        }
    }

    /// <summary>
    /// Makes and destroys the pools' instances: through the delegates when they are set (a pool's
    /// own delegate first), else with Instantiate and Destroy.
    /// </summary>
    public static class InstanceHandler
    {
        public delegate GameObject InstantiateDelegate(GameObject prefab, Vector3 pos, Quaternion rot);

        public delegate void DestroyDelegate(GameObject instance);

        public static InstantiateDelegate InstantiateDelegates;

        public static DestroyDelegate DestroyDelegates;

        internal static GameObject InstantiatePrefab(GameObject prefab, Vector3 pos, Quaternion rot, InstantiateDelegate poolDelegate)
        {
            if (poolDelegate != null) return poolDelegate(prefab, pos, rot);
            if (InstantiateDelegates != null) return InstantiateDelegates(prefab, pos, rot);
            return UnityEngine.Object.Instantiate(prefab, pos, rot);
        }

        internal static void DestroyInstance(GameObject instance)
        {
            if (DestroyDelegates != null) DestroyDelegates(instance);
            else UnityEngine.Object.Destroy(instance);
        }
    }

    /// <summary>One prefab of a pool, with its spawned and despawned instances.</summary>
    [Serializable]
    public class PrefabPool
    {
        public Transform prefab;

        internal readonly List<Transform> Spawned = new List<Transform>();
        internal readonly List<Transform> Despawned = new List<Transform>();

        public PrefabPool()
        {
        }

        public PrefabPool(Transform prefab)
        {
            this.prefab = prefab;
        }
    }

    /// <summary>
    /// A pool of instances of its prefabs. It registers under poolName (the object's name without
    /// "Pool" when empty) on Awake. The prefabs come from _perPrefabPoolOptions; a prefab that is
    /// spawned without being listed is added. Spawned instances get OnSpawned, despawned ones
    /// OnDespawned.
    /// </summary>
    public sealed class SpawnPool : MonoBehaviour
    {
        public string poolName = "";

        public List<PrefabPool> _perPrefabPoolOptions = new List<PrefabPool>();

        public InstanceHandler.InstantiateDelegate instantiateDelegates;

        private readonly Dictionary<string, Transform> _prefabs = new Dictionary<string, Transform>();

        /// <summary>The pool's prefabs by name.</summary>
        public Dictionary<string, Transform> prefabs
        {
            get
            {
                foreach (var option in _perPrefabPoolOptions)
                {
                    if (option != null && option.prefab != null) _prefabs[option.prefab.name] = option.prefab;
                }
                return _prefabs;
            }
        }

        private void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = gameObject.name.Replace("Pool", "").Replace("(Clone)", "");
            PoolManager.Pools.Add(this);
        }

        private void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
            foreach (var option in _perPrefabPoolOptions)
            {
                foreach (var instance in option.Spawned.Concat(option.Despawned))
                {
                    if (instance != null) InstanceHandler.DestroyInstance(instance.gameObject);
                }
                option.Spawned.Clear();
                option.Despawned.Clear();
            }
        }

        /// <summary>Spawns an instance under parent, with the prefab's local position and rotation.</summary>
        public Transform Spawn(Transform prefab, Transform parent)
        {
            return Spawn(prefab, prefab.localPosition, prefab.localRotation, parent, false);
        }

        /// <summary>Spawns an instance of the prefab's AudioSource under the pool.</summary>
        public AudioSource Spawn(AudioSource prefab)
        {
            return Spawn(prefab.transform, null).GetComponent<AudioSource>();
        }

        public AudioSource Spawn(AudioSource prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab.transform, pos, rot, null, true).GetComponent<AudioSource>();
        }

        public ParticleSystem Spawn(ParticleSystem prefab, Vector3 pos, Quaternion rot)
        {
            return Spawn(prefab.transform, pos, rot, null, true).GetComponent<ParticleSystem>();
        }

        /// <summary>Deactivates the instance and keeps it for the next spawn of its prefab.</summary>
        public void Despawn(Transform instance)
        {
            var option = _perPrefabPoolOptions.FirstOrDefault(o => o.Spawned.Contains(instance));
            if (option == null)
            {
                Debug.LogError("[SpawnPool] " + poolName + ": " + (instance != null ? instance.name : "null") + " has not been spawned by this pool.");
                return;
            }
            option.Spawned.Remove(instance);
            option.Despawned.Add(instance);
            instance.gameObject.BroadcastMessage("OnDespawned", this);
            instance.gameObject.SetActive(false);
        }

        /// <summary>Moves the instance under parent, then despawns it.</summary>
        public void Despawn(Transform instance, Transform parent)
        {
            instance.SetParent(parent, false);
            Despawn(instance);
        }

        /// <summary>Despawns the instance after the given seconds, unless it is despawned before.</summary>
        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnAfter(instance, seconds));
        }

        private IEnumerator DespawnAfter(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (_perPrefabPoolOptions.Any(o => o.Spawned.Contains(instance))) Despawn(instance);
        }

        private Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot, Transform parent, bool worldPlace)
        {
            var option = _perPrefabPoolOptions.FirstOrDefault(o => o != null && o.prefab == prefab);
            if (option == null)
            {
                option = new PrefabPool(prefab);
                _perPrefabPoolOptions.Add(option);
            }
            option.Despawned.RemoveAll(t => t == null);
            Transform instance;
            if (option.Despawned.Count > 0)
            {
                instance = option.Despawned[0];
                option.Despawned.RemoveAt(0);
            }
            else
            {
                instance = InstanceHandler.InstantiatePrefab(prefab.gameObject, pos, rot, instantiateDelegates).transform;
                instance.name = prefab.name + (option.Spawned.Count + option.Despawned.Count + 1).ToString("000");
            }
            option.Spawned.Add(instance);
            instance.SetParent(parent != null ? parent : transform, false);
            if (worldPlace)
            {
                instance.position = pos;
                instance.rotation = rot;
            }
            else
            {
                instance.localPosition = pos;
                instance.localRotation = rot;
            }
            instance.gameObject.SetActive(true);
            instance.gameObject.BroadcastMessage("OnSpawned", this);
            return instance;
        }
    }
}
