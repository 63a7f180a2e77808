/*
 * Keeps a two-way mapping between string keys and ScriptableObject instances, letting the
 * converter translate in either direction. Adding an entry and removing one both update the two
 * maps together so that they stay mirrored.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DorlaVia.Saving
{
    public class ScriptableObjectDictionary
    {
        public Dictionary<string, ScriptableObject> GuidToScriptableObject = new Dictionary<string, ScriptableObject>();
        public Dictionary<ScriptableObject, string> ScriptableObjectToGuid = new Dictionary<ScriptableObject, string>();

        public void AddEntry(string guid, ScriptableObject scriptableObject)
        {
            // Add throws on a duplicate key. A new key for an already registered object passes
            // this first Add and throws on the second one.
            GuidToScriptableObject.Add(guid, scriptableObject);
            ScriptableObjectToGuid.Add(scriptableObject, guid);
        }

        public void AddEntry(ScriptableObject scriptableObject)
        {
            // The asset name becomes the key, so two assets that share a name cannot both be added
            // through this overload.
            AddEntry(scriptableObject.name, scriptableObject);
        }

        public bool RemoveEntry(string guid)
        {
            ScriptableObject scriptableObject;
            if (GuidToScriptableObject.TryGetValue(guid, out scriptableObject))
            {
                GuidToScriptableObject.Remove(guid);
                ScriptableObjectToGuid.Remove(scriptableObject);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up the key through the reverse map, so this works without knowing it.
        /// </summary>
        public bool RemoveEntry(ScriptableObject scriptableObject)
        {
            string guid;
            if (ScriptableObjectToGuid.TryGetValue(scriptableObject, out guid))
            {
                ScriptableObjectToGuid.Remove(scriptableObject);
                GuidToScriptableObject.Remove(guid);
                return true;
            }
           return false;
        }
    }
}
