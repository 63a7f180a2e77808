using System;

namespace DorlaVia.Loader
{
    /// <summary>
    /// One entry of GameLoader.SceneLoadList: the scene to load, its share of the progress bar and
    /// what to do with it once loaded.
    /// </summary>
    [Serializable]
    public class SceneSetup
    {
        public string SceneName;
        public bool Disabled;
        public float LoadPercentageWeight = 1f;
        public bool RunLoadingCoroutines;
        public bool SetActiveOnLoad;
        public bool UnloadAfterActivation;
        public bool WaitForUnloadToComplete;
    }
}
