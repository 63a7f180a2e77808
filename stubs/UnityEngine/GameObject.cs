// Stand-in for UnityEngine.GameObject (Unity engine): an object with a transform and components,
// active state that runs OnEnable/OnDisable, and the component lookups.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// A scene object: a Transform plus components, active or not.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> ComponentList = new List<Component>();
        private bool _activeSelf = true;
        internal SceneData OwnScene;
        private string _goName;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            _goName = name;
            var rect = components.Any(t => t == typeof(RectTransform));
            var t0 = rect ? new RectTransform() : new Transform();
            t0.Attach(this);
            ComponentList.Add(t0);
            OwnScene = StandIn.SceneForNewObjects();
            OwnScene.Roots.Add(this);
            StandIn.Register(this);
            foreach (var type in components)
            {
                if (type == typeof(RectTransform) || type == typeof(Transform)) continue;
                AddComponent(type);
            }
        }

        // Used by Instantiate: makes the object without a scene; the caller places it.
        internal GameObject(string name, bool rectTransform, bool activeSelf)
        {
            _goName = name;
            _activeSelf = activeSelf;
            var t0 = rectTransform ? new RectTransform() : new Transform();
            t0.Attach(this);
            ComponentList.Add(t0);
            StandIn.Register(this);
        }

        internal override string NameOf() { return _goName; }
        internal override void SetName(string value) { _goName = value; }

        public Transform transform { get { return (Transform)ComponentList[0]; } }

        public GameObject gameObject { get { return this; } }

        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf || IsDestroyed) return false;
                var p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public Scene scene
        {
            get
            {
                var root = transform.root.gameObject;
                return new Scene(root.OwnScene);
            }
        }

        public bool CompareTag(string t) { return tag == t; }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = StandIn.CollectActivity(this);
            _activeSelf = value;
            StandIn.ApplyActivityChange(before);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
            {
                if (componentType == typeof(RectTransform) && !(transform is RectTransform))
                {
                    var old = transform;
                    var rt = new RectTransform();
                    rt.Attach(this);
                    rt.CopyFrom(old);
                    ComponentList[0] = rt;
                    return rt;
                }
                return transform;
            }
            if (componentType.IsAbstract)
            {
                Debug.LogError("Cannot add the component '" + componentType.Name + "' to '" + name + "': the class is abstract.");
                return null;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            Cloner.InitializeSerializedFields(c, 0);
            c.Attach(this);
            ComponentList.Add(c);
            foreach (var req in componentType.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>())
            {
                var rt = req.m_Type0;
                if (rt != null && !rt.IsAbstract && GetComponent(rt) == null) AddComponent(rt);
            }
            StandIn.OnComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (var c in ComponentList)
            {
                if (!c.IsDestroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() { return ComponentList.Where(c => !c.IsDestroyed && c is T).Cast<T>().ToArray(); }

        public Component[] GetComponents(Type type) { return ComponentList.Where(c => !c.IsDestroyed && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<object>().Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectInChildren(this, type, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            list.AddRange(go.GetComponents(type));
            foreach (var child in go.transform.Children.ToList())
            {
                CollectInChildren(child.gameObject, type, includeInactive, list);
            }
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentInParent(typeof(T), includeInactive); }

        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            return GetComponentsInParent(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return GetComponentsInParent(typeof(T), includeInactive).Cast<object>().Cast<T>().ToArray();
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                list.AddRange(t.gameObject.GetComponents(type));
            }
            return list.ToArray();
        }

        public void BroadcastMessage(string methodName, object value = null)
        {
            foreach (var c in GetComponentsInChildren<MonoBehaviour>(true))
            {
                StandIn.InvokeMessage(c, methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            return StandIn.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name && g.scene.isLoaded);
        }
    }
}
