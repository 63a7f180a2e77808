/*
 * Tests that achievement requirements compare their own player stat against a threshold when the
 * achievements manager checks at level end. It also checks that an unlock survives a restart
 * without being flagged as new again. Achievement builds a one-requirement asset, and Manager
 * registers the manager on the Game singleton, which CoreGame.AchievementsMgr then returns. Each
 * check is run explicitly after GlobalData.StatsData is set.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Achievements;
using DorlaVia.Unlockables;
using DorlaVia.Unlockables.Achievements;
using DorlaVia.Unlockables.Requirements;
using DorlaVia.Utils;
using Host;
using UnityEngine;
using Xunit;
using CoreGame = Assets.Scripts.Core.Game;

namespace Game.Tests
{
    public class MetaAchievementsTests : EngineTest
    {
        /// <summary>An achievement asset with one requirement asset (its serialized rule and threshold).</summary>
        private static Achievement Achievement<T>(int threshold) where T : AIntRequirement
        {
            var requirement = ScriptableObject.CreateInstance<T>();
            // Writes the requirement's serialized private fields, the rule as its int value and
            // the threshold, so Achievement<MatchesWonReq>(3) needs the stat to be at least 3.
            JsonUtility.FromJsonOverwrite("{\"_activationRule\":" + (int)NumberActivationRule.GreaterOrEqualsTo + ",\"_activationValue\":" + threshold + "}", requirement);
            var achievement = ScriptableObject.CreateInstance<Achievement>();
            // The ID is the type name plus the threshold, e.g. "MatchesWonReq3", so the same call
            // after a restart names the same achievement.
            achievement.ID = typeof(T).Name + threshold;
            Scenes.Set(achievement, "_requirements", new ARequirement[] { requirement });
            return achievement;
        }

        /// <summary>The game's achievements manager on Game, as the managers' scene holds it.</summary>
        private static void Manager(params Achievement[] achievements)
        {
            var manager = Make<PSZAchievementsManager>();
            manager.GameAchievements = achievements;
            Singleton<CoreGame>.Instance.RegisterAchievementsManager(manager);
        }

        [Fact]
        public void AnAchievementUnlocksOnceWhenTheStatReachesItsThreshold()
        {
            var achievement = Achievement<MatchesWonReq>(3);
            Manager(achievement);

            // 2 is below the threshold of 3, so no unlock.
            GlobalData.StatsData.MatchesWonMultiplayer = 2;
            CoreGame.AchievementsMgr.DoOnLevelEndAchievementsCheck();
            Assert.False(achievement.Unlocked);
            GlobalData.StatsData.MatchesWonMultiplayer = 3;
            // Saved before the check so the stat of 3 is still there after Restart.
            GlobalData.StatsDS.Save();
            CoreGame.AchievementsMgr.DoOnLevelEndAchievementsCheck();
            Assert.True(achievement.Unlocked);
            Assert.True(achievement.JustUnlockedFlag);

            Restart();
            achievement = Achievement<MatchesWonReq>(3);
            Manager(achievement);
            Assert.Equal(3, GlobalData.StatsData.MatchesWonMultiplayer);
            CoreGame.AchievementsMgr.DoOnLevelEndAchievementsCheck();
            Assert.True(achievement.Unlocked);
            // Unlocked again from the stored stat, but not reported as just unlocked.
            Assert.False(achievement.JustUnlockedFlag);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void EachRequirementReadsItsOwnStat()
        {
            var goals = Achievement<GoalsScoredReq>(10);
            var upgrades = Achievement<CardUpgradedReq>(4);
            var experiments = Achievement<LabExperimentsReq>(2);
            var wins = Achievement<MatchesWonReq>(1);
            Manager(goals, upgrades, experiments, wins);
            var stats = GlobalData.StatsData;
            stats.ScoredGoals = 10;
            stats.CardUpgraded = 2;
            // MatchesWonMultiplayer is left as it starts, so wins stays locked while the other
            // requirements use only their own stat.
            stats.LabExperiments = 2;

            CoreGame.AchievementsMgr.DoOnLevelEndAchievementsCheck();

            Assert.True(goals.Unlocked);
            Assert.False(upgrades.Unlocked);
            // 2 of 4 upgrades gives a ratio of 0.5.
            Assert.Equal(0.5f, upgrades.GetUnlockedRatio());
            Assert.True(experiments.Unlocked);
            Assert.False(wins.Unlocked);
            Assert.Empty(StandIn.Exceptions);
        }
    }
}
