/*
 * Static helpers that price timer skips: the diamond cost of skipping the remaining time, and how
 * much time a video skip removes.
 */
using UnityEngine;

namespace Assets.Scripts.Timers
{
    public class TimerConstants
    {
        public static int DiamondPriceForTimeSkip(int timeInSeconds)
        {
            var diamonds = 0;
            // Seconds are rounded up to whole minutes, so 61 seconds counts as 2 minutes.
            var minutes = Mathf.CeilToInt(timeInSeconds / 60f);
            // Each full hour costs 10 diamonds and the leftover minutes are priced by tier.
            // Example: 5400 s is 90 minutes, giving 10 for the hour plus 5 for 30 minutes, 15 in
            // total. Zero seconds falls to the last branch and costs 1.
            if (minutes >= 60)
            {
                var hours = minutes / 60;
                minutes = minutes - hours * 60;
                diamonds += hours * 10;
            }
            

            if (minutes >= 50)
            {
                diamonds += 8;
            }
            else if (minutes >= 40)
            {
                diamonds += 6;
            }
            else if (minutes >= 30)
            {
                diamonds += 5;
            }
            else if (minutes >= 20)
            {
                diamonds += 4;
            }
            else if (minutes >= 10)
            {
                diamonds += 3;
            }
            else if (minutes >= 5)
            {
                diamonds += 2;
            }
            else
            {
                diamonds += 1;
            }
            
            return diamonds;
        }

        public static int DiamondPriceForTimeSkip(double timeInSeconds)
        {
            // The fraction is truncated before rounding up, so 59.9 seconds is priced as 59
            // seconds, which is 1 minute.
            return DiamondPriceForTimeSkip((int) timeInSeconds);
        }

        public static double TimeValueForVideoSkip(double timeInSeconds)
        {
            // Up to 60 whole minutes, a video skip removes the entire remaining time. Above that,
            // it removes a fixed amount chosen by whole hours: for example, 12 hours removes 1
            // hour, and 90 minutes removes 30 minutes.
            var minutes = (int) (timeInSeconds / 60);
            if (minutes <= 60) 
                return timeInSeconds;

            var hours = minutes / 60;
            
            if (hours > 18) 
                return 2 * 60 * 60; // 2h

            if (hours > 13) 
                return 1.5 * 60 * 60; // 1hour 30min

            if (hours > 10) 
                return 1 * 60 * 60; // 1hour

            if (hours > 5) 
                return 45 * 60; // 45min

            return 30 * 60; // 30min
        }
    }
}
