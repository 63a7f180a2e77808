/*
 * Chooses the first screen on Start. A player with no multiplayer wins gets FirstRunInitialScreen,
 * and any other player gets InitialScreen. Tutorial and CurrentMatch both start a match through
 * MultiplayerLeaguesManager. The other choices change screens through ScreenMgr.
 */
using System;
using System.Collections;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.MultiplayerSystem;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Screens.LevelScreen;
using UnityEngine;

namespace Assets.Scripts.Data
{
    
    public class FirstScreenInitialization : MonoBehaviour
    {
        public enum ScreenType
        {
            Tutorial,
            CurrentMatch,
            Album,
            Rewards,
            Campaign
        }
        
        
        [Header("Tutorial")]
        public LevelGraphicPreset TutorialGraphicPreset;

        [Header("ScreenIDs")] 
        public ScreenType FirstRunInitialScreen = ScreenType.CurrentMatch;
        public ScreenType InitialScreen = ScreenType.Campaign;
        public void Start()
        {
            // A player who finished album tutorial 3 but lacks the tutorial 4 flag gets that flag
            // marked before any screen is chosen.
            if (GlobalData.HintsData.AlbumTutorial3Played && !GlobalData.HintsData.AlbumTutorial4Played)
            {
                // The string must match a bool property name on HintsSO, since TutorialCompleted
                // sets the flag by reflection. By default it also reports the flag to PlayFab.
                GlobalData.HintsData.TutorialCompleted(new System.Collections.Generic.List<string>() { "AlbumTutorial4Played" });
            }

            var selectedScreen = InitialScreen;
            // Example: MatchesWonMultiplayer 0 selects FirstRunInitialScreen, which defaults to
            // CurrentMatch.
            if (GlobalData.StatsData.MatchesWonMultiplayer < 1)
            {
                selectedScreen = FirstRunInitialScreen;
            }
            
            switch (selectedScreen)
            {
                case ScreenType.Tutorial:
                    MultiplayerLeaguesManager.Instance.StartMatch();
                    break;
                case ScreenType.CurrentMatch:
                    MultiplayerLeaguesManager.Instance.StartMatch();
                    break;
                case ScreenType.Album:
                    ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
                    break;
                case ScreenType.Rewards:
                    ScreenMgr.ChangeScreen(ScreenIDs.REWARDS_SCREEN);
                    break;
                case ScreenType.Campaign:
                    ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        /// <summary>
        /// Waits one frame, then switches to the main screen.
        /// </summary>
        IEnumerator ChgScreenDelay()
        {
            yield return null;
            ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
        }
    }
}
