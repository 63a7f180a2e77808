using DorlaVia.Utils;

namespace DorlaVia.Timer
{
    /// <summary>
    /// The game's timer manager object: holds the timers (tm), checks them for expiry every frame
    /// and saves them when the game pauses or quits.
    /// </summary>
    public class TimerManager : Singleton<TimerManager>
    {
        private const string SaveID = "_tmrs";
        private const string SaveKluc = "cas";

        private ITimerManager _tm;

        public ITimerManager tm
        {
            get
            {
                if (_tm == null)
                {
                    _tm = new LocalTimerManager(SaveID, SaveKluc);
                }

                return _tm;
            }
        }

        /// <summary>
        /// Only the game's timer manager (Instance) checks and saves the timers: another copy would
        /// write over the same save.
        /// </summary>
        protected virtual void Update()
        {
            if (Instance == this)
            {
                tm.RefreshAll();
            }
        }

        protected virtual void OnApplicationPause(bool paused)
        {
            if (paused && Instance == this)
            {
                tm.Save();
            }
        }

        protected override void OnApplicationQuit()
        {
            if (Instance == this)
            {
                tm.Save();
            }

            base.OnApplicationQuit();
        }
    }
}
