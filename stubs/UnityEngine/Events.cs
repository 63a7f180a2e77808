// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and UnityEvents that keep a
// real list of listeners and call them in order on Invoke (a test invokes Button.onClick as a tap).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>
    /// The listener list shared by the UnityEvents: listeners run in the order they were added;
    /// RemoveListener removes every entry of that target and method; a listener added or removed
    /// during an Invoke takes effect from the next Invoke.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null) _listeners.Add(listener);
        }

        protected void RemoveDelegate(Delegate listener)
        {
            _listeners.RemoveAll(d => d.Equals(listener));
        }

        protected Delegate[] Listeners { get { return _listeners.ToArray(); } }

        public void RemoveAllListeners() { _listeners.Clear(); }
    }

    /// <summary>An event without arguments.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddDelegate(call); }

        public void RemoveListener(UnityAction call) { RemoveDelegate(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Listeners) call();
        }
    }

    /// <summary>An event with one argument.</summary>
    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners) call(arg0);
        }
    }

    /// <summary>An event with three arguments.</summary>
    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) { AddDelegate(call); }

        public void RemoveListener(UnityAction<T0, T1, T2> call) { RemoveDelegate(call); }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> call in Listeners) call(arg0, arg1, arg2);
        }
    }
}
