using System.Collections.Generic;
using DorlaVia.Loader;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// The game's scenes as Unity would load them: each one with the root objects whose code runs
    /// in the start and the serialized values those objects hold.
    /// </summary>
    public static class Scenes
    {
        public const string Boot = "Boot";
        public const string Loader = "Loader";
        public const string Managers = "Managers";
        public const string Game = "Game";

        /// <summary>Registers every scene of the start with the engine stand-in.</summary>
        public static void Register()
        {
            SceneManager.Register(Boot, MakeBoot);
            SceneManager.Register(Loader, MakeLoader);
            SceneManager.Register(Managers, () => { });
            SceneManager.Register(Game, () => { });
        }

        private static void MakeBoot()
        {
            var loader = new GameObject("GameLoader").AddComponent<GameLoader>();
            loader.LoaderScreenName = Loader;
            loader.SceneLoadList = new List<SceneSetup>
            {
                new SceneSetup { SceneName = Managers, LoadPercentageWeight = 1f },
                new SceneSetup { SceneName = Game, LoadPercentageWeight = 3f, RunLoadingCoroutines = true, SetActiveOnLoad = true }
            };
        }

        private static void MakeLoader()
        {
            var display = new GameObject("LoaderDisplay").AddComponent<LoaderDisplay>();
            display.LoadPercentageText = new GameObject("Percentage", typeof(RectTransform)).AddComponent<TMPro.TextMeshProUGUI>();
            display.LoadPercentageText.transform.SetParent(display.transform);
            display.ImageLoading = new GameObject("Bar", typeof(RectTransform)).AddComponent<UnityEngine.UI.Image>();
            display.ImageLoading.transform.SetParent(display.transform);
        }
    }
}
