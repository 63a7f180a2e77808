namespace DorlaVia.View.Window.Animation.DOTween
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using DG.Tweening;

	/// <summary>
	/// Controller for animations, to open and close windows. It has a animation preset, with a list of animation parts, with a list of
	/// DOTween animations.
	/// </summary>
	public class WindowAnimationPresetsController : AWindowAnimationController
	{
		/// <summary>
		/// Is fired after the close animation finishing.
		/// </summary>
		public Action CloseFinishedCallback;

		/// <summary>
		/// Is called after the open animation finishing.
		/// </summary>
		public Action OpenFinishedCallback;

		[Header( "References" )]

		/// <summary>
		/// Reference to the Window content Transform. Will be animated in the open and close animation.
		/// </summary>
		public GameObject Content;

		/// <summary>
		/// Reference to the background Transform. Will be animated in the open and close animation.
		/// </summary>
		public GameObject Background;

		/// <summary>
		/// Reference to the foreground Transform. Will be animated in the open and close animation.
		/// </summary>
		public GameObject Foreground;

		/// <summary>
		/// Animation preset to control the open animation.
		/// </summary>
		[Space(10)]
		[Expandable]
		public DOTweenWindowAnimationPreset OpenAnimationPreset;

		/// <summary>
		/// Flag, to flip the open animation.
		/// </summary>
		public bool FlipOpenAnimation;

		/// <summary>
		/// Animation preset to control the close animation.
		/// </summary>
		[Expandable]
		public DOTweenWindowAnimationPreset CloseAnimationPreset;

		/// <summary>
		/// Flag, to flip the close animation.
		/// </summary>
		public bool FlipCloseAnimation;

		/// <summary>
		/// Counter of how many animation needs to be finished before we are done with the animation.
		/// </summary>
		private int _animationsFinishedCounter;

		/// <summary>
		/// Not read or written anywhere in this class.
		/// </summary>
		private int _remainingCallbacks;

		/// <summary>
		/// The number of frames to wait before starting the open animation.
		/// </summary>
		public int OpenAnimationFramesDelay = 2;

		/// <summary>
		/// The time scale to use in the open and close animation.
		/// </summary>
		public float TimeScale = 1f;

		/// <summary>
		/// List of all current animating tweeners.
		/// </summary>
		List<Tweener> _currentTweeners = new List<Tweener>();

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

		/// <summary>
		/// Start runs after Awake and before the first frame, so a controller that is already
		/// enabled in the scene reports Opened until one of the Set or Start methods changes the
		/// state.
		/// </summary>
		void Start()
		{
			// when controller is active at game start, we set her into opened state
			WindowAnimationState = WindowAnimationState.Opened;
		}

		void OnDestroy()
		{
			// Completes any running tweens so their finish callbacks run before the tween targets
			// go away with this object.
			FinishAnimation();
		}

		/// <summary>
		/// Setting the controller fast into the opened state.
		/// </summary>
		public override void SetToOpenedState()
		{
			// Without an open preset there is no known opened pose, so neither the targets nor the
			// state are changed.
			if ( OpenAnimationPreset == null )
			{
				Debug.LogWarning( "[WindowAnimationPresetsController] AnimationPreset is null!" );
				return;
			}

			ADOTweenAnimation[] anims;

			if ( Content != null && OpenAnimationPreset.Content != null )
			{
				anims = OpenAnimationPreset.Content;
				for ( int i = 0; i < anims.Length; i++ )
				{
					// A flipped open animation plays from end to start, so its opened pose is the
					// start state.
					if ( FlipOpenAnimation )
					{
						anims[i].SetToStartState( Content );
					}
					else
					{
						anims[i].SetToEndState( Content );
					}
				}
			}

			if ( Background != null && OpenAnimationPreset.Background != null )
			{
				anims = OpenAnimationPreset.Background;
				for ( int i = 0; i < anims.Length; i++ )
				{
					if ( FlipOpenAnimation )
					{
						anims[i].SetToStartState( Background );
					}
					else
					{
						anims[i].SetToEndState( Background );
					}
				}
			}

			if ( Foreground != null && OpenAnimationPreset.Foreground != null )
			{
				anims = OpenAnimationPreset.Foreground;
				for ( int i = 0; i < anims.Length; i++ )
				{
					if ( FlipOpenAnimation )
					{
						anims[i].SetToStartState( Foreground );
					}
					else
					{
						anims[i].SetToEndState( Foreground );
					}
				}
			}

			WindowAnimationState = WindowAnimationState.Opened;
		}

		/// <summary>
		/// Setting the controller fast into the closed state.
		/// </summary>
		public override void SetToClosedState()
		{
			// Checks the open preset even here, because the open preset's start pose is applied as
			// the final closed pose below.
			if ( OpenAnimationPreset == null )
			{
				Debug.LogWarning( "[WindowAnimationPresetsController] AnimationPreset is null!" );
				return;
			}

			ADOTweenAnimation[] anims;

			// The close preset is applied first and the open preset last, so where both touch the
			// same property the open preset's closed pose wins.
			if ( CloseAnimationPreset != null )
			{
				if ( Content != null && CloseAnimationPreset.Content != null )
				{
					anims = CloseAnimationPreset.Content;
					for ( int i = 0; i < anims.Length; i++ )
					{
						// The close animation plays backwards unless flipped, so its closed pose
						// is the start state, or the end state when flipped.
						if ( FlipCloseAnimation )
						{
							anims[i].SetToEndState( Content );
						}
						else
						{
							anims[i].SetToStartState( Content );
						}
					}
				}

				if ( Background != null && CloseAnimationPreset.Background != null )
				{
					anims = CloseAnimationPreset.Background;
					for ( int i = 0; i < anims.Length; i++ )
					{
						if ( FlipCloseAnimation )
						{
							anims[i].SetToEndState( Background );
						}
						else
						{
							anims[i].SetToStartState( Background );
						}
					}
				}

				if ( Foreground != null && CloseAnimationPreset.Foreground != null )
				{
					anims = CloseAnimationPreset.Foreground;
					for ( int i = 0; i < anims.Length; i++ )
					{
						if ( FlipCloseAnimation )
						{
							anims[i].SetToEndState( Foreground );
						}
						else
						{
							anims[i].SetToStartState( Foreground );
						}
					}
				}
			}

			// The open preset's start pose is the closed look, the same frame the open animation
			// later begins from.
			if ( Content != null && OpenAnimationPreset.Content != null )
			{
				anims = OpenAnimationPreset.Content;
				for ( int i = 0; i < anims.Length; i++ )
				{
					if ( FlipOpenAnimation )
					{
						anims[i].SetToEndState( Content );
					}
					else
					{
						anims[i].SetToStartState( Content );
					}
				}
			}

			if ( Background != null && OpenAnimationPreset.Background != null )
			{
				anims = OpenAnimationPreset.Background;
				for ( int i = 0; i < anims.Length; i++ )
				{
					if ( FlipOpenAnimation )
					{
						anims[i].SetToEndState( Background );
					}
					else
					{
						anims[i].SetToStartState( Background );
					}
				}
			}

			if ( Foreground != null && OpenAnimationPreset.Foreground != null )
			{
				anims = OpenAnimationPreset.Foreground;
				for ( int i = 0; i < anims.Length; i++ )
				{
					if ( FlipOpenAnimation )
					{
						anims[i].SetToEndState( Foreground );
					}
					else
					{
						anims[i].SetToStartState( Foreground );
					}
				}
			}

			WindowAnimationState = WindowAnimationState.Closed;
		}

		/// <summary>
		/// Start the window open animation.
		/// </summary>
		/// <param name="openFinishedCallback">Is called after the window open animation has finished.</param>
		/// <returns>If there is an animation preset set.</returns>
		public override bool StartOpenAnimation( Action openFinishedCallback )
		{
			if ( OpenAnimationPreset == null )
			{
				Debug.LogWarning( "[WindowAnimationPresetsController] AnimationPreset is null!" );

				// The callback is invoked straight away so the caller still goes on as if the
				// window had opened; a null callback is skipped.
				if ( openFinishedCallback != null )
				{
					openFinishedCallback();
				}

				return false;
			}

			// Initializing the animationsFinishedCounter, before using the param.
			//  This will ensure, that if an animation dispatches the OnWindowOpenAnimationFinished, inside the Animate Method,
			//  the _animationsFinishedCounter is already set.
			_animationsFinishedCounter = 1;

			// Stored before the tweens start, so a tween that completes at once still finds the
			// callback to run.
			OpenFinishedCallback = openFinishedCallback;

			// Snaps every target to its start pose so the delayed open animation does not show the
			// window already open.
			SetToClosedState();

			WindowAnimationState = WindowAnimationState.Opening;

			// One finish call is expected per non-null animation, plus one for the extra call made
			// at the end of this method. For example, 2 content and 1 background animation give 4.
			_animationsFinishedCounter = 1 + GetOpenAnimationCount();

			if ( OpenAnimationFramesDelay > 0 )
			{
				// With the default of 2 frames the tweens start two frames later, while the state
				// already reads Opening.
				StartCoroutine( DelayedOpenAnimation( OpenAnimationFramesDelay ) );
			}
			else
			{
				InternalStartOpenAnimation();
			}

			// Takes away the extra count set above. With no animations the counter reaches 0 here
			// and the open completes in this same call.
			OnWindowOpenAnimationFinished();

			return true;
		}

		/// <summary>
		/// Start the window close animation.
		/// </summary>
		/// <param name="closeFinishedCallback">Is called after the window close animation has finished.</param>
		/// <returns>If there is an animation preset set.</returns>
		public override bool StartCloseAnimation( Action closeFinishedCallback )
		{
			// Either preset is enough, because closing can play the open preset in reverse.
			if ( OpenAnimationPreset == null && CloseAnimationPreset == null )
			{
				Debug.LogWarning( "[WindowAnimationPresetsController] AnimationPreset is null!" );

				// Invoked at once so the caller's close flow still goes on; a null callback is
				// skipped.
				if ( closeFinishedCallback != null )
				{
					closeFinishedCallback();
				}

				return false;
			}

			// Initializing the animationsFinishedCounter, before using the param.
			//  This will ensure, that if an animation dispatches the OnWindowOpenAnimationFinished, inside the Animate Method,
			//  the _animationsFinishedCounter is already set.
			_animationsFinishedCounter = 1;

			CloseFinishedCallback = closeFinishedCallback;

			WindowAnimationState = WindowAnimationState.Closing;

			InternalStartCloseAnimation();

			// Takes away the extra count set in InternalStartCloseAnimation. If no tweens were
			// started, the close completes right here.
			OnWindowCloseAnimationFinished();

			return true;
		}

		/// <summary>
		/// Finish the current animation.
		/// </summary>
		public override void FinishAnimation()
		{
			// Kill(true) completes each tween, which runs its finish callback, so the counter
			// drops to 0 and the Opened or Closed state and the callbacks follow.
			if ( IsAnimating && _currentTweeners != null )
			{
				for ( int i = 0; i < _currentTweeners.Count; i++ )
				{
					Tweener t = _currentTweeners[i];
					if ( t != null )
					{
						t.Kill( true );
					}
				}
				// The finish callbacks may already have cleared the list, and clearing it twice
				// has no effect.
				_currentTweeners.Clear();
			}
		}

		/// <summary>
		/// Start the open animation after the given frames.
		/// </summary>
		/// <param name="frames">The number of frames to wait before starting the open animation.</param>
		IEnumerator DelayedOpenAnimation( int frames )
		{
			// A value of 0 or less yields no frames, so the animation starts in the same frame.
			while ( frames > 0 )
			{
				frames--;
				yield return null;
			}

			InternalStartOpenAnimation();
		}

		/// <summary>
		/// Returns the count of all active animations.
		/// </summary>
		/// <returns>Amount of animations.</returns>
		int GetOpenAnimationCount()
		{
			int count = 0;
			ADOTweenAnimation[] animations;

			if ( Content != null && OpenAnimationPreset.Content != null )
			{
				animations = OpenAnimationPreset.Content;
				for ( int i = 0; i < animations.Length; i++ )
				{
					if ( animations[i] == null )
					{
						continue;
					}

					count++;
				}
			}

			if ( Background != null && OpenAnimationPreset.Background != null )
			{
				animations = OpenAnimationPreset.Background;
				for ( int i = 0; i < animations.Length; i++ )
				{
					if ( animations[i] == null )
					{
						continue;
					}

					count++;
				}
			}

			if ( Foreground != null && OpenAnimationPreset.Foreground != null )
			{
				animations = OpenAnimationPreset.Foreground;
				for ( int i = 0; i < animations.Length; i++ )
				{
					if ( animations[i] == null )
					{
						continue;
					}

					count++;
				}
			}

			return count;
		}

		/// <summary>
		/// Starts all open animations, by using the OpenAnimationPreset as config.
		/// </summary>
		void InternalStartOpenAnimation()
		{
			ADOTweenAnimation[] animations;

			if ( Content != null && OpenAnimationPreset.Content != null )
			{
				animations = OpenAnimationPreset.Content;
				for ( int i = 0; i < animations.Length; i++ )
				{
					if ( animations[i] == null )
					{
						continue;
					}

					if ( FlipOpenAnimation )
					{
						// AnimateBack plays the animation from its end state to its start state,
						// the reverse of Animate.
						_currentTweeners.Add( animations[i].AnimateBack( Content, OnWindowOpenAnimationFinished, TimeScale ) );
					}
					else
					{
						_currentTweeners.Add( animations[i].Animate( Content, OnWindowOpenAnimationFinished, TimeScale ) );
					}
				}
			}

			if ( Background != null && OpenAnimationPreset.Background != null )
			{
				animations = OpenAnimationPreset.Background;
				for ( int i = 0; i < animations.Length; i++ )
				{
					if ( animations[i] == null )
					{
						continue;
					}

					if ( FlipOpenAnimation )
					{
						_currentTweeners.Add( animations[i].AnimateBack( Background, OnWindowOpenAnimationFinished, TimeScale ) );
					}
					else
					{
						_currentTweeners.Add( animations[i].Animate( Background, OnWindowOpenAnimationFinished, TimeScale ) );
					}
				}
			}

			if ( Foreground != null && OpenAnimationPreset.Foreground != null )
			{
				animations = OpenAnimationPreset.Foreground;
				for ( int i = 0; i < animations.Length; i++ )
				{
					if ( animations[i] == null )
					{
						continue;
					}

					if ( FlipOpenAnimation )
					{
						_currentTweeners.Add( animations[i].AnimateBack( Foreground, OnWindowOpenAnimationFinished, TimeScale ) );
					}
					else
					{
						_currentTweeners.Add( animations[i].Animate( Foreground, OnWindowOpenAnimationFinished, TimeScale ) );
					}
				}
			}
		}

		/// <summary>
		/// Starts all closing animations, either by using the CloseAnimationPreset, or the OpenAnimationPreset to reverse the open animation.
		/// </summary>
		void InternalStartCloseAnimation()
		{
			DOTweenWindowAnimationPreset preset = null;
			bool animateBack = false;

			// use close animation preset ( in normal mode )
			if ( CloseAnimationPreset != null )
			{
				preset = CloseAnimationPreset;
				// The close preset plays backwards unless flipped, so animateBack is true exactly
				// when Animate is the call to use below. The name reads the other way round from
				// the calls.
				animateBack = !FlipCloseAnimation;
			}
			// use reversed open animation ( in flip mode )
			else if ( OpenAnimationPreset != null )
			{
				preset = OpenAnimationPreset;
				// For the reversed open preset, an unflipped open runs forward, so closing uses
				// AnimateBack to undo it.
				animateBack = FlipOpenAnimation;
			}
			else
			{
				return;
			}

			// Initializing the animationsFinishedCounter, before using the param.
			//  This will ensure, that if an animation dispatches the OnWindowOpenAnimationFinished, inside the Animate Method,
			//  the _animationsFinishedCounter is already set.
			_animationsFinishedCounter = 1;

			ADOTweenAnimation[] animations;

			if ( Content != null && preset.Content != null )
			{
				animations = preset.Content;
				for ( int i = 0; i < animations.Length; i++ )
				{
					if ( animations[i] == null )
					{
						continue;
					}

					_animationsFinishedCounter++;

					if ( animateBack )
					{
						_currentTweeners.Add( animations[i].Animate( Content, OnWindowCloseAnimationFinished, TimeScale ) );
					}
					else
					{
						_currentTweeners.Add( animations[i].AnimateBack( Content, OnWindowCloseAnimationFinished, TimeScale ) );
					}
				}
			}

			if ( Background != null && preset.Background != null )
			{
				animations = preset.Background;
				for ( int i = 0; i < animations.Length; i++ )
				{
					if ( animations[i] == null )
					{
						continue;
					}

					_animationsFinishedCounter++;

					if ( animateBack )
					{
						_currentTweeners.Add( animations[i].Animate( Background, OnWindowCloseAnimationFinished, TimeScale ) );
					}
					else
					{
						_currentTweeners.Add( animations[i].AnimateBack( Background, OnWindowCloseAnimationFinished, TimeScale ) );
					}
				}
			}

			if ( Foreground != null && preset.Foreground != null )
			{
				animations = preset.Foreground;
				for ( int i = 0; i < animations.Length; i++ )
				{
					if ( animations[i] == null )
					{
						continue;
					}

					_animationsFinishedCounter++;

					if ( animateBack )
					{
						_currentTweeners.Add( animations[i].Animate( Foreground, OnWindowCloseAnimationFinished, TimeScale ) );
					}
					else
					{
						_currentTweeners.Add( animations[i].AnimateBack( Foreground, OnWindowCloseAnimationFinished, TimeScale ) );
					}
				}
			}
		}

		/// <summary>
		/// Is called if the open animation is finishing.
		/// </summary>
		void OnWindowOpenAnimationFinished()
		{
			// Tweens and the extra call made by the start method share this counter. Only the call
			// that brings it to 0 completes the open.
			_animationsFinishedCounter--;

			if ( _animationsFinishedCounter > 0 )
			{
				return;
			}

			_currentTweeners.Clear();

			WindowAnimationState = WindowAnimationState.Opened;

			if ( OpenFinishedCallback != null )
			{
				OpenFinishedCallback();
				// Cleared after the call, so the callback runs only once for each
				// StartOpenAnimation.
				OpenFinishedCallback = null;
			}

			// Note the order: the open callback runs before the signal, while on close the signal
			// is dispatched before the callback.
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

			_currentTweeners.Clear();

			WindowAnimationState = WindowAnimationState.Closed;

			_onCloseAnimationFinishedSignal.Dispatch();

			if ( CloseFinishedCallback != null )
			{
				CloseFinishedCallback();
				CloseFinishedCallback = null;
			}
		}
	}
}
