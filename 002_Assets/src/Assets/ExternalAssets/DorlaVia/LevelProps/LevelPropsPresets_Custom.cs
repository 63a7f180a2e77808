/*
 * A singleton that maps LevelObjectID values to prefabs under Resources and instantiates them.
 * Each entry in LevelObjectPrefabLinks pairs an ID with a path that is appended to
 * PathToPrefabsPrefix, and the first entry whose ID matches is used. None, or an ID with no entry,
 * logs an error and returns null. The list overloads instantiate in order, and one of them
 * collects the non-null instances.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;
using Assets.Scripts.Objects.LevelObjects;

namespace Assets.ExternalAssets.DorlaVia.LevelProps
{
    public class LevelPropsPresets : global::DorlaVia.Utils.Singleton<LevelPropsPresets>
    {
        [Header("Level Objects Linking")]
        [HideInInspector]
        public string PathToPrefabsPrefix = "LevelObjects/";
        [HideInInspector]
        public List<LevelObjectPrefabLink> LevelObjectPrefabLinks = new List<LevelObjectPrefabLink>();

        public GameObject InstantiateLevelObject(LevelObjectID levelObjectID)
        {
            if (levelObjectID != LevelObjectID.None)
            {
                for (int i = 0; i < LevelObjectPrefabLinks.Count; i++)
                {
                    var link = LevelObjectPrefabLinks[i];
                    if (link.Type == levelObjectID)
                    {
                        // The load path is the prefix followed by the entry's path, so
                        // "LevelObjects/" plus "Goal" loads "LevelObjects/Goal". If nothing loads,
                        // Unity's Instantiate throws on the null object.
                        var instantiatedObject = (GameObject)Instantiate(Resources.Load(PathToPrefabsPrefix + link.PathToPrefab));

                        return instantiatedObject;
                    }
                }
            }
            // Reached for None and for IDs that have no entry.
            Debug.LogErrorFormat("LevelObject with ID \"{0}\" was not found or instantiated!", levelObjectID);
            return null;
        }

        /// <summary>
        /// The created objects are not returned.
        /// </summary>
        public void InstantiateLevelObjects(List<LevelObjectID> levelObjects)
        {
            if (levelObjects != null)
            {
                for (int i = 0; i < levelObjects.Count; i++)
                {
                    InstantiateLevelObject(levelObjects[i]);
                }
            }
        }

        /// <summary>
        /// Appends to the caller's list without clearing it, and skips failures, so the list gains
        /// only the objects actually created.
        /// </summary>
        public void InstantiateLevelObjects(List<LevelObjectID> levelObjects, ref List<GameObject> instantiatedObjects)
        {
            if (levelObjects != null)
            {
                for (int i = 0; i < levelObjects.Count; i++)
                {
                    var lvlobj = InstantiateLevelObject(levelObjects[i]);
                    if (lvlobj != null)
                    {
                        instantiatedObjects.Add(lvlobj);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A serializable entry for the inspector-edited link list.
    /// </summary>
    [Serializable]
    public class LevelObjectPrefabLink
    {
        public LevelObjectID Type;
        public string PathToPrefab;
    }
}
