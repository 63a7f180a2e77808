/*
 * Login state and a success signal, extended by linking an AAID whose outcome arrives as a bool
 * and a string through a callback.
 */
using System;
using strange.extensions.signal.impl;

namespace DorlaVia.Server
{
    public interface IServerLoginInterface
    {
        bool IsLoggedIn { get; }
        Signal SignalOnLoginSuccess { get; }
    }

    public interface IRegisterAAIDInterface : IServerLoginInterface
    {
        void LinkAAID( string aaid, Action<bool, string> resultCallback );
    }
}
