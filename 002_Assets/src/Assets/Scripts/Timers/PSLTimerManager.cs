/*
 * Timer manager subclass that holds the server special-offer timer slots and exposes them
 * statically.
 */
using DorlaVia.Timer;
using DorlaVia.Utils;

namespace Assets.Scripts.Timers
{
	public class PSLTimerManager : TimerManager
	{
		public ServerSpecialOfferTimers ServerSpecialOfferTimers;

		/// <summary>
		/// Null when there is no TimerManager singleton; otherwise casts that singleton to
		/// PSLTimerManager.
		/// </summary>
		public static ServerSpecialOfferTimers ServerSpecialOfferTimersRef => (!(global::DorlaVia.Utils.Singleton<TimerManager>.Instance != null)) ? null : ((PSLTimerManager)global::DorlaVia.Utils.Singleton<TimerManager>.Instance).ServerSpecialOfferTimers;
	}
}
