/*
 * Adds optional fetch and release callbacks to BasePool: Fetch raises OnFetch with the item after
 * the base fetch, and Release raises OnRelease after the base release. The protected parameterless
 * constructor leaves setup to subclasses.
 */
using System;

namespace Belbenix.DataStructures.Pool
{
    public class SimplePool<ObjectType> : BasePool<ObjectType> where ObjectType : class
    {
        public event Action<ObjectType> OnRelease;
        public event Action<ObjectType> OnFetch;

        public SimplePool(Func<ObjectType> factoryFunction, int initialCapacity, Action<ObjectType> releaseHandler = null, Action<ObjectType> fetchHandler = null)
            : base(factoryFunction, initialCapacity)
        {
            // Assignment, not +=, so the passed handlers become the only initial subscribers.
            this.OnRelease = releaseHandler;
            this.OnFetch = fetchHandler;
        }

        protected SimplePool() : base()
        {
        }

        public override ObjectType Fetch()
        {
            ObjectType obj = base.Fetch();

            if (OnFetch != null)
            {
                OnFetch(obj);
            }

            return obj;
        }

        public override void Release(ObjectType itemToStore)
        {
            base.Release(itemToStore);

            if (OnRelease != null)
            {
                OnRelease(itemToStore);
            }
        }
    }
}
