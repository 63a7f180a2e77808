/*
 * Builds the vertical snap scroller for the campaign screen, with one page per season and a final
 * dummy page, and keeps it in step with campaign progress. On the first enable it clones
 * SeasonPreset once for each season in SoccerCampaignsManager, so page i always stands for season
 * i, and GetPageForCampaignID maps season IDs back to pages. It listens to the manager for season
 * jumps, difficulty changes and data changes. Data changes only raise a flag, and the refresh of
 * the scroll limit, match highlight, requirement display and scroll-up hint runs once in
 * LateUpdate. Page changes coming from the scroller refresh the season name, reward briefcase,
 * current-campaign panel and hints.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Data;
using Assets.Scripts.Graphic;
using Assets.Scripts.Graphic.Player;
using Assets.Scripts.Screens.CampaignScreen.Display;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.View.Behaviour;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Assets.Scripts.Screens.CampaignScreen {
    public class CampaignScrollController : AViewBehaviour {

        public Text SelectedCampaignText;
        public VerticalScrollSnap Scroller;
        public RectTransform PagesContainer;
        public SeasonController[] SeasonControllers;
        public GameObject SeasonPreset;
        public GameObject LastPageDummy;
        public LastLevelPointerController LastLevelPointer;
        public GameObject ScrollUpHint;
        [Space(10)]
        public MatchRequirementDisplay MatchRequirementDisplay;
        public GameObject SeasonLockedAtDifficultyDisplay;
        public CurrentCampaignDisplay CurrentCampaignDisplay;
        public BriefcaseRewardController SeasonRewardController;

        private string _currentSelectedCampaignID;
        private bool _campaignDataChanged;
        private bool _isInitialized;

        private int _currentPage {
            get {
                // This reads the scroller's internal page field directly, while
                // UpdateRequirementDisplay uses Scroller.CurrentPage.
                return Scroller._currentPage;
            }
        }

        private void Awake () {
            // The scroller is initialized before its page-change listener is attached and before
            // the first jump.
            Scroller.Initialize();
            Scroller.OnSelectionPageChangedEvent.AddListener(OnScrollerPageChange);
            JumpToLastPlayedCampaign();
        }

        private void OnEnable() {
            SoccerCampaignsManager.Instance.SignalOnSeasonSelected.AddListener(JumpToCampaign);
            SoccerCampaignsManager.Instance.OnSelectedDifficultyChanged.AddListener(OnSelectedDifficultyChanged);
            SoccerCampaignsManager.Instance.OnDataChangeEvent += OnCampaignsDataChange;

            // The pages are built only once, so enabling the component again does not duplicate
            // them.
            if (!_isInitialized) {
                SeasonControllers = new SeasonController[SoccerCampaignsManager.Instance.Seasons.Count];

                for (int i = 0; i < SoccerCampaignsManager.Instance.Seasons.Count; i++) {
                    // The preset's own ID is overwritten for season i just before it is cloned,
                    // which ties the clone at page i to season i; after the loop the preset holds
                    // the last season's ID.
                    SeasonPreset.GetComponent<SeasonController>().UniqueID = SoccerCampaignsManager.Instance.Seasons[i].UniqueID;
                    SeasonControllers[i] = Instantiate(SeasonPreset, PagesContainer).GetComponent<SeasonController>();
                }
                // There is one extra slot for LastPageDummy after the season pages; with 5 seasons
                // the scroller gets 6 pages and the dummy sits at index 5.
                Scroller.ExplicitPages = new GameObject[SeasonControllers.Length + 1];
                for (int i = 0; i < SeasonControllers.Length; ++i) {
                    Scroller.ExplicitPages[i] = SeasonControllers[i].gameObject;
                }
                Scroller.ExplicitPages[SeasonControllers.Length] = LastPageDummy;

                _isInitialized = true;
            }

            UpdateScrollerSize();
            UpdateMatchSelection();
            UpdateRequirementDisplay();
            UpdateScrollUpHint();

            // The pointer is positioned after the scroller size and match selection have been
            // refreshed.
            LastLevelPointer.MoveToLastLevelPosition();
        }

        /// <summary>
        /// Each season page refreshes itself, and the difficulty value is not forwarded to it.
        /// </summary>
        private void OnSelectedDifficultyChanged(int difficulty) {
            foreach (SeasonController seasonController in SeasonControllers) {
                seasonController.OnSelectedDifficultyChanged();
            }
        }

        /// <summary>
        /// This mirrors the three subscriptions made in OnEnable, and is skipped when the manager
        /// is already gone.
        /// </summary>
        private void OnDisable() {
            if (SoccerCampaignsManager.Instance != null) {
                SoccerCampaignsManager.Instance.SignalOnSeasonSelected.RemoveListener(JumpToCampaign);
                SoccerCampaignsManager.Instance.OnSelectedDifficultyChanged.RemoveListener(OnSelectedDifficultyChanged);
                SoccerCampaignsManager.Instance.OnDataChangeEvent -= OnCampaignsDataChange;
            }
        }

        /// <summary>
        /// The jump uses the last campaign ID stored in global data; an empty or unknown ID returns
        /// -1 and leaves the scroller where it is.
        /// </summary>
        public void JumpToLastPlayedCampaign() {
            string campaignID = GlobalData.CampaignGlobalData.LastCampID;

            if (!string.IsNullOrEmpty(campaignID)) {
                int scrollToPageIdx = GetPageForCampaignID(campaignID);

                if (scrollToPageIdx >= 0) {
                    // Unlike TryJumpToCampaign, this path also forces a layout update after the
                    // jump.
                    Scroller.GoToScreen(scrollToPageIdx);
                    Scroller.UpdateLayout();
                }
            }
        }

        public void JumpToCampaign(string campaignID) {
            TryJumpToCampaign(campaignID);
        }

        /// <summary>
        /// Returns false without scrolling when no page carries that ID.
        /// </summary>
        public bool TryJumpToCampaign(string campaignID) {
            int scrollToPageIdx = GetPageForCampaignID(campaignID);

            if (scrollToPageIdx >= 0) {
                Scroller.GoToScreen(scrollToPageIdx);
                return true;
            }
            return false;
        }

        [ContextMenu("Jump To Relevant Campaign")]
        public void JumpToRelevantCampaign() {
            string seasonId = null;

            // The priority matches PrepareScreen: a season with a claimable reward first, then the
            // last unlocked season.
            seasonId = SoccerCampaignsManager.Instance.GetSeasonIDWithClaimableReward();

            if (seasonId == null) {
                seasonId = SoccerCampaignsManager.Instance.GetLastUnlockedSeasonID();
            }
            if (!string.IsNullOrEmpty(seasonId)) {
                JumpToCampaign(seasonId);
            }
        }

        /// <summary>
        /// A linear search by UniqueID; returns null when nothing matches or the pages are not
        /// built.
        /// </summary>
        private SeasonController GetCampaignController(string campaignID) {
            if (SeasonControllers != null) {
                for (int i = 0; i < SeasonControllers.Length; i++) {
                    SeasonController controller = SeasonControllers[i];
                    if (controller.UniqueID.Value == campaignID) {
                        return controller;
                    }
                }
            }
            return null;
        }

        private void UpdateMatchSelection() {
            string campaignID;
            string matchID;
            SoccerCampaignsManager.Instance.GetCurrentMatch(out campaignID, out matchID);
            // The highlight is kept only when the manager reports both a current campaign and a
            // current match.
            if (campaignID != null && matchID != null) {
                SoccerMatch match = SoccerCampaignsManager.Instance.GetSoccerSeasonMatch(campaignID, matchID);
                // Only change progress screen to selected campaign/match in case the player has yet to complete the match
                if (match.GetNumberOfUnlockedStarsAtCurrentDifficulty() < 3) {
                    SetMatchSelection(campaignID, matchID);
                    return;
                }
            }
            SetMatchSelection(null, null);
        }

        /// <summary>
        /// Clearing the previously selected season first means at most one season page shows a
        /// selected match at a time.
        /// </summary>
        private void SetMatchSelection(string campaignID, string matchID) {
            SeasonController controller;
            if (_currentSelectedCampaignID != null) {
                controller = GetCampaignController(_currentSelectedCampaignID);
                if (controller != null) {
                    controller.SelectedMatchID = null;
                }
            }

            // When the season controller cannot be found, the old _currentSelectedCampaignID is
            // kept.
            if (!string.IsNullOrEmpty(matchID)) {
                controller = GetCampaignController(campaignID);
                if (controller != null) {
                    controller.SelectedMatchID = matchID;
                    _currentSelectedCampaignID = campaignID;
                }
            }
        }

        /// <summary>
        /// Returns the season's page index, or -1 for a null or unknown ID; the dummy page is never
        /// matched because it is not in SeasonControllers.
        /// </summary>
        private int GetPageForCampaignID(string campaignID) {
            for (int i = 0; i < SeasonControllers.Length; i++) {
                SeasonController seasonController = SeasonControllers[i];
                if (campaignID == seasonController.UniqueID.Value) {
                    return i;
                }
            }
            return -1;
        }

        private void OnScrollerPageChange(int page) {
            ASeason season = null;
            if (SoccerCampaignsManager.Instance) {
                // The page index is used directly as an index into SeasonControllers.
                season = SoccerCampaignsManager.Instance.GetSeason(SeasonControllers[page].UniqueID.Value);
            }

            if (season != null) {
                if (SelectedCampaignText != null) {
                    SelectedCampaignText.text = season.SeasonName;
                }
                if (SeasonRewardController != null) {
                    SeasonRewardController.Season = season;
                }
            }

            if (CurrentCampaignDisplay != null) {
                // The page index is passed on, and CurrentCampaignDisplay treats it as a season
                // index in the manager.
                CurrentCampaignDisplay.SetupCampaignDisplay(page);
            }
            UpdateRequirementDisplay();
            UpdateScrollUpHint();
        }

        private void UpdateScrollUpHint() {
            string nextSeasonID = null;
            if (SoccerCampaignsManager.Instance) {
                nextSeasonID = SoccerCampaignsManager.Instance.GetSeasonIDWithClaimableReward();
            }

            if (nextSeasonID == null && SoccerCampaignsManager.Instance) {
                nextSeasonID = SoccerCampaignsManager.Instance.GetLastUnlockedSeasonID();
            }

            // The hint target follows the same priority as JumpToRelevantCampaign: a season with a
            // claimable reward, else the last unlocked season.
            int nextSeasonIndex = GetPageForCampaignID(nextSeasonID);

            if (ScrollUpHint != null) {
                // For example, viewing page 1 while the target season is on page 3 shows the hint;
                // a target of -1 (not found) always hides it.
                ScrollUpHint.SetActive(_currentPage < nextSeasonIndex);
            }
        }


        private void UpdateScrollerSize() {
            // The scroll limit is the index of the highest unlocked season plus one, so the dummy
            // page is not reachable through it.
            int maxPages = 0;
            for (int i = 0; i < SeasonControllers.Length; i++) {
                ASeason campaignSetup = SoccerCampaignsManager.Instance.GetSeason(SeasonControllers[i].UniqueID.Value);

                if (campaignSetup == null) {
                    Debug.LogWarningFormat("[CampaignScrollController] Unable to get Season \"{0}\" from ACampaignsManager.MainManager", SeasonControllers[i].UniqueID.Value);
                    continue;
                }
                bool isUnlocked = campaignSetup.IsUnlocked;
                if (isUnlocked) {
                    // This keeps the highest unlocked index even if an earlier season is locked;
                    // with seasons 0 and 2 unlocked and season 1 locked, MaxPages becomes 3.
                    maxPages = i;
                }
            }
            // If no season is unlocked, maxPages stays 0 and the scroller still allows one page.
            Scroller.MaxPages = maxPages + 1;
        }

        private void UpdateRequirementDisplay() {
            // At least two seasons are needed, since the display describes the season that follows
            // an unlocked one.
            if (MatchRequirementDisplay == null || SeasonControllers.Length < 2) {
                return;
            }

            SeasonController lastUnlockedCampaignController = SeasonControllers[0];
            if (lastUnlockedCampaignController == null) {
                return;
            }

            SoccerSeason campaign = null;
            // The walk stops at the first locked season, so campaign ends as that season, or as
            // the last season when all are unlocked (null if its lookup failed).
            for (int campaignIdx = 1; campaignIdx < SeasonControllers.Length; campaignIdx++) {
                if (SoccerCampaignsManager.Instance) {
                    campaign = SoccerCampaignsManager.Instance.GetSoccerSeason(SeasonControllers[campaignIdx].UniqueID.Value);
                }

                if (campaign == null) {
                    Debug.LogWarningFormat("[CampaignScrollController] Unable to get CampaignSetup \"{0}\" from CampaignsManager", SeasonControllers[campaignIdx].UniqueID.Value);
                    continue;
                }
                if (!campaign.IsUnlocked) {
                    break;
                }
                lastUnlockedCampaignController = SeasonControllers[campaignIdx];
            }

            // For example, with MaxPages 3, pages 0 and 1 hide both displays and only page 2 can
            // show a requirement.
            if (Scroller.CurrentPage < Scroller.MaxPages - 1) { // keeping the requirement locked up until the player reach the last season
                MatchRequirementDisplay.gameObject.SetActive(false);
                if (SeasonLockedAtDifficultyDisplay) {
                    SeasonLockedAtDifficultyDisplay.SetActive(false);
                }
                return;
            }
            // Requirements are shown only for a season that is locked and has at least one match,
            // judged by its first match.
            if (campaign != null && !campaign.IsUnlocked && campaign.GetNumOfMatches() > 0) {
                ASeasonMatch firstSeasonMatch = campaign.GetFirstMatch();

                // An unmet difficulty-completion requirement takes precedence over the star
                // requirements and shows its own display instead.
                if (firstSeasonMatch.DifficultyCompletionReq.IsEnabled && !firstSeasonMatch.DifficultyCompletionReq.Unlocked) {
                    if (SeasonLockedAtDifficultyDisplay) {
                        SeasonLockedAtDifficultyDisplay.SetActive(true);
                    }
                    MatchRequirementDisplay.gameObject.SetActive(false);
                }
                else if ((MatchRequirementDisplay.UpdateTotalReq && !firstSeasonMatch.TotalStarRequirement.Unlocked)
                    || (MatchRequirementDisplay.UpdateCampaignReq && !firstSeasonMatch.SeasonRequirement.Unlocked)) {
                    if (SeasonLockedAtDifficultyDisplay) {
                        SeasonLockedAtDifficultyDisplay.SetActive(false);
                    }
                    MatchRequirementDisplay.gameObject.SetActive(true);
                    // The display is bound to the locked season's first match ID.
                    MatchRequirementDisplay.SetMatch(campaign.UniqueID.Value, CampaignMatchIDs.ToString(CampaignMatchIDs.ID.CampMatch1));
                }
                else {
                    if (SeasonLockedAtDifficultyDisplay) {
                        SeasonLockedAtDifficultyDisplay.SetActive(false);
                    }
                    MatchRequirementDisplay.gameObject.SetActive(false);
                }
            }
            else {
                if (SeasonLockedAtDifficultyDisplay) {
                    SeasonLockedAtDifficultyDisplay.SetActive(false);
                }
                MatchRequirementDisplay.gameObject.SetActive(false);
            }
        }

        private void OnCampaignsDataChange(CampaignGlobalChangeType globalChangeType) {
            // Only these change types schedule a refresh; any other change type is ignored.
            if (globalChangeType == CampaignGlobalChangeType.CampaignUnlock
                || globalChangeType == CampaignGlobalChangeType.DataReset
                || globalChangeType == CampaignGlobalChangeType.MatchUnlock
                || globalChangeType == CampaignGlobalChangeType.RewardClaimed
                || globalChangeType == CampaignGlobalChangeType.SeasonStars
                || globalChangeType == CampaignGlobalChangeType.TotalStars
                || globalChangeType == CampaignGlobalChangeType.Init) {
                _campaignDataChanged = true;
            }
        }

        /// <summary>
        /// Several data-change events within one frame collapse into a single refresh, which runs
        /// after that frame's Update calls.
        /// </summary>
        private void LateUpdate() {
            if (_campaignDataChanged) {
                _campaignDataChanged = false;
                UpdateScrollerSize();
                UpdateMatchSelection();
                UpdateRequirementDisplay();
                UpdateScrollUpHint();
            }
        }

        /// <summary>
        /// Returns null when the campaign ID is null, the season is not found, or the season has no
        /// matching match controller.
        /// </summary>
        private SeasonMatchController GetMatchController(string campaignID, string matchID) {
            SeasonController campaignController = null;
            SeasonMatchController matchController = null;

            if (campaignID != null) {
                campaignController = GetCampaignController(campaignID);
            }
            if (campaignController != null) {
                matchController = campaignController.GetMatchController(matchID);
            }

            return matchController;
        }

    }
}
