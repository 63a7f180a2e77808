// Stand-in for PlayFab.Json (PlayFab SDK): the SDK's JSON objects and its serializer, handed on to
// Newtonsoft.Json. Parsed JSON comes back as the SDK gives it: objects as JsonObject, arrays as
// JsonArray, whole numbers as ulong (long when negative), other numbers as double.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace PlayFab.Json
{
    /// <summary>
    /// A parsed JSON object: a dictionary of names and values that prints as JSON.
    /// </summary>
    public class JsonObject : Dictionary<string, object>
    {
        public override string ToString()
        {
            return PlayFabSimpleJson.SerializeObject(this);
        }
    }

    /// <summary>
    /// A parsed JSON array: a list of values that prints as JSON.
    /// </summary>
    public class JsonArray : List<object>
    {
        public override string ToString()
        {
            return PlayFabSimpleJson.SerializeObject(this);
        }
    }

    /// <summary>
    /// The SDK's JSON entry that the game calls.
    /// </summary>
    public static class JsonWrapper
    {
        public static string SerializeObject(object json)
        {
            return PlayFabSimpleJson.SerializeObject(json);
        }

        public static T DeserializeObject<T>(string json)
        {
            return PlayFabSimpleJson.DeserializeObject<T>(json);
        }

        public static object DeserializeObject(string json)
        {
            return PlayFabSimpleJson.DeserializeObject(json);
        }
    }

    /// <summary>
    /// The SDK's serializer: writes objects as JSON (enums by name) and reads JSON into typed
    /// objects, or into JsonObject/JsonArray values when no type is asked for.
    /// </summary>
    public static class PlayFabSimpleJson
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            DateParseHandling = DateParseHandling.None,
            FloatParseHandling = FloatParseHandling.Double,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            Converters = new List<JsonConverter> { new StringEnumConverter(), new LooseValueConverter() }
        };

        public static string SerializeObject(object json)
        {
            return JsonConvert.SerializeObject(json, Formatting.None, Settings);
        }

        public static object DeserializeObject(string json)
        {
            return FromToken(Parse(json));
        }

        public static T DeserializeObject<T>(string json)
        {
            return (T)DeserializeObject(json, typeof(T));
        }

        public static object DeserializeObject(string json, Type type)
        {
            if (type == typeof(object) || type == typeof(JsonObject) || type == typeof(JsonArray))
            {
                return FromToken(Parse(json));
            }
            return JsonConvert.DeserializeObject(json, type, Settings);
        }

        private static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                return JToken.ReadFrom(reader);
            }
        }

        /// <summary>
        /// A JSON value as the SDK's parser gives it.
        /// </summary>
        internal static object FromToken(JToken token)
        {
            switch (token.Type)
            {
                case JTokenType.Object:
                    var obj = new JsonObject();
                    foreach (var property in (JObject)token)
                    {
                        obj[property.Key] = FromToken(property.Value);
                    }
                    return obj;
                case JTokenType.Array:
                    var array = new JsonArray();
                    foreach (var item in (JArray)token)
                    {
                        array.Add(FromToken(item));
                    }
                    return array;
                case JTokenType.Integer:
                    var whole = Convert.ToInt64(((JValue)token).Value);
                    return whole >= 0 ? (object)(ulong)whole : whole;
                case JTokenType.Float:
                    return Convert.ToDouble(((JValue)token).Value);
                case JTokenType.Boolean:
                    return (bool)token;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                default:
                    return token.ToString();
            }
        }

        /// <summary>
        /// Reads members typed object, JsonObject or JsonArray as the SDK's parser fills them.
        /// </summary>
        private class LooseValueConverter : JsonConverter
        {
            public override bool CanWrite
            {
                get { return false; }
            }

            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(object) || objectType == typeof(JsonObject) || objectType == typeof(JsonArray);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return FromToken(JToken.ReadFrom(reader));
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
