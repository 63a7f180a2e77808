/*
 * Lazily created singleton that memoizes Resources.Load results by path, so each path reaches
 * Resources once per cache; LoadAndInit instantiates a fresh copy of the cached asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.External_Assets.Utils
{
    public class LoadResourcesCache
    {
        private Dictionary<string, Object> m_Cachced;

        private static LoadResourcesCache m_Instace;
        public static LoadResourcesCache Instance
        {
            get
            {
                if (m_Instace == null)
                {
                    m_Instace = new LoadResourcesCache();
                }

                return m_Instace;
            }
        }

        public LoadResourcesCache()
        {
            m_Cachced = new Dictionary<string, Object>();
        }

        public T Load <T>(string prefabId) where T : Object
        {
            if (m_Cachced.ContainsKey(prefabId))
            {
                return (T) m_Cachced[prefabId];
            }
            else
            {
                // A null result is stored too, so a missing asset is not looked up again; the key
                // is the path alone, so a later call with another T casts the first object stored.
                return (T) (m_Cachced[prefabId] = Resources.Load<T>(prefabId));
            }
        }

        public T LoadAndInit <T>(string prefabId) where T : Object
        {
            T data = Load<T>(prefabId);
            return (T) Object.Instantiate(data);
        }
    }
}
