using System;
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
        private static void TutorialWindow()
        {
            MetaScene.Window<TutorialMainWindow>(WindowID.TutorialMain, (w, child) =>
            {
                w.gameObject.AddComponent<Canvas>();
                w.TutorialArrow = child("Arrow").AddComponent<TutorialArrowController>();
                w.TutorialHole = child("Hole");
                var hole = new GameObject("HoleButton", typeof(RectTransform));
                hole.transform.SetParent(w.TutorialHole.transform);
                hole.AddComponent<Image>();
                hole.AddComponent<Button>();
                w.SkipButton = child("Skip").AddComponent<Button>();
                w.Continue = child("Continue").AddComponent<Button>();
                w.bck1 = child("bck1").AddComponent<Image>();
                w.bck2 = child("bck2").AddComponent<Image>();
                w.bck3 = child("bck3").AddComponent<Image>();
                w.bck4 = child("bck4").AddComponent<Image>();
                w.pointingbck = child("pointingbck").AddComponent<Image>();
                w.TutorialGuide = child("Guide");
                w.TutorialBackground = child("Background");
                w.GuideText = child("GuideText").AddComponent<Localize>();
            });
        }

        private static TutorialTask Task(params string[] terms)
        {
            var task = ScriptableObject.CreateInstance<TutorialTask>();
            foreach (var term in terms)
            {
                var part = new TutorialTask.TutorialPart();
                part.TutorialTerm = new DorlaVia.I2Utils.I2TermSelector { Term = term };
                task.TutorialSetups.Add(part);
            }
            return task;
        }

        /// <summary>
        /// Logged in, with the tutorial window, the upgrade pop-up whose album tutorial holds the
        /// upgrade step, the navigation bar and the main screen; the tutorials that the server
        /// is told of are recorded.
        /// </summary>
        private static List<string> UpgradeScene()
        {
            MetaScene.LogIn(null);
            var reported = new List<string>();
            PlayFabServer.RegisterCloudScript("TutorialFinished", args =>
            {
                foreach (var name in (IEnumerable<object>)args["Tutorials"]) reported.Add((string)name);
                return null;
            });
            PlayFabServer.RegisterCloudScript("TutorialSkip", args =>
            {
                reported.Add("Skip");
                return null;
            });
            MetaScene.Windows();
            TutorialWindow();
            MetaScene.Window<PlayerUpgradeWindowController>(WindowID.PlayerUpgraded, (w, child) =>
            {
                w.ContinueButton = child("Continue").AddComponent<Button>();
                w.gameObject.AddComponent<Canvas>();
                w.AlbumController = child("Tutorial").AddComponent<TutorialAlbumController>();
                w.AlbumController.AlbumTutorial4 = Task("TutUpgradeDone");
            });
            Make<NavigationBarController>("Navigation");
            UnityEngine.SceneManagement.SceneManager.Register(ScreenIDs.MAIN_SCREEN, () => new GameObject("MainScreen").AddComponent<MainScreenController>());
            return reported;
        }

        private static TutorialMainWindow OpenUpgradePopUp()
        {
            Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.PlayerUpgraded);
            StandIn.RunFrames(10);
            return MetaScene.Opened<TutorialMainWindow>(WindowID.TutorialMain);
        }

        [Fact]
        public void TheAlbumTutorialsUpgradeStepWaitsForTheStepBeforeAndItsCompletionIsSaved()
        {
            var reported = UpgradeScene();

            Assert.Null(OpenUpgradePopUp());
            MetaScene.Opened<PlayerUpgradeWindowController>(WindowID.PlayerUpgraded).ContinueButton.onClick.Invoke();
            StandIn.RunFrames(10);

            GlobalData.HintsData.TutorialCompleted(new List<string> { "AlbumTutorial3Played" });
            var tutorial = OpenUpgradePopUp();
            Assert.Equal("TutUpgradeDone", tutorial.GuideText.Term);
            tutorial.TutorialHole.GetComponentInChildren<Button>().onClick.Invoke();
            StandIn.RunFrames(30);
            Assert.Null(MetaScene.Opened<TutorialMainWindow>(WindowID.TutorialMain));
            Assert.Null(MetaScene.Opened<PlayerUpgradeWindowController>(WindowID.PlayerUpgraded));
            Assert.True(GlobalData.HintsData.AlbumTutorial4Played);
            Assert.Equal(new[] { "AlbumTutorial3Played", "AlbumTutorial4Played" }, reported);

            MetaScene.Restart();
            Assert.True(GlobalData.HintsData.AlbumTutorial3Played);
            Assert.True(GlobalData.HintsData.AlbumTutorial4Played);
            Assert.False(GlobalData.HintsData.AlbumTutorial5Played);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void SkippingATutorialMarksEveryTutorialPlayedWithoutEndingTheStep()
        {
            var reported = UpgradeScene();
            GlobalData.HintsData.AlbumTutorial3Played = true;

            OpenUpgradePopUp().SkipButton.onClick.Invoke();
            StandIn.RunFrames(30);

            Assert.Null(MetaScene.Opened<TutorialMainWindow>(WindowID.TutorialMain));
            Assert.NotNull(MetaScene.Opened<PlayerUpgradeWindowController>(WindowID.PlayerUpgraded));
            Assert.True(GlobalData.HintsData.AllGameTutorialPlayed);
            Assert.True(GlobalData.HintsData.ChestTutorial1Played);
            Assert.Equal(new[] { "Skip" }, reported);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
