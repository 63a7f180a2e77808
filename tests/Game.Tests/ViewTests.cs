/*
 * Tests for the screen and window managers, driven frame by frame on a scene built in code. Probe
 * subclasses of the screen and window controllers count the callbacks that the managers make. Boot
 * registers the two screen scenes and a Main scene that builds the managers, loads Main, then
 * registers an animated window prefab under a Resources path. The helpers ChangeTo, Open and
 * CloseAll request a change and then step frames until it has completed, so each test reads state
 * only after the managers have settled.
 */
using System.Collections;
using System.Collections.Generic;
using DorlaVia.DataStructures.MinMax;
using DorlaVia.View.Screen;
using DorlaVia.View.Screen.ScreenTransition;
using DorlaVia.View.Screen.ScreenTransition.transitions;
using DorlaVia.View.Window;
using DorlaVia.View.Window.Animation;
using DorlaVia.View.Window.Animation.DOTween.Base;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>A screen that records what the ScreenManager tells it.</summary>
    public class ViewProbeScreen : BaseScreenController
    {
        public int Initialized;
        public object[] Params;
        public int Opened;
        public int Hidden;
        public int BackKeys;

        /// <summary>
        /// The yield makes initialization last at least one coroutine step, so the manager has to
        /// wait for it before it opens the screen.
        /// </summary>
        public override IEnumerator InitializeScreen()
        {
            Initialized++;
            yield return null;
        }

        public override void PrepareScreen(params object[] list) { Params = list; }

        public override void OnScreenOpened() { Opened++; }

        /// <summary>
        /// The base class calls this. The preload test expects exactly one call on a screen that
        /// was loaded in the background.
        /// </summary>
        protected override void HideScreen() { Hidden++; }

        public override void HandleBackKeyPress() { BackKeys++; }
    }

    /// <summary>A window that keeps the context that it was opened with.</summary>
    public class ViewProbeWindow : BaseWindowController
    {
        public object Context;
        public int Opened;

        public override void PrepareToOpenWindow(object context) { Context = context; }

        public override void OnWindowOpened() { Opened++; }
    }

    public class ViewTests : EngineTest
    {
        private ScreenManager _screens;
        private WindowManager _windows;
        private WindowDefinition _probe;
        private SlideTransition _slide;

        /// <summary>
        /// The scene of the managers (window layers, screen manager, transitions if asked), the two
        /// screen scenes and the window prefab: a scale-in animated window, registered in Resources.
        /// </summary>
        private void Boot(bool transitions, params ScreenPreloadSettings[] preload)
        {
            _probe = ScriptableObject.CreateInstance<WindowDefinition>();
            _probe.ID = "Probe";
            _probe.ResourcePath = "Windows/Probe";

            SceneManager.Register("Home", () => new GameObject("HomeScreen").AddComponent<ViewProbeScreen>());
            SceneManager.Register("Shop", () => new GameObject("ShopScreen").AddComponent<ViewProbeScreen>());
            // Main is loaded in single mode, so everything the tests reach through _windows and
            // _screens lives in this scene.
            SceneManager.Register("Main", () =>
            {
                _windows = new GameObject("Windows", typeof(RectTransform)).AddComponent<WindowManager>();
                // The window manager parents opened windows under MainUI; the window test checks
                // this.
                _windows.MainUI = (RectTransform)new GameObject("MainUI", typeof(RectTransform)).transform;
                _windows.BottomUI = (RectTransform)new GameObject("BottomUI", typeof(RectTransform)).transform;
                _windows.MainUI.SetParent(_windows.transform);
                _windows.BottomUI.SetParent(_windows.transform);
                _windows.WindowDefinitions.Add(_probe);
                _screens = new GameObject("Screens").AddComponent<ScreenManager>();
                _screens.WindowManager = _windows;
                _screens.UseTransitionManager = transitions;
                _screens.ScreenPreloadSetting.AddRange(preload);
                if (transitions)
                {
                    var manager = new GameObject("Transitions").AddComponent<TransitionManager>();
                    _slide = new GameObject("Slide").AddComponent<SlideTransition>();
                    _slide.transform.SetParent(manager.transform);
                    // A linear curve from (0,0) to (1,1), so the slide moves evenly along Y.
                    _slide.AnimationCurveY = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
                    manager.DefaultTransition = _slide;
                }
            });
            SceneManager.LoadScene("Main");
            // Made after the single-mode load that ends the scenes before it; inactive, as an asset.
            var prefab = new GameObject("Probe", typeof(RectTransform));
            prefab.SetActive(false);
            // SinceOpening makes the window occlude the screen from the moment it opens. That is
            // why the home screen already reports IsOccluded while the scale animation is still
            // running.
            prefab.AddComponent<ViewProbeWindow>().WindowOccludesView = WindowOccludingView.SinceOpening;
            var scale = ScriptableObject.CreateInstance<DOTweenScaleAnimation>();
            scale.StartState = Vector3.zero;
            scale.EndState = Vector3.one;
            scale.Duration = new MinMaxPair(0f, 0.3f);
            var segment = prefab.AddComponent<WindowDOTweenSegment>();
            segment.AnimationTarget = prefab;
            segment.DOTweenAnimation = scale;
            // The controller plays only this scale segment, which grows the window from zero to
            // full size while it opens.
            prefab.AddComponent<WindowAnimationController>().AnimationSegments = new AWindowAnimationSegment[] { segment };
            Resources.Register("Windows/Probe", prefab);
            StandIn.RunFrame();
        }

        /// <summary>
        /// Returns the controller that is active after the change, checked against the requested
        /// screen ID.
        /// </summary>
        private ViewProbeScreen ChangeTo(string screen, params object[] list)
        {
            var changes = 0;
            // AddOnce removes the listener after its first call, so repeated ChangeTo calls don't
            // leave extra counters on the signal.
            _screens.OnScreenChangedSignal.AddOnce(name => changes++);
            Assert.True(_screens.ChangeScreen(screen, list));
            // The change counts as complete when the changed signal fires, and it must fire within
            // the bound of 200.
            Assert.True(StandIn.RunUntil(() => changes == 1, 200));
            // The extra frames let work that follows the signal settle before CurrentScreenID and
            // the controller are read.
            StandIn.RunFrames(3);
            Assert.Equal(screen, _screens.CurrentScreenID);
            return (ViewProbeScreen)_screens.ActiveSceneController;
        }

        private static ViewProbeScreen ScreenIn(string scene)
        {
            // Takes the first root object of the scene. The registered factories create exactly
            // one root, which carries the probe.
            return SceneManager.GetSceneByName(scene).GetRootGameObjects()[0].GetComponent<ViewProbeScreen>();
        }

        private ViewProbeWindow Open(object context)
        {
            // OpenWindowOnRoot returns the WindowDetail at once, while the window is still
            // opening. The loop waits for Opened.
            var detail = _windows.OpenWindowOnRoot("Probe", context);
            Assert.True(StandIn.RunUntil(() => detail.State == WindowDetail.WindowState.Opened, 60));
            return (ViewProbeWindow)detail.WindowController;
        }

        private void CloseAll()
        {
            // Waits until the OpenedWindows list is empty, then steps one more frame so destroyed
            // or stored windows have finished.
            _windows.CloseAllWindows();
            Assert.True(StandIn.RunUntil(() => _windows.OpenedWindows.Count == 0, 60));
            StandIn.RunFrame();
        }

        [Fact]
        public void ChangeScreenLoadsPreparesAndOpensItThenUnloadsOrReloads()
        {
            Boot(true);
            var changed = new List<string>();
            _screens.OnScreenChangedSignal.AddListener(changed.Add);
            var transitions = 0;
            _slide.OnTransitionComplete.AddListener(() => transitions++);

            // The parameters given to ChangeScreen reach PrepareScreen unchanged, as the list 7,
            // "x".
            var home = ChangeTo("Home", 7, "x");
            Assert.Equal(1, home.Initialized);
            Assert.Equal(new object[] { 7, "x" }, home.Params);
            Assert.Equal(1, home.Opened);
            Assert.True(home.IsActive && home.HasFocus);
            Assert.Equal("Home", SceneManager.GetActiveScene().name);

            var shop = ChangeTo("Shop");
            // Changing away from Home unloads its scene because Home has no preload setting.
            Assert.False(SceneManager.GetSceneByName("Home").isLoaded);
            Assert.Equal(1, shop.Opened);

            // Changing to the current screen still reloads it. The old controller compares equal
            // to null because Unity destroyed it, and the new one gets the new parameters.
            var reloaded = ChangeTo("Shop", 2);
            Assert.NotSame(shop, reloaded);
            Assert.True(shop == null);
            Assert.Equal(new object[] { 2 }, reloaded.Params);
            Assert.Equal(new[] { "Home", "Shop", "Shop" }, changed);
            // Each of the three changes, the reload included, runs one slide transition and fires
            // the changed signal once.
            Assert.Equal(3, transitions);
            Assert.False(TransitionManager.Instance.Active);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void ChangingToAScreenMissingFromTheBuildAbortsTheChangeAndLaterChangesStillWork()
        {
            Boot(false);
            ChangeTo("Home");

            // ChangeScreen accepts the request and returns true. The missing scene only aborts the
            // change later, leaving Home current.
            Assert.True(_screens.ChangeScreen("Missing"));
            StandIn.RunFrames(10);
            Assert.Equal("Home", _screens.CurrentScreenID);
            ChangeTo("Shop");
            Assert.Empty(StandIn.Exceptions);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PreloadedScreenIsLoadedHiddenAndKeptUnlessSwitchedOff(bool preloadOn)
        {
            // This is a static flag, so it is set before Boot and holds for every manager in the
            // run.
            ScreenManager.PreloadUserTurnedOn = preloadOn;
            Boot(false, new ScreenPreloadSettings { ID = "Shop", PreloadType = ScreenPreloadType.Preload });

            ChangeTo("Home");
            // With preload on, Shop is loaded beside Home but inactive and hidden once. With
            // preload off, nothing is loaded ahead of time.
            Assert.Equal(preloadOn, SceneManager.GetSceneByName("Shop").isLoaded);
            var preloaded = preloadOn ? ScreenIn("Shop") : null;
            if (preloadOn)
            {
                Assert.False(preloaded.IsActive);
                Assert.Equal(1, preloaded.Hidden);
            }

            var shop = ChangeTo("Shop");
            Assert.Equal(1, shop.Initialized);
            // Changing to a preloaded screen reuses the loaded instance; it still counts a single
            // initialization.
            if (preloadOn) Assert.Same(preloaded, shop);

            ChangeTo("Home");
            Assert.False(shop.IsActive);
            // When the screen is left again, a preloaded scene stays loaded; otherwise it is
            // unloaded.
            Assert.Equal(preloadOn, SceneManager.GetSceneByName("Shop").isLoaded);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void OpenWindowPreparesAnimatesAndFocusesItAndCloseDeliversTheResult()
        {
            Boot(false);
            var home = ChangeTo("Home");
            var events = new List<WindowEventType>();
            _windows.OnWindowEventSignal.AddListener((type, detail) => events.Add(type));
            WindowReturnData returned = null;
            WindowDetail opened = null;

            // The two callbacks deliver the return data after closing and the detail once opening
            // is done.
            var window = _windows.OpenWindowOnRoot("Probe", "ctx", data => returned = data, detail => opened = detail);
            var controller = (ViewProbeWindow)window.WindowController;
            Assert.Equal("ctx", controller.Context);
            Assert.Same(_windows.MainUI, controller.transform.parent);
            Assert.Equal(WindowDetail.WindowState.Opening, window.State);
            // Focus moves to the window as soon as it is opening, before the animation ends.
            Assert.True(controller.HasFocus);
            Assert.True(home.IsOccluded);
            // After four frames the scale animation is still running, so the state stays Opening.
            StandIn.RunFrames(4);
            Assert.Equal(WindowDetail.WindowState.Opening, window.State);
            Assert.True(StandIn.RunUntil(() => window.State == WindowDetail.WindowState.Opened, 60));
            Assert.Same(window, opened);
            Assert.Equal(1, controller.Opened);
            Assert.Equal(Vector3.one, controller.transform.localScale);
            Assert.False(home.HasFocus);

            // The result 42 passed to CloseWindow comes back through the return callback together
            // with the window definition.
            Assert.True(_windows.CloseWindow("Probe", 42));
            Assert.Equal(WindowDetail.WindowState.Closing, window.State);
            Assert.True(StandIn.RunUntil(() => returned != null, 60));
            StandIn.RunFrame();
            Assert.Equal(42, returned.Result);
            Assert.Same(_probe, returned.WindowDefinition);
            Assert.True(controller == null);
            Assert.True(home.HasFocus);
            Assert.False(home.IsOccluded);
            // AllClosed follows Closed because this was the last open window.
            Assert.Equal(new[] { WindowEventType.Opening, WindowEventType.Open, WindowEventType.Closing, WindowEventType.Closed, WindowEventType.AllClosed }, events);

            var lower = Open("a");
            var upper = Open("b");
            // Only the top window has focus. The lower one is occluded by the window above it.
            Assert.True(upper.HasFocus && !lower.HasFocus);
            Assert.True(lower.IsOccluded);
            CloseAll();
            Assert.True(lower == null && upper == null);
            // One AllClosed came from the single close above and one from CloseAll.
            Assert.Equal(2, events.FindAll(e => e == WindowEventType.AllClosed).Count);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void StoredWindowReopensAsTheSameInstanceUnlessPreloadIsSwitchedOff()
        {
            Boot(false);
            // With LoadAndStore, closing keeps the instance and hides it by setting its
            // CanvasGroup alpha to 0. Reopening prepares it again with the new context and
            // restores alpha 1.
            _probe.PreloadSetting = WindowPreloadSetting.LoadAndStore;
            ChangeTo("Home");

            var first = Open("a");
            CloseAll();
            Assert.Equal(0f, first.GetComponent<CanvasGroup>().alpha);
            var second = Open("b");
            Assert.Same(first, second);
            Assert.Equal("b", second.Context);
            Assert.Equal(1f, second.GetComponent<CanvasGroup>().alpha);

            // Once preload is off, CloseAll destroys the stored window, so the next Open builds a
            // new instance.
            WindowManager.PreloadUserTurnedOn = false;
            CloseAll();
            Assert.True(second == null);
            Assert.NotSame(second, Open("c"));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void BackKeyGoesToTheFocusedWindowElseToTheScreen()
        {
            Boot(false);
            var home = ChangeTo("Home");
            Input.PressKey(KeyCode.Escape);
            StandIn.RunFrames(2);
            Assert.Equal(1, home.BackKeys);

            Open("ctx");
            // While a window has focus, the back key closes that window and the screen's BackKeys
            // count stays at 1. Focus then returns to the screen.
            Input.PressKey(KeyCode.Escape);
            Assert.True(StandIn.RunUntil(() => _windows.OpenedWindows.Count == 0, 60));
            Assert.Equal(1, home.BackKeys);
            Assert.True(home.HasFocus);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void PauseManagerTogglesItsOverlayAndTimeScaleOnTheBackKey()
        {
            // Needs no managers from Boot: the pause manager works only on the canvas it is added
            // to.
            var overlay = Make<Canvas>("Pause");
            overlay.gameObject.AddComponent<PauseManager>();
            StandIn.RunFrame();
            // The overlay starts disabled after the first frame. Each back key press toggles both
            // the overlay and Time.timeScale between 0 and 1.
            Assert.False(overlay.enabled);

            Input.PressKey(KeyCode.Escape);
            StandIn.RunFrames(2);
            Assert.True(overlay.enabled);
            Assert.Equal(0f, Time.timeScale);

            Input.PressKey(KeyCode.Escape);
            StandIn.RunFrames(2);
            Assert.False(overlay.enabled);
            Assert.Equal(1f, Time.timeScale);
        }
    }
}
