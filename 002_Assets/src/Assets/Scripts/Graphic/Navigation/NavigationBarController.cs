/*
 * Drives the bottom navigation bar. Each button's click handler asks ScreenMgr to switch to that
 * button's screen unless it is already current, and UpdateSelection slides SelectorObject under
 * the button of the current screen. Click listeners are added in OnEnable and removed in
 * OnDisable, so repeated enables don't stack duplicate handlers. OnEnable also shows either the
 * campaign button or its locked twin, by comparing multiplayer wins with
 * UnlockTournamentFromMatchesWon. Tutorial code reaches the same navigation through the public
 * callbacks, and other code can fetch button objects by enum through GetNavigationButton.
 */
using System.Collections.Generic;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic.Offers;
using Assets.Scripts.Windows.Tutorial;
using DorlaVia.View.Window;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Graphic.Navigation
{
    public class NavigationBarController : MonoBehaviour
    {
        public Button ShopButton;
        public Button PlayButton;
        public Button AlbumButton;
        public Button RewardsButton;
        public Button CampaignButton;
        public Button CampaignLockedButton;
        public Button FriendsButton;
        public SpecialOfferButton SpecialOfferButton;

        public TutorialAlbumController AlbumController;
        public PlayerUpgradeHint AlbumHint;
        
        [Header("Stadium unlock")]
        public int UnlockStadiumFromCmp = 3;
        /// <summary>
        /// Number of multiplayer wins needed to unlock the campaign button. With the default 4, a
        /// player with 3 wins sees CampaignLockedButton and one with 4 sees CampaignButton.
        /// </summary>
        [Header("Tournament unlock")]
        public int UnlockTournamentFromMatchesWon = 4;

        /// <summary>
        /// When true, Start collects the buttons' Images keyed by screen ID. Start turns the flag
        /// off again if either sprite is missing.
        /// </summary>
        public bool ChangeBackground;
        public Sprite ActiveBg;
        public Sprite NonActiveBg;
        /// <summary>
        /// UpdateSelection moves this only along X, under the selected button; its Y and Z are
        /// kept.
        /// </summary>
        public GameObject SelectorObject;

        
        [Header("Unselected preset")] 
        public ColorBlock UnselectedColors;
        [Header("Selected preset")] 
        public ColorBlock SelectedColors;

        /// <summary>
        /// Maps a screen ID to that button's target Image, filled by AddBackground during Start.
        /// </summary>
        private Dictionary<string, Image> ButtonsImage = new Dictionary<string, Image>();
        
        /// <summary>
        /// Keys for GetNavigationButton. RewardsButton and CampaignLockedButton have no entry, so
        /// they can't be fetched this way.
        /// </summary>
        public enum NavigationButtons
        {
            Shop,
            Play,
            Album,
            Campaign,
            Friends
        }

        /// <summary>
        /// Registers the button's target graphic under ID only when it is an Image; unassigned
        /// buttons and non-Image graphics are skipped. Dictionary.Add throws on a repeated key, so
        /// each screen ID may be added only once per fill.
        /// </summary>
        private void AddBackground(Button button, string ID)
        {
            if (button != null && button.targetGraphic)
            {
                Image img = button.targetGraphic as Image;
                if (img)
                    ButtonsImage.Add(ID, img);
            }
        }

        
        private void Start()
        {
            if (ChangeBackground)
            {        
                if (ActiveBg && NonActiveBg)
                {

                    // The dictionary is replaced before filling, so entries never carry over from
                    // an earlier collection.
                    ButtonsImage = new Dictionary<string, Image>();
                    AddBackground(PlayButton, ScreenIDs.MAIN_SCREEN);
                    AddBackground(AlbumButton, ScreenIDs.ALBUM_SCREEN);
                    AddBackground(RewardsButton, ScreenIDs.REWARDS_SCREEN);
                    AddBackground(CampaignButton, ScreenIDs.CAMPAIGN_SCREEN);
                    AddBackground(FriendsButton, ScreenIDs.FRIENDS_SCREEN);
                }
                else
                {
                    Debug.LogError("Not set ActiveBg and NonActiveBg to ChangeBackground");
                    ChangeBackground = false;
                }
            }
        }

        private void OnEnable()
        {
            // The unlock state is re-read on every enable, so wins recorded while the bar was
            // hidden show up the next time it is enabled. When both buttons are assigned, exactly
            // one of the two campaign buttons is active.
            if (CampaignButton)
            {
                CampaignButton.gameObject.SetActive(IsTournamentUnlocked());
            }
            if (CampaignLockedButton)
            {
                CampaignLockedButton.gameObject.SetActive(!IsTournamentUnlocked());
            }
            
            if (PlayButton)
            {
                // Every listener added here is removed in OnDisable. Keep the two lists in step,
                // or a handler will fire more than once per click after re-enabling.
                PlayButton.onClick.AddListener(OnPlayClicked);
            }

            if (AlbumButton)
                AlbumButton.onClick.AddListener(OnAlbumClicked);

            if (RewardsButton)
                RewardsButton.onClick.AddListener(OnRewardClicked);
            if (FriendsButton)
                FriendsButton.onClick.AddListener(OnFriendsClicked);

            if (CampaignButton)
                CampaignButton.onClick.AddListener(OnCampaignClicked);
        }

        private void OnDisable()
        {
            if (PlayButton)
            {
                PlayButton.onClick.RemoveListener(OnPlayClicked);
            }

            if (AlbumButton)
                AlbumButton.onClick.RemoveListener(OnAlbumClicked);

            if (RewardsButton)
                RewardsButton.onClick.RemoveListener(OnRewardClicked);
            
            if (FriendsButton)
                FriendsButton.onClick.RemoveListener(OnFriendsClicked);

            if (CampaignButton)
                CampaignButton.onClick.RemoveListener(OnCampaignClicked);
        }


        /// <summary>
        /// Maps ScreenMgr.CurrentScreenID to its button and moves the selector there. For any other
        /// screen ID the selector stays where it was.
        /// </summary>
        public void UpdateSelection()
        {
            if (ScreenMgr.CurrentScreenID == ScreenIDs.ALBUM_SCREEN)
            {
                UpdateSelection(AlbumButton);
            }
            else if (ScreenMgr.CurrentScreenID == ScreenIDs.MAIN_SCREEN)
            {
                UpdateSelection(PlayButton);
            }
            else if (ScreenMgr.CurrentScreenID == ScreenIDs.REWARDS_SCREEN)
            {
                UpdateSelection(RewardsButton);
            }
            else if (ScreenMgr.CurrentScreenID == ScreenIDs.FRIENDS_SCREEN)
            {
                UpdateSelection(FriendsButton);
            }
            else if (ScreenMgr.CurrentScreenID == ScreenID.Campaign.ToString())
            {
                UpdateSelection(CampaignButton);
            }
        }

        private void UpdateSelection(Button selectedButton)
        {
            // The selector moves only if the button exists and is active in the hierarchy, so a
            // hidden campaign button leaves the selector in place.
            if (SelectorObject && selectedButton != null && selectedButton.gameObject.activeInHierarchy)
            {
                SelectorObject.transform.position = new Vector3(selectedButton.gameObject.transform.position.x, SelectorObject.transform.position.y, SelectorObject.transform.position.z);
            }
        }
        
        
        #region Tutorial Methods

            /// <summary>
            /// Runs when the album tutorial window returns. It records the tutorial as played,
            /// clears the running flag, and navigates to the album through OnAlbumClicked, which
            /// also clears the new-player flag. It saves the hints data last.
            /// </summary>
            public void TutorialAlbumBtnWindowCallback(WindowReturnData windowReturnData)
            {
                GlobalData.HintsData.TutorialCompleted(new List<string> { "AlbumTutorial1Played" }, true);
                GlobalData.HintsData.AlbumTutorial1Running = false;

                OnAlbumClicked();
                GlobalData.HintsData.Save();
            }

            public void TutorialAlbumBtnOpenWindowCallback(WindowDetail wd)
            {
            }

            public void TutorialOnHomeClicked()
            {
                OnPlayClicked();
            }
        
        #endregion

        /// <summary>
        /// Lets the special offer button refresh after being shown; does nothing when that button
        /// is unassigned.
        /// </summary>
        public void CheckSpecialOfferButtonState()
        {
            if (SpecialOfferButton != null)
            {
                SpecialOfferButton.AfterShowCallback();
            }
        }

        /// <summary>
        /// Returns the requested button's GameObject, or null when the button isn't assigned or the
        /// enum value has no case.
        /// </summary>
        public GameObject GetNavigationButton(NavigationButtons button)
        {
            switch (button)
            {
                case NavigationButtons.Shop:
                    return ShopButton != null ? ShopButton.gameObject : null;
                case NavigationButtons.Play:
                    return PlayButton != null ? PlayButton.gameObject : null;
                case NavigationButtons.Album:
                    return AlbumButton != null ? AlbumButton.gameObject : null;
                case NavigationButtons.Campaign:
                    return CampaignButton != null ? CampaignButton.gameObject : null;
                case NavigationButtons.Friends:
                    return FriendsButton != null ? FriendsButton.gameObject : null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Tapping the button of the screen already shown does nothing, so the screen isn't
        /// reloaded; the other click handlers follow the same rule.
        /// </summary>
        private void OnPlayClicked()
        {
            string currentScreenID = ScreenMgr.CurrentScreenID;
            if (currentScreenID == ScreenIDs.MAIN_SCREEN)
            {
                return;
            }

            ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
        }

        private void OnAlbumClicked()
        {
            // The click sound plays before the current-screen check, so it sounds even when the
            // album is already open; the other handlers here play no sound.
            SoundManager.PlaySFX(SoundModel.Instance.ButtonClick);
            
            string currentScreenID = ScreenMgr.CurrentScreenID;
            if (currentScreenID == ScreenIDs.ALBUM_SCREEN)
            {
                return;
            }
            else
            {
                // Visiting the album clears the new-player flag and saves it through
                // GlobalData.HintsDS before the screen changes.
                if (GlobalData.HintsData.NewPlayerInCollection)
                {
                    GlobalData.HintsData.NewPlayerInCollection = false;
                    GlobalData.HintsDS.Save();
                }
                ScreenMgr.ChangeScreen(ScreenIDs.ALBUM_SCREEN);
            }
        }

        private void OnRewardClicked()
        {
            string currentScreenID = ScreenMgr.CurrentScreenID;
            if (currentScreenID != ScreenIDs.REWARDS_SCREEN)
            {
                ScreenMgr.ChangeScreen(ScreenIDs.REWARDS_SCREEN);
            }
        }
        
        private void OnCampaignClicked()
        {
            string currentScreenID = ScreenMgr.CurrentScreenID;
            if (currentScreenID != ScreenIDs.CAMPAIGN_SCREEN)
            {
                ScreenMgr.ChangeScreen(ScreenIDs.CAMPAIGN_SCREEN);
            }
        }
        
        private void OnFriendsClicked()
        {
            string currentScreenID = ScreenMgr.CurrentScreenID;
            if (currentScreenID != ScreenIDs.FRIENDS_SCREEN)
            {
                ScreenMgr.ChangeScreen(ScreenIDs.FRIENDS_SCREEN);
            }
        }

        /// <summary>
        /// True when multiplayer wins reach the threshold: with the threshold at 4, 4 wins unlock
        /// and 3 do not.
        /// </summary>
        private bool IsTournamentUnlocked()
        {
            return GlobalData.StatsData.MatchesWonMultiplayer >= UnlockTournamentFromMatchesWon;
        }
    }
}
