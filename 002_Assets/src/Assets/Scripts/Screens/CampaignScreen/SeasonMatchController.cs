/*
 * Binds one campaign match's data to its SeasonMatchView and reports clicks with the match's
 * preset ID. Assigning Match subscribes to the data's ChangeSignal and redraws at once. Each
 * change signal and each difficulty change reruns OnMatchDataChange, which pushes unlock, star,
 * selection and level number state to the view. OnDisable unsubscribes from both the view and the
 * match, so after it the view stops following the data until Match is assigned again.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.Scripts.Screens.CampaignScreen.Display;
using UnityEngine;

namespace Assets.Scripts.Screens.CampaignScreen
{
    public class SeasonMatchController : MonoBehaviour
    {
        public CampaignMatchPresetID UniqueID;

        public SeasonMatchView View;
        ASeasonMatch _match;
        public ASeasonMatch Match
        {
            get
            {
                return _match;
            }
            // The listener is removed from the previous match before switching, so an old match
            // can no longer redraw this view. Assigning null only detaches.
            set
            {
                if (_match != null)
                {
                    _match.ChangeSignal.RemoveListener(OnMatchDataChange);
                    _match = null;
                }
                if (value != null)
                {
                    _match = value;
                    _match.ChangeSignal.AddListener(OnMatchDataChange);
                    OnMatchDataChange(_match, CampaignMatchChangeType.Explicit);
                }
            }
        }

        bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                if (this.View != null)
                {
                    this.View.SetLatestState(_isSelected);
                }
            }
        }

        #region Click
        public Action<string> OnMatchClickEvent { get; set; }
        public void DispatchClickEvent()
        {
            if(OnMatchClickEvent != null)
            {
                OnMatchClickEvent(this.UniqueID.Value);
            }
        }
        #endregion
        
        private void OnEnable()
        {
            if (View != null)
            {
                View.OnClickEvent += OnMatchClicked;
            }
        }

        private void OnDisable()
        {
            if (View != null)
            {
                View.OnClickEvent -= OnMatchClicked;
            }

            this.Match = null;
        }

        private void OnMatchClicked()
        {
            DispatchClickEvent();
        }

        /// <summary>
        /// Reuses the Explicit change type to force a full redraw, since star counts depend on the
        /// current difficulty.
        /// </summary>
        internal void OnSelectedDifficultyChanged()
        {
            OnMatchDataChange(_match, CampaignMatchChangeType.Explicit);
        }

        /// <summary>
        /// The latest flag comes from selection rather than from the match, so it is reapplied here
        /// after the star update.
        /// </summary>
        private void OnMatchDataChange(ASeasonMatch match, CampaignMatchChangeType changeType)
        {
            if (this.View != null)
            {
                this.View.SetButtonEnabled(match.IsUnlocked);
                this.View.SetLockedState(!match.IsUnlocked);
                this.View.SetStars(match.GetNumberOfUnlockedStarsAtCurrentDifficulty());
                this.View.SetLatestState(this._isSelected);
                this.View.SetLevelNumber(match.LevelNumber);
            }
        }
    }
}
