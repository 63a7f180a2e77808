/*
 * Abstract contract for a component that opens and closes a window with animation. Subclasses
 * report state, snap instantly to either end, start a transition with a completion callback, and
 * finish a running one early.
 */
using System;
using UnityEngine;
using strange.extensions.signal.impl;

namespace DorlaVia.View.Window.Animation
{
    public abstract class AWindowAnimationController : MonoBehaviour
    {
        public abstract bool IsOpened { get; }
        public abstract bool IsAnimating { get; }

        public abstract void SetToOpenedState();

        public abstract void SetToClosedState();

        public abstract bool StartOpenAnimation(Action openFinishedCallback);

        public abstract bool StartCloseAnimation(Action closeFinishedCallback);

        public abstract void FinishAnimation();

        /// <summary>
        /// Protected so subclasses can dispatch it themselves; listeners reach it through the
        /// read-only property below.
        /// </summary>
        protected Signal _onOpenAnimationFinishedSignal = new Signal();

        protected Signal _onCloseAnimationFinishedSignal = new Signal();

        public Signal  OnOpenAnimationFinishedSignal { get { return _onOpenAnimationFinishedSignal; } }

        public Signal  OnCloseAnimationFinishedSignal { get { return _onCloseAnimationFinishedSignal; } }
    }
}
