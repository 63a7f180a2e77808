/*
 * Contract for a screen transition bound to a TransitionManager: it can show an overlay, run as a
 * coroutine with optional parameters, and signal when it is complete. Two screenshot textures
 * serve two-shot transitions, and flags say which of them are used.
 */
using System.Collections;
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.View.Screen.ScreenTransition
{
    using TransitionParams = DorlaVia.View.Screen.ScreenTransition.transitions.Cube.TransitionParams;

    public interface IScreenTransition
    {
        bool UsesScreenShot1 { get; }
        bool UsesScreenShot2 { get; }
        Texture2D ScreenShot1 { get; set; }    // For 2 shot transitions
        Texture2D ScreenShot2 { get; set; }    // For 2 shot transitions
        void Initialize(TransitionManager manager);
        void ShowScreenOverlay(TransitionParams transitionParams = null);
        IEnumerator StartTransition(TransitionParams transitionParams = null);
        Signal OnTransitionComplete { get; }
    }
}
