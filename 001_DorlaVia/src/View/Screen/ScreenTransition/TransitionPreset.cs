/*
 * Serializable inspector entry that maps one from/to pair of screen names to a transition and its
 * params; it can also serve the reverse change with its own params.
 */
using System;
using DorlaVia.View.Screen.ScreenTransition.transitions.Cube;

namespace DorlaVia.View.Screen.ScreenTransition
{
    [Serializable]
    public class TransitionPreset
    {
        public String FromScreen;
        public String ToScreen;

        public AScreenTransition Transition;
        public TransitionParams TransitionParams;

        public bool UseReverseTransition;
        public TransitionParams ReverseTransitionParams;
    }
}
