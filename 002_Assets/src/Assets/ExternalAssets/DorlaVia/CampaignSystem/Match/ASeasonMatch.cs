/*
 * Base data for one match in a season: its preset ID, level number, star cap and the requirements
 * that gate it, plus a link to a serializable ASeasonMatchSO that holds its saved unlocked flag
 * and star count. Changes in that object are relayed through ChangeSignal, and assigning MatchSO
 * moves the subscription to the new object. The Link methods attach the requirement objects to a
 * campaigns manager and subscribe to their events. Every requirement event then reruns
 * OnRequirementsChange, which combines the enabled requirements into one unlocked flag written
 * back to MatchSO.
 */
using System;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;
using static Assets.Scripts.Data.GlobalData;
using UnityEngine;
using strange.extensions.signal.impl;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Match
{
    [Serializable]
    public abstract class ASeasonMatch
    {
        public CampaignMatchPresetID UniqueID;
        public int LevelNumber = 1;

        public int StarsMaximum = 3;
        public bool NoLock;

        public MatchUnlockRequirement MatchRequirement;
        public SeasonStarRequirement SeasonRequirement;
        public TotalStarRequirement TotalStarRequirement;
        public CrownsRequirement CrownsRequirement;
        public DifficultyCompletionRequirement DifficultyCompletionReq;

        [SerializeField]
        private ASeasonMatchSO _matchSO;
        
        private Signal<ASeasonMatch, CampaignMatchChangeType> _changeSignal = new Signal<ASeasonMatch, CampaignMatchChangeType>();
        
        /// <summary>
        /// NoLock short-circuits the check, so the saved flag is read only for lockable matches.
        /// </summary>
        public bool IsUnlocked { get { return NoLock || _matchSO.Unlocked; } }
        public bool IsLocked { get { return !IsUnlocked; } }
        public ASeasonMatchSO MatchSO
        {
            get { return _matchSO; }
            set
            {
                // Unhooks the previous object before swapping, so a replaced object no longer
                // raises signals for this match.
                if (_matchSO != null)
                {
                    _matchSO.OnChangeEvent -= OnMatchSOChange;
                }

                _matchSO = value;

                if (_matchSO != null)
                {
                    _matchSO.OnChangeEvent += OnMatchSOChange;
                }

                // Dispatched on every assignment, including null or the same object, so listeners
                // can refresh.
                DispatchChangeSignal(CampaignMatchChangeType.Explicit);
            }
        }

        public Signal<ASeasonMatch, CampaignMatchChangeType> ChangeSignal
        {
            get { return _changeSignal; }
        }

        public void DispatchChangeSignal(CampaignMatchChangeType changeType)
        {
            _changeSignal.Dispatch(this, changeType);
        }

        /// <summary>
        /// Converts the saved object's change kind into the match-level kind before relaying it.
        /// </summary>
        private void OnMatchSOChange(CampMatchSOChangeType changeType)
        {
            DispatchChangeSignal(changeType.ToCampaignMatchType());
        }

        public int GetNumberOfUnlockedStars()
        {
            if (MatchSO != null) return MatchSO.Stars;
            return 0;
        }

        public int GetNumberOfUnlockedStarsAtCurrentDifficulty()
        {
            return GetNumberOfUnlockedStarsAtDifficulty(CampaignGlobalData.CurrentDifficulty);
        }

        /// <summary>
        /// Stars is cumulative across difficulties, three per tier. With Stars 7: difficulty 0
        /// gives clamp(7) = 3, difficulty 1 gives 4 clamped to 3, difficulty 2 gives 1, and
        /// difficulty 3 gives -2 clamped to 0.
        /// </summary>
        public int GetNumberOfUnlockedStarsAtDifficulty(int difficulty = 0)
        {
            if (MatchSO != null) return Mathf.Clamp(MatchSO.Stars - difficulty * 3, 0, 3);
            return 0;
        }

        public void SetNumberOfUnlockedStars(int value)
        {
            if (MatchSO != null) MatchSO.Stars = value;
        }

        #region Requirements

        public void LinkMatchRequirementObjects(ACampaignsManager aCampaignsManager)
        {
            // The handler is attached before linking, so an unlock event raised during linking
            // still reaches OnRequirementsChange.
            MatchRequirement.OnUnlockEvent += OnRequirementsChange;
            MatchRequirement.LinkToSourceObject(aCampaignsManager);
        }

        public void LinkCampaignRequirementObjects(ACampaignsManager aCampaignsManager)
        {
            SeasonRequirement.OnUnlockEvent += OnRequirementsChange;
            SeasonRequirement.LinkToSourceObject(aCampaignsManager);
        }

        public void LinkGlobalRequirementObjects(ACampaignsManager aCampaignsManager)
        {
            // Crowns reports through its requirement-changed event, while total stars uses its
            // unlock event; both rerun the same evaluation.
            CrownsRequirement.OnReqChangedEvent += OnRequirementsChange;
            TotalStarRequirement.OnUnlockEvent += OnRequirementsChange;

            CrownsRequirement.LinkToSourceObject(aCampaignsManager);
            TotalStarRequirement.LinkToSourceObject(aCampaignsManager);
        }

        public void LinkDifficultyRequirementObjects()
        {
            // The difficulty requirement is optional, so there is nothing to subscribe when it is
            // null.
            if (DifficultyCompletionReq != null)
            {
                DifficultyCompletionReq.OnProgressEvent += OnRequirementsChange;
                DifficultyCompletionReq.OnUnlockEvent += OnRequirementsChange;
            }
        }

        /// <summary>
        /// Does nothing when no requirement is enabled, leaving the saved flag as it was. Otherwise
        /// it ANDs every enabled requirement. For example, a match requirement that is met and a
        /// crowns requirement that is not give false. If none of the four main requirements is
        /// enabled, the result is forced to false, so a difficulty requirement on its own never
        /// unlocks the match. Writing through MatchSO.Unlocked raises an Unlock change only when
        /// the value actually flips.
        /// </summary>
        private void OnRequirementsChange()
        {
            if (MatchSO == null) return;
            if (!MatchRequirement.Enabled && !SeasonRequirement.Enabled && !CrownsRequirement.Enabled && !TotalStarRequirement.Enabled) {
                if(DifficultyCompletionReq == null || !DifficultyCompletionReq.Enabled) return;
            }

            bool unlocked = true;
            if (MatchRequirement.Enabled && !MatchRequirement.Unlocked) unlocked = false;
            if (SeasonRequirement.Enabled && !SeasonRequirement.Unlocked) unlocked = false;
            if (CrownsRequirement.Enabled && !CrownsRequirement.Unlocked) unlocked = false;
            if (TotalStarRequirement.Enabled && !TotalStarRequirement.Unlocked) unlocked = false;
            if (DifficultyCompletionReq != null && DifficultyCompletionReq.Enabled && !DifficultyCompletionReq.Unlocked) unlocked = false;

            if (!MatchRequirement.Enabled && !SeasonRequirement.Enabled && !CrownsRequirement.Enabled && !TotalStarRequirement.Enabled) {
                unlocked = false;
            }

            MatchSO.Unlocked = unlocked;
        }

        #endregion
    }
}
