/*
 * Choose when notifications are scheduled and whether each fires once or repeats, by delay or by
 * date.
 */
namespace DorlaVia.Notifications
{
    public enum ScheduleModes {
        DoNotSchedule,
        OnGameStart,
        OnSwitchToBackground
    }
    public enum ScheduleTypes {
        SingleAfterSeconds,
        SingleByDateTime,
        RepeatingAfterSeconds,
        RepeatingByDateTime
    }
}
