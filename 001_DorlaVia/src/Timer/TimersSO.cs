using System;
using System.Collections.Generic;
using DorlaVia.Saving;

namespace DorlaVia.Timer
{
    /// <summary>
    /// Save object of the timer manager: every running and expired timer, so that timers go on
    /// across a restart of the game.
    /// </summary>
    [Serializable]
    public class TimersSO : ASaveObject
    {
        public List<TimerInfoSO> Timers;

        public override void WriteDefaults()
        {
            Timers = new List<TimerInfoSO>();
        }
    }
}
