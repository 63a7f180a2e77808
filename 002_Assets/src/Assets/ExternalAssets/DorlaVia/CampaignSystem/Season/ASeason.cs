/*
 * Holds one campaign season as a Unity component: its ordered matches, its rewards and a season
 * save object (SeasonSO) that a subclass supplies. Initialize must run first. It indexes matches
 * and rewards by ID, attaches their save objects and subscribes to their change signals. The Link
 * methods then connect the completion requirements, and those of each match, to the campaigns
 * manager. Match events come back through OnCampaignMatchChange, which updates the unlock flag and
 * the star total and re-broadcasts them on ChangeSignal and GlobalChangeSignal, while NeedsSaving
 * records that state changed.
 */
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Reward;
using DorlaVia.Saving;
using DorlaVia.Utils;
using UnityEngine;
using strange.extensions.signal.impl;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using DorlaVia.I2Utils;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.Season
{
    [System.Serializable]
    public abstract class ASeason : MonoBehaviour
    {
        /// <summary>
        /// Listeners receive this season plus a campaign-wide change type; OnCampaignMatchChange
        /// and OnCampaignRewardsChange forward match and reward events here.
        /// </summary>
        private readonly Signal<ASeason, CampaignGlobalChangeType> _globalChangeSignal = new Signal<ASeason, CampaignGlobalChangeType>();
        public Signal<ASeason, CampaignGlobalChangeType> GlobalChangeSignal { get { return _globalChangeSignal; } }

        protected void DispatchGlobalChangeSignal(CampaignGlobalChangeType globalChangeType) {
            _globalChangeSignal.Dispatch(this, globalChangeType);
        }

        /// <summary>
        /// Within this class it carries the Stars events raised by OnCampaignMatchChange.
        /// </summary>
        private readonly Signal<ASeason, CampaignChangeType> _changeSignal = new Signal<ASeason, CampaignChangeType>();
        public Signal<ASeason, CampaignChangeType> ChangeSignal { get { return _changeSignal; } }

        protected void DispatchChangeSignal(CampaignChangeType changeType) {
            _changeSignal.Dispatch(this, changeType);
        }
        
        /// <summary>
        /// Initialize replaces this list wholesale; its order matters because GetNextMatch and
        /// GetCampaignMatchIndex walk it by position.
        /// </summary>
        protected List<ASeasonMatch> _matches = new List<ASeasonMatch>();
        [SerializeField] private List<SeasonReward> _rewards = new List<SeasonReward>();

        /// <summary>
        /// Built in Initialize and null before that, which the ID lookups check for.
        /// </summary>
        private Dictionary<string, ASeasonMatch> _matchesDictionary;
        private Dictionary<string, SeasonReward> _rewardsDictionary;
        /// <summary>
        /// Set when any match passed to Initialize has NoLock, making IsUnlocked true whatever the
        /// saved flag says.
        /// </summary>
        protected bool _containsNoLock = false;

        public string SeasonName = "Wooden League";
        /// <summary>
        /// Stays -1 until a caller assigns SeasonIndex.
        /// </summary>
        private int _seasonIndex = -1;

        /// <summary>
        /// Cached sum of match stars, refreshed only by RecalcUnlockedStars.
        /// </summary>
        private int _unlockedStars;

        public SeasonPresetID UniqueID;
        public I2TermSelector SeasonTerm;
        public Sprite SeasonIcon;

        public int SeasonIndex {
            get { return _seasonIndex; }
            set {   _seasonIndex = value;   }
        }

        public bool NeedsSaving { get; protected set; }
        protected abstract ISeasonSO SeasonSO { get; }
        public bool IsUnlocked { get { return SeasonSO.Unlocked || _containsNoLock; } }
        public bool IsCompleted { get { return SeasonSO.Completed; } }

        public MatchUnlockRequirement CompletionMatchRequirement;
        public SeasonStarRequirement CompletionSeasonRequirement;

        /// <summary>
        /// Order matters here: matches are indexed and given save objects before
        /// RecalcUnlockedStars totals their stars, and rewards come last. Both dictionaries are
        /// filled with Dictionary.Add, so a duplicate match or reward ID throws ArgumentException.
        /// </summary>
        public virtual void Initialize(List<ASeasonMatch> matches)
        {
            _matches = matches;

            //Create SO
            //Add to Season List
            //Add listeners
            int matchesCount = _matches.Count;
            _matchesDictionary = new Dictionary<string, ASeasonMatch>(matchesCount);
            for (int i = 0; i < matchesCount; i++) {
                ASeasonMatch seasonMatch = _matches[i];
                string matchId = seasonMatch.UniqueID.Value;
                _matchesDictionary.Add(matchId, seasonMatch);
                // When a season save object exists, each match gets a newly added match save entry
                // with default values, and the season is flagged for saving.
                if (SeasonSO != null) {
                    ASeasonMatchSO seasonMatchSo = SeasonSO.AddMatch();
                    seasonMatchSo.ID = matchId;
                    seasonMatchSo.WriteDefaults();
                    
                    NeedsSaving = true;
                    seasonMatch.MatchSO = seasonMatchSo;
                }

                // ORed, so one NoLock match is enough, and the flag is never cleared here.
                _containsNoLock = _containsNoLock || seasonMatch.NoLock;
                seasonMatch.ChangeSignal.AddListener(OnCampaignMatchChange);
            }

            //Recalculate Received Stars
            RecalcUnlockedStars();

            //Create data for received rewards
            //Add listeners
            int rewardCount = _rewards.Count;
            _rewardsDictionary = new Dictionary<string, SeasonReward>(rewardCount);
            for (int i = 0; i < rewardCount; i++) {
                SeasonReward seasonReward = _rewards[i];
                string rewardId = seasonReward.PresetID.Value;
                _rewardsDictionary.Add(rewardId, seasonReward);

                SeasonRewardSO seasonRewardSO = null;
                // The returned flag is ORed into NeedsSaving, so the reward loop can raise but
                // never lower a flag set by the match loop.
                bool onlyEnabled = SeasonSO.GetOrAddRewardClaimed(rewardId, out seasonRewardSO);
                NeedsSaving = NeedsSaving || onlyEnabled;

                seasonReward.SeasonRewardSO = seasonRewardSO;
                seasonReward.ChangeSignal.AddListener(OnCampaignRewardsChange);
            }
        }

        /// <summary>
        /// Subscribes completion to the match-based requirement, then lets every match and reward
        /// link its own requirements; each call adds another subscription to OnUnlockEvent.
        /// </summary>
        public void LinkMatchRequirementObjects(ACampaignsManager aCampaignsManager) {
            CompletionMatchRequirement.OnUnlockEvent += OnCompletionReqsChange;
            CompletionMatchRequirement.LinkToSourceObject(aCampaignsManager);

            for (int i = 0; i < _matches.Count; i++) {
                ASeasonMatch seasonMatch = _matches[i];
                seasonMatch.LinkMatchRequirementObjects(aCampaignsManager);
            }

            for (int i = 0; i < _rewards.Count; i++) {
                SeasonReward seasonReward = _rewards[i];
                seasonReward.LinkRequirementObjects(aCampaignsManager);
            }
        }

        /// <summary>
        /// Same pattern for the season-based requirement, covering the completion requirement and
        /// each match's campaign requirements; rewards are not linked here.
        /// </summary>
        public void LinkSeasonRequirementObjects(ACampaignsManager aCampaignsManager) {
            CompletionSeasonRequirement.OnUnlockEvent += OnCompletionReqsChange;
            CompletionSeasonRequirement.LinkToSourceObject(aCampaignsManager);

            for (int i = 0; i < _matches.Count; i++) {
                ASeasonMatch seasonMatch = _matches[i];
                seasonMatch.LinkCampaignRequirementObjects(aCampaignsManager);
            }
        }

        /// <summary>
        /// Only matches link global requirements; the season itself has none.
        /// </summary>
        public void LinkGlobalRequirementObjects(ACampaignsManager aCampaignsManager) {
            for (int i = 0; i < _matches.Count; i++) {
                ASeasonMatch seasonMatch = _matches[i];
                seasonMatch.LinkGlobalRequirementObjects(aCampaignsManager);
            }
        }

        /// <summary>
        /// Completion is one-way: it is skipped once Completed is set, and it needs at least one
        /// enabled requirement with every enabled one unlocked. For example, an enabled, unlocked
        /// match requirement with a disabled season requirement completes the season; two disabled
        /// requirements never do.
        /// </summary>
        protected void OnCompletionReqsChange() {
            if (SeasonSO == null) return;
            if (SeasonSO.Completed) return;
            if (!CompletionMatchRequirement.Enabled && !CompletionSeasonRequirement.Enabled) {
                return;
            }
            bool unlocked = true;
            if (CompletionMatchRequirement.Enabled && !CompletionMatchRequirement.Unlocked) {
                unlocked = false;
            }
            if (CompletionSeasonRequirement.Enabled && !CompletionSeasonRequirement.Unlocked) {
                unlocked = false;
            }

            if (unlocked) {
                SeasonSO.Completed = true;
                NeedsSaving = true;
            }
        }

        /// <summary>
        /// An index at or past the count, or a null list, gives null.
        /// </summary>
        public ASeasonMatch GetSeasonMatch(int matchIndex) {
            if (_matches != null && _matches.Count > matchIndex)
                return _matches[matchIndex];
            else 
                return null;
        }
        /// <summary>
        /// Returns null before Initialize or when the ID is unknown.
        /// </summary>
        public ASeasonMatch GetSeasonMatch(string matchID) {
            ASeasonMatch seasonMatch = null;
            if (_matchesDictionary != null)
                _matchesDictionary.TryGetValue(matchID, out seasonMatch);
            return seasonMatch;
        }

        public ASeasonMatch GetFirstMatch() {
            if (_matches.Count > 0) {
                return _matches[0];
            }
            return null;
        }

        /// <summary>
        /// -1 signals a null list, distinct from the 0 of an empty season.
        /// </summary>
        public int GetNumOfMatches() {
            if (_matches != null) {
                return _matches.Count;
            }
            return -1;
        }

        /// <summary>
        /// The return value separates the cases: true with the following ID, true with null when
        /// the match is last, and false with null when the ID is not in this season.
        /// </summary>
        public bool GetNextMatch(string matchID, out string nextMatchID) {
            for (int i = 0; i < _matches.Count; i++) {
                ASeasonMatch currentMatch = _matches[i];
                if (currentMatch.UniqueID.Value == matchID) {
                    if (i < _matches.Count-1) {
                        ASeasonMatch nextMatch = _matches[i + 1];
                        nextMatchID = nextMatch.UniqueID.Value;
                        return true;
                    } else {
                        nextMatchID = null;
                        return true;
                    }
                    
                }
            }
            nextMatchID = null;
            return false;
        }

        /// <summary>
        /// Unlike the out overload, returns null both for the last match and for an unknown ID.
        /// </summary>
        public ASeasonMatch GetNextMatch(string matchID) {
            for (int i = 0; i < _matches.Count; i++) {
                ASeasonMatch currentMatch = _matches[i];
                if (currentMatch.UniqueID.Value == matchID) {
                    if (i < _matches.Count - 1) {
                        ASeasonMatch nextMatch = _matches[i + 1];
                        return nextMatch;
                    } else
                        return null;
                }
            }
            return null;
        }

        public int GetCampaignMatchIndex(string matchID) {
            for (int i = 0; i < _matches.Count; i++) {
                if (_matches[i].UniqueID.Value == matchID) {
                    return i;
                }
            }
            return -1;
        }

        public int GetNumberOfUnlockedStars() {
            return _unlockedStars;
        }

        /// <summary>
        /// Subtracts 15 stars per difficulty step and clamps at zero: with 40 stars, difficulty 2
        /// gives 10 and difficulty 3 gives 0.
        /// </summary>
        public int GetNumberOfUnlockedStarsAtDifficulty(int difficulty) {
            return Mathf.Max(0, _unlockedStars - 15 * difficulty);
        }

        public void Save() {
        }

        /// <summary>
        /// Clears the flag after calling Save, or directly when nothing was pending.
        /// </summary>
        public void SaveIfNeeded() {
            if (NeedsSaving)
                Save();
            NeedsSaving = false;
        }

        public SeasonReward GetCampaignReward(string rewardID) {
            if (_rewardsDictionary == null)
                return null;
            SeasonReward foundReward = null;
            _rewardsDictionary.TryGetValue(rewardID, out foundReward);
            return foundReward;
        }

        public List<SeasonReward> GetCampaignRewards() {
            return _rewards;
        }

        public virtual bool HasClaimableReward() {
            return false;
        }

        private void OnCampaignSOChange(CampaignSOChangeType changeType) {
            var castedChangeType = changeType.ToCampaignType();
            DispatchChangeSignal(castedChangeType);
            DispatchGlobalChangeSignal(castedChangeType.ToCampaignGlobalType());
        }

        /// <summary>
        /// Match events go through two independent branches, so All runs both, and the method
        /// always ends by forwarding the match event as its global type.
        /// </summary>
        private void OnCampaignMatchChange(ASeasonMatch match, CampaignMatchChangeType changeType) {
            if (changeType == CampaignMatchChangeType.LockStateChanged
                || changeType == CampaignMatchChangeType.All) {
                // The season counts as unlocked while any one of its matches is; the saved flag is
                // overwritten on each lock change, so it can also drop to false.
                bool anyNonLocked = false;
                for (int i = 0; i < _matches.Count; i++) {
                    if (_matches[i].IsUnlocked) {
                        anyNonLocked = true;
                        NeedsSaving = true;
                        break; //We dont need to check the rest, since this season must be unlocked
                    }
                }
                SeasonSO.Unlocked = anyNonLocked;
            }

            if (changeType == CampaignMatchChangeType.Stars
                || changeType == CampaignMatchChangeType.All) {
                RecalcUnlockedStars();
                // All refreshes the total without flagging a save, while a Stars change does flag
                // one.
                if (changeType == CampaignMatchChangeType.Stars)
                    NeedsSaving = true;
                DispatchChangeSignal(CampaignChangeType.Stars);
                DispatchGlobalChangeSignal(CampaignGlobalChangeType.SeasonStars);
            }

            // For a Stars event this is a second global dispatch, after SeasonStars.
            DispatchGlobalChangeSignal(changeType.ToCampaignGlobalType());
        }

        private void OnCampaignRewardsChange(ASeasonReward reward, CampaignRewardChangeType changeType) {
            DispatchGlobalChangeSignal(changeType.ToCampaignGlobalType());
        }

        /// <summary>
        /// Sums each match's stars into the cache and returns it; for matches holding 3, 2 and 0
        /// stars the result is 5, and a null list gives 0.
        /// </summary>
        public int RecalcUnlockedStars() {
            _unlockedStars = 0;
            if (_matches != null) {
                int matchCount = _matches.Count;
                for (int i = 0; i < matchCount; i++) {
                    _unlockedStars += _matches[i].GetNumberOfUnlockedStars();
                }
                return _unlockedStars;
            }
            return _unlockedStars;
        }
    }
}
