/*
 * Wraps the shared global Json.NET serializer to turn objects into JSON strings and back, using
 * invariant culture. Output follows the global formatting unless indented output is requested.
 */
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace DorlaVia.Saving {

	public static class JsonNetDataStorageUtils {

		public static string Serialize(object target, System.Type type = null, bool indented = false) {
			var stringWriter = new StringWriter(new StringBuilder(256), CultureInfo.InvariantCulture);
			using (var jsonWriter = new JsonTextWriter(stringWriter)) {
				jsonWriter.Formatting = AJsonNetDataStorage.GlobalJsonSerializer.Formatting;

				if (indented) {
					jsonWriter.Formatting = Formatting.Indented;
				}

				AJsonNetDataStorage.GlobalJsonSerializer.Serialize(jsonWriter, target, type);
			}

			// The JSON writer is disposed by this point, so the string writer already holds the
			// complete JSON.
			return stringWriter.ToString();
		}

		public static T Deserialize<T>(string data) where T : class {
			T deserializedObject;
			using (var jsonReader = new JsonTextReader(new StringReader(data))) {
				// A JSON null gives null, and a result of an unrelated type makes the cast throw.
				deserializedObject = (T)AJsonNetDataStorage.GlobalJsonSerializer.Deserialize(jsonReader, typeof(T));
			}

			return deserializedObject;
		}
	}
}
