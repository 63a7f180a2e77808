/*
 * Holds one shared set of references to the game's screen, window, daily-reward and achievement
 * managers, plus the game version. Each manager reference comes from the Inspector, or from a
 * Register method that overwrites it during setup. The static accessors read these references
 * through the singleton Instance and return null when no Instance exists. So callers that read
 * them before registration get whatever value was serialized, which may be null. RegisterComponent
 * fetches a component of the requested type on the singleton's object, or adds one if none is
 * there.
 */
using UnityEngine;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using DorlaVia.View.Screen;
using DorlaVia.BuildHelper;
using DorlaVia.ExtensionMethods;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Unlockables.Achievements;
using Assets.Scripts.Mobile;

namespace Assets.Scripts.Core
{
    public class Game : Singleton<Game>
    {
        [SerializeField] private GameVersion GameVersion;

        [SerializeField] private ScreenManager ScreenManager;
        [SerializeField] private WindowManager WindowManager;
        [SerializeField] private WindowExtensions WindowExtensions;
        [SerializeField] private DailyRewardsManager DailyRewardsManager;
        [SerializeField] private AAchievementsManager AchievementsManager;

        protected Game() { } // guarantee this will be always a singleton only - can't use the constructor!


        //---Register On Objects Setup----------

        public void RegisterWindowManager(WindowManager windowManager)
        {
            // Registration replaces any reference assigned in the Inspector, and the last call
            // wins. The other Register methods behave the same way.
            this.WindowManager = windowManager;
        }

        public void RegisterWindowExtensions(WindowExtensions windowExtensions)
        {
            this.WindowExtensions = windowExtensions;
        }

        public void RegisterScreenManager(ScreenManager screenManager)
        {
            this.ScreenManager = screenManager;
        }

        public void RegisterDailyRewardsManager(DailyRewardsManager dailyRewardsManager)
        {
            this.DailyRewardsManager = dailyRewardsManager;
        }

        public void RegisterAchievementsManager(AAchievementsManager achievementsManager)
        {
            this.AchievementsManager = achievementsManager;
        }

        //---------------------------------------

        public static T RegisterComponent<T>(out bool newlyAdded) where T : Component
        {
            // The out flag comes straight from GetOrAddComponent, so callers can run one-time
            // setup only when the component is newly added.
            return Instance.GetOrAddComponent<T>(out newlyAdded);
        }

        public static T RegisterComponent<T>() where T : Component
        {
            return Instance.GetOrAddComponent<T>();
        }

        public static WindowManager WindowMgr
        {
            // Callers still need their own null check, because the result is null both when no
            // Instance exists and when nothing was assigned or registered.
            get { return Instance != null ? Instance.WindowManager : null; }
        }

        public static ScreenManager ScreenMgr
        {
            get { return Instance != null ? Instance.ScreenManager : null; }
        }

        public static WindowExtensions WindowExt
        {
            get { return Instance != null ? Instance.WindowExtensions : null; }
        }

		public static DailyRewardsManager DailyRewardsMgr
		{
			get { return Instance != null ? Instance.DailyRewardsManager : null; }
		}

        public static AAchievementsManager AchievementsMgr
        {
            get { return Instance != null ? Instance.AchievementsManager : null; }
        }

        //---------------------------------------

        public static GameVersion Version
        {
            // The version has no Register method, so it comes only from the serialized field.
            get { return Instance != null ? Instance.GameVersion : null; }
        }
    }
}
