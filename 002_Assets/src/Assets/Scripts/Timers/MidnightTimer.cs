/*
 * Counts down from enabling to the next UTC midnight and shows the formatted remaining time in a
 * TextMeshPro label.
 */
using DorlaVia.Timer;
using DorlaVia.Utils;
using System;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.Timers
{
	public class MidnightTimer : TimerController
	{
		public static readonly string MidnightTimerID = "MidnightTimer";

		public TextMeshProUGUI RemainingTimeText;

		protected override void OnEnable()
		{
			base.OnEnable();
			base.SetTimerID(MidnightTimerID);
			base.ExpireTimer();
			// At 18:30 UTC this gives 24h - 18.5h = 5.5h, so 19800 seconds.
			TimeSpan remainingTime = TimeSpan.FromHours(24.0) - DateTime.UtcNow.TimeOfDay;
			base.StartTimer(remainingTime.TotalSeconds, null);
		}

		public override void UpdateTime()
		{
			RemainingTimeText.text = global::DorlaVia.Utils.Singleton<TimerManager>.Instance.tm.GetTimerExpirationDurationFormat(CurrentTimerInfo);
		}
	}
}
