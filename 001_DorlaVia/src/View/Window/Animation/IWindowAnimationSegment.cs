using UnityEngine;
using strange.extensions.signal.impl;
using DorlaVia.View.Window.Util;
namespace DorlaVia.View.Window.Animation {
    /// <summary>
    /// The values match the open and close cycle: Closed, Opening, Opened, Closing.
    /// </summary>
    public enum WindowAnimationState { Closed,Opening, Opened, Closing};

    public interface IWindowAnimationSegment
    {

        /// <summary>
        /// True while a segment is in Opening or Closing.
        /// </summary>
        bool IsAnimating { get; }
        WindowAnimationState AnimationState { get; }       // Allows query to handle multiple animation states

        Signal OnOpenAnimationFinishedSignal { get; }
        Signal OnCloseAnimationFinishedSignal { get; }

        /// <summary>
        /// Jumps straight to the end state without animating.
        /// </summary>
        void SetToOpenedState();
        void SetToClosedState();

        // animation start might be delayed to the appropriate window startup stage
        bool StartOpenAnimation();
        /// <summary>
        /// Returns whether the animation started.
        /// </summary>
        bool StartCloseAnimation();

        // Should only be used for cleanup if still animating.
        void FinishAnimation();
    }
}
