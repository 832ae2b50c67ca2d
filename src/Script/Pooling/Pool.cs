/*
 * Keeps a bounded set of instances of one prefab under a dedicated root object. Idle instances
 * wait in a FIFO queue and rented ones are tracked in a set. Rent grows the queue on demand by the
 * configured strategy, capped by the room left under MaximumSize. Every instance carries an
 * expiration time: overdue rentals are taken back when ForceReturn is set, and overdue idle ones
 * are destroyed. At most one of each is handled per half-second check driven by UpdateExpiration.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TaltaTix.Pooling
{
    class Pool
    {
        /// <summary>
        /// The interval counts down with scaled Time.deltaTime, while expiration timestamps use
        /// Time.unscaledTime.
        /// </summary>
        private const float expirationCheckIntervalS = 0.5f;

        private readonly string name;
        /// <summary>
        /// Starts at zero so the first UpdateExpiration call runs a check immediately.
        /// </summary>
        private float expirationTimeout;
        private readonly GameObject root;
        private readonly PoolObject prefab;
        private readonly PoolOptions options;

        private readonly Queue<PoolObject> availableObjects;
        private readonly HashSet<PoolObject> rentedObjects;

        internal Pool(string poolName, PoolObject prefabObject, Transform parent, PoolOptions poolOptions)
        {
            // PoolOptions is a class, so this is the caller's instance, and Resize changes it for
            // anyone else holding it.
            this.options = poolOptions;
            this.name = poolName;

            this.prefab = prefabObject;
            this.availableObjects = new Queue<PoolObject>(this.options.MaximumSize);
            this.rentedObjects = new HashSet<PoolObject>();

            this.root = new GameObject("Pool_" + this.name);
            this.root.transform.SetParent(parent);

            expirationTimeout = 0;
            this.Populate(this.options.InitialSize);
        }

        /// <summary>
        /// Shrinking destroys the oldest idle instances beyond the new limit and leaves rented ones
        /// alone; for example, going from 16 to 4 with 10 idle destroys 6. InitialSize is clamped
        /// so it never exceeds the limit.
        /// </summary>
        internal void Resize(int newMaximumSize)
        {
            Debug.Assert(newMaximumSize > 0, "Resizing pool to <= 0 does not make sense!");

            // Remove objects if downsizing
            if (newMaximumSize < this.options.MaximumSize)
            {
                if (newMaximumSize < this.availableObjects.Count)
                {
                    var removeAmount = this.availableObjects.Count - newMaximumSize;
                    while (removeAmount-- > 0)
                    {
                        var removeObject = this.availableObjects.Dequeue();
                        GameObject.Destroy(removeObject.gameObject);
                    }
                }
            }

            this.options.MaximumSize = newMaximumSize;
            if (this.options.InitialSize > newMaximumSize)
            {
                this.options.InitialSize = newMaximumSize;
            }
        }

        internal PoolObject Rent(Transform parent)
        {
            // Growth happens only when no idle instance is left. Double adds twice the rented
            // count, at least 1, capped by the room left: with limit 16, 4 rented and none idle it
            // adds min(8, 12) = 8. Incremental adds min(1, room). With GrowStrategy.None, or with
            // no room, nothing is added, Dequeue finds the queue empty and Rent returns null.
            if (this.availableObjects.Count == 0)
            {
                Debug.Assert(this.rentedObjects.Count < this.options.MaximumSize, "Already rented maximum amount of objects!");
                Debug.Assert(options.GrowStrategy != GrowStrategy.None || this.rentedObjects.Count < this.options.InitialSize, "Already rented initial amount of objects, grow disabled!");
                switch (this.options.GrowStrategy)
                {
                    case GrowStrategy.Incremental:
                        this.Populate(Mathf.Min(1, this.GetMaxGrowCount()));
                        break;
                    case GrowStrategy.Double:
                        this.Populate(Mathf.Min(Mathf.Max(1, this.rentedObjects.Count * 2), this.GetMaxGrowCount()));
                        break;
                }
            }

            var poolObject = this.Dequeue(parent);
            if (poolObject != null)
            {
                this.rentedObjects.Add(poolObject);
                poolObject.OnRented();
            }

            return poolObject;
        }

        /// <summary>
        /// True when an idle instance exists or the rented count is below the limit.
        /// </summary>
        internal bool CanRent()
        {
            return this.availableObjects.Count > 0 || this.rentedObjects.Count < this.options.MaximumSize;
        }

        /// <summary>
        /// A returned instance rejoins the queue with a fresh idle expiration, unless the queue
        /// already holds MaximumSize entries, in which case it is destroyed.
        /// </summary>
        internal void Return(PoolObject poolObject)
        {
            Debug.Assert(this.rentedObjects.Contains(poolObject), "Object is not rented, invalid object!");
            Debug.Assert(poolObject.PoolName == this.name, "Pool name does not match!");

            this.rentedObjects.Remove(poolObject);
            poolObject.OnReturned();

            if (this.availableObjects.Count < options.MaximumSize)
            {
                this.Enqueue(poolObject);
            }
            else
            {
                GameObject.Destroy(poolObject.gameObject);
            }
        }

        internal void Clear(bool clearRented)
        {
            // The Unity object's boolean conversion is false for destroyed objects, so instances
            // already destroyed elsewhere are skipped.
            foreach (var poolObject in this.availableObjects)
            {
                if (poolObject != false && poolObject.gameObject != false)
                {
                    GameObject.Destroy(poolObject.gameObject);
                }
            }
            this.availableObjects.Clear();

            // The low-memory handler passes false, which keeps rented instances alive and tracked.
            if (clearRented)
            {
                foreach (var poolObject in this.rentedObjects)
                {
                    if (poolObject != false && poolObject.gameObject != false)
                    {
                        GameObject.Destroy(poolObject.gameObject);
                    }
                }
                this.rentedObjects.Clear();
            }
        }

        internal void Destroy()
        {
            this.Clear(true);
            GameObject.Destroy(this.root);
        }

        internal void UpdateExpiration()
        {
            expirationTimeout -= Time.deltaTime;
            if (expirationTimeout < 0)
            {
                expirationTimeout = expirationCheckIntervalS;

                // Return removes from the set being iterated, so the loop must stop after one
                // return; further overdue rentals wait for later checks.
                foreach (var rentedObject in this.rentedObjects)
                {
                    if (rentedObject.ExpirationTimestamp < Time.unscaledTime && options.ForceReturn)
                    {
                        this.Return(rentedObject);
                        break;
                    }
                }

                // The queue front was enqueued earliest and, while PooledExpiration is unchanged,
                // expires first, so only it is checked.
                if (this.availableObjects.Count > 0 && this.availableObjects.Peek().ExpirationTimestamp < Time.unscaledTime)
                {
                    var poolObject = this.availableObjects.Dequeue();
                    GameObject.Destroy(poolObject.gameObject);
                }
            }
        }

        private void Populate(int count)
        {
            Debug.Assert(count >= 0 && count <= this.GetMaxGrowCount(), "Pool size out of bounds!");
            for (var i = 0; i < count; i++)
            {
                this.Enqueue(GameObject.Instantiate(this.prefab));
            }
        }

        /// <summary>
        /// Room left under the limit; it goes negative if a downsize left more rented instances
        /// than the new limit.
        /// </summary>
        private int GetMaxGrowCount()
        {
            return this.options.MaximumSize - (this.rentedObjects.Count + this.availableObjects.Count);
        }

        private void Enqueue(PoolObject poolObject)
        {
            poolObject.PoolName = this.name;
            poolObject.gameObject.name = this.name;
            poolObject.ExpirationTimestamp = options.PooledExpiration + Time.unscaledTime;

            // PoolObject.SetActive(false) only clears its flag; the GameObject itself switches off
            // in its next Update.
            if (this.options.AutoActivate)
            {
                poolObject.SetActive(false);
            }

            poolObject.transform.SetParent(this.root.transform, this.options.WorldPositionStays);
            this.availableObjects.Enqueue(poolObject);
        }

        private PoolObject Dequeue(Transform parent)
        {
            if (this.availableObjects.Count > 0)
            {
                var poolObject = this.availableObjects.Dequeue();
                
                // A null parent moves the instance to the scene root.
                poolObject.transform.SetParent(parent, this.options.WorldPositionStays);

                // Renting restarts the clock with RentingExpiration, after which a ForceReturn
                // pool takes the instance back.
                poolObject.ExpirationTimestamp = options.RentingExpiration + Time.unscaledTime;

                if (this.options.AutoActivate)
                {
                    poolObject.SetActive(true);
                }

                return poolObject;
            }

            return null;
        }
    }
}
