/*
 * Window event and policy enums, plus the window manager contract: open a window from a definition
 * under a parent with an optional context and callbacks, close it by definition or by detail with
 * a return value, and observe events through a signal.
 */
using strange.extensions.signal.impl;
using System;
using DorlaVia.View.Window.Util;
using DorlaVia.View.Window.Behaviour;

namespace DorlaVia.View.Window {

    public enum WindowEventType { Opening, Open, Closing, Closed, AllClosed };

    public enum WindowOccludedAction { None, Hide, Deactivate}

    /// <summary>
    /// Off is an alias that shares Never's value.
    /// </summary>
    public enum WindowOccludingView {
        Never,
        SinceOpening,
        SinceOpened,
        Off = Never
    }

    public enum WindowPreloadSetting { Preload, LoadAndStore, LoadAndDestroy };

    public interface IWindowManager {
        // Params: Window Event and window status
        Signal<WindowEventType,WindowDetail> OnWindowEventSignal { get; }
        WindowDetail OpenWindow(WindowDefinition windowDefinition, WindowDetail parent, object context = null, Action<WindowReturnData> onClosedCallback = null, Action<WindowDetail> onOpenedCallback = null);
        bool CloseWindow(WindowDefinition windowDefinition, object returnValue = null);
        bool CloseWindow(WindowDetail windowDetail, object returnValue = null);
    }
}
