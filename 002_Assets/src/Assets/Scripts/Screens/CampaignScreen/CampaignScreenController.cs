/*
 * Picks which season the campaign scroller shows when the screen is prepared, and routes the
 * screen's input and events. PrepareScreen prefers a season with a claimable reward, then a season
 * ID passed as the first argument, then the last unlocked season, and hands the result to
 * CampaignScrollController. While the component is enabled it listens to SoccerCampaignsManager
 * for match selections and opens BeforeCampaignWindow with that match's level settings. The back
 * key first closes that window if it is showing, and otherwise returns to the Main screen. The
 * leaderboard button is wired only while the screen has focus.
 */
using Assets.Scripts.Core;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.View.Behaviour;
using DorlaVia.View.Screen;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;
using WindowID = DorlaVia.View.Window.WindowID;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class CampaignScreenController : PuppetBaseScreenController
    {

        [Space(10)]
        [SerializeField]
        public CampaignScrollController CampaignScrollController;

        public Button LeaderBoard;
        public Button ChallengeModeButton;

        [Space(5)][Header("Tutorial refs")]
        [SerializeField] public TutorialTask Tutorial1;
        [SerializeField]
        public TutorialTask Tutorial2;
        [SerializeField]
        public TutorialTask Tutorial3;
        [SerializeField]
        public TutorialTask Tutorial3_1;
        [SerializeField]
        public TutorialTask Tutorial4;
        [SerializeField]
        public TutorialTask Tutorial5;
        [SerializeField]
        public TutorialTask Tutorial11;

        public LastLevelPointerController LastLevelPointer;
        [Space(10)]
        public BeforeCampaignWindow BeforeCampaignWindow;

        public override void PrepareScreen(params object[] list)
        {
            string seasonId = null;
            // A season with a claimable reward wins even over a season ID passed in the argument
            // list.
            seasonId = SoccerCampaignsManager.Instance.GetSeasonIDWithClaimableReward();

            if (seasonId == null)
            {
                // The first argument must be a string or null; any other type makes the cast throw
                // InvalidCastException.
                if (list != null && list.Length > 0 && !string.IsNullOrEmpty((string)list[0]))
                {
                    // Season ID is passed in argument to the function, used for new unlock of season/match
                    seasonId = (string)list[0];
                }
                else
                {
                    seasonId = SoccerCampaignsManager.Instance.GetLastUnlockedSeasonID();
                }
            }

            // A null or empty result leaves the scroller on its current page.
            if (!string.IsNullOrEmpty(seasonId) && CampaignScrollController != null)
            {
                CampaignScrollController.JumpToCampaign(seasonId);
            }
        }

        public override void HandleGameEvent(string eventID, out bool stopPropagation, object param = null)
        {
            // Every event is marked as consumed here, including ones this method does not act on.
            stopPropagation = true;

            if (eventID == SpecialOfferWindowController.SpecialOfferEventID)
            {

                string screenID = (string)param;
                ScreenID ScreenID = ScreenUtils.ScreenIDToEnum(screenID);

                // An ID that does not parse (Undefined) or that names this screen causes no
                // change, so the campaign screen is never reloaded onto itself.
                if (ScreenID != ScreenID.Undefined && ScreenID != ScreenID.Campaign)
                {
                    ScreenMgr.ChangeScreen(ScreenUtils.ToStringID(ScreenID));
                }
            }
        }

        public override void HandleBackKeyPress()
        {
            // The base handler runs first in both branches.
            base.HandleBackKeyPress();
            // An open BeforeCampaignWindow takes the back press, so the first press closes it and
            // a second press leaves the screen.
            if (BeforeCampaignWindow != null && BeforeCampaignWindow.gameObject.activeInHierarchy)
            {
                BeforeCampaignWindow.Close();
            }
            else
            {
                ScreenMgr.ChangeScreen(ScreenUtils.ToStringID(ScreenID.Main));
            }
        }

        public override void OnScreenFocusChange(bool hasFocus)
        {
            // Adding on focus gain and removing on focus loss keeps a single registration as long
            // as focus alternates, because UnityEvent adds a duplicate for each AddListener call.
            if (hasFocus)
            {
                LeaderBoard.onClick.AddListener(OpenLeaderboard);
            }
            else
            {
                LeaderBoard.onClick.RemoveListener(OpenLeaderboard);
            }

            base.OnScreenFocusChange(hasFocus);
        }

        private bool CampaignTutorial()
        {
            bool activetutorial = false;
            return activetutorial;
        }


        private void OnEnable()
        {
            // OnEnable assumes the manager instance exists, while OnDisable checks it before
            // unsubscribing.
            SoccerCampaignsManager.Instance.SignalOnMatchSelected.AddListener(OnMatchClicked);
        }

        private void OnDisable()
        {
            if (SoccerCampaignsManager.Instance != null)
            {
                SoccerCampaignsManager.Instance.SignalOnMatchSelected.RemoveListener(OnMatchClicked);
            }
        }

        private void OnMatchClicked(string campaignID, string matchID)
        {
            var levelSettings = SoccerCampaignsManager.Instance.GetCampaignLevelSettings(campaignID, matchID);
            // The "as" cast yields null if the settings are not CampaignLevelSettings, and that
            // null is what reaches OpenForLevel.
            BeforeCampaignWindow.OpenForLevel(levelSettings as CampaignLevelSettings);
        }

        private void OnSelectPlayerTutorialCallback(WindowDetail wd, object context)
        {
            string currentCampaignID;
            string currentMatchID;
            // The tutorial opens the pre-level window for whatever match the manager holds as
            // current, not for one passed in.
            SoccerCampaignsManager.Instance.GetCurrentMatch(out currentCampaignID, out currentMatchID);
            WindowMgr.OpenWindowOnRoot(WindowID.PreLevelWindow, SoccerCampaignsManager.Instance.GetCampaignLevelSettings(currentCampaignID, currentMatchID));
        }

        private void TutorialOpenAlbumCallback(WindowDetail wd, object context)
        {
            ScreenMgr.ChangeScreen(ScreenID.Album.ToString());
        }


        private void TutorialOpenStadiumCallback(WindowDetail wd, object context)
        {
            ScreenMgr.ChangeScreen(ScreenID.Stadium.ToString());
        }

        private void OpenLeaderboard()
        {
            WindowMgr.OpenWindowOnRoot(WindowID.LeaderboardCampaign);
        }

        private void TutorialOpenShopCallback(WindowDetail wd, object context)
        {
        }
    }

}
