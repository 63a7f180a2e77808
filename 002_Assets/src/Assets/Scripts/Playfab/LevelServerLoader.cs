/*
 * Loads campaign data from JSON strings into the SoccerCampaignsManager singleton: season and
 * match definitions, match star presets, the player's per-season progress, and per-season
 * completion chest rewards. OverwriteSeasonDefinitionsFromTitleData updates or builds seasons,
 * sorts the season list, rebuilds links and numbers every match. OverwriteUserProgress and
 * ParseCampaignRewards address seasons by their position in that list, so the results they give
 * depend on the order it leaves. The extension classes convert between runtime match and star
 * objects and their condensed serializable forms. FromMatchDefCondensed also wires each match's
 * unlock chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.ExternalAssets.DorlaVia.CampaignSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.IDs;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Match;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.Season;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.UnlockRequirement;
using Assets.Scripts.Objects.Chests;
using Assets.Scripts.Objects.LeveledCards.Presets;
using Assets.Scripts.SoccerMatchManager;
using Firebase.Analytics;
using JetBrains.Annotations;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using TMPro;
using UnityEngine;


namespace Assets.Scripts.Playfab
{
    public static class ServerSeasonLoader
    {

        /// <summary>
        /// Holds the star presets parsed by OverwriteMatchStarsPresets. It stays null until that
        /// method runs, and each call replaces the whole array.
        /// </summary>
        internal static MatchStarsPreset[] MatchStarsPresets;
        public static void OverwriteSeasonDefinitionsFromTitleData(string campaignDefinition)
        {
            List<SeasonDefCondensed> JsonData = PlayFab.Json.JsonWrapper.DeserializeObject<List<SeasonDefCondensed>>(campaignDefinition);
            for (int i = 0; i < JsonData.Count; i++)
            {
                SeasonDefCondensed instanceData = JsonData[i];
                // Season IDs are one-based, while the list is zero-based: element 0 maps to ID
                // value 1, and element 4 maps to ID value 5.
                SeasonIDs.ID seasonId = (SeasonIDs.ID)(i + 1);
                SoccerSeason seasonOverride;
                // When a season already exists at this index, it is updated in place from the
                // condensed data. Entries past the current season count are built fresh with
                // ToSoccerSeason.
                if (SoccerCampaignsManager.Instance.Seasons.Count > i)
                {
                    seasonOverride = (SoccerSeason) SoccerCampaignsManager.Instance.GetSeason(i);
                    seasonOverride.FromSeasonDefCondensed(instanceData);
                }
                else
                {
                    seasonOverride = instanceData.ToSoccerSeason(seasonId);
                }
            }
			
            // Sorts by ID length first, then alphabetically among IDs of equal length. For IDs
            // such as "S2" and "S10", the shorter "S2" comes first, which gives numeric order
            // where a plain string compare would put "S10" first.
            SoccerCampaignsManager.Instance.Seasons.Sort ((x, y) => {
				int patternComp = x.UniqueID.Value.Length - y.UniqueID.Value.Length;
				return patternComp != 0 ? patternComp : string.Compare (x.UniqueID.Value, y.UniqueID.Value);
			});
            // Runs after the sort, so the links are built on the final season order.
            SoccerCampaignsManager.Instance.InitializeLinks();

            // Level numbers run one-based across all seasons. If season 0 has 5 matches, they get
            // levels 1 to 5, and season 1's first match gets level 6.
            int levelCounter = 1;
            foreach (ASeason season in SoccerCampaignsManager.Instance.Seasons)
            {
                for (int j = 0; j < season.GetNumOfMatches(); j++)
                {
                    ASeasonMatch match = season.GetSeasonMatch(j);
                    match.LevelNumber = levelCounter;
                    levelCounter++;
                }
            }

            // The first match of the first season is always marked unlocked, whatever its
            // requirements say. This assumes at least one season that has at least one match.
            var firstMatch = SoccerCampaignsManager.Instance.GetSeason(0).GetSeasonMatch(0);
            firstMatch.NoLock = true;
            firstMatch.MatchSO.Unlocked = true;
        }

        public static void OverwriteMatchStarsPresets(string data)
        {
            // Each entry in mStars becomes a new MatchStarsPreset, keeping the order of the JSON
            // array.
            var starsPresetData = JsonUtility.FromJson<MatchStarsPresetDataList>(data).mStars;
            MatchStarsPresets = starsPresetData.Select(MatchStarsSerializationExtensions.ToMatchStarsPreset).ToArray();
        }

        public static void OverwriteUserProgress(string data)
        {
            var instance = SoccerCampaignsManager.Instance;
            // Entry i of the progress list applies to season i in the manager's current, sorted
            // order.
            var structuredData = JsonUtility.FromJson<UserCampaignProgress>(data).s;
            for (int i = 0; i < structuredData.Count; i++)
            {
                UserSeasonProgress progressData = structuredData[i];
                SoccerSeason season = (SoccerSeason) instance.GetSeason(i);

                // Processing stops at the first null progress entry or missing season, so later
                // progress entries are not applied.
                if (progressData == null || season == null)
                {
                    //Doesn't make sense to set more than the known seasons
                    break;
                }

                // Sets each match's stars from the m array. A null match is skipped.
                for (int matchIdx = 0; matchIdx < progressData.m.Count; matchIdx++)
                {
                    SoccerMatch match = (SoccerMatch) season.GetSeasonMatch(matchIdx);
                    var unlockedStars = matchIdx < progressData.m.Count ? progressData.m[matchIdx] : 0;
                    if (match != null)
                    {
                        match.SetNumberOfUnlockedStars(unlockedStars);
                    }
                }

                // The array index is the difficulty: element 0 sets the last claimed reward for
                // difficulty 0, element 1 for difficulty 1, and so on.
                if (progressData.chestsClaimedAtDifficulty != null && progressData.chestsClaimedAtDifficulty.Length > 0)
                {
                    for (int diff = 0; diff < progressData.chestsClaimedAtDifficulty.Length; diff++)
                    {
                        season.SetLastRewardClaimedAtDifficulty(progressData.chestsClaimedAtDifficulty[diff], diff);
                    }
                }
                else
                {
                    //legacy block, the population of this field was removed (and hardcoded to 3/no chests claimed)
                    //It is now used filled from the above block
                    var claimedChestsIndex = progressData.chestClaimed ? 3 : progressData.lastClaimedChest;
                    // With chestClaimed true this stores 3 for difficulty 0. Otherwise it stores
                    // lastClaimedChest, so a value of 1 stores 1.
                    season.SetLastRewardClaimedAtDifficulty(claimedChestsIndex, 0);
                }

                //difficulty mechanic removed, so the starting quality json array may be always empty. keep it for legacy reasons
                if (progressData.startingQualityAtDifficulty != null &&
                    progressData.startingQualityAtDifficulty.Length > 0)
                {
                    // Overwrites the slots that exist and appends the rest. A list of 1 and an
                    // array of 3 ends with slot 0 overwritten and slots 1 and 2 appended.
                    for (var diff = 0; diff < progressData.startingQualityAtDifficulty.Length; diff++)
                    {
                        if (season.StartingQualityAtDifficulty.Count <= diff)
                        {
                            season.StartingQualityAtDifficulty.Add(progressData.startingQualityAtDifficulty[diff]);
                        }
                        else
                        {
                            season.StartingQualityAtDifficulty[diff] = progressData.startingQualityAtDifficulty[diff];
                        }
                    }
                }
                else
                {
                    // Falls back to the single startingQuality value and writes it to slot 0,
                    // adding the slot if the list is empty.
                    if (season.StartingQualityAtDifficulty.Count < 1)
                    {
                        season.StartingQualityAtDifficulty.Add(progressData.startingQuality);
                    }
                    else
                    {
                        season.StartingQualityAtDifficulty[0] = progressData.startingQuality;
                    }
                }
            }

            // Seasons beyond the length of the progress list get zero stars on every match, so
            // progress left from a previous load does not carry over.
            for (var i = structuredData.Count; i < instance.Seasons.Count; i++)
            {
                SoccerSeason season = (SoccerSeason) instance.GetSeason(i);
                for (int matchIdx = 0; matchIdx < season.GetNumOfMatches(); matchIdx++)
                {
                    SoccerMatch match = (SoccerMatch) season.GetSeasonMatch(matchIdx);
                    match?.SetNumberOfUnlockedStars(0);
                }
            }
            // Runs only after all stars are set, so the refresh sees the complete progress.
            instance.RefreshLatestMatchProperties();
        }

        /// <summary>
        /// Fills each season's three completion chests. Each slot comes from a per-season override
        /// when one exists, otherwise from the default.
        /// </summary>
        public static void ParseCampaignRewards(string rawData)
        {
            var campaignRewards = JsonWrapper.DeserializeObject<JsonObject>(rawData);
            // A null deserialization result leaves every season's rewards unchanged.
            if (campaignRewards is null)
            {
                return;
            }

            var seasons = SoccerCampaignsManager.Instance.Seasons;
            // Both the "default" and "overrides" keys are read with the indexer, so the JSON must
            // contain both. Each is turned back into a string and parsed again as its own object.
            var defaultReward = JsonWrapper.DeserializeObject<JsonObject>(Convert.ToString(campaignRewards["default"]));
            var overrideReward =
                JsonWrapper.DeserializeObject<JsonObject>(Convert.ToString(campaignRewards["overrides"]));
            //Continue filling the other seasons (redundant data but not heavy)
            for (var i = 0; i < seasons.Count; i++)
            {
                ChestID[] rewards = new ChestID[3];
                var nextSeason = seasons[i] as SoccerSeason;
                JsonObject specificReward = null;
                // Override keys are season indexes as strings. Season 2 looks up "2".
                if (overrideReward.TryGetValue($"{i}", out var campReward))
                {
                    specificReward = JsonWrapper.DeserializeObject<JsonObject>(Convert.ToString(campReward));
                }

                // Each slot is chosen on its own. If season 2's override is {"1": X}, only slot 1
                // uses X, and slots 0 and 2 use the default. Enum.Parse throws for any name that
                // is not a ChestID member.
                for (var j = 0; j < 3; j++)
                {
                    if (specificReward != null && specificReward.ContainsKey(j.ToString()))
                    {
                        rewards[j] = (ChestID) Enum.Parse(typeof(ChestID), Convert.ToString(specificReward[j.ToString()]));
                    }
                    else
                    {
                        rewards[j] = (ChestID)Enum.Parse(typeof(ChestID), Convert.ToString(defaultReward[j.ToString()]));
                    }
                }
                
                nextSeason.CompletionRewards = rewards;
            }
        }
    }

    public static class MatchSerializationExtensions
    {
        /// <summary>
        /// Writes only the opponent name, the opponent count and the total-star threshold. The
        /// threshold is 0 when that requirement is disabled.
        /// </summary>
        public static SoccerMatchData ToSoccerMatchData(this SoccerMatch m)
        {
            var thisMatchReq = m.MatchRequirement;
            var starReq = m.SeasonRequirement;
            return new SoccerMatchData
            {
                totalStars = m.TotalStarRequirement.Enabled ? m.TotalStarRequirement.StarsToUnlock : 0,
                opName = m.OpponentName,
                opCount = m.OpponentCount
            };
        }

        /// <summary>
        /// Builds a three-star match with fresh requirement objects. Every match except Season1
        /// Match1 requires one star on the match before it.
        /// </summary>
        public static SoccerMatch FromMatchDefCondensed(this MatchDefCondensed data, CampaignMatchPresetID matchID, SeasonPresetID seasonID, int totalStars)
        {
            var mObj = new SoccerMatch();
            mObj.UniqueID = matchID;
            mObj.StarsMaximum = 3;
            mObj.SeasonRequirement = new SeasonStarRequirement();
            mObj.MatchRequirement = new MatchUnlockRequirement();
            mObj.TotalStarRequirement = new TotalStarRequirement();
            mObj.CrownsRequirement = new CrownsRequirement();

            // Fresh IDs are created so the requirement's IDs can be set without sharing the
            // match's own ID objects.
            mObj.MatchRequirement.MatchID = new CampaignMatchPresetID();
            mObj.MatchRequirement.SeasonID = new SeasonPresetID();
            
            //Very specific requirements cases:
            //We need to come back to season 1 first match from any other season first match, unlocking the Season 1 very last match 
            //We need to come back to ahead season previous-season-last-match from any other season first match, unlocking the other seasons first matches in all but Season 1 (Season 0 in programming)
            if (matchID.PresetID != CampaignMatchIDs.ID.CampMatch1 || seasonID.PresetID != SeasonIDs.ID.Season1)
            {
                //Not Season 1 Match 1
                mObj.MatchRequirement.Enabled = true;
                
                // The first match of a later season chains to the previous season's CampMatch5.
                // Season3's first match, for example, requires Season2 CampMatch5.
                if (matchID.PresetID == CampaignMatchIDs.ID.CampMatch1)
                {
                    //Every other season match 1
                    mObj.MatchRequirement.MatchID.PresetID = CampaignMatchIDs.ID.CampMatch5;
                    mObj.MatchRequirement.SeasonID.PresetID = (SeasonIDs.ID)(seasonID.PresetID - 1);
                }
                else
                {
                    //Every other match in any other season
                    mObj.MatchRequirement.MatchID.PresetID = (CampaignMatchIDs.ID)(matchID.PresetID - 1);
                    // Other matches chain to the previous match in the same season, so CampMatch3
                    // requires CampMatch2.
                    mObj.MatchRequirement.SeasonID = seasonID;
                }
                mObj.MatchRequirement.StarsToUnlock = 1;
            }

            var t = totalStars;
            // A total of 0 or below leaves the total-star requirement disabled.
            if (t > 0)
            {
                mObj.TotalStarRequirement.Enabled = true;
                mObj.TotalStarRequirement.StarsToUnlock = t;
            }

            mObj.OpponentName = data.n;
            List<CampaignOpponent> opponents = new List<CampaignOpponent>();
            // The o list holds flat pairs of name and level, such as [name, 4, name, 0]. The loop
            // steps by 2 to read each pair.
            for (int i = 0; i < data.o.Count; i+=2)
            {
                try
                {
                    var rawName = (string) data.o[i];
                    var damLev = Convert.ToInt32(data.o[i + 1]);
                    // Levels below 1 are raised to 1, so a stored 0 becomes level 1. Each opponent
                    // is capped at a count of 1.
                    CampaignOpponent op = new CampaignOpponent { 
                        ID = rawName.ToEnum(), 
                        BaseLevel = damLev < 1 ? 1 : damLev,
                        MaxCount = 1
                    };
                    opponents.Add(op);
                }
                catch (Exception exc)
                {
                    // A pair that fails, such as a bad cast or a trailing name with no level, is
                    // logged and skipped. The remaining pairs are still read.
                    Debug.LogError(exc);
                }
            }
            mObj.OpponentCards = opponents.ToArray();
            return mObj;
        }
    }

    public static class MatchStarsSerializationExtensions
    {
        public static StarRequirementData ToStarRequirementData(this StarRequirement s)
        {
            return new StarRequirementData
            {
                rType = s.RequirementType,
                rVal = s.RequirementValue
            };
        }
        
        public static MatchStarsPresetData ToMatchStarsPresetData(this MatchStarsPreset s)
        {
            return new MatchStarsPresetData
            {
                r1 = s.Requrement1.ToStarRequirementData(),
                r2 = s.Requrement2.ToStarRequirementData()
            };
        }

        /// <summary>
        /// Overwrites both requirements on an existing preset, whereas ToMatchStarsPreset creates a
        /// new one.
        /// </summary>
        public static void FromMatchStarsPresetData(this MatchStarsPreset s, MatchStarsPresetData data)
        {
            s.Requrement1 = data.r1.ToStarRequirement();
            s.Requrement2 = data.r2.ToStarRequirement();
        }

        public static MatchStarsPreset ToMatchStarsPreset(this MatchStarsPresetData data)
        {
            return new MatchStarsPreset
            {
                Requrement1 = data.r1.ToStarRequirement(),
                Requrement2 = data.r2.ToStarRequirement()
            };
        }
    }
}
