using System.Collections.Generic;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Objects;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.Timers;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Server.Playfab;
using DorlaVia.Timer;
using DorlaVia.Utils;
using DorlaVia.View.Screen;
using DorlaVia.View.Window;
using I2.Loc;
using PlayFab;
using PlayFab.Json;
using TMPro;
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
        public readonly ChestShopScene Scene;
        public readonly TimerController SlotsTimer;
        public readonly List<string> Reported = new List<string>();

        private static TutorialTask Task(string term)
        {
            var task = ScriptableObject.CreateInstance<TutorialTask>();
            task.TutorialSetups.Add(new TutorialTask.TutorialPart { TutorialTerm = new DorlaVia.I2Utils.I2TermSelector { Term = term } });
            return task;
        }

        public FollowUpTutorialChestScene()
        {
            Scene = new ChestShopScene(1000, 0, false, ChestShopScene.NewChest(ChestID.Tutorial, 30));
            var speedup = Scene.SpeedupWindow();
            speedup.gameObject.AddComponent<Canvas>();
            speedup.TimerDisplay = ChestShopScene.Go("TimerDisplay", speedup.transform);
            speedup.ChestController.ChestTutorial2 = Task("Chest2");
            Scene.ClaimWindow();
            Scene.Window<TutorialMainWindow>(WindowID.TutorialMain, (w, root) =>
            {
                w.gameObject.AddComponent<Canvas>();
                w.TutorialArrow = ChestShopScene.Ui<TutorialArrowController>("Arrow", root);
                w.TutorialHole = ChestShopScene.Go("Hole", root);
                ChestShopScene.Ui<Image>("HoleButton", w.TutorialHole.transform).gameObject.AddComponent<Button>();
                w.SkipButton = ChestShopScene.Ui<Button>("Skip", root);
                w.Continue = ChestShopScene.Ui<Button>("Continue", root);
                w.bck1 = ChestShopScene.Ui<Image>("bck1", root);
                w.bck2 = ChestShopScene.Ui<Image>("bck2", root);
                w.bck3 = ChestShopScene.Ui<Image>("bck3", root);
                w.bck4 = ChestShopScene.Ui<Image>("bck4", root);
                w.pointingbck = ChestShopScene.Ui<Image>("pointingbck", root);
                w.TutorialGuide = ChestShopScene.Go("Guide", root);
                w.TutorialBackground = ChestShopScene.Go("Background", root);
                w.GuideText = ChestShopScene.Ui<Localize>("GuideText", root);
            });
            PlayFabServer.RegisterCloudScript("TutorialFinished", args =>
            {
                foreach (var name in (IEnumerable<object>)args["Tutorials"]) Reported.Add((string)name);
                return null;
            });
            Scene.Answer("AddChestToPlayer", args => new JsonObject
            {
                { "Data", "{\"SlotRewards\":[{\"ChestId\":" + (int)ChestID.Tutorial + ",\"SlotId\":0,\"UT\":30,\"Cards\":[],\"Currs\":[{\"ID\":\"CN\",\"Amount\":50}],\"Gift\":0}]}" },
                { "firstUpdate", -1 }
            });
            Scene.Answer("AddChestTimestamp", args => null);
            Scene.Answer("SkipSlotChest", args => new JsonObject { { "Slot", args["Slot"] } });
            Scene.Answer("OpenChest", args => new JsonObject { { "Slot", args["Slot"] } });
            // The player has won the first match, which gave the tutorial chest.
            GlobalData.StatsData.MatchesWonMultiplayer = 1;
            var slotsTimer = SlotsTimer = ChestShopScene.Timer<TimerController>("ChestSlotsTimer", null);
            UnityEngine.SceneManagement.SceneManager.Register(ScreenIDs.MAIN_SCREEN, () =>
            {
                var screen = ChestShopScene.Go("MainScreen", null, false);
                screen.AddComponent<Canvas>();
                var main = screen.AddComponent<MainScreenController>();
                var slot = ChestShopScene.Go("Slot1", screen.transform, false).AddComponent<LinkedChestTimer>();
                slot.UniqueID = "slot1";
                slot.GroupTimer = slotsTimer;
                slot.OpenButton = ChestShopScene.Ui<Button>("Open", slot.transform);
                slot.PreviewButton = ChestShopScene.Ui<Button>("Preview", slot.transform);
                slot.SkipButton = ChestShopScene.Ui<Button>("Skip", slot.transform);
                slot.ClaimButton = ChestShopScene.Ui<Button>("Claim", slot.transform);
                slot.EmptyChestGO = ChestShopScene.Go("Empty", slot.transform);
                slot.ChestGO = ChestShopScene.Go("Chest", slot.transform);
                slot.ChestImage = ChestShopScene.Ui<Image>("Image", slot.transform);
                slot.NoTimerIco = ChestShopScene.Go("NoTimer", slot.transform);
                slot.TimerText = ChestShopScene.Ui<TextMeshProUGUI>("Time", slot.transform);
                slot.gameObject.SetActive(true);
                main.ChestSlots = new[] { slot };
                main.ChestController = ChestShopScene.Ui<TutorialChestController>("ChestTutorial", screen.transform);
                main.ChestController.ChestTutorial1 = Task("Chest1");
                main.ChestController.ChestTutorial3 = Task("Chest3");
                screen.SetActive(true);
            });
            Singleton<PlayfabManager>.Instance.AddChestToPlayer(ChestSlotID.Slot1, ChestID.Tutorial);
            StandIn.RunFrames(2);
        }

        public void ShowMainScreen()
        {
            Singleton<ScreenManager>.Instance.ChangeScreen(ScreenIDs.MAIN_SCREEN);
            StandIn.RunFrames(10);
        }

        /// <summary>The term of the tutorial step shown, or null.</summary>
        public string Step
        {
            get
            {
                var tutorial = Scene.Opened<TutorialMainWindow>(WindowID.TutorialMain);
                return tutorial == null ? null : tutorial.GuideText.Term;
            }
        }

        /// <summary>The player taps the object that the step points at.</summary>
        public void TapStep()
        {
            Scene.Opened<TutorialMainWindow>(WindowID.TutorialMain).TutorialHole.GetComponentInChildren<Button>().onClick.Invoke();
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
            Assert.NotNull(tutorial.Scene.Opened<BriefcaseSpeedupWindowController>(WindowID.ChestSpeedup));
            Assert.Equal(TimerController.TimerState.Running, tutorial.SlotsTimer.State);
            Assert.Equal("Chest2", tutorial.Step);
            tutorial.TapStep();

            Assert.Null(tutorial.Step);
            Assert.Contains("SkipSlotChest", tutorial.Scene.CloudCalls);
            Assert.NotNull(tutorial.Scene.Opened<ClaimChestController>(WindowID.ClaimChest));
            Assert.Equal(ChestID.Undefined, GlobalData.TruhlyData.Truhla1.ChestID);
            Assert.Equal(new[] { "ChestTutorial1Played", "ChestTutorial2Played" }, tutorial.Reported);
            MetaScene.Restart();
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
            tutorial.SlotsTimer.StartTimer(30, "slot1");
            ChestShopScene.Wait(31);

            tutorial.ShowMainScreen();
            Assert.Equal("Chest3", tutorial.Step);
            tutorial.TapStep();

            Assert.Contains("OpenChest", tutorial.Scene.CloudCalls);
            Assert.NotNull(tutorial.Scene.Opened<ClaimChestController>(WindowID.ClaimChest));
            Assert.Equal(new[] { "ChestTutorial3Played" }, tutorial.Reported);
            Assert.False(GlobalData.HintsData.AllTutorialsPlayed);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
