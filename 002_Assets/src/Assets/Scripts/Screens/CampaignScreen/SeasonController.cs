/*
 * Binds a season's match controllers to the campaign season that matches UniqueID while its view
 * is shown, and tracks which match is highlighted. On show, the season is looked up in
 * SoccerCampaignsManager, its change signal is subscribed and its background sprite applied, and
 * each match controller then gets its SoccerMatch and a click subscription. On hide, both
 * subscriptions are undone and the season is dropped, so the next show fetches it again. Match
 * clicks become a match-selected signal that carries the season id, and highlighting goes through
 * SelectedMatchID.
 */
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.Screens.CampaignScreen.Display;
using Assets.Scripts.SoccerMatchManager;
using DorlaVia.View.Behaviour;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class SeasonController : AViewBehaviour
    {
        public SeasonPresetID UniqueID;
        public SeasonView View;
        public SeasonMatchController[] MatchControllers;
                
        private SoccerSeason _season;
        private string _selectedMatchID;

        /// <summary>
        /// This is false while no season is bound, which is the case before the first OnShowView
        /// and after OnHideView.
        /// </summary>
        public bool IsUnlocked
        {
            get
            {
                if (_season != null)
                {
                    return _season.IsUnlocked;
                }
                return false;
            }
        }

        /// <summary>
        /// Setting this goes through SelectMatch, which moves the IsSelected flag; the getter
        /// returns the stored id even when no controller carries it.
        /// </summary>
        public string SelectedMatchID
        {
            get
            {
                return _selectedMatchID;
            }

            set
            {
                SelectMatch(value);
            }
        }

        public override void OnShowView(BaseParentViewBehaviour parentView)
        {
            base.OnShowView(parentView);

            // The lookup runs only while unbound, so showing again without a hide does not add a
            // second listener.
            if (_season == null)
            {
                _season = (SoccerSeason)SoccerCampaignsManager.Instance.GetSeason(UniqueID.Value);

                if (_season != null)
                {
                    _season.GlobalChangeSignal.AddListener(OnCampaignDataChange);
                    // A Background value of 0 leaves the view's sprite as it is; any other value
                    // is used as an index into CampaignBackgrounds.
                    if (View.Background != null && _season.Background != 0)
                        View.Background.sprite = SoccerCampaignsManager.Instance.CampaignBackgrounds[_season.Background];
                }
            }

            // If no season was found, this adds no match data or click handlers.
            SetupMatchControllers();
        }

        public override void OnHideView(BaseParentViewBehaviour parentView)
        {
            base.OnHideView(parentView);

            if (_season != null)
            {
                _season.GlobalChangeSignal.RemoveListener(OnCampaignDataChange);

                // Clearing the reference makes the next OnShowView look the season up and
                // subscribe again.
                _season = null;
            }

            // This removes the click handlers that SetupMatchControllers added, so they do not
            // pile up over repeated show and hide cycles.
            UnlinkMatchControllers();
        }

        /// <summary>
        /// Linear search by id; the first controller with that id wins, and null is returned when
        /// none matches or the array is null.
        /// </summary>
        public SeasonMatchController GetMatchController(string matchID)
        {
            if (MatchControllers != null)
            {
                for (int i = 0; i < MatchControllers.Length; ++i)
                {
                    SeasonMatchController currentController = MatchControllers[i];
                    if (currentController.UniqueID.Value == matchID)
                    {
                        return currentController;
                    }
                }
            }    
            return null;
        }

        /// <summary>
        /// The old highlight is cleared before the new id is stored: with "A" selected, selecting
        /// "B" sets A's IsSelected to false and then B's to true. Passing null only clears the
        /// highlight, and an id with no controller is still stored.
        /// </summary>
        private void SelectMatch(string matchID)
        {
            // deselect previously selected
            if (_selectedMatchID != null)
            {
                SeasonMatchController prevSelectedMatch = GetMatchController(_selectedMatchID);
                if (prevSelectedMatch != null)
                    prevSelectedMatch.IsSelected = false;
            }
                

            _selectedMatchID = matchID;

            // select new one (if it's not null)
            if (matchID != null)
            {
                SeasonMatchController newSelectedMatch = GetMatchController(matchID);
                if (newSelectedMatch != null)
                    newSelectedMatch.IsSelected = true;
            }                
        }

        private void UnlinkMatchControllers()
        {
            if (MatchControllers != null)
            {
                for (int i = 0; i < MatchControllers.Length; ++i)
                {
                    MatchControllers[i].OnMatchClickEvent -= OnCampaignMatchClicked;
                }
            }
        }

        private void SetupMatchControllers()
        {
            if (MatchControllers != null && _season != null)
            {
                for (int i = 0; i < MatchControllers.Length; ++i)
                {
                    SeasonMatchController currentController = MatchControllers[i];
                    // Each controller is given the match that the season returns for that
                    // controller's own id.
                    SoccerMatch match = _season.GetSoccerSeasonMatch(currentController.UniqueID.Value);
                    currentController.Match = match;
                    currentController.OnMatchClickEvent += OnCampaignMatchClicked;
                }
            }
        }

        /// <summary>
        /// Passes a difficulty change on to every match controller in order.
        /// </summary>
        internal void OnSelectedDifficultyChanged()
        {
            foreach (var matchController in MatchControllers)
            {
                matchController.OnSelectedDifficultyChanged();
            }
        }

        /// <summary>
        /// A match controller reports only its match id, so the season id is added here before
        /// dispatching.
        /// </summary>
        private void OnCampaignMatchClicked(string matchID)
        {
            SoccerCampaignsManager.Instance.SignalOnMatchSelected.Dispatch(UniqueID.Value, matchID);
        }

        /// <summary>
        /// Takes no action for any change type.
        /// </summary>
        private void OnCampaignDataChange(ASeason season, CampaignGlobalChangeType changeType)
        {
        }
    }
}
