/*
 * Tests the album tutorial step shown on the player upgrade pop-up. The step appears only once the
 * earlier album step is played, and ending it closes both windows and saves and reports its
 * completion. Skipping instead marks the tutorials played. The helpers build the tutorial window
 * and the upgrade pop-up, record what the server's tutorial cloud scripts receive, and open the
 * pop-up on the root of WindowManager. OpenUpgradePopUp then returns the tutorial window if it
 * opened, or null.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Screens.MainScreen;
using Assets.Scripts.Graphic.Navigation;
using Assets.Scripts.Objects;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using Host;
using I2.Loc;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MetaTutorialTests : EngineTest
    {
        /// <summary>The tutorial window, as its prefab holds it, under a canvas.</summary>
        internal static void TutorialWindow()
        {
            Window<TutorialMainWindow>(WindowID.TutorialMain, w =>
            {
                // A Canvas on the window itself, as the prefab has it.
                w.gameObject.AddComponent<Canvas>();
                w.TutorialArrow = Scenes.Child<TutorialArrowController>(w, "Arrow");
                w.TutorialHole = Part(w, "Hole");
                // The hole's button is what the test clicks to end the step.
                Scenes.Child<Image>(w.TutorialHole.transform, "HoleButton").gameObject.AddComponent<Button>();
                w.SkipButton = Scenes.Child<Button>(w, "Skip");
                w.Continue = Scenes.Child<Button>(w, "Continue");
                w.bck1 = Scenes.Child<Image>(w, "bck1");
                w.bck2 = Scenes.Child<Image>(w, "bck2");
                w.bck3 = Scenes.Child<Image>(w, "bck3");
                w.bck4 = Scenes.Child<Image>(w, "bck4");
                w.pointingbck = Scenes.Child<Image>(w, "pointingbck");
                w.TutorialGuide = Part(w, "Guide");
                w.TutorialBackground = Part(w, "Background");
                w.GuideText = Scenes.Child<Localize>(w, "GuideText");
            });
        }

        /// <summary>A tutorial with one step, shown with the given term.</summary>
        internal static TutorialTask Task(string term)
        {
            var task = ScriptableObject.CreateInstance<TutorialTask>();
            // One part with the given term, which the guide text then shows.
            task.TutorialSetups.Add(new TutorialTask.TutorialPart { TutorialTerm = new DorlaVia.I2Utils.I2TermSelector { Term = term } });
            return task;
        }

        /// <summary>The tutorials that the server is told of, finished or skipped ("Skip"), as they are told.</summary>
        internal static List<string> ReportedTutorials()
        {
            // Both cloud scripts add to this one list as they are called, so it holds the reports
            // in arrival order; each returns null as its answer.
            var reported = new List<string>();
            PlayFabServer.RegisterCloudScript("TutorialFinished", args =>
            {
                // "Tutorials" arrives as a sequence of objects, and each is added by name.
                foreach (var name in (IEnumerable<object>)args["Tutorials"]) reported.Add((string)name);
                return null;
            });
            PlayFabServer.RegisterCloudScript("TutorialSkip", args =>
            {
                reported.Add("Skip");
                return null;
            });
            return reported;
        }

        /// <summary>
        /// Logged in, with the tutorial window, the upgrade pop-up whose album tutorial holds the
        /// upgrade step, the navigation bar and the main screen; the tutorials that the server
        /// is told of are recorded.
        /// </summary>
        private static List<string> UpgradeScene()
        {
            LogIn(null);
            var reported = ReportedTutorials();
            GameWindows();
            TutorialWindow();
            Window<PlayerUpgradeWindowController>(WindowID.PlayerUpgraded, w =>
            {
                w.ContinueButton = Scenes.Child<Button>(w, "Continue");
                w.gameObject.AddComponent<Canvas>();
                w.AlbumController = Scenes.Child<TutorialAlbumController>(w, "Tutorial");
                // Album tutorial step 4 is the one shown on this pop-up, with the term
                // "TutUpgradeDone".
                w.AlbumController.AlbumTutorial4 = Task("TutUpgradeDone");
            });
            Make<NavigationBarController>("Navigation");
            UnityEngine.SceneManagement.SceneManager.Register(ScreenIDs.MAIN_SCREEN, () => new GameObject("MainScreen").AddComponent<MainScreenController>());
            return reported;
        }

        private static TutorialMainWindow OpenUpgradePopUp()
        {
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.PlayerUpgraded);
            // Ten frames let the pop-up open and start any tutorial; the result is null if no
            // tutorial window opened.
            StandIn.RunFrames(10);
            return Opened<TutorialMainWindow>(WindowID.TutorialMain);
        }

        [Fact]
        public void TheAlbumTutorialsUpgradeStepWaitsForTheStepBeforeAndItsCompletionIsSaved()
        {
            var reported = UpgradeScene();

            // AlbumTutorial3 is not played yet, so no tutorial opens with the pop-up.
            Assert.Null(OpenUpgradePopUp());
            Opened<PlayerUpgradeWindowController>(WindowID.PlayerUpgraded).ContinueButton.onClick.Invoke();
            StandIn.RunFrames(10);

            // Marking step 3 through TutorialCompleted also reports it to the server, which gives
            // the first entry expected in reported.
            GlobalData.HintsData.TutorialCompleted(new List<string> { "AlbumTutorial3Played" });
            var tutorial = OpenUpgradePopUp();
            Assert.Equal("TutUpgradeDone", tutorial.GuideText.Term);
            tutorial.TutorialHole.GetComponentInChildren<Button>().onClick.Invoke();
            // Frames for the step to end, for both windows to close and for the report to arrive.
            StandIn.RunFrames(30);
            Assert.Null(Opened<TutorialMainWindow>(WindowID.TutorialMain));
            Assert.Null(Opened<PlayerUpgradeWindowController>(WindowID.PlayerUpgraded));
            Assert.True(GlobalData.HintsData.AlbumTutorial4Played);
            // Reports come in order: step 3, then step 4 when its hole is clicked.
            Assert.Equal(new[] { "AlbumTutorial3Played", "AlbumTutorial4Played" }, reported);

            Restart();
            Assert.True(GlobalData.HintsData.AlbumTutorial3Played);
            Assert.True(GlobalData.HintsData.AlbumTutorial4Played);
            // Only the played steps were saved; step 5 stays unplayed.
            Assert.False(GlobalData.HintsData.AlbumTutorial5Played);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void SkippingATutorialMarksEveryTutorialPlayedWithoutEndingTheStep()
        {
            var reported = UpgradeScene();
            // Set directly, so nothing is reported for step 3 and reported holds only the skip.
            GlobalData.HintsData.AlbumTutorial3Played = true;

            OpenUpgradePopUp().SkipButton.onClick.Invoke();
            StandIn.RunFrames(30);

            Assert.Null(Opened<TutorialMainWindow>(WindowID.TutorialMain));
            // Skipping closes the tutorial but leaves the upgrade pop-up open.
            Assert.NotNull(Opened<PlayerUpgradeWindowController>(WindowID.PlayerUpgraded));
            Assert.True(GlobalData.HintsData.AllGameTutorialPlayed);
            // Skipping marks every tutorial as played, including unrelated chest ones.
            Assert.True(GlobalData.HintsData.ChestTutorial1Played);
            Assert.Equal(new[] { "Skip" }, reported);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
