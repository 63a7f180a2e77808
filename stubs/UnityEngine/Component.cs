// Stand-in for UnityEngine.Component, Behaviour, MonoBehaviour and ScriptableObject (Unity engine):
// components live on a GameObject; MonoBehaviours get their messages, coroutines and invokes from
// the stand-in's frame loop (StandIn).
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>
    /// Anything attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
        private GameObject _gameObject;

        internal void Attach(GameObject go) { _gameObject = go; }

        internal override string NameOf() { return _gameObject != null ? _gameObject.name : null; }
        internal override void SetName(string value) { if (_gameObject != null) _gameObject.name = value; }

        public GameObject gameObject { get { return _gameObject; } }

        public Transform transform { get { return _gameObject != null ? _gameObject.transform : null; } }

        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public bool CompareTag(string t) { return _gameObject.tag == t; }

        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public T GetComponentInParent<T>(bool includeInactive) { return _gameObject.GetComponentInParent<T>(includeInactive); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return _gameObject.GetComponentsInParent<T>(includeInactive); }
    }

    /// <summary>
    /// A component that can be enabled or disabled.
    /// </summary>
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                StandIn.Refresh(this);
            }
        }

        internal void SetEnabledSilently(bool value) { _enabled = value; }

        public bool isActiveAndEnabled { get { return _enabled && gameObject != null && gameObject.activeInHierarchy && !IsDestroyed; } }
    }

    /// <summary>
    /// The base of every script: Unity calls its messages (Awake, OnEnable, Start, Update…) by name.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;
        internal bool EnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine) { return StandIn.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName)
        {
            var result = StandIn.InvokeMessage(this, methodName, null) as IEnumerator;
            return result == null ? null : StartCoroutine(result);
        }

        public void StopCoroutine(Coroutine routine) { StandIn.StopCoroutine(this, routine); }

        public void StopAllCoroutines() { StandIn.StopAllCoroutines(this); }

        public void Invoke(string methodName, float time) { StandIn.AddInvoke(this, methodName, time); }
    }

    /// <summary>
    /// A data asset; CreateInstance runs its Awake and OnEnable.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Cloner.NewScriptableObject(typeof(T));
            Cloner.InitializeSerializedFields(so, 0);
            so.name = "";
            StandIn.InvokeMessage(so, "Awake", null);
            StandIn.InvokeMessage(so, "OnEnable", null);
            return so;
        }
    }
}
