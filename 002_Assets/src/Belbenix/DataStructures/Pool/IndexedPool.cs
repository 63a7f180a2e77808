/*
 * Pool that binds pooled objects to integer indices. Fetch(index) returns the object already bound
 * to that index, or takes a new one from the base pool and binds it. Release(index) returns the
 * object and unbinds the index. Fetch and release handlers receive the index along with the
 * object.
 */
using System;
using System.Collections.Generic;

namespace Belbenix.DataStructures.Pool
{
    public class IndexedPool<ObjectType> : BasePool<ObjectType> where ObjectType : class
    {
        public event Action<ObjectType, int> OnRelease;
        public event Action<ObjectType, int> OnFetch;
        
        private Dictionary<int, object> activeObjects = new Dictionary<int, object>();

        public IndexedPool(Func<ObjectType> factoryFunction, int initialCapacity, Action<ObjectType, int> releaseHandler = null, Action<ObjectType, int> fetchHandler = null)
            : base(factoryFunction, initialCapacity)
        {
            this.OnRelease = releaseHandler;
            this.OnFetch = fetchHandler;

            if (releaseHandler != null)
            {
                // Runs the release handler with index -1 on the items ProcessPoolItems visits.
                ProcessPoolItems((x) => { releaseHandler(x, -1); });
            }
        }
        
        public ObjectType Fetch(int index, bool shouldActivate = false)
        {
            object obj = null;
            
            if (!activeObjects.TryGetValue(index, out obj))
            {
                obj = Fetch();
                // A new binding always triggers OnFetch, but an existing one does so only when
                // shouldActivate is true; for example, a second Fetch(3) returns the same object
                // silently.
                shouldActivate = true;
                activeObjects.Add(index, obj);
            }

            if (shouldActivate && OnFetch != null)
            {
                OnFetch(obj as ObjectType, index);
            }
            
            return obj as ObjectType;
        }

        public void Release(int index)
        {
            object obj = null;

            // An index with no binding is ignored. The release handler runs before the index is
            // removed, so IsActive still reports true inside it.
            if (activeObjects.TryGetValue(index, out obj))
            {
                base.Release(obj as ObjectType);

                if (OnRelease != null)
                {
                    OnRelease(obj as ObjectType, index);
                }

                activeObjects.Remove(index);
            }
        }
        
        public bool IsActive(int index)
        {
            return activeObjects.ContainsKey(index);
        }

        public ICollection<object> ActiveObjects
        {
            get { return activeObjects.Values; }
        }
    }
}
