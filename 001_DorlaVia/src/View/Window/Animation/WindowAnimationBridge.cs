namespace DorlaVia.View.Window.Animation
{
	using UnityEngine;

	/// <summary>
	/// Window animation segment / bridge to use unity animators to animation a window. The animator should have a parameter to start the open animation,
	/// one to skip the open animation, and two states in animation ( OpenIdle and ClosedIdle ) where the open animation will end.
	/// </summary>
	public class WindowAnimationBridge : AWindowAnimationSegment
	{
		/// <summary>
		/// Reference to the target Animator. Will animate the window open and close animation.
		/// </summary>
		public Animator Animator;

		/// <summary>
		/// Flag to skip the animation.
		/// </summary>
		public bool SkipAnimation;

		/// <summary>
		/// Name of the open boolean parameter in the animator.
		/// </summary>
		public string AnimatorOpenParam = "isOpen";

		/// <summary>
		/// Name of the skip boolean parameter in the animator.
		/// </summary>
		public string AnimatorSkipParameter = "skipAnim";

		/// <summary>
		/// Setting the controller fast into the opened state.
		/// </summary>
		public override void SetToOpenedState()
		{
			// With no Animator, nothing changes, including the segment state.
			if ( Animator != null )
			{
				Animator.SetBool( AnimatorOpenParam, true );
				// Play jumps straight to the named state, so the Animator needs states called
				// OpenIdle and ClosedIdle in its base layer.
				Animator.Play( "OpenIdle" );
				_windowAnimationState = WindowAnimationState.Opened;
			}
		}

		/// <summary>
		/// Setting the controller fast into the closed state.
		/// </summary>
		public override void SetToClosedState()
		{
			if ( Animator != null )
			{
				Animator.SetBool( AnimatorOpenParam, false );
				Animator.Play( "ClosedIdle" );
				_windowAnimationState = WindowAnimationState.Closed;
			}
		}

		/// <summary>
		/// Start the window open animation.
		/// </summary>
		public override bool StartOpenAnimation()
		{
			if ( IsAnimating )
			{
				Debug.LogWarning( "In BeginOpenAnimation(): Window is already being animated!" );
				return false;
			}

			if ( _windowAnimationState == WindowAnimationState.Opened )
			{
				Debug.LogWarning( "In BeginOpenAnimation(): Window is already open!" );
				return false;
			}

			// If the Animator is missing, disabled, or lacks the open parameter, the state is not
			// set to Opening, so the check below finishes the open at once.
			if ( Animator != null && ContainsParameter( Animator.parameters, AnimatorOpenParam ) && Animator.enabled )
			{
				_windowAnimationState = WindowAnimationState.Opening;

				// The skip flag is set before the open flag so that transitions triggered by the
				// open flag already see it.
				Animator.SetBool( AnimatorSkipParameter, SkipAnimation );
				Animator.SetBool( AnimatorOpenParam, true );
			}

			// When the Animator did start, the finish must come from outside this method, since
			// nothing shown here calls OnOpenAnimationFinished in that case.
			if ( !IsAnimating )
			{
				OnOpenAnimationFinished();
			}

			return true;
		}

		/// <summary>
		/// Start the window close animation.
		/// </summary>
		public override bool StartCloseAnimation()
		{
			if ( IsAnimating )
			{
				Debug.LogWarning( "In BeginCloseAnimation(): Window is already being animated!" );
				return false;
			}

			if ( _windowAnimationState == WindowAnimationState.Closed )
			{
				Debug.LogWarning( "In BeginCloseAnimation(): Window is already closed!" );
				return false;
			}

			if ( Animator != null && ContainsParameter( Animator.parameters, AnimatorOpenParam ) && Animator.enabled )
			{
				_windowAnimationState = WindowAnimationState.Closing;

				Animator.SetBool( AnimatorSkipParameter, SkipAnimation );
				Animator.SetBool( AnimatorOpenParam, false );
			}

			if ( !IsAnimating )
			{
				OnCloseAnimationFinished();
			}

			return true;
		}

		/// <summary>
		/// Finish the current animation.
		/// </summary>
		public override void FinishAnimation()
		{
			// Jumps to the target idle state instead of waiting for the Animator transition to
			// play out.
			if ( _windowAnimationState == WindowAnimationState.Opening )
			{
				SetToOpenedState();
			}
			else if ( _windowAnimationState == WindowAnimationState.Closing )
			{
				SetToClosedState();
			}
		}

		/// <summary>
		/// Returns if the given parameter is in the given parameter array.
		/// </summary>
		/// <param name="parameters">Parameters array to look into.</param>
		/// <param name="parameterName">Parameter name to look for.</param>
		bool ContainsParameter( AnimatorControllerParameter[] parameters, string parameterName )
		{
			if ( parameters == null )
			{
				return false;
			}

			for ( var i = 0; i < parameters.Length; i++ )
			{
				// Names are compared exactly. The skip parameter is never checked this way, only
				// the open parameter.
				if ( parameters[i].name == parameterName )
				{
					return true;
				}
			}

			return false;
		}
	}
}
