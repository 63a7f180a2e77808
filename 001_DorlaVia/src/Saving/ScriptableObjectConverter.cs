/*
 * Json.NET converter that writes each ScriptableObject subclass as a string key taken from a
 * shared ScriptableObjectDictionary, and on reading maps the key back to the registered instance.
 * The dictionary must hold every asset that can appear before serializing or deserializing. A
 * missing entry is logged as an error and then written or read as null rather than stopping the
 * serialization.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace DorlaVia.Saving
{
    public class ScriptableObjectConverter : JsonConverter
    {
        public ScriptableObjectDictionary Dictionary = new ScriptableObjectDictionary();
        
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(ToGUID((ScriptableObject)value));
        }
 
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Expects a string or null token here; any other token type makes this cast throw.
            string guid = (string)reader.Value;
            return FromGUID(guid);
        }
 
        public override bool CanConvert(Type objectType)
        {
            // IsSubclassOf excludes ScriptableObject itself, so only derived asset types are
            // handled by this converter.
            return objectType.IsSubclassOf(typeof(ScriptableObject));
        }
        
        private ScriptableObject FromGUID(string guid)
        {
            ScriptableObject scriptableObject = null;
            bool foundGuid = false;
            // A null key, a null dictionary or a null map all leave foundGuid false, which logs an
            // error and returns null.
            if (guid != null && Dictionary != null && Dictionary.GuidToScriptableObject != null)
            {
                foundGuid = Dictionary.GuidToScriptableObject.TryGetValue(guid, out scriptableObject);
            }

            if (!foundGuid)
            {
                Debug.LogErrorFormat("[JsonNetDataStorage](ScriptableObjectConverter) FromGUID() - unable to translate GUID '{0}'", guid);
            }
 
            return scriptableObject;
        }
 
        private string ToGUID(ScriptableObject scriptableObject)
        {
            string guid = null;
            bool foundGuid = false;
            if (Dictionary != null && Dictionary.ScriptableObjectToGuid != null)
            {
                foundGuid = Dictionary.ScriptableObjectToGuid.TryGetValue(scriptableObject, out guid);
            }
            
            if(!foundGuid)
            {
                Debug.LogErrorFormat("[JsonNetDataStorage](ScriptableObjectConverter) ToGUID() - unable to translate ScriptableObject '{0}'", scriptableObject.name);
            }

            return guid;
        }
    }
}
