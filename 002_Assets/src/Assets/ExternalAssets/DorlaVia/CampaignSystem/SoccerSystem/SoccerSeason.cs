/*
 * Holds one soccer campaign season's setup (background, star preset, matches, opponents, rewards,
 * per-difficulty starting quality) and keeps its saved progress in a SoccerSeasonSO that
 * Initialize creates. Initialize has to run first: until then the save object is null, so
 * LastRewardClaimed reads 0, writes to it are dropped and ResetCount is 0. Claimed rewards are
 * stored per difficulty, and the current difficulty is read from GlobalData on every access. When
 * the save object raises a change, it is passed on both as a season-level signal and as a global
 * signal. LinkDifficultyRequirementObjects attaches a DifficultyCompletionRequirement to the first
 * match and points it at this season.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Data;
using Assets.Scripts.Data.Campaign;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.SoccerMatchManager;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using DorlaVia.Utils;
using UnityEngine;

namespace Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem
{
    [Serializable]
    public class SoccerSeason : ASeason
    {
        /// <summary>
        /// Saved progress lives apart from the serialized season setup and is rebuilt by
        /// Initialize.
        /// </summary>
        [NonSerialized]
        private SoccerSeasonSO _soccerSeasonSO;

        public CampaignBackgroundID Background;
        public MatchStarsPreset MatchStarsPreset;

        [SerializeField]
        protected List<SoccerMatch> Matches = new List<SoccerMatch>();

        [Header("Opponents")]
        public CampaignOpponent[] Minions;

        [Header("Rewards")]
        public MultiReward MatchReward;
        public MultiReward RepeatReward;
        public ChestID[] CompletionRewards;

        /// <summary>
        /// Indexed by difficulty. Reads past the end return 0, and the setter pads the list with
        /// zeros.
        /// </summary>
        public List<float> StartingQualityAtDifficulty = new List<float>();

        public float ExpectedQuality;

        /// <summary>
        /// Each get or set uses the difficulty that GlobalData holds at that moment, so the same
        /// season reports a different value after the difficulty changes.
        /// </summary>
        public int LastRewardClaimed
        {
            get { return GetLastRewardClaimedAtDifficulty(GlobalData.CampaignGlobalData.CurrentDifficulty); }
            set { SetLastRewardClaimedAtDifficulty(value, GlobalData.CampaignGlobalData.CurrentDifficulty); }
        }

        public int ResetCount
        {
            get { return _soccerSeasonSO == null ? 0 : _soccerSeasonSO.ResetCount; }
        }

        public override void Initialize(List<ASeasonMatch> matches)
        {
            // Cast throws InvalidCastException when ToList reaches any element that is not a
            // SoccerMatch.
            this.Matches = matches.Cast<SoccerMatch>().ToList();

            // The save object gets its defaults, this season's ID and the change subscription
            // before base.Initialize runs, so SeasonSO already returns it during that call.
            _soccerSeasonSO = new SoccerSeasonSO();
            _soccerSeasonSO.WriteDefaults();

            _soccerSeasonSO.ID = UniqueID.Value;
            _soccerSeasonSO.OnChangeEvent += OnCampaignSOChange;

            base.Initialize(matches);
        }

        protected override ISeasonSO SeasonSO
        {
            get { return _soccerSeasonSO; }
        }

        public void LinkDifficultyRequirementObjects(ACampaignsManager aCampaignsManager)
        {
            // The requirement is set to this season, enabled and subscribed before
            // LinkToSourceObject runs. LinkToSourceObject returns early while Enabled is false,
            // and its immediate initial check raises the unlock event, which reaches
            // OnCompletionReqsChange only because the subscription is already in place.
            var soccerMatch = (SoccerMatch)GetFirstMatch();
            if (soccerMatch.DifficultyCompletionReq == null)
            {
                soccerMatch.DifficultyCompletionReq = new UnlockRequirement.DifficultyCompletionRequirement();
            }

            var diffReq = soccerMatch.DifficultyCompletionReq;
            diffReq.SeasonID = UniqueID;
            diffReq.Enabled = true;
            diffReq.OnUnlockEvent += OnCompletionReqsChange;
            diffReq.LinkToSourceObject(aCampaignsManager);
            soccerMatch.LinkDifficultyRequirementObjects();
        }

        public SoccerMatch GetSoccerSeasonMatch(string matchID)
        {
            return (SoccerMatch)GetSeasonMatch(matchID);
        }

        /// <summary>
        /// This returns true only when rewards exist, not all of them are claimed, and the stars at
        /// the current difficulty meet the requirement for the next reward index. For example, with
        /// 3 rewards, LastRewardClaimed 1 and a requirement of 20 for index 1, 22 stars gives true
        /// and 18 gives false.
        /// </summary>
        public override bool HasClaimableReward()
        {
            if (CompletionRewards == null)
            {
                return false;
            }
            if (LastRewardClaimed >= CompletionRewards.Length)
            {
                return false;
            }
            if (GetNumberOfUnlockedStarsAtDifficulty(GlobalData.CampaignGlobalData.CurrentDifficulty) <
                SoccerCampaignsManager.Instance.GetRewardStarReq(LastRewardClaimed, GlobalData.CampaignGlobalData.CurrentDifficulty))
            {
                return false;
            }
            return true;
        }

        public void ResetProgress()
        {
            // Nothing happens when the save object is missing. Otherwise the season's save and
            // each of its match saves are reset.
            if (SeasonSO is SoccerSeasonSO)
            {
                var seasonso = (SoccerSeasonSO)SeasonSO;
                seasonso.Reset(SeasonName, false, false);

                foreach (var match in seasonso.Matches)
                {
                    match.Reset(false, 0);
                }
            }
        }

        /// <summary>
        /// With the list [0.5, 0.7], difficulty 1 gives 0.7 and difficulty 3 gives 0.
        /// </summary>
        public float GetStartingQualityAtDifficulty(int difficulty)
        {
            if (difficulty >= StartingQualityAtDifficulty.Count)
            {
                return 0;
            }
            return StartingQualityAtDifficulty[difficulty];
        }

        /// <summary>
        /// The list is padded with zeros up to the index. With a count of 1 and difficulty 3, three
        /// zeros are added, making the count 4, and then index 3 is set.
        /// </summary>
        public void SetStartingQualityAtDifficulty(int difficulty, float quality)
        {
            while (difficulty >= StartingQualityAtDifficulty.Count)
            {
                StartingQualityAtDifficulty.Add(0);
            }
            StartingQualityAtDifficulty[difficulty] = quality;
        }

        #region StateSaving
        /// <summary>
        /// The value is silently ignored before Initialize has created the save object.
        /// </summary>
        public void SetLastRewardClaimedAtDifficulty(int chests, int difficulty)
        {
            if (_soccerSeasonSO != null)
            {
                _soccerSeasonSO.SetLastRewardClaimedAtDifficulty(chests, difficulty);
            }
        }

        public int GetLastRewardClaimedAtDifficulty(int difficulty)
        {
            if (_soccerSeasonSO != null)
            {
                return _soccerSeasonSO.GetLastRewardClaimedAtDifficulty(difficulty);
            }
            return 0;
        }
        #endregion

        /// <summary>
        /// Turns a save-object change type into a campaign change type for this season's listeners,
        /// and then into a global type for campaign-wide listeners.
        /// </summary>
        private void OnCampaignSOChange(Assets.ExternalAssets.DorlaVia.CampaignSystem.ChangeType.CampaignSOChangeType changeType)
        {
            var type = changeType.ToCampaignType();
            DispatchChangeSignal(type);
            DispatchGlobalChangeSignal(type.ToCampaignGlobalType());
        }

        /// <summary>
        /// A rewards change produces only the global signal, with no season-level signal.
        /// </summary>
        private void OnCampaignRewardsChange(Reward.SeasonReward reward, ChangeType.CampaignRewardChangeType changeType)
        {
            DispatchGlobalChangeSignal(changeType.ToCampaignGlobalType());
        }
    }
}
