// Stand-in for the StrangeIoC signals (strange.extensions.signal.impl): typed events with a list of
// listeners, one-shot listeners and Dispatch. IBaseSignal itself is the vendored interface in 001.
using System;
using System.Collections.Generic;
using strange.extensions.signal.api;

namespace strange.extensions.signal.impl
{
    /// <summary>
    /// The untyped part of every signal: the listener lists and the dispatch loop. A listener is
    /// added once only; listeners added or removed while a dispatch runs do not disturb it (a
    /// listener removed before its turn is skipped, one added is called from the next dispatch on);
    /// a one-shot listener is removed before it runs.
    /// </summary>
    public class BaseSignal : IBaseSignal
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();
        private readonly List<Delegate> _onceListeners = new List<Delegate>();

        public void AddListener(Action<IBaseSignal, object[]> callback) { Add(_listeners, callback); }

        public void AddOnce(Action<IBaseSignal, object[]> callback) { Add(_onceListeners, callback); }

        public void RemoveListener(Action<IBaseSignal, object[]> callback) { Remove(callback); }

        /// <summary>Removes every listener, the one-shot ones too.</summary>
        public void RemoveListenerAll()
        {
            _listeners.Clear();
            _onceListeners.Clear();
        }

        public virtual List<Type> GetTypes() { return new List<Type>(); }

        /// <summary>Dispatches with untyped arguments, in the order GetTypes lists.</summary>
        public virtual void Dispatch(object[] args) { Run(args, null); }

        protected void Add(List<Delegate> list, Delegate callback)
        {
            if (callback != null && !list.Contains(callback)) list.Add(callback);
        }

        protected void AddListenerInternal(Delegate callback) { Add(_listeners, callback); }

        protected void AddOnceInternal(Delegate callback) { Add(_onceListeners, callback); }

        protected void Remove(Delegate callback)
        {
            _listeners.Remove(callback);
            _onceListeners.Remove(callback);
        }

        /// <summary>
        /// Calls every listener: the typed ones through invokeTyped, the untyped ones with this
        /// signal and args.
        /// </summary>
        protected void Run(object[] args, Action<Delegate> invokeTyped)
        {
            var once = _onceListeners.ToArray();
            _onceListeners.Clear();
            foreach (var listener in _listeners.ToArray())
            {
                if (_listeners.Contains(listener)) Call(listener, args, invokeTyped);
            }
            foreach (var listener in once) Call(listener, args, invokeTyped);
        }

        private void Call(Delegate listener, object[] args, Action<Delegate> invokeTyped)
        {
            var untyped = listener as Action<IBaseSignal, object[]>;
            if (untyped != null) untyped(this, args);
            else if (invokeTyped != null) invokeTyped(listener);
        }
    }

    /// <summary>A signal without arguments.</summary>
    public class Signal : BaseSignal
    {
        public void AddListener(Action callback) { AddListenerInternal(callback); }
        public void AddOnce(Action callback) { AddOnceInternal(callback); }
        public void RemoveListener(Action callback) { Remove(callback); }

        public void Dispatch() { Run(new object[0], d => ((Action)d)()); }

        public override void Dispatch(object[] args) { Dispatch(); }
    }

    /// <summary>A signal with one argument.</summary>
    public class Signal<T> : BaseSignal
    {
        public void AddListener(Action<T> callback) { AddListenerInternal(callback); }
        public void AddOnce(Action<T> callback) { AddOnceInternal(callback); }
        public void RemoveListener(Action<T> callback) { Remove(callback); }

        public void Dispatch(T type1) { Run(new object[] { type1 }, d => ((Action<T>)d)(type1)); }

        public override void Dispatch(object[] args) { Dispatch((T)args[0]); }

        public override List<Type> GetTypes() { return new List<Type> { typeof(T) }; }
    }

    /// <summary>A signal with two arguments.</summary>
    public class Signal<T, U> : BaseSignal
    {
        public void AddListener(Action<T, U> callback) { AddListenerInternal(callback); }
        public void RemoveListener(Action<T, U> callback) { Remove(callback); }

        public void Dispatch(T type1, U type2)
        {
            Run(new object[] { type1, type2 }, d => ((Action<T, U>)d)(type1, type2));
        }

        public override void Dispatch(object[] args) { Dispatch((T)args[0], (U)args[1]); }

        public override List<Type> GetTypes() { return new List<Type> { typeof(T), typeof(U) }; }
    }

    /// <summary>A signal with three arguments.</summary>
    public class Signal<T, U, V> : BaseSignal
    {
        public void AddListener(Action<T, U, V> callback) { AddListenerInternal(callback); }
        public void RemoveListener(Action<T, U, V> callback) { Remove(callback); }

        public void Dispatch(T type1, U type2, V type3)
        {
            Run(new object[] { type1, type2, type3 }, d => ((Action<T, U, V>)d)(type1, type2, type3));
        }

        public override void Dispatch(object[] args) { Dispatch((T)args[0], (U)args[1], (V)args[2]); }

        public override List<Type> GetTypes() { return new List<Type> { typeof(T), typeof(U), typeof(V) }; }
    }

    /// <summary>A signal with four arguments.</summary>
    public class Signal<T, U, V, W> : BaseSignal
    {
        public void AddListener(Action<T, U, V, W> callback) { AddListenerInternal(callback); }
        public void RemoveListener(Action<T, U, V, W> callback) { Remove(callback); }

        public void Dispatch(T type1, U type2, V type3, W type4)
        {
            Run(new object[] { type1, type2, type3, type4 }, d => ((Action<T, U, V, W>)d)(type1, type2, type3, type4));
        }

        public override void Dispatch(object[] args) { Dispatch((T)args[0], (U)args[1], (V)args[2], (W)args[3]); }

        public override List<Type> GetTypes() { return new List<Type> { typeof(T), typeof(U), typeof(V), typeof(W) }; }
    }
}
