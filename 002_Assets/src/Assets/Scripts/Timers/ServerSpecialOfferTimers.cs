/*
 * Manages two timer slots for server special offers. StartServerSpecialOfferTimer puts an offer's
 * param into the first free slot and subscribes to that slot's state changes. When a slot expires,
 * its handler removes that offer from ServerSpecialOfferManager and frees the slot. The
 * _timer1Running and _timer2Running flags track slot ownership separately from timer state, and
 * _starting keeps the handlers from acting on expiries triggered while a slot is being reused.
 */
using Assets.Scripts.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using System;
using UnityEngine;

namespace Assets.Scripts.Timers
{
	public class ServerSpecialOfferTimers : MonoBehaviour
	{
		public TimerController Timer1;

		public TimerController Timer2;

		private bool _starting;

		private bool _timer1Running;

		private bool _timer2Running;

		public bool TimerRunning => _timer1Running || _timer2Running;

		/// <summary>
		/// Checks Timer1 before Timer2, so Timer1 wins if both run with the same param.
		/// </summary>
		public TimerController GetRunningTimerWithID(string id)
		{
			if ((bool)Timer1 && Timer1.TimerParam == id && Timer1.State == TimerController.TimerState.Running)
			{
				return Timer1;
			}
			if ((bool)Timer2 && Timer2.TimerParam == id && Timer2.State == TimerController.TimerState.Running)
			{
				return Timer2;
			}
			return null;
		}

		public bool StartServerSpecialOfferTimer(string timerParam, int remainingTime)
		{
			TimerController runningTimerWithID = GetRunningTimerWithID(timerParam);
			// An offer that is already counting down is not restarted: its slot is marked owned
			// and subscribed again, and false is returned.
			if (runningTimerWithID != null)
			{
				if (runningTimerWithID == Timer1)
				{
					_timer1Running = true;
					Timer1.SignalOnTimerStateChange.AddListener(OnTimer1StateChange);
				}
				if (runningTimerWithID == Timer2)
				{
					_timer2Running = true;
					Timer2.SignalOnTimerStateChange.AddListener(OnTimer2StateChange);
				}
				return false;
			}
			// While set, both handlers ignore Expired, so expiring a leftover run below does not
			// remove an offer or free a slot.
			_starting = true;
			if ((bool)Timer1 && !_timer1Running)
			{
				if (Timer1.State == TimerController.TimerState.Running)
				{
					Timer1.ExpireTimer();
				}
				_timer1Running = true;
				Timer1.StartTimer(remainingTime, timerParam);
				Timer1.SignalOnTimerStateChange.AddListener(OnTimer1StateChange);
				_starting = false;
				return true;
			}
			if ((bool)Timer2 && !_timer2Running)
			{
				if (Timer2.State == TimerController.TimerState.Running)
				{
					Timer2.ExpireTimer();
				}
				_timer2Running = true;
				Timer2.StartTimer(remainingTime, timerParam);
				Timer2.SignalOnTimerStateChange.AddListener(OnTimer2StateChange);
				_starting = false;
				return true;
			}
			_starting = false;
			Debug.LogError("ServerOfferTimers are all set or not assigned", null);
			return false;
		}

		public int GetRemainingTimeFirstExpired()
		{
			double remaining = -1.0;
			if (Timer1 != null && Timer1.State == TimerController.TimerState.Running)
			{
				remaining = Timer1.GetRemainingTimeInSeconds();
			}
			if (Timer2 != null && Timer2.State == TimerController.TimerState.Running)
			{
				remaining = ((!(remaining > 0.0)) ? Timer2.GetRemainingTimeInSeconds() : Math.Min(Timer2.GetRemainingTimeInSeconds(), remaining));
			}
			// Takes the smaller positive remainder of the running slots; for example, 30.4s and
			// 12.6s give 12.6, which Convert.ToInt32 rounds to 13. With no slot running, the
			// result is 0.
			return (!(remaining > 0.0)) ? 0 : Convert.ToInt32(remaining);
		}

		private void OnTimer1StateChange(TimerController.TimerState newState)
		{
			if (newState == TimerController.TimerState.Expired && !_starting)
			{
				global::DorlaVia.Utils.Singleton<ServerSpecialOfferManager>.Instance.RemoveSpecialOfferFromList(Timer1.TimerParam);
				Timer1.SignalOnTimerStateChange.RemoveListener(OnTimer1StateChange);
				_timer1Running = false;
			}
		}

		private void OnTimer2StateChange(TimerController.TimerState newState)
		{
			if (newState == TimerController.TimerState.Expired && !_starting)
			{
				global::DorlaVia.Utils.Singleton<ServerSpecialOfferManager>.Instance.RemoveSpecialOfferFromList(Timer2.TimerParam);
				Timer2.SignalOnTimerStateChange.RemoveListener(OnTimer2StateChange);
				_timer2Running = false;
			}
		}
	}
}
