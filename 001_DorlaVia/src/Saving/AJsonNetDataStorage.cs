using System;
using System.Globalization;
using Newtonsoft.Json;

namespace DorlaVia.Saving
{
    /// <summary>
    /// Base of the storages that write their object with Json.NET. Holds the serializer shared by
    /// default: it writes short type names for the classes marked with JsonTypeName.
    /// </summary>
    [Serializable]
    public abstract class AJsonNetDataStorage : ADataStorage
    {
        private static JsonSerializer _globalJsonSerializer;

        protected AJsonNetDataStorage(string uniqueSaveID, string kluc) : base(uniqueSaveID, kluc)
        {
        }

        public static JsonSerializer GlobalJsonSerializer
        {
            get
            {
                if (_globalJsonSerializer == null)
                {
                    _globalJsonSerializer = CreateJsonSerializer();
                }

                return _globalJsonSerializer;
            }
        }

        /// <summary>
        /// A serializer like the shared one; with a dictionary, shared assets are written as their
        /// keys in it.
        /// </summary>
        public static JsonSerializer CreateJsonSerializer(ScriptableObjectDictionary customDictionary = null)
        {
            var jsonSerializer = new JsonSerializer
            {
                Formatting = Formatting.None,
                Culture = CultureInfo.InvariantCulture,
                SerializationBinder = new JsonTypeNameSerializationBinder()
            };

            if (customDictionary != null)
            {
                jsonSerializer.Converters.Add(new ScriptableObjectConverter { Dictionary = customDictionary });
            }

            return jsonSerializer;
        }
    }
}
