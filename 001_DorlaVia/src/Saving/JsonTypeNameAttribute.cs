using System;
using System.Reflection;
using Newtonsoft.Json.Serialization;

namespace DorlaVia.Saving
{
	/// <summary>
	/// Allows you to to decorate classes with a user-friendly name that will be serialized in place of the fully qualified type name.
	/// This allows refactoring of names of classes and their namespace without losing backwards compatibility of existing strings.
	/// </summary>
	///
	/// <example>
	/// <code>
	/// [JsonTypeName("Cat")]
	/// public class Cat {
	///     [JsonProperty("name")]
	///     public string Name { get; set; }
	/// }
	/// </code>
	///
	/// And with this registered in a <seealso cref="JsonTypeNameSerializationBinder"/>,
	/// you'll end up with a serialized JSON stream as follows:
	///
	/// { "$type": "Cat", "name": "Whiskers" }
	/// </example>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public class JsonTypeNameAttribute : Attribute {
		/// <summary>
		/// The empty-name instance; IsDefaultAttribute compares against it.
		/// </summary>
		public static readonly JsonTypeNameAttribute Default = new JsonTypeNameAttribute();

		private readonly string _typeName;

		public JsonTypeNameAttribute() : this(string.Empty) {
		}

		public JsonTypeNameAttribute(string typeName) {
			_typeName = typeName;
		}


		public string TypeName {
			get { return _typeName; }
		}


		public override bool Equals(object obj) {
			if (obj == this) {
				return true;
			}

			var other = obj as JsonTypeNameAttribute;
			// Equality is by TypeName alone, matching GetHashCode.
			return other != null && other.TypeName == TypeName;
		}

		public override int GetHashCode() {
			return TypeName.GetHashCode();
		}

		public override bool IsDefaultAttribute() {
			return Equals(Default);
		}
	}

	/// <summary>
	/// Enables the use of user-friendly type names within JSON documents instead of
	/// fully-qualified .NET types and assemblies.
	/// </summary>
	///
	/// <seealso cref="JsonTypeNameAttribute"/>
	public class JsonTypeNameSerializationBinder : DefaultSerializationBinder {
		/// <summary>
		/// Both maps are filled together by RegisterType and must stay inverse of each other.
		/// </summary>
		readonly System.Collections.Generic.Dictionary<string, Type> _nameToType;
		readonly System.Collections.Generic.Dictionary<Type, string> _typeToName;

		/// <summary>
		/// Scans loaded assemblies once, at construction, for classes marked with
		/// JsonTypeNameAttribute; assemblies loaded later are not seen.
		/// </summary>
		public JsonTypeNameSerializationBinder() {
			_nameToType = new System.Collections.Generic.Dictionary<string, Type>();
			_typeToName = new System.Collections.Generic.Dictionary<Type, string>();
			Assembly thisAssembly = null;
			string thisAssemblyName = null;
			Assembly[] assemblies = null;
			try {
				thisAssembly = typeof(JsonTypeNameAttribute).Assembly;
				thisAssemblyName = thisAssembly.GetName().ToString();
				// If this throws, assemblies stays null and the loop below throws.
				assemblies = AppDomain.CurrentDomain.GetAssemblies();
			} catch (Exception e) {
				UnityEngine.Debug.LogErrorFormat("ERROR Source:{0}, Msg:{1}, HelpLink: {2}", e.Source, e.Message, e.HelpLink);
			}

			foreach (var a in assemblies) {
				// Dynamic assemblies and those named from Unity or System are skipped; only this
				// assembly and those that reference it can carry the attribute.
				if (!a.IsDynamic && !a.FullName.StartsWith("Unity") && !a.FullName.StartsWith("System")) {
					// References are matched by full display name, so a reference to another
					// version of this assembly does not match.
					if (a == thisAssembly || Contains(a.GetReferencedAssemblies(), thisAssemblyName)) {
						try {
							var types = a.GetExportedTypes();
							foreach (var t in types) {
								// Inherited attributes are ignored; each class needs its own name.
								var attr = t.GetCustomAttribute<JsonTypeNameAttribute>(false);
								if (attr != null) {
									// Two classes with the same name throw inside RegisterType,
									// which the catch below logs, and the rest of that assembly's
									// types are then skipped.
									RegisterType(t, attr.TypeName);
								}
							}
						} catch (System.Reflection.ReflectionTypeLoadException e) {
							UnityEngine.Debug.LogError("EXEPTION: " + e);
							foreach (var exception in e.LoaderExceptions) {
								UnityEngine.Debug.LogError("Inner EXEPTION: " + exception);
							}
						} catch (Exception e) {
							UnityEngine.Debug.LogErrorFormat("ERROR Source:{0}, Msg:{1}, HelpLink: {2}", e.Source, e.Message, e.HelpLink);
						}
					}
				}
			}

		}

		bool Contains(System.Reflection.AssemblyName[] array, string item) {
			for (int i = 0; i < array.Length; i++) {
				if (array[i].ToString() == item) {
					return true;
				}
			}
			return false;
		}

		public override void BindToName(Type serializedType, out string assemblyName, out string typeName) {
			if (!_typeToName.ContainsKey(serializedType)) {
				base.BindToName(serializedType, out assemblyName, out typeName);
			} else {
				var friendlyTypeName = _typeToName[serializedType];
				// A null assembly name makes the saved "$type" hold only the short name.
				assemblyName = null;
				typeName = friendlyTypeName;
			}
		}


		public override Type BindToType(string assemblyName, string typeName) {

			// Short names are checked first, so a short name equal to a full type name hides that
			// type.
			if (_nameToType.ContainsKey(typeName)) {
				return _nameToType[typeName];
			}

			return base.BindToType(assemblyName, typeName);
		}

		public void RegisterType(Type type, string name) {
			// Add throws on a duplicate type or name, keeping each short name unique.
			_typeToName.Add(type, name);
			_nameToType.Add(name, type);
		}
	}
}
