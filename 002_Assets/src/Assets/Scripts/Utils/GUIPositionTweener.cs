/*
 * Animates a UI RectTransform to a target position kept in viewport coordinates, easing along a
 * cubic curve while its scale swells and returns. When it arrives it fires
 * SignalOnDestinationReached and, after an optional hidden wait, SignalOnFinished. The static
 * Tween adds the component and sets its fields in the same frame, before Start runs and launches
 * the coroutine. All waits use unscaled time, so the tween still runs when Time.timeScale is zero.
 */
using System.Collections;
using UnityEngine;
using strange.extensions.signal.impl;

namespace Assets.Scripts.Utils
{
	public class GUIPositionTweener : MonoBehaviour  
	{
		public Vector3 TargetPosInViewport { get { return _targetPosInViewport; } set { _targetPosInViewport = value; } }
		/// <summary>
		/// Converts through the first camera in Camera.allCameras; with no camera the value is
		/// stored unchanged.
		/// </summary>
		public Vector3 TargetPosInScreenSpace { get { return ViewportToWorldPoint(_targetPosInViewport); } set { _targetPosInViewport = WorldToViewportPoint(value); } }
		
		public float Duration = 0.5f;
		public float ScaleIncrease = 0.5f;
		public float WaitForSecondsAfterReachingDestination;
		public float Delay = 0f;

		public Signal SignalOnDestinationReached { get { return _signalOnDestinationReached; } }
		public Signal SignalOnFinished { get { return _signalOnFinished; } }

		private RectTransform _rectTransform;
		private Vector3 _targetPosInViewport;
		private Vector3 _currentPosInViewport;
		private Vector3 _startingScale = Vector3.one;

		private readonly Signal _signalOnDestinationReached = new Signal();
		private readonly Signal _signalOnFinished = new Signal();

		private void Start()
		{
			if (_rectTransform == null)
				_rectTransform = GetComponent<RectTransform>();

			_currentPosInViewport = WorldToViewportPoint(_rectTransform.position);
			
			_startingScale = _rectTransform.localScale;

			StartCoroutine(Tween());
		}

		private IEnumerator Tween()
		{
			if (Delay > 0)
			{
				// Viewport (2, 2) lies outside the visible 0 to 1 range, parking the element off
				// screen during the delay.
				_rectTransform.position = ViewportToWorldPoint(new Vector3(2, 2));
				yield return new WaitForSecondsRealtime(Delay);
			}
			
			float tLast = 0;
			for (float timer = 0, t = 0; timer < Duration; timer += Time.unscaledDeltaTime, tLast = t)
			{
				t = CubicInterp(timer);
				
				// Lerping by (t - tLast) / (1 - tLast) leaves the element at fraction t of the
				// original path each frame: at tLast 0.4 and t 0.6 it covers a third of the
				// remaining 0.6, which is 0.2.
				_currentPosInViewport = Vector3.Lerp(_currentPosInViewport, _targetPosInViewport, (t - tLast) / (1 - tLast));
				_rectTransform.position = ViewportToWorldPoint(_currentPosInViewport);

				// The offset is 0 at both ends and 1 at mid-duration, so with ScaleIncrease 0.5
				// the scale peaks at the starting scale plus 0.5.
				_rectTransform.localScale = _startingScale + ScaleIncrease * GetScaleOffsetAtTime(timer) * Vector3.one;
				
				yield return null;
			}
			
			// The loop stops short of Duration, so position and scale are snapped to their final
			// values here.
			_rectTransform.position = ViewportToWorldPoint(_targetPosInViewport);
			_rectTransform.localScale = _startingScale;
			
			_signalOnDestinationReached.Dispatch();

			yield return null;
			
			if (WaitForSecondsAfterReachingDestination > 0)
			{
				_rectTransform.position = ViewportToWorldPoint(new Vector3(2, 2));
				yield return new WaitForSecondsRealtime(WaitForSecondsAfterReachingDestination);
			}
			
			_signalOnFinished.Dispatch();
		}

		private float GetScaleOffsetAtTime(float time)
		{
			float a = Duration * 0.5f;
			float b = time - a;

			return 1 - b * b / (a * a);
		}

		private float CubicInterp(float time)
		{
			// Maps time to -1..1, and the cube then moves fast at the ends and slowly mid-way: a
			// quarter of the way through gives 0.4375, halfway gives 0.5.
			float t = 2 * time / Duration - 1;
			return (t * t * t + 1) / 2f;
		}

		private static Vector3 ViewportToWorldPoint(Vector3 pos)
		{
			Camera mainCam = (Camera.main != null || Camera.allCamerasCount > 0) ? Camera.allCameras[0] : null;

			if (mainCam != null) return mainCam.ViewportToWorldPoint(pos);
			
			return pos;
		}
		
		private static Vector3 WorldToViewportPoint(Vector3 pos)
		{
			Camera mainCam = (Camera.main != null || Camera.allCamerasCount > 0) ? Camera.allCameras[0] : null;

			if (mainCam != null) return mainCam.WorldToViewportPoint(pos);
			
			return pos;
		}

		public static GUIPositionTweener Tween(RectTransform rectTransform, Vector3 targetPositionInScreenSpace, float duration = 0.5f, float scaleIncrease = 2, float waitForSecondsAfterReachingDestination = 0)
		{
			if (rectTransform == null)
				return null;    

			GUIPositionTweener tweener = rectTransform.gameObject.AddComponent<GUIPositionTweener>();
			tweener._rectTransform = rectTransform;
			tweener.Duration = duration;
			tweener.ScaleIncrease = scaleIncrease;
			tweener.TargetPosInScreenSpace = targetPositionInScreenSpace;	
			tweener.WaitForSecondsAfterReachingDestination = waitForSecondsAfterReachingDestination;     
			
			return tweener;    
		}
	}
}
