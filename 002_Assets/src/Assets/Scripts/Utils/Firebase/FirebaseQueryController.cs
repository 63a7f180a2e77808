/*
 * Static holder of event name strings and of logging entry points for tutorial progress, match
 * start and end, player upgrades, currency spending and briefcases. Every Log method shown has an
 * empty body, so a call changes no state.
 */
using Assets.Scripts.SoccerMatchManager;
using UnityEngine;

namespace Assets.Scripts.Utils.Firebase
{
    public static class FirebaseQueryController
    {
        /// <summary>
        /// These names are public static fields, not constants, so any code can reassign them at
        /// runtime; none of the methods here reads them.
        /// </summary>
        public static string TutorialStepBaseString = "tutorial_step_";
        public static string MatchStartBaseString = "match_start_";
        public static string MatchEndBaseString = "match_end_";
        public static string SkipPlayerUpgradeString = "player_upgrade_speeded_up";
        public static string BriefcaseOpenedString = "briefcase_opened";
        public static string BriefcasePurchasedString = "briefcase_purchased";
        
        // Tutorial
        public static void LogTutorialStart()
        {
            
        }
        
        public static void LogTutorialEnd()
        {
        }
        
        public static void LogTutorialStep(int step)
        {
            
        }
        
        // General play
        public static void LogMatchStart(int level, string character, int numOfStars, bool replayed)
        {
        }

        
        public static void LogMatchEnd(int level, string character, int numOfStars, int goalsOpponent, int goalsPlayer, bool replayed, MatchManager.Result matchResult)
        {
        }
        
        // Player Card logic
        public static void LogPlayerUpgrade(int quality, string character, int price)
        {
        }

        // Spend Currency
        public static void LogVirtualCurrencyUsage(string itemName, string currencyName, int value)
        {
        }

        public static void LogBriefcaseOpened(string briefcaseName)
        {
        }

        public static void LogBriefcasePurchased(string briefcaseName, string currencyName, int price)
        {
        }
    }
}
