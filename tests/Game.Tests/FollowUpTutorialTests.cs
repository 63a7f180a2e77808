/*
 * Builds the chest tutorial's scene and drives its three steps. The scene class's constructor puts
 * a tutorial chest in the first slot through the server and registers the answers for the chest
 * calls. It then registers a factory that builds the main screen with steps 1 and 3 when the
 * screen changes. ShowMainScreen must run before Step and TapStep, which read the opened tutorial
 * window. The first test plays steps 1 and 2 from fresh hints. The second marks them played and
 * lets the slot timer run out, then plays step 3. Both check the windows opened, the cloud calls
 * made and the tutorials reported; the first also checks the hint flags saved across a restart.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Screen;
using DorlaVia.View.Window;
using Host;
using PlayFab.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The chest tutorial as the main screen runs it: a tutorial chest in the first slot, the main
    /// screen with its slot and its part of the chest tutorial (steps 1 and 3), the speed-up window
    /// with step 2, the claim window and the tutorial window; the tutorials the server is told of
    /// are recorded.
    /// </summary>
    internal class FollowUpTutorialChestScene
    {
        /// <summary>
        /// Holds the cloud calls the client made (CloudCalls), which the tests check by name.
        /// </summary>
        public readonly ChestShopScene Scene;
        /// <summary>
        /// One timer shared by the constructor and the main screen's slot, so a test can start it
        /// and read its state.
        /// </summary>
        public readonly TimerController SlotsTimer;
        /// <summary>
        /// The tutorial names reported to the server, in the order they were sent.
        /// </summary>
        public readonly List<string> Reported;

        public FollowUpTutorialChestScene()
        {
            Scene = new ChestShopScene(1000, 0, false, ChestShopScene.NewChest(ChestID.Tutorial, 30));
            var speedup = ChestShopScene.SpeedupWindow();
            speedup.gameObject.AddComponent<Canvas>();
            speedup.TimerDisplay = EngineTest.Part(speedup, "TimerDisplay");
            // Step 2's task sits on the speed-up window's chest controller, so it can only show
            // once that window is open.
            speedup.ChestController.ChestTutorial2 = MetaTutorialTests.Task("Chest2");
            ChestShopScene.ClaimWindow();
            MetaTutorialTests.TutorialWindow();
            Reported = MetaTutorialTests.ReportedTutorials();
            // Answers with the tutorial chest in slot 0, carrying 50 CN.
            Scene.Answer("AddChestToPlayer", args => new JsonObject
            {
                { "Data", "{\"SlotRewards\":[{\"ChestId\":" + (int)ChestID.Tutorial + ",\"SlotId\":0,\"UT\":30,\"Cards\":[],\"Currs\":[{\"ID\":\"CN\",\"Amount\":50}],\"Gift\":0}]}" },
                { "firstUpdate", -1 }
            });
            Scene.Answer("AddChestTimestamp", args => null);
            // Both answers echo back the Slot they were sent.
            Scene.Answer("SkipSlotChest", args => new JsonObject { { "Slot", args["Slot"] } });
            Scene.Answer("OpenChest", args => new JsonObject { { "Slot", args["Slot"] } });
            // The player has won the first match, which gave the tutorial chest.
            GlobalData.StatsData.MatchesWonMultiplayer = 1;
            // Also held as a local, which the factory captures, so every main screen it builds
            // gets this same timer in its slot.
            var slotsTimer = SlotsTimer = Scenes.MakeTimer<TimerController>(null, "ChestSlotsTimer");
            // Builds the screen inactive, sets its slot and its step 1 and 3 tasks, then activates
            // it so its startup sees them.
            UnityEngine.SceneManagement.SceneManager.Register(ScreenIDs.MAIN_SCREEN, () =>
            {
                var main = Scenes.Inactive<MainScreenController>("MainScreen");
                main.gameObject.AddComponent<Canvas>();
                main.ChestSlots = new[] { ChestShopScene.Slot(1, slotsTimer, main) };
                main.ChestController = Scenes.Child<TutorialChestController>(main, "ChestTutorial");
                main.ChestController.ChestTutorial1 = MetaTutorialTests.Task("Chest1");
                main.ChestController.ChestTutorial3 = MetaTutorialTests.Task("Chest3");
                main.gameObject.SetActive(true);
            });
            Singleton<PlayfabManager>.Instance.AddChestToPlayer(ChestSlotID.Slot1, ChestID.Tutorial);
            // Two frames let the AddChestToPlayer answer fill the slot.
            StandIn.RunFrames(2);
        }

        public void ShowMainScreen()
        {
            // The screen's transition, then its tutorial window.
            Singleton<ScreenManager>.Instance.ChangeScreen(ScreenIDs.MAIN_SCREEN);
            // Thirty frames cover the transition and the tutorial window opening after it.
            StandIn.RunFrames(30);
        }

        /// <summary>The term of the tutorial step shown, or null.</summary>
        public string Step
        {
            get
            {
                var tutorial = EngineTest.Opened<TutorialMainWindow>(WindowID.TutorialMain);
                // Null while no tutorial window is open; the tests use this to see that the
                // tutorial has ended.
                return tutorial == null ? null : tutorial.GuideText.Term;
            }
        }

        /// <summary>The player taps the object that the step points at.</summary>
        public void TapStep()
        {
            // Needs an open tutorial window; the tap goes through the button under its
            // TutorialHole, then ten frames let the opened windows and server answers settle.
            EngineTest.Opened<TutorialMainWindow>(WindowID.TutorialMain).TutorialHole.GetComponentInChildren<Button>().onClick.Invoke();
            StandIn.RunFrames(10);
        }
    }

    public class FollowUpTutorialChestTests : EngineTest
    {
        [Fact]
        public void TheMainScreenStartsTheChestTutorialWhoseStepsOpenTheTutorialChest()
        {
            var tutorial = new FollowUpTutorialChestScene();

            tutorial.ShowMainScreen();
            Assert.Equal("Chest1", tutorial.Step);
            tutorial.TapStep();
            Assert.NotNull(Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup));
            // Step 1's tap starts the slot's unlock timer as well as opening the speed-up window.
            Assert.Equal(TimerController.TimerState.Running, tutorial.SlotsTimer.State);
            Assert.Equal("Chest2", tutorial.Step);
            tutorial.TapStep();

            Assert.Null(tutorial.Step);
            // Step 2 skips the chest's wait through SkipSlotChest and opens the claim window,
            // leaving the first slot empty.
            Assert.Contains("SkipSlotChest", tutorial.Scene.CloudCalls);
            Assert.NotNull(Opened<ClaimChestController>(WindowID.ClaimChest));
            Assert.Equal(ChestID.Undefined, GlobalData.TruhlyData.Truhla1.ChestID);
            Assert.Equal(new[] { "ChestTutorial1Played", "ChestTutorial2Played" }, tutorial.Reported);
            // Restart clears the hint data held in memory, so these flags are read back from what
            // was saved.
            Restart();
            Assert.True(GlobalData.HintsData.ChestTutorial2Played);
            Assert.False(GlobalData.HintsData.ChestTutorial3Played);
            Assert.False(GlobalData.HintsData.AllTutorialsPlayed);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TheThirdStepClaimsTheUnlockedTutorialChestWhenTheMainScreenShows()
        {
            var tutorial = new FollowUpTutorialChestScene();
            GlobalData.HintsData.ChestTutorial1Played = true;
            GlobalData.HintsData.ChestTutorial2Played = true;
            // Started with 30 and then waited 31, so the slot's unlock has run out before the
            // screen shows.
            tutorial.SlotsTimer.StartTimer(30, "slot1");
            ChestShopScene.Wait(31);

            tutorial.ShowMainScreen();
            Assert.Equal("Chest3", tutorial.Step);
            tutorial.TapStep();

            // An unlocked chest is opened through OpenChest rather than skipped.
            Assert.Contains("OpenChest", tutorial.Scene.CloudCalls);
            Assert.NotNull(Opened<ClaimChestController>(WindowID.ClaimChest));
            // Steps 1 and 2 were set in memory only, so step 3 is the only tutorial reported.
            Assert.Equal(new[] { "ChestTutorial3Played" }, tutorial.Reported);
            Assert.False(GlobalData.HintsData.AllTutorialsPlayed);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
