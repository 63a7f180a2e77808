// Stand-in for Unity's Instantiate and its serialization rules (Unity engine): a clone gets the
// serialized fields of the original (public or [SerializeField], of serializable types), with
// references inside the cloned hierarchy pointed at the clones; other fields keep their initial
// values, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Unity's serialization rules and the object cloning that Instantiate does.</summary>
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var so = original as ScriptableObject;
            if (so != null)
            {
                var copy = (ScriptableObject)NewScriptableObject(so.GetType());
                CopyFields(so, copy, new Dictionary<object, object>(), 0);
                copy.name = so.name + "(Clone)";
                StandIn.InvokeMessage(copy, "Awake", null);
                StandIn.InvokeMessage(copy, "OnEnable", null);
                return copy;
            }
            var go = original as GameObject ?? (original as Component)?.gameObject;
            // Only a GameObject, a Component or a ScriptableObject can be cloned here, and any
            // other kind, such as a material or a mesh, throws; Unity's Instantiate copies those
            // too.
            if (go == null) throw new ArgumentException("Cannot instantiate " + original.GetType().Name);
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            StandIn.BeginSuspend();
            GameObject clone;
            try
            {
                clone = CloneObject(go, map);
                foreach (var pair in map.ToList())
                {
                    var c = pair.Key as Component;
                    if (c != null && !(c is Transform)) CopyFields(c, pair.Value, map, 0);
                }
                clone.name = go.name + "(Clone)";
                clone.OwnScene = SceneManagement.SceneManager.SceneForNewObjects();
                clone.OwnScene.Roots.Add(clone);
                if (parent != null) clone.transform.SetParent(parent, worldPositionStays || position.HasValue);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
                foreach (var c in map.Values.OfType<Component>()) StandIn.OnComponentAdded(c);
            }
            finally
            {
                StandIn.EndSuspend();
            }
            return original is GameObject ? (Object)clone : (Object)map[original];
        }

        private static GameObject CloneObject(GameObject go, Dictionary<object, object> map)
        {
            var clone = new GameObject(go.name, go.transform is RectTransform, go.activeSelf) { tag = go.tag, layer = go.layer };
            map[go] = clone;
            var t = clone.transform;
            map[go.transform] = t;
            t.CopyFrom(go.transform);
            foreach (var c in go.ComponentList)
            {
                if (c is Transform || c.IsDestroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.Attach(clone);
                clone.ComponentList.Add(copy);
                map[c] = copy;
                var b = c as Behaviour;
                if (b != null && !b.enabled) ((Behaviour)copy).SetEnabledSilently(false);
            }
            foreach (var child in go.transform.Children)
            {
                t.AddClonedChild(CloneObject(child.gameObject, map).transform);
            }
            return clone;
        }

        /// <summary>The fields that Unity serializes on this type and its bases.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSerializableType(f.FieldType, 0)) continue;
                    yield return f;
                }
            }
        }

        /// <summary>Whether Unity serializes a field of this type.</summary>
        internal static bool IsSerializableType(Type t, int depth)
        {
            if (depth > MaxDepth) return false;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !IsCollection(t.GetElementType()) && IsSerializableType(t.GetElementType(), depth + 1);
            if (IsList(t))
            {
                var e = t.GetGenericArguments()[0];
                return !IsCollection(e) && IsSerializableType(e, depth + 1);
            }
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition;
        }

        private static bool IsCollection(Type t)
        {
            return t.IsArray || IsList(t);
        }

        private static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static ConstructorInfo DefaultConstructor(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        }

        /// <summary>A new object of the type; one without a parameterless constructor is made without running any, as Unity does.</summary>
        internal static object NewObject(Type type)
        {
            return DefaultConstructor(type) != null ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>
        /// A new asset object of the type. Unity makes one whose class has no parameterless
        /// constructor (a requirement with only a constructor with arguments) without running that
        /// class's constructors: here the nearest base class's parameterless one runs.
        /// </summary>
        internal static object NewScriptableObject(Type type)
        {
            if (DefaultConstructor(type) != null) return Activator.CreateInstance(type, true);
            var obj = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            for (var t = type.BaseType; t != null; t = t.BaseType)
            {
                var ctor = DefaultConstructor(t);
                if (ctor != null)
                {
                    ctor.Invoke(obj, null);
                    break;
                }
            }
            return obj;
        }

        /// <summary>
        /// Gives the serialized fields that are null the values that Unity's serializer gives a new
        /// component or asset: empty strings, arrays and lists, and new serializable objects.
        /// </summary>
        internal static void InitializeSerializedFields(object obj, int depth)
        {
            if (depth > MaxDepth) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (f.GetValue(obj) != null) continue;
                var t = f.FieldType;
                if (typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (IsList(t)) f.SetValue(obj, Activator.CreateInstance(t));
                else if (DefaultConstructor(t) != null)
                {
                    var value = Activator.CreateInstance(t, true);
                    InitializeSerializedFields(value, depth + 1);
                    f.SetValue(obj, value);
                }
            }
        }

        private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, CloneValue(f.GetValue(from), map, depth + 1));
            }
        }

        private static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null string, array, list or serializable-class field stays null in the clone.
            // Unity's serializer cannot keep such a null, so in Unity the clone gets an empty
            // string, array or list, or a new object.
            if (value == null) return null;
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string) return value;
            var uo = value as Object;
            if (uo != null)
            {
                object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : value;
            }
            if (depth > MaxDepth) return null;
            var array = value as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (var i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (IsList(type))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)value) copy.Add(CloneValue(item, map, depth + 1));
                return copy;
            }
            if (type.IsValueType && !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var result = NewObject(type);
            CopyFields(value, result, map, depth);
            return result;
        }
    }
}
