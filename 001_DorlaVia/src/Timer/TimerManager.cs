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

        protected virtual void Update()
        {
            tm.RefreshAll();
        }

        protected virtual void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                tm.Save();
            }
        }

        protected override void OnApplicationQuit()
        {
            tm.Save();
            base.OnApplicationQuit();
        }
    }
}
