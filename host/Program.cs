using System;
using Assets.Scripts.Data;
using DorlaVia.Server.Playfab;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    /// <summary>
    /// Plays Unity's part in starting the game: registers the scenes, loads the first one, runs
    /// frames until the loading has ended and the first screen is open, and exits. What it prints
    /// is the game's own log, then a short account of where the start ended.
    /// </summary>
    public static class Program
    {
        private const int MaxFrames = 3000;

        public static int Main(string[] args)
        {
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Boot);

            var finished = StandIn.RunUntil(Scenes.StartEnded, MaxFrames);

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
            Console.WriteLine("[Host] Loader: " + Scenes.Display.LoadPercentageText.text);
            Console.WriteLine("[Host] Player: " + PlayfabManager.Instance.PlayfabId + ", app opens: " + GlobalData.ApplicationData.AppOpenCount);
            Console.WriteLine("[Host] Current card: " + GlobalData.CampaignGlobalData.CurrentLeveledCardID + ", team slot 0: " + GlobalData.CampaignGlobalData.GetPlayerTeamCardID(0));
            Console.WriteLine("[Host] Screens preloaded: " + Scenes.Screens.Preloaded + ", first screen: " + Scenes.Screens.CurrentScreenID);
            return 0;
        }
    }
}
