namespace DorlaVia.View.Window.Animation
{
	using UnityEngine;
	using DG.Tweening;
	using DorlaVia.View.Window.Animation.DOTween;

	/// <summary>
	/// Window animation segment to animation a window by the DOTween.
	/// </summary>
	public class WindowDOTweenSegment : AWindowAnimationSegment
	{
		/// <summary>
		/// Reference to the target GameObject. Will animate the window open and close animation.
		/// </summary>
		public GameObject AnimationTarget;

		/// <summary>
		/// Reference to an ADOTweenAnimation, for animating the target.
		/// </summary>
		[Expandable]
		public ADOTweenAnimation DOTweenAnimation;

		/// <summary>
		/// Reference to the current Tweener.
		/// </summary>
		Tweener _currentTweener;

		/// <summary>
		/// Setting the controller fast into the closed state.
		/// </summary>
		public override void SetToClosedState()
		{
			// Unity's bool conversion also treats destroyed objects as missing.
			if ( AnimationTarget && DOTweenAnimation )
			{
				_windowAnimationState = WindowAnimationState.Closed;
				DOTweenAnimation.SetToStartState( AnimationTarget );
			}
		}

		/// <summary>
		/// Setting the controller fast into the opened state.
		/// </summary>
		public override void SetToOpenedState()
		{
			if ( AnimationTarget && DOTweenAnimation )
			{
				_windowAnimationState = WindowAnimationState.Opened;
				DOTweenAnimation.SetToEndState( AnimationTarget );
			}
		}

		/// <summary>
		/// Start the window close animation.
		/// </summary>
		public override bool StartCloseAnimation()
		{
			if ( IsAnimating )
			{
				Debug.LogWarning( "[WindowDOTweenSegment] StartCloseAnimation(): Window is already being animated!" );
				return false;
			}

			if ( _windowAnimationState == WindowAnimationState.Closed )
			{
				Debug.LogWarning( "[WindowDOTweenSegment] StartCloseAnimation(): Window is already closed!" );
				return false;
			}

			if ( AnimationTarget && DOTweenAnimation )
			{
				_windowAnimationState = WindowAnimationState.Closing;
				// Uses a fixed time scale of 1, unlike the preset controller's TimeScale.
				_currentTweener = DOTweenAnimation.AnimateBack( AnimationTarget, OnCloseAnimationFinished, 1f );
			}
			else
			{
				Debug.LogErrorFormat( "[WindowDOTweenSegment] in '{0}' AnimationTarget or DOTweenAnimation is null! Skipping animation!", gameObject.name );
				// Still reports the finish, so a parent counting segment signals is not left
				// waiting.
				OnCloseAnimationFinished();
			}

			return true;
		}

		/// <summary>
		/// Start the window open animation.
		/// </summary>
		public override bool StartOpenAnimation()
		{
			if ( IsAnimating )
			{
				Debug.LogWarning( "[WindowDOTweenSegment] StartOpenAnimation(): Window is already being animated!" );
				return false;
			}

			if ( _windowAnimationState == WindowAnimationState.Opened )
			{
				Debug.LogWarning( "[WindowDOTweenSegment] StartOpenAnimation(): Window is already opened!" );
				return false;
			}

			if ( AnimationTarget && DOTweenAnimation )
			{
				_windowAnimationState = WindowAnimationState.Opening;
				// Here Animate is called without a time scale, unlike the close path.
				_currentTweener = DOTweenAnimation.Animate( AnimationTarget, OnOpenAnimationFinished );
			}
			else
			{
				Debug.LogErrorFormat( "[WindowDOTweenSegment] in '{0}' AnimationTarget or DOTweenAnimation is null! Skipping animation!", gameObject.name );
				OnOpenAnimationFinished();
			}

			return true;
		}

		/// <summary>
		/// Finish the current animation.
		/// </summary>
		public override void FinishAnimation()
		{
			if ( _currentTweener != null )
			{
				// Kill(true) completes the tween first, which runs its finish callback and clears
				// _currentTweener.
				_currentTweener.Kill( true );
			}
		}

		/// <summary>
		/// Starting the open animation, for testing.
		/// </summary>
		public bool TestOpenAnimation()
		{
			if ( IsAnimating )
			{
				Debug.LogWarning( "[WindowDOTweenSegment] StartOpenAnimation(): Window is already being animated!" );
				return false;
			}

			if ( _windowAnimationState == WindowAnimationState.Opened )
			{
				Debug.LogWarning( "[WindowDOTweenSegment] StartOpenAnimation(): Window is already opened!" );
				return false;
			}

			if ( AnimationTarget && DOTweenAnimation )
			{
				_windowAnimationState = WindowAnimationState.Opening;
				_currentTweener = DOTweenAnimation.Animate( AnimationTarget, OnOpenAnimationFinished );
			}
			else
			{
				Debug.LogErrorFormat( "[WindowDOTweenSegment] in '{0}' AnimationTarget or DOTweenAnimation is null! Skipping animation!", gameObject.name );
				OnOpenAnimationFinished();
			}

			return true;
		}

		/// <summary>
		/// Is called after the close animation.
		/// </summary>
		protected override void OnCloseAnimationFinished()
		{
			// Cleared before the base call so that FinishAnimation run from a listener does not
			// kill the finished tween again.
			_currentTweener = null;
			base.OnCloseAnimationFinished();
		}

		/// <summary>
		/// Is called after the open animation.
		/// </summary>
		protected override void OnOpenAnimationFinished()
		{
			_currentTweener = null;
			base.OnOpenAnimationFinished();
		}
	}
}
