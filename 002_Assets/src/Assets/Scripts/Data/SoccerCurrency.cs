/*
 * A Currency subclass with its own singleton that is found or created on first access. It also
 * holds the chest definitions, which can be looked up by ID, and a coin multiplier timer.
 * SoccerInstance first looks for an object already in the scene, creates one if none exists, and
 * marks the result to survive scene loads. After any instance is destroyed, the getter returns
 * null.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Objects.Chests;
using DorlaVia.Timer;
using UnityEngine;

namespace Assets.Scripts.Data
{
    // SoccerCurrency Singleton definition
    public class SoccerCurrency : Currency
    {
        public static string CoinMultiplierTimerID = "coinMultiplierTimer";

        public Chest[] Chests;
        public TimerController CoinMultiplierTimer;

        private static SoccerCurrency _instance;

        protected override string GetDataStorageSaveName {
            // Name under which the base Currency class stores its saved data.
            get { return "crc"; }
        }

        private static readonly object _lock = new object();
        private static bool _applicationIsQuitting = false;

        public static SoccerCurrency SoccerInstance
        {
            get
            {
                // The flag is static and is never reset, so after any instance's OnDestroy every
                // later access logs a warning and gets null.
                if (_applicationIsQuitting)
                {
                    Debug.LogWarningFormat("[Singleton] Instance '{0}' already destroyed on application quit." +
                                           " Won't create again - returning null.", typeof(SoccerCurrency).Name);
                    return null;
                }

                // The lock serializes the find-or-create step so only one instance is created.
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = (SoccerCurrency) FindObjectOfType(typeof(SoccerCurrency));

                        // With duplicates, an error is logged and the found instance is returned
                        // without being marked persistent or renamed.
                        if (FindObjectsOfType(typeof(SoccerCurrency)).Length > 1)
                        {
                            Debug.LogError(
                                "[Singleton] Something went really wrong " +
                                "- there should never be more than 1 singleton!" +
                                " Reopenning the scene might fix it.");
                            return _instance;
                        }

                        if (_instance == null)
                        {
                            var singleton = new GameObject();
                            _instance = singleton.AddComponent<SoccerCurrency>();
                            singleton.name = "(singleton) " + typeof(SoccerCurrency).Name;

                            DontDestroyOnLoad(_instance.gameObject);                            
                        }
                        else
                        {
                            // The prefix is added only once, so repeated lookups do not stack it.
                            if (!_instance.gameObject.name.Contains("(singleton)"))
                            {
                                _instance.gameObject.name = "(singleton) " + _instance.gameObject.name;
                            }
                            DontDestroyOnLoad(_instance.gameObject);
                        }
                    }

                    return _instance;
                }
            }
        }

        protected override void Awake()
        {
            // Resolving through the getter registers a scene-placed instance and makes it
            // persistent before base initialization runs.
            _instance = SoccerInstance;            
            base.Awake();
        }

        public void OnDestroy()
        {
            // Any destruction sets the flag, including a scene unload, and this disables
            // SoccerInstance for the rest of the run.
            _applicationIsQuitting = true;
        }

        // Chest info
        public Chest GetChest(ChestID chestID)
        {
            // Returns the first chest with a matching ID, or null.
            for (var i = 0; i < Chests.Length; i++)
            {
                var element = Chests[i];
                if (element.ChestID == chestID)
                    return element;
            }
            return null;
        }

        public Chest GetChest(ChestID chestID, ChestSecondaryID secondaryID)
        {
            // Matches on chestID alone, so the result is the same as the one-argument overload.
            for (var i = 0; i < Chests.Length; i++)
            {
                var element = Chests[i];
                if (element.ChestID == chestID)
                    return element;
            }
            return null;
        }
    }
}
