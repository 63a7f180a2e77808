using System;
using System.Globalization;

namespace DorlaVia.Notifications
{
    /// <summary>
    /// When a notification fires: once or repeating, after some seconds or at a date and time.
    /// </summary>
    [Serializable]
    public struct ScheduleSetup
    {
        public ScheduleTypes Type;
        public int FirstTriggerInSeconds;
        public DateTime FirstTrigger;
        public int IntervalSeconds;

        /// <summary>
        /// Once, after the given seconds from now (a part of a second counts as a whole one).
        /// </summary>
        public ScheduleSetup(double secondsFromNow)
        {
            Type = ScheduleTypes.SingleAfterSeconds;
            FirstTriggerInSeconds = (int)Math.Ceiling(secondsFromNow);
            FirstTrigger = default(DateTime);
            IntervalSeconds = 0;
        }

        /// <summary>
        /// The schedule as a text for the log.
        /// </summary>
        public string PrintSchedule()
        {
            switch (Type)
            {
                case ScheduleTypes.SingleAfterSeconds:
                    return string.Format(CultureInfo.InvariantCulture, "fire once after {0} s", FirstTriggerInSeconds);
                case ScheduleTypes.SingleByDateTime:
                    return string.Format(CultureInfo.InvariantCulture, "fire once at {0:u}", FirstTrigger);
                case ScheduleTypes.RepeatingAfterSeconds:
                    return string.Format(CultureInfo.InvariantCulture, "fire after {0} s, then every {1} s", FirstTriggerInSeconds, IntervalSeconds);
                case ScheduleTypes.RepeatingByDateTime:
                    return string.Format(CultureInfo.InvariantCulture, "fire at {0:u}, then every {1} s", FirstTrigger, IntervalSeconds);
                default:
                    return Type.ToString();
            }
        }
    }
}
