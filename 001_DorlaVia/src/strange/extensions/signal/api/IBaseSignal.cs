/*
 * Untyped signal contract: dispatch object arguments to listeners that receive the signal and the
 * arguments, add one-shot listeners, remove listeners and list parameter types; plus the kinds of
 * signal error.
 */
using System;
using System.Collections.Generic;

namespace strange.extensions.signal.api
{
    public interface IBaseSignal
    {
        void Dispatch(object[] args);
        void AddListener(Action<IBaseSignal, object[]> callback);
        void AddOnce(Action<IBaseSignal, object[]> callback);
        void RemoveListener(Action<IBaseSignal, object[]> callback);
        List<Type> GetTypes();
    }

    public enum SignalExceptionType
    {
        COMMAND_VALUE_CONFLICT,
        COMMAND_VALUE_NOT_FOUND,
        COMMAND_NULL_INJECTION
    }
}
