using Assets.Scripts.Windows.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Core.Dough.View
{
	/// <summary>
	/// An amount of a currency gained that flies from where it was won to its item on the currency
	/// overlay. It waits its delay, flies, adds the amount to the shown balance on landing, reports
	/// and removes itself.
	/// </summary>
	public class CurrencyFlyInAnimator : MonoBehaviour
	{
		public float FlightDuration = 0.6f;

		public CurrencyID CurrencyID;
		public long CarriedAmount;
		public float Delay;
		public CurrencyOverlayItem TargetCurrencyOverlayItem;

		private readonly Signal<CurrencyFlyInAnimator> _signalOnFinished = new Signal<CurrencyFlyInAnimator>();
		private Vector3 _startPosition;
		private float _time;

		public Signal<CurrencyFlyInAnimator> SignalOnFinished
		{
			get { return _signalOnFinished; }
		}

		public bool DestinationReached { get; private set; }

		private void Start()
		{
			_startPosition = transform.position;
		}

		private void Update()
		{
			if (DestinationReached)
			{
				return;
			}

			_time += Time.deltaTime;
			if (_time < Delay)
			{
				return;
			}

			// Without an overlay item to fly to, the amount lands where it is.
			Vector3 target = TargetCurrencyOverlayItem != null ? TargetCurrencyOverlayItem.transform.position : _startPosition;
			float progress = FlightDuration > 0f ? Mathf.Clamp01((_time - Delay) / FlightDuration) : 1f;
			transform.position = Vector3.Lerp(_startPosition, target, progress);
			if (progress >= 1f)
			{
				DestinationReached = true;
				Currency.Instance.AddCurrencyDisplayValue(CurrencyID, CarriedAmount);
				_signalOnFinished.Dispatch(this);
				Destroy(gameObject);
			}
		}
	}
}
