/*
 * Records each fetched item in a set, and Release accepts only items currently in it. Releasing
 * twice, or releasing an object the pool never handed out, throws ArgumentException. Both
 * constructors create the set through Init.
 */
using System;
using System.Collections.Generic;

namespace Belbenix.DataStructures.Pool
{
    public class TrackingPool<ObjectType> : SimplePool<ObjectType> where ObjectType : class
    {
        private HashSet<ObjectType> _activeItems;

        /// <summary>
        /// Returns the live set, so callers that change it also change what Release accepts.
        /// </summary>
        public HashSet<ObjectType> ActiveItems
        {
            get { return _activeItems; }
        }

        public TrackingPool(Func<ObjectType> factoryFunction, int initialCapacity, Action<ObjectType> releaseHandler = null, Action<ObjectType> fetchHandler = null)
            : base(factoryFunction, initialCapacity, releaseHandler, fetchHandler)
        {
            Init();
        }

        protected TrackingPool() : base()
        {
            Init();
        }

        private void Init()
        {
            _activeItems = new HashSet<ObjectType>();
        }

        public override ObjectType Fetch()
        {
            ObjectType fetchedObject = base.Fetch();

            _activeItems.Add(fetchedObject);

            return fetchedObject;
        }

        public override void Release(ObjectType itemToStore)
        {
            if (!_activeItems.Contains(itemToStore))
            {
                throw new ArgumentException("Returned object not created by pool");
            }

            // The item leaves the set before the base release, so any release callback already
            // sees it as inactive.
            _activeItems.Remove(itemToStore);

            base.Release(itemToStore);
        }
    }
}
