using UnityEngine;

namespace DorlaVia.Utils
{
    /// <summary>
    /// A MonoBehaviour that the game holds once. Instance finds it among the loaded objects or makes
    /// its object on demand, kept across scene loads; it is null once the application quits.
    /// Initialize runs once, from the first instance's Awake.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        private static bool _applicationIsQuitting;
        private bool _initialized;

        public static T Instance
        {
            get
            {
                if (_applicationIsQuitting)
                {
                    return null;
                }

                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        var singleton = new GameObject(typeof(T).Name);
                        _instance = singleton.AddComponent<T>();
                        DontDestroyOnLoad(singleton);
                    }
                }

                return _instance;
            }
        }

        protected virtual void Awake()
        {
            _applicationIsQuitting = false;
            if (_instance == null)
            {
                _instance = this as T;
            }

            if (_instance == this && !_initialized)
            {
                _initialized = true;
                Initialize();
            }
        }

        /// <summary>
        /// Runs once, when the instance wakes.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        protected virtual void OnApplicationQuit()
        {
            _applicationIsQuitting = true;
        }

        public virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
