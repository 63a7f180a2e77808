/*
 * Tests local notification presets, notification click tracking, the server registration of the
 * push token and advertising ID, and Facebook sharing and login. Presets are scheduled through
 * Manager.Instance from the game's timers, chest and currency state. This happens when the
 * notifications object starts and when the application pauses, and the background presets are
 * cancelled on resume. Scheduled reads what is pending. The other tests check what the server,
 * Facebook and Firebase Analytics receive after logins, shares and button clicks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Mobile;
using Assets.Scripts.Mobile.Facebook;
using Assets.Scripts.Mobile.Notifications;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.BuildHelper;
using DorlaVia.I2Utils;
using DorlaVia.Notifications;
using DorlaVia.Notifications.Push;
using DorlaVia.Server;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using Facebook.Unity;
using Firebase.Analytics;
using Host;
using I2.Loc;
using PlayFab;
using Social.Sharing;
using UnityEngine;
using UTNotifications;
using Xunit;
using Button = UnityEngine.UI.Button;

namespace Game.Tests
{
    public class NotificationsAndSharingTests : EngineTest
    {
        /// <summary>
        /// Builds a preset of the given type with its id and the moment at which it is scheduled.
        /// </summary>
        private static T Preset<T>(int id, ScheduleModes mode) where T : LocalNotificationPreset
        {
            var preset = ScriptableObject.CreateInstance<T>();
            preset.UniqueID = id;
            preset.ScheduleMode = mode;
            return preset;
        }

        /// <summary>The scheduled notifications: id and seconds until they fire.</summary>
        private static Dictionary<int, int> Scheduled()
        {
            // Ceiling rounds the time left up, so a notification due in 599.98 seconds, after a
            // moment of its 600 has passed, reads 600.
            return Manager.Instance.ScheduledNotifications.ToDictionary(n => n.Id, n => (int)Math.Ceiling((n.TriggerDateTime - DateTime.Now).TotalSeconds));
        }

        [Fact]
        public void PresetsAreScheduledFromTheGameStateAtStartAndWhileInTheBackground()
        {
            // The game's state: the free chest opens in 10 minutes, no chest is opening while a slot
            // holds one, 30 of 50 food, and the daily reward waits, opened 10 hours ago.
            var timers = TimerManager.Instance.tm;
            // The free chest timer runs 600 seconds, the delay its preset is expected to use.
            timers.CreateTimer("FreeChest", 600);
            timers.CreateTimer("Daily", 60);
            // The daily timer is expired right away, so the daily reward is waiting.
            timers.SetExpiredIfRunning("Daily");
            // Opened 10 hours before now: the daily notification is expected 14 hours ahead, 24
            // hours after the opening.
            DailyRewardNotificationPreset.DailyRewardOpenedTicks = timers.GetCurrentTicks() - TimeSpan.FromHours(10).Ticks;
            // A silver chest in slot 1 with no "ChestOpening" timer is the case the
            // no-chest-opening preset reacts to.
            GlobalData.TruhlyData.Truhla1.ChestID = ChestID.Silver;
            // 30 EP, the 30 of 50 food that the food-full preset counts from.
            PlayfabManager.Currencies = new Dictionary<string, int> { { "EP", 30 } };
            Scenes.MakeWallet();
            var game = Make<Assets.Scripts.Core.Game>();
            var daily = new GameObject("DailyRewards");
            // Fields are set while the object is inactive, so the manager starts with its timer in
            // place.
            daily.SetActive(false);
            var dailyRewards = daily.AddComponent<DailyRewardsManager>();
            dailyRewards.DailyTimer = daily.AddComponent<TimerController>();
            dailyRewards.DailyTimer.TimerID = "Daily";
            daily.SetActive(true);
            game.RegisterDailyRewardsManager(dailyRewards);
            // Scheduled before the presets start, and absent from the first assert, so it is gone
            // by the time presets are scheduled at start.
            Manager.Instance.ScheduleNotification(60, "Left from the last run", "", 99);

            var freeChest = Preset<FreeChestNotificationPreset>(2, ScheduleModes.OnGameStart);
            freeChest.FreeChestFirstTimerID = "FreeChest";
            freeChest.TrackingID = "free_chest";
            var opened = Preset<OpenedChestNotificationPreset>(3, ScheduleModes.OnGameStart);
            opened.ChestOpeningTimerID = "ChestOpening";
            var noOpening = Preset<NoChestOpeningNotificationPreset>(4, ScheduleModes.OnSwitchToBackground);
            noOpening.ChestOpeningTimerID = "ChestOpening";
            var go = new GameObject("Notifications");
            go.SetActive(false);
            // The component is added while the object is inactive, so the presets are in place
            // before it starts.
            go.AddComponent<NotificationsManager>().NotificationPresets = new LocalNotificationPreset[]
            {
                Preset<DailyRewardNotificationPreset>(1, ScheduleModes.OnGameStart), freeChest, opened, noOpening,
                Preset<FoodIsFullNotificationPreset>(5, ScheduleModes.OnSwitchToBackground)
            };
            go.AddComponent<NotificationClickedTracker>();
            go.SetActive(true);
            StandIn.RunFrame();

            // At start, only the OnGameStart presets with something to wait for are scheduled:
            // daily (1) and free chest (2); the opened-chest preset (3) has no opening timer and
            // schedules nothing.
            Assert.Equal(new Dictionary<int, int> { { 1, 14 * 3600 }, { 2, 600 } }, Scheduled());
            StandIn.ApplicationPause(true);
            // Pausing adds the background presets: no chest opening (4) at 30 s, and food full (5)
            // at 20 × 180 s, from the 20 missing food of 50.
            Assert.Equal(new Dictionary<int, int> { { 1, 14 * 3600 }, { 2, 600 }, { 4, 30 }, { 5, 20 * 180 } }, Scheduled());
            StandIn.ApplicationPause(false);
            // Resuming removes the background notifications and keeps those scheduled at start.
            Assert.Equal(new[] { 1, 2 }, Scheduled().Keys.OrderBy(id => id));

            Manager.Instance.StandInClickNotification(2);
            // A click is logged exactly once, with the preset's TrackingID as its id.
            var clicked = Assert.Single(FirebaseAnalytics.StandInEvents, e => e.Name == "notification_clicked");
            Assert.Equal("free_chest", clicked.Parameters["id"]);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AnEmptyPresetSlotDoesNotStopTheCancellingOfBackgroundNotificationsOnResume()
        {
            Scenes.MakeWallet();
            var go = new GameObject("Notifications");
            go.SetActive(false);
            // A null slot comes before the real preset; the manager passes over it both when
            // scheduling and when cancelling.
            go.AddComponent<NotificationsManager>().NotificationPresets = new LocalNotificationPreset[]
            {
                null, Preset<FoodIsFullNotificationPreset>(5, ScheduleModes.OnSwitchToBackground)
            };
            go.SetActive(true);
            StandIn.RunFrame();

            StandIn.ApplicationPause(true);
            Assert.Contains(5, Scheduled().Keys);
            StandIn.ApplicationPause(false);
            // Nothing is left after resume: the null slot did not stop the food-full notification
            // from being cancelled.
            Assert.Empty(Scheduled());
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void AfterTheLoginThePushTokenAndTheAdvertisingIdReachTheServer()
        {
            var server = new GameObject("PlayfabManager");
            // Components are added while the object is inactive, so all are in place before any of
            // them starts on activation.
            server.SetActive(false);
            var playfab = server.AddComponent<PlayfabManager>();
            server.AddComponent<PlayfabManagerExtensions>();
            server.AddComponent<RegisterPushNotifications>();
            server.AddComponent<AdvertiserIDRegistration>();
            server.AddComponent<NotificationsManager>();
            server.SetActive(true);
            StandIn.RunFrame();

            // The token comes before the login: it waits for it.
            Manager.Instance.StandInSendRegistrationId("FCM", "push-token");
            playfab.Login();
            // RunUntil returns whether the login completed within the limit.
            Assert.True(StandIn.RunUntil(() => playfab.IsLoggedIn, 10));
            StandIn.RunFrames(2);

            // The token sent before the login is passed to the server after it.
            Assert.Equal("push-token", PlayFabServer.GetPushToken(playfab.PlayfabId));
            // The advertising ID registration leaves its done flag in PlayerPrefs.
            Assert.Equal(1, PlayerPrefs.GetInt("AAID_reg_done"));
        }

        [Fact]
        public void ACardIsSharedAsTheLinkOfItsPageAndTheAnswerIsReported()
        {
            var sharing = Make<ShadowDeckSharingManager>();
            sharing.ShareCardDetail(CardID.Troll_0, 3);
            // The link is RootURL plus "v1/html/", the card ID and the level in two digits: 3
            // becomes "03", while 12 stays "12".
            Assert.Equal(new Uri(sharing.RootURL + "v1/html/Troll_0_03.html"), FB.StandInLastSharedLink);

            // The first share was not accepted; this one is.
            FB.StandInPlayerAccepts = true;
            sharing.ShareCardDetail(CardID.Troll_0, 12);
            Assert.EndsWith("/Troll_0_12.html", FB.StandInLastSharedLink.ToString());

            var results = FirebaseAnalytics.StandInEvents.Where(e => e.Name == "shared_card_detail").Select(e => Convert.ToDouble(e.Parameters["success"]));
            // One event per share, with success 0 for the declined share and 1 for the accepted
            // one.
            Assert.Equal(new[] { 0d, 1d }, results);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void FacebookLoginAndLogoutButtonsReachFacebookAndTheStateIsShown()
        {
            var game = Make<Assets.Scripts.Core.Game>();
            // Game's GameVersion is set through Scenes.Set before FacebookManager is made.
            Scenes.Set(game, "GameVersion", ScriptableObject.CreateInstance<GameVersion>());
            var facebook = Make<FacebookManager>();
            var stateObject = new GameObject("State");
            stateObject.SetActive(false);
            var state = stateObject.AddComponent<FacebookLoginStateDisplay>();
            state.Unavailable = new I2TermSelector { Term = "Facebook/Unavailable" };
            state.LoggedOut = new I2TermSelector { Term = "Facebook/LoggedOut" };
            state.LoggingIn = new I2TermSelector { Term = "Facebook/LoggingIn" };
            state.LoggedIn = new I2TermSelector { Term = "Facebook/LoggedIn" };
            stateObject.SetActive(true);
            var login = new GameObject("Login", typeof(Button)).AddComponent<FacebookLoginButton>().GetComponent<Button>();
            var logout = new GameObject("Logout", typeof(Button)).AddComponent<FacebookLogoutButton>().GetComponent<Button>();
            // Right after creation the manager is initialized and logged out, so only the login
            // button is usable.
            Assert.Equal(FacebookState.Initialized, facebook.State);
            Assert.Equal("Facebook/LoggedOut", state.GetComponent<Localize>().Term);
            Assert.True(login.interactable);
            Assert.False(logout.interactable);

            // The player cancels the first login, then accepts.
            login.onClick.Invoke();
            // A cancelled login leaves the state logged out.
            Assert.Equal("Facebook/LoggedOut", state.GetComponent<Localize>().Term);
            FB.StandInPlayerAccepts = true;
            login.onClick.Invoke();
            Assert.True(FB.IsLoggedIn);
            Assert.Equal("Facebook/LoggedIn", state.GetComponent<Localize>().Term);
            // Once logged in, the buttons swap: login is off and logout is on.
            Assert.False(login.interactable);
            Assert.True(logout.interactable);

            logout.onClick.Invoke();
            Assert.False(FB.IsLoggedIn);
            Assert.Equal("Facebook/LoggedOut", state.GetComponent<Localize>().Term);
            Assert.True(login.interactable);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
