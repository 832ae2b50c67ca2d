/*
 * Scene-wide registry of pools keyed by name, whose root objects sit under this singleton's
 * transform. Each frame, Update drives every pool's expiration check, and the application's
 * low-memory event destroys every pool's idle instances. Lookups by name are guarded only by
 * assertions, so an unknown name fails at the dictionary indexer with KeyNotFoundException.
 */
using System.Collections.Generic;
using TaltaTix.Utilities;
using UnityEngine;

namespace TaltaTix.Pooling
{
    public class PoolManager : MonoSingleton<PoolManager>
    {
        private readonly Dictionary<string, Pool> pools = new Dictionary<string, Pool>();

        public void CreatePool(string poolName, PoolObject prefab, PoolOptions options)
        {
            // A duplicate name also makes Dictionary.Add throw ArgumentException.
            Debug.AssertFormat(!this.pools.ContainsKey(poolName), "Pool {0} already created!", poolName);
            this.pools.Add(poolName, new Pool(poolName, prefab, this.transform, options));
        }

        public void CreatePoolIfNotExists(string poolName, PoolObject prefab, PoolOptions options)
        {
            if (!this.IsPoolExist(poolName))
            {
                this.CreatePool(poolName, prefab, options);
            }
        }

        public void ResizePool(string poolName, int maximumSize)
        {
            Debug.AssertFormat(this.pools.ContainsKey(poolName), "Pool {0} does not exist!", poolName);
            this.pools[poolName].Resize(maximumSize);
        }

        public void ClearPool(string poolName)
        {
            Debug.AssertFormat(this.pools.ContainsKey(poolName), "Pool {0} does not exist!", poolName);
            this.pools[poolName].Clear(true);
        }

        public void DestroyPool(string poolName)
        {
            Debug.AssertFormat(this.pools.ContainsKey(poolName), "Pool {0} does not exist!", poolName);
            this.pools[poolName].Destroy();
            this.pools.Remove(poolName);
        }

        public bool IsPoolExist(string poolName)
        {
            return this.pools.ContainsKey(poolName);
        }

        public PoolObject RentObject(string poolName, Transform parent = null)
        {
            Debug.AssertFormat(this.pools.ContainsKey(poolName), "Pool {0} does not exist!", poolName);
            return this.pools[poolName].Rent(parent);
        }

        public bool CanRent(string poolName)
        {
            Debug.AssertFormat(this.pools.ContainsKey(poolName), "Pool {0} does not exist!", poolName);
            return this.pools[poolName].CanRent();
        }

        /// <summary>
        /// Routes an instance back by the PoolName stamped on it when it was enqueued. An instance
        /// whose pool no longer exists still gets OnReturned before it is destroyed, so subclasses
        /// can clean up.
        /// </summary>
        public void ReturnObject(PoolObject poolObject)
        {
            // The Unity object's boolean conversion is false both for null and for destroyed
            // objects.
            if (poolObject == false)
            {
                Debug.LogAssertion("PoolObject is already destroyed!");
                return;
            }

            if (this.pools.ContainsKey(poolObject.PoolName))
            {
                this.pools[poolObject.PoolName].Return(poolObject);
            }
            else
            {
                Debug.LogAssertion(string.Format("Associated pool {0} does not exist!", poolObject.PoolName));
                poolObject.OnReturned();
                GameObject.Destroy(poolObject.gameObject);
            }
        }

        private void Start()
        {
            Application.lowMemory += delegate
			{
                foreach (var pool in this.pools.Values)
                {
                    // Only idle instances are cleared; rented ones stay in use and tracked.
                    pool.Clear(false);
                }
            };
        }

        private void Update()
        {
            foreach (var pool in this.pools.Values)
            {
                pool.UpdateExpiration();
            }
        }
    }
}
