/*
 * Contracts for a screen's lifecycle: an initializer run as a coroutine, preparation with
 * arbitrary arguments, callbacks for occlusion, activity, focus, opening, ready and closing with
 * matching state flags, and a listener for window manager events.
 */
using System.Collections;
using strange.extensions.signal.impl;
using DorlaVia.View.Window;

namespace DorlaVia.View.Screen
{
    public interface IScreenController {
        IEnumerator InitializeScreen();
        void PrepareScreen( params object[] list );

        void OnScreenOccludedChange( bool occluded );
        void OnScreenActiveChange( bool active );
        void OnScreenFocusChange( bool hasFocus );
        void OnScreenOpened();
        void OnScreenReady();
        void OnScreenClosing();

        bool IsOccluded { get; }
        bool IsActive { get; }
        bool HasFocus { get; }
    }

    public interface IWindowManagerUpdateCallback {
        void OnWindowManagerUpdate( WindowEventType eventType, WindowDetail windowDetail );
    }
}
