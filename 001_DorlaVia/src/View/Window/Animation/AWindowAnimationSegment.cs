/*
 * Base for one animated part of a window that tracks its own open or close state. Subclasses
 * implement snapping and starting. The protected finish handlers record the final state before
 * dispatching the matching signal, so listeners already see IsAnimating as false.
 */
using strange.extensions.signal.impl;
using UnityEngine;

namespace DorlaVia.View.Window.Animation
{
    public abstract class AWindowAnimationSegment : MonoBehaviour, IWindowAnimationSegment
    {
        /// <summary>
        /// A new segment counts as Opened, so IsAnimating stays false until a subclass sets Opening
        /// or Closing.
        /// </summary>
        protected WindowAnimationState _windowAnimationState = WindowAnimationState.Opened;

        public bool IsAnimating { get { return _windowAnimationState == WindowAnimationState.Opening || _windowAnimationState == WindowAnimationState.Closing; } }

        public WindowAnimationState AnimationState { get { return _windowAnimationState; } }

        public abstract void SetToClosedState();

        public abstract void SetToOpenedState();

        public abstract bool StartCloseAnimation();

        public abstract bool StartOpenAnimation();

        public abstract void FinishAnimation();

        private readonly Signal _onOpenAnimationFinishedSignal = new Signal();
        public Signal OnOpenAnimationFinishedSignal { get { return _onOpenAnimationFinishedSignal; } }

        private readonly Signal _onCloseAnimationFinishedSignal = new Signal();
        public Signal OnCloseAnimationFinishedSignal { get { return _onCloseAnimationFinishedSignal; } }

        /// <summary>
        /// Virtual so subclasses can add work, but an override must still set the state and
        /// dispatch, or listeners never hear of the end.
        /// </summary>
        protected virtual void OnOpenAnimationFinished()
        {
            _windowAnimationState = WindowAnimationState.Opened;
            _onOpenAnimationFinishedSignal.Dispatch();
        }

        protected virtual void OnCloseAnimationFinished()
        {
            _windowAnimationState = WindowAnimationState.Closed;
            _onCloseAnimationFinishedSignal.Dispatch();
        }
    }
}
