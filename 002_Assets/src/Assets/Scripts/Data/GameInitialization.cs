/*
 * The loading coroutine for game start. It starts the PlayFab login, counts and saves the app
 * open, gives a first-time player a starter card, and sets a current card when none is chosen. It
 * then waits for PlayFab to stop loading and for ScreenMgr to preload. Progress is the average of
 * those two loaders.
 */
using System.Collections;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Loader;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class GameInitialization : MonoBehaviour, IHasLoadingCoroutine
    {
        public IEnumerator LoadingCoroutine()
        {
            Singleton<PlayfabManager>.Instance.Login();
            GlobalData.ApplicationData.AppOpenCount++;
            GlobalData.ApplicationDS.Save();
            // Zero owned cards marks a new player, who gets one Troll_0 as the current card and in
            // team slot 0.
            if (Singleton<LeveledCardPresets>.Instance.GetNumOfOwnedCards() == 0)
            {
                var cardIDs = new[]
                {
                    CardID.Troll_0,
                };

                foreach (var cardID in cardIDs)
                {
                    CardUtils.AddCards(cardID, 1, true);
                }

                GlobalData.CampaignGlobalData.CurrentLeveledCardID = CardID.Troll_0;
                GlobalData.CampaignGlobalData.SetPlayerTeamCardID(0, CardID.Troll_0); 
            }

            // A fallback for saved data that has cards but no current card selected.
            if (GlobalData.CampaignGlobalData.CurrentLeveledCardID == CardID.None)
            {
                GlobalData.CampaignGlobalData.CurrentLeveledCardID = CardID.MechGolem_3;
            }

            // Yields one frame at a time while PlayFab reports IsLoading.
            while (Singleton<PlayfabManager>.Instance.IsLoading)
            {
                yield return null;
            }
            
            if(!Core.Game.ScreenMgr.Preloaded)
                yield return Core.Game.ScreenMgr.LoadingCoroutine();
        }

        public float GetLoadingProgress()
        {
            // Example: PlayFab at 1.0 and screens at 0.5 give 0.75.
            return (Singleton<PlayfabManager>.Instance.LoadingProgress + Core.Game.ScreenMgr.GetLoadingProgress()) / 2f;
        }
    }
}
