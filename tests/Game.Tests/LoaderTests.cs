/*
 * Tests that GameLoader, started from a Boot scene, loads its listed scenes in order and reports
 * progress to a loader display in proportion to each entry's weight. It also checks that Boot and
 * the loader screen are unloaded when the loader is done. Boot registers the loader screen and
 * Boot scene factories, and each test drives frames through StandIn until a scene condition holds.
 * The tests then read the percentages that RecordingDisplay captured. SlowLoading lets a test hold
 * a scene's loading step open through a static progress value that the test sets between frames.
 */
using System.Collections;
using System.Collections.Generic;
using DorlaVia.Loader;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>A scene object whose loading coroutine ends when the test says so.</summary>
    public class SlowLoading : MonoBehaviour, IHasLoadingCoroutine
    {
        /// <summary>
        /// Static so the test can change it between frames without a reference to the instance the
        /// scene factory creates; it outlives a test, so it must be reset before each use.
        /// </summary>
        public static float Progress;

        /// <summary>
        /// Yields one frame at a time until Progress reaches 1, so a loader waiting on it cannot
        /// move on earlier.
        /// </summary>
        public IEnumerator LoadingCoroutine()
        {
            while (Progress < 1f) yield return null;
        }

        public float GetLoadingProgress() { return Progress; }
    }

    /// <summary>A loader display that records every percentage it is shown.</summary>
    public class RecordingDisplay : LoaderDisplay
    {
        public readonly List<float> Shown = new List<float>();

        /// <summary>
        /// Calls the base first so the display still shows the value, then records it; the tests
        /// check the order of the entries and the last one.
        /// </summary>
        public override void SetPercentage(float percentage)
        {
            base.SetPercentage(percentage);
            Shown.Add(percentage);
        }
    }

    public class LoaderTests : EngineTest
    {
        private RecordingDisplay _display;

        private GameLoader Boot(params SceneSetup[] scenes)
        {
            // The loader screen's factory stores the display it creates, so _display is only set
            // once GameLoader loads the "Loader" scene.
            SceneManager.Register("Loader", () => _display = new GameObject("Display").AddComponent<RecordingDisplay>());
            GameLoader loader = null;
            // loader is assigned only when this factory runs, when the Boot scene is loaded.
            SceneManager.Register("Boot", () =>
            {
                loader = new GameObject("GameLoader").AddComponent<GameLoader>();
                loader.LoaderScreenName = "Loader";
                loader.SceneLoadList = new List<SceneSetup>(scenes);
            });
            SceneManager.LoadScene("Boot");
            return loader;
        }

        [Fact]
        public void LoadsScenesByWeightAndUnloadsItself()
        {
            SceneManager.Register("A", () => new GameObject("InA"));
            SceneManager.Register("B", () => new GameObject("InB"));
            // Weights 1 and 3 sum to 4, so A's load ends at 1/4 = 0.25, which the asserts below
            // look for.
            Boot(new SceneSetup { SceneName = "A", LoadPercentageWeight = 1f },
                 new SceneSetup { SceneName = "B", LoadPercentageWeight = 3f, SetActiveOnLoad = true });

            // Boot unloading itself is the loader's last step, so waiting for it means the whole
            // list has been run.
            Assert.True(StandIn.RunUntil(() => !SceneManager.GetSceneByName("Boot").isLoaded, 500));
            StandIn.RunFrames(3);

            Assert.True(SceneManager.GetSceneByName("A").isLoaded);
            Assert.True(SceneManager.GetSceneByName("B").isLoaded);
            Assert.False(SceneManager.GetSceneByName("Loader").isLoaded);
            Assert.Equal("B", SceneManager.GetActiveScene().name);
            Assert.Contains(0.25f, _display.Shown);
            Assert.Equal(1f, _display.Shown[_display.Shown.Count - 1]);
            // Each shown percentage is at least the one before it: progress never goes back.
            for (var i = 1; i < _display.Shown.Count; i++) Assert.True(_display.Shown[i] >= _display.Shown[i - 1]);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void SkipsDisabledAndUnnamedEntriesAndWaitsForLoadingObjects()
        {
            SlowLoading.Progress = 0f;
            SceneManager.Register("Slow", () => new GameObject("Slow").AddComponent<SlowLoading>());
            SceneManager.Register("Off", () => new GameObject("Off"));
            SceneManager.Register("Temp", () => new GameObject("Temp"));
            // The unnamed and disabled entries carry no weight: only Slow (2) and Temp (2) count,
            // a total of 4, so Slow's share is 0.5; if the two 5s counted, the total would be 14.
            Boot(new SceneSetup { SceneName = "", LoadPercentageWeight = 5f },
                 new SceneSetup { SceneName = "Off", Disabled = true, LoadPercentageWeight = 5f },
                 new SceneSetup { SceneName = "Slow", LoadPercentageWeight = 2f, RunLoadingCoroutines = true },
                 new SceneSetup { SceneName = "Temp", LoadPercentageWeight = 2f, UnloadAfterActivation = true, WaitForUnloadToComplete = true });

            Assert.True(StandIn.RunUntil(() => SceneManager.GetSceneByName("Slow").isLoaded, 100));
            StandIn.RunFrames(20);
            // The scene load fills half of its share (0.25 of 0.5); the loading object holds the rest.
            Assert.Equal(0.25f, _display.Shown[_display.Shown.Count - 1], 3);
            // Temp is not loaded while Slow's loading object is unfinished, so entries load one
            // after another.
            Assert.False(SceneManager.GetSceneByName("Temp").isLoaded);

            // Half of the loading object's 0.25 adds 0.125, giving 0.25 + 0.125 = 0.375.
            SlowLoading.Progress = 0.5f;
            StandIn.RunFrames(2);
            Assert.Equal(0.375f, _display.Shown[_display.Shown.Count - 1], 3);

            SlowLoading.Progress = 1f;
            Assert.True(StandIn.RunUntil(() => !SceneManager.GetSceneByName("Boot").isLoaded, 200));
            StandIn.RunFrames(3);
            Assert.False(SceneManager.GetSceneByName("Off").isLoaded);
            // Temp was loaded and then, with UnloadAfterActivation, unloaded again before Boot
            // went away.
            Assert.False(SceneManager.GetSceneByName("Temp").isLoaded);
            Assert.True(SceneManager.GetSceneByName("Slow").isLoaded);
            Assert.Equal(1f, _display.Shown[_display.Shown.Count - 1]);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
