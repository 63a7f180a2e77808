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

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), true)
        {
            OwnScene = SceneManager.SceneForNewObjects();
            OwnScene.Roots.Add(this);
            foreach (var type in components)
            {
                if (type == typeof(RectTransform) || type == typeof(Transform)) continue;
                AddComponent(type);
            }
        }

        // Used by Instantiate: makes the object without a scene; the caller places it.
        internal GameObject(string name, bool rectTransform, bool activeSelf)
        {
            this.name = name;
            _activeSelf = activeSelf;
            var t0 = rectTransform ? new RectTransform() : new Transform();
            t0.Attach(this);
            ComponentList.Add(t0);
            StandIn.Register(this);
        }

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

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            var before = GetComponentsInChildren<Behaviour>(true);
            _activeSelf = value;
            foreach (var b in before) StandIn.Refresh(b);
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
                    rt.TakePlaceOf(old);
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
                // Only the first type that RequireComponent names is added here. Unity's attribute
                // can name up to three types, and Unity adds each of them that is missing.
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

        private Component[] GetComponents(Type type) { return ComponentList.Where(c => !c.IsDestroyed && type.IsInstanceOfType(c)).ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentsInChildren(typeof(T), includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<object>().Cast<T>().ToArray();
        }

        private Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return new Component[0];
            return GetComponents(type).Concat(transform.Children.SelectMany(c => c.gameObject.GetComponentsInChildren(type, includeInactive))).ToArray();
        }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }

        public T GetComponentInParent<T>(bool includeInactive) { return (T)(object)GetComponentsInParent(typeof(T), includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            return GetComponentsInParent(typeof(T), includeInactive).Cast<object>().Cast<T>().ToArray();
        }

        private Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) continue;
                list.AddRange(t.gameObject.GetComponents(type));
            }
            return list.ToArray();
        }

        public void BroadcastMessage(string methodName, object value)
        {
            foreach (var c in GetComponentsInChildren<MonoBehaviour>(true))
            {
                StandIn.InvokeMessage(c, methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            // The name is matched whole, so a hierarchy path such as "Parent/Child" finds nothing
            // here. Unity's GameObject.Find treats a name with '/' as a path down the hierarchy.
            return StandIn.AllGameObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name && g.scene.isLoaded);
        }
    }
}
