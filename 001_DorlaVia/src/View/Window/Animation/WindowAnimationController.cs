namespace DorlaVia.View.Window.Animation
{
	using System;
	using System.Collections;
	using UnityEngine;

	/// <summary>
	/// Controller for animations, to open and close windows. It has a list of animation segments, which are controlling the animations.
	/// </summary>
	public class WindowAnimationController : AWindowAnimationController
	{
		/// <summary>
		/// Is called after the close animation finishing.
		/// </summary>
		public Action CloseFinishedCallback;

		/// <summary>
		/// Is called after the open animation finishing.
		/// </summary>
		public Action OpenFinishedCallback;

		/// <summary>
		/// Array of AnimationSegments, which are automating the open and close animation of the window.
		/// </summary>
		public AWindowAnimationSegment[] AnimationSegments;

		/// <summary>
		/// Counter of how many animation needs to be finished before we are done with the animation.
		/// </summary>
		int _animationsFinishedCounter;

		/// <summary>
		/// The number of frames to wait before starting the open animation.
		/// </summary>
		public int OpenAnimationFramesDelay = 2;

		/// <summary>
		/// Current state of the animation controller.
		/// </summary>
		public WindowAnimationState WindowAnimationState { get; private set; }

		/// <summary>
		/// Returns whether the window is open or not.
		/// </summary>
		public override bool IsOpened { get { return WindowAnimationState == WindowAnimationState.Opened; } }

		/// <summary>
		/// Returns whether the window open/close animation is running or not.
		/// </summary>
		public override bool IsAnimating { get { return WindowAnimationState == WindowAnimationState.Opening || WindowAnimationState == WindowAnimationState.Closing; } }

		void Start()
		{
			// when controller is active at game start, we set her into opened state
			WindowAnimationState = WindowAnimationState.Opened;
		}

		/// <summary>
		/// Listeners are added in Awake so they exist before any Start method can begin an
		/// animation.
		/// </summary>
		void Awake()
		{
			if ( AnimationSegments != null )
			{
				for ( int i = 0; i < AnimationSegments.Length; i++ )
				{
					AWindowAnimationSegment segment = AnimationSegments[i];
					if ( segment != null )
					{
						// register the callbacks
						segment.OnOpenAnimationFinishedSignal.AddListener( OnWindowOpenAnimationFinished );
						// Each segment reports its finish through these signals, and each report
						// lowers the shared counter by one.
						segment.OnCloseAnimationFinishedSignal.AddListener( OnWindowCloseAnimationFinished );
					}
				}
			}
		}

		void OnDestroy()
		{
			if ( AnimationSegments != null )
			{
				for ( int i = 0; i < AnimationSegments.Length; i++ )
				{
					AWindowAnimationSegment segment = AnimationSegments[i];
					if ( segment != null )
					{
						// unregister the callback
						segment.OnOpenAnimationFinishedSignal.RemoveListener( OnWindowOpenAnimationFinished );
						// Removed again so destroyed controllers no longer receive segment
						// signals.
						segment.OnCloseAnimationFinishedSignal.RemoveListener( OnWindowCloseAnimationFinished );
					}
				}
			}
		}

		/// <summary>
		/// Setting the controller fast into the opened state.
		/// </summary>
		public override void SetToOpenedState()
		{
			// AnimationSegments is not null-checked here, so a null array throws.
			for ( int i = 0; i < AnimationSegments.Length; i++ )
			{
				AWindowAnimationSegment segment = AnimationSegments[i];
				if ( segment != null )
				{
					segment.SetToOpenedState();
				}
			}

			WindowAnimationState = WindowAnimationState.Opened;
		}

		/// <summary>
		/// Setting the controller fast into the closed state.
		/// </summary>
		public override void SetToClosedState()
		{
			for ( int i = 0; i < AnimationSegments.Length; i++ )
			{
				AWindowAnimationSegment segment = AnimationSegments[i];
				if ( segment != null )
				{
					segment.SetToClosedState();
				}
			}

			WindowAnimationState = WindowAnimationState.Closed;
		}

		/// <summary>
		/// Start the window open animation.
		/// </summary>
		/// <param name="openFinishedCallback">Is called after the window open animation has finished.</param>
		/// <returns>If there are animation segments set.</returns>
		public override bool StartOpenAnimation( Action openFinishedCallback )
		{
			// Initializing the animationsFinishedCounter, before using the param.
			//  This will ensure, that if an animation dispatches the OnWindowOpenAnimationFinished, inside the Animate Method,
			//  the _animationsFinishedCounter is already set.
			_animationsFinishedCounter = 1;

			OpenFinishedCallback = openFinishedCallback;

			// With no segments only the extra call below runs, so the open completes at once and
			// still returns true.
			if ( AnimationSegments != null && AnimationSegments.Length > 0 )
			{
				// Set the controller to the close animation and everything, so we see the window outside of the screen
				SetToClosedState();

				WindowAnimationState = WindowAnimationState.Opening;

				for ( int i = 0; i < AnimationSegments.Length; i++ )
				{
					if ( AnimationSegments[i] != null )
					{
						// Only non-null segments count, matching the ones that get
						// StartOpenAnimation called on them.
						_animationsFinishedCounter++;
					}
				}

				// after the set number of frames the animation should start
				if ( OpenAnimationFramesDelay > 0 )
				{
					// The segments have already been snapped closed, so during the delay the
					// window shows its closed pose.
					StartCoroutine( DelayedOpenAnimation( OpenAnimationFramesDelay ) );
				}
				else
				{
					for ( int i = 0; i < AnimationSegments.Length; i++ )
					{
						AWindowAnimationSegment segment = AnimationSegments[i];
						// A segment that refuses to start because it is already opened or
						// animating sends no signal, so its count is taken here.
						if ( segment != null && !segment.StartOpenAnimation() )
						{
							OnWindowOpenAnimationFinished();
						}
					}
				}
			}

			// Takes away the extra count set at the top, so the open completes only after every
			// segment has sent its signal.
			OnWindowOpenAnimationFinished();

			return true;
		}

		/// <summary>
		/// Start the window close animation.
		/// </summary>
		/// <param name="closeFinishedCallback">Is called after the window close animation has finished.</param>
		/// <returns>If there are animation segments set.</returns>
		public override bool StartCloseAnimation( Action closeFinishedCallback )
		{
			// Initializing the animationsFinishedCounter, before using the param.
			//  This will ensure, that if an animation dispatches the OnWindowOpenAnimationFinished, inside the Animate Method,
			//  the _animationsFinishedCounter is already set.
			_animationsFinishedCounter = 1;

			CloseFinishedCallback = closeFinishedCallback;

			if ( AnimationSegments != null && AnimationSegments.Length > 0 )
			{
				WindowAnimationState = WindowAnimationState.Closing;

				for ( int i = 0; i < AnimationSegments.Length; i++ )
				{
					if ( AnimationSegments[i] != null )
					{
						_animationsFinishedCounter++;
					}
				}

				for ( int i = 0; i < AnimationSegments.Length; i++ )
				{
					AWindowAnimationSegment segment = AnimationSegments[i];
					// A segment that refuses to close sends no signal, so its count is taken here.
					if ( segment != null && !segment.StartCloseAnimation() )
					{
						OnWindowCloseAnimationFinished();
					}
				}
			}

			// Takes away the extra count; with no segments this alone completes the close.
			OnWindowCloseAnimationFinished();

			return true;
		}

		/// <summary>
		/// Finish the current animation.
		/// </summary>
		public override void FinishAnimation()
		{
			if ( IsAnimating && AnimationSegments != null && AnimationSegments.Length > 0 )
			{
				for ( int i = 0; i < AnimationSegments.Length; i++ )
				{
					AWindowAnimationSegment segment = AnimationSegments[i];
					if ( segment != null )
					{
						segment.FinishAnimation();
					}
				}
			}
		}

		/// <summary>
		/// Start the open animation after the given frames.
		/// </summary>
		/// <param name="frames">The number of frames to wait before starting the open animation.</param>
		IEnumerator DelayedOpenAnimation( int frames )
		{
			while ( frames > 0 )
			{
				frames--;
				yield return null;
			}

			// If this object is disabled during the delay, Unity stops the coroutine and the
			// segments never start.
			for ( int i = 0; i < AnimationSegments.Length; i++ )
			{
				AWindowAnimationSegment segment = AnimationSegments[i];
				if ( segment != null && !segment.StartOpenAnimation() )
				{
					OnWindowOpenAnimationFinished();
				}
			}
		}

		/// <summary>
		/// Is called if the open animation is finishing.
		/// </summary>
		void OnWindowOpenAnimationFinished()
		{
			_animationsFinishedCounter--;

			if ( _animationsFinishedCounter > 0 )
			{
				return;
			}

			WindowAnimationState = WindowAnimationState.Opened;

			if ( OpenFinishedCallback != null )
			{
				OpenFinishedCallback();
				OpenFinishedCallback = null;
			}

			_onOpenAnimationFinishedSignal.Dispatch();
		}

		/// <summary>
		/// Is called if the close animation is finishing.
		/// </summary>
		void OnWindowCloseAnimationFinished()
		{
			_animationsFinishedCounter--;

			if ( _animationsFinishedCounter > 0 )
			{
				return;
			}

			WindowAnimationState = WindowAnimationState.Closed;

			// The signal is dispatched before the callback, the reverse of the open order.
			_onCloseAnimationFinishedSignal.Dispatch();

			if ( CloseFinishedCallback != null )
			{
				CloseFinishedCallback();
				CloseFinishedCallback = null;
			}
		}
	}
}
