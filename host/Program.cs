using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Plays Unity's part in starting the game: registers the scenes, loads the first one, runs
    /// frames until the loading has ended, and exits. What it prints is the game's own log.
    /// </summary>
    public static class Program
    {
        private const int MaxFrames = 20000;

        public static int Main(string[] args)
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Boot);

            var finished = StandIn.RunUntil(() => !SceneManager.GetSceneByName(Scenes.Boot).isLoaded, MaxFrames);
            StandIn.RunFrames(2);

            if (StandIn.Exceptions.Count > 0)
            {
                Console.Error.WriteLine("The start threw " + StandIn.Exceptions.Count + " exception(s).");
                return 1;
            }
            if (!finished)
            {
                Console.Error.WriteLine("The start did not end within " + MaxFrames + " frames.");
                return 2;
            }
            Console.WriteLine("[Host] The start ended after " + Time.frameCount + " frames.");
            return 0;
        }
    }
}
