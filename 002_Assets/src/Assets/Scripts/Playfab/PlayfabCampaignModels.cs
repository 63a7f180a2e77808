/*
 * Defines serializable data shapes for campaign seasons, matches, star requirements, player
 * progress and power-up effects, and builds live SoccerSeason objects from condensed season
 * definitions. ToSoccerSeason creates a GameObject under the SoccerCampaignsManager instance and
 * gives it a SoccerSeason component with fresh requirements. It then hands the season to
 * FromSeasonDefCondensed, which fills in the rewards, star preset, matches and background before
 * calling Initialize. The finished season is appended to the manager's Seasons list.
 * OpponentCardDef and StarRequirementData turn their raw fields into runtime objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Core.Dough.Rewarding;
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Data.ConditionalReward;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.Data.Campaign;
using UnityEngine;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.Scripts.Objects.PowerUp;

namespace Assets.Scripts.Playfab
{
    [Serializable]
    public class SoccerMatchData
    {
        public SeasonIDs.ID rSsnID;
        public CampaignMatchIDs.ID rMtcID;
        public int rStars;
        public int totalStars;
        public string opName;
        public OpponentCardDef[] opCards;
        public int opCount;
    }

    [Serializable]
    public class OpponentCardDef
    {
        public string ID;
        
        public int BaseLvl;
        
        /// <summary>
        /// Enum.Parse throws when ID is not exactly a CardID name. A BaseLvl of 0 is treated as
        /// level 1, and each opponent entry allows a single copy.
        /// </summary>
        public CampaignOpponent ToCampaignOpponent()
        {
            return new CampaignOpponent
            {
                ID = (CardID)Enum.Parse(typeof(CardID), ID),
                BaseLevel = (BaseLvl != 0 ? BaseLvl : 1),
                MaxCount = 1
            };
        }
    }

    [Serializable]
    public class SoccerSeasonData
    {
        /// <summary>
        /// Season Preset ID
        /// </summary>
        public SeasonIDs.ID cSsnID;
        
        /// <summary>
        /// Campaign Match ID
        /// </summary>
        public CampaignMatchIDs.ID cMtcID;
        
        public int cStarReq;

        public float expectedQuality;

        public string cRew;
        
        public OpponentCardDef[] minions;

        public int rMin;

        public int rMax;

        public string bg;
        public List<SoccerMatchData> matches;
    }
    public static class SeasonSerializationExtensions
    {
        public static void FromSeasonDefCondensed(this SoccerSeason s, SeasonDefCondensed data)
        {
            // The season's completion requirement points at the season itself and needs 15 stars
            // whatever the condensed data says.
            s.CompletionSeasonRequirement.Enabled = true;
            s.CompletionSeasonRequirement.SeasonID = s.UniqueID;
            s.CompletionSeasonRequirement.StarsToUnlock = 15;
            // Every match in the season rewards a random coin amount between rMin and rMax.
            s.MatchReward = new MultiReward
            {
                ConditionalReward = new ConditionalRewardLevel3()
                {
                    RandomCurrencyAmount = new RandomCurrencyAmount
                    {
                        CurrencyID = CurrencyID.Coins,
                        MinAmount = data.rMin,
                        MaxAmount = data.rMax,
                        IsRandom = true,
                    }
                }
            };
            // The preset ID is converted to a number and used one-based, so value 3 picks index 2.
            // Any value past the end is clamped to the last entry: value 9 with 4 presets gives
            // index 3.
            s.MatchStarsPreset = ServerSeasonLoader.MatchStarsPresets[Mathf.Min(Convert.ToInt32(s.UniqueID.PresetID)-1,ServerSeasonLoader.MatchStarsPresets.Length-1)];

            var matches = new List<SoccerMatch>();
            // Match IDs are assigned in list order by incrementing the enum from CampMatch1, so
            // the i-th condensed match gets the value i steps after CampMatch1. Each match is
            // built with the season ID and data.ts.
            CampaignMatchIDs.ID m = CampaignMatchIDs.ID.CampMatch1;
            for (var i = 0; i < data.m.Count; i++)
            {
                CampaignMatchPresetID mId = new CampaignMatchPresetID();
                mId.PresetID = m;
                ++m;
                var match = data.m[i].FromMatchDefCondensed(mId, s.UniqueID, data.ts);
                matches.Add(match);
            }

            s.ExpectedQuality = data.eq;
            // A null, unknown or out-of-range background name falls back to
            // CampaignBackgroundID.Default instead of aborting the load.
            try
            {
                s.Background = (CampaignBackgroundID) Enum.Parse(typeof(CampaignBackgroundID), data.bg);
            }
            catch (ArgumentNullException)
            {
                s.Background = CampaignBackgroundID.Default;
            }
            catch (ArgumentException)
            {
                s.Background = CampaignBackgroundID.Default;
            }
            catch (OverflowException)
            {
                s.Background = CampaignBackgroundID.Default;
            }
            // Initialize runs last, after the reward, star preset and background are set, and
            // receives the matches as their ASeasonMatch base type.
            s.Initialize(matches.Cast<ASeasonMatch>().ToList());
        }

        public static SoccerSeason ToSoccerSeason(this SeasonDefCondensed data, SeasonIDs.ID seasonId)
        {
            // The season lives as a component on a new GameObject parented to the campaigns
            // manager and named after the season ID.
            var o2 = new GameObject();
            o2.transform.SetParent(SoccerCampaignsManager.Instance.transform);
            var s = o2.AddComponent<SoccerSeason>();
            s.name = SeasonIDs.ToString(seasonId);
            s.UniqueID = new SeasonPresetID();
            s.UniqueID.PresetID = seasonId;
            // Both requirements are created here because FromSeasonDefCondensed writes into the
            // fields of CompletionSeasonRequirement.
            s.CompletionMatchRequirement = new MatchUnlockRequirement();
            s.CompletionSeasonRequirement = new SeasonStarRequirement();
            s.FromSeasonDefCondensed(data);

            // The season is registered with the manager only after it is fully built and
            // initialized.
            SoccerCampaignsManager.Instance.Seasons.Add(s);

            return s;
        }
    }

    [Serializable]
    public class MatchStarsPresetDataList
    {
        public List<MatchStarsPresetData> mStars;
    }

    [Serializable]
    public class MatchStarsPresetData
    {
        public StarRequirementData r1;
        public StarRequirementData r2;
    }

    [Serializable]
    public class StarRequirementData
    {
        public StarRequirement.Requirement rType;
        public int rVal;
        /// <summary>
        /// Copies the type and value unchanged, with no range check on rVal.
        /// </summary>
        public StarRequirement ToStarRequirement()
        {
            return new StarRequirement
            {
                RequirementType = rType,
                RequirementValue = rVal
            };
        }
    }

    [Serializable]
    public class UserCampaignProgress
    {
        public List<UserSeasonProgress> s;
    }

    [Serializable]
    public class UserSeasonProgress
    {
        public List<int> m;
        public bool chestClaimed;
        public int lastClaimedChest;
        public int[] chestsClaimedAtDifficulty;
        public float startingQuality;
        public float[] startingQualityAtDifficulty;
    }


    [Serializable]
    public class PowerUpPresetData
    {
        public List<EffectData> effects;
    }

    [Serializable]
    public class EffectData
    {
        public EffectType type;
        public float prob;
        public float str;
        public float dur;
        public bool bSelf;
        public bool bShld;
    }
}
