/*
 * Relays animation events into signals so that code outside the animator can follow an evolve
 * animation. While a bar update is running, a coroutine dispatches ProgressBarLerp on
 * SignalOnBarChange once per frame. A separate event fires SignalAnimationEnd when the animation
 * finishes.
 */
using System.Collections;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Core.View.Window
{
	public class EvolveAnimEvents : MonoBehaviour
	{
		public Signal<float> SignalOnBarChange { get; } = new Signal<float>();
		public Signal SignalAnimationEnd { get; } = new Signal();
		public float ProgressBarLerp = 0f;

		/// <summary>
		/// Handle of the running bar coroutine, or null when none runs; it is the only guard
		/// against starting a second loop.
		/// </summary>
		private Coroutine _updateCorutine;

		private void OnDisable()
		{
			// Clears the handle on disable; a stale non-null handle would make
			// StartUpdateProgressBar refuse to restart after the object is re-enabled.
			EndUpdateProgressBar();
		}

		#region Animation Events

		public void StartUpdateProgressBar()
		{
			if (_updateCorutine == null)
			{
				_updateCorutine = StartCoroutine(UpdateBarValue());
			}
		}

		public void EndUpdateProgressBar()
		{
			if (_updateCorutine != null)
			{
				StopCoroutine(_updateCorutine);
				_updateCorutine = null;
			}
		}

		public void EndAnim()
		{
			SignalAnimationEnd.Dispatch();
		}
		#endregion

		#region Coroutines

		/// <summary>
		/// Runs until it is stopped and sends whatever ProgressBarLerp holds at each frame.
		/// </summary>
		private IEnumerator UpdateBarValue()
		{
			while (true)
			{
				SignalOnBarChange.Dispatch(ProgressBarLerp);
				yield return null;
			}
		}

		#endregion
	}
}
