using UnityEngine;

namespace DorlaVia.Unlockables.Achievements
{
    /// <summary>
    /// Base of the game's achievements manager: takes the game's achievements (InitAchievements),
    /// checks them when the game asks (after each level), unlocks each once when its requirements
    /// are met, and keeps which are unlocked and claimed in PlayerPrefs across restarts.
    /// </summary>
    public abstract class AAchievementsManager : MonoBehaviour
    {
        private const string SaveKeyPrefix = "DorlaVia_Achievement_";

        private Achievement[] _achievements;

        /// <summary>
        /// The game's achievements.
        /// </summary>
        protected abstract Achievement[] InitAchievements();

        protected Achievement[] Achievements
        {
            get
            {
                if (_achievements == null)
                {
                    _achievements = InitAchievements() ?? new Achievement[0];
                    LoadStates();
                }

                return _achievements;
            }
        }

        /// <summary>
        /// Checks the achievements of the level-end group.
        /// </summary>
        public void DoOnLevelEndAchievementsCheck()
        {
            CheckAchievements(AchievementGroup.LevelEndGroup);
        }

        /// <summary>
        /// Unlocks every locked achievement of the group (or of all groups, for All) whose
        /// requirements are met now. An achievement without groups belongs to every group.
        /// </summary>
        protected void CheckAchievements(AchievementGroup group)
        {
            var achievements = Achievements;
            for (var i = 0; i < achievements.Length; i++)
            {
                var achievement = achievements[i];
                if (achievement == null || achievement.Unlocked || !IsInGroup(achievement, group))
                {
                    continue;
                }

                if (achievement.CheckUnlocked(true))
                {
                    achievement.Unlock();
                    SaveState(achievement);
                    Debug.LogFormat("[AAchievementsManager] Achievement '{0}' unlocked.", achievement.ID);
                }
            }
        }

        private static bool IsInGroup(Achievement achievement, AchievementGroup group)
        {
            return group == AchievementGroup.All
                   || achievement.Groups == null || achievement.Groups.Count == 0
                   || achievement.Groups.Contains(group)
                   || achievement.Groups.Contains(AchievementGroup.All);
        }

        private void LoadStates()
        {
            for (var i = 0; i < _achievements.Length; i++)
            {
                var achievement = _achievements[i];
                if (achievement != null && !string.IsNullOrEmpty(achievement.ID))
                {
                    var state = PlayerPrefs.GetInt(SaveKeyPrefix + achievement.ID, 0);
                    achievement.SetState(state >= 1, state >= 2);
                }
            }
        }

        private static void SaveState(Achievement achievement)
        {
            if (!string.IsNullOrEmpty(achievement.ID))
            {
                PlayerPrefs.SetInt(SaveKeyPrefix + achievement.ID, achievement.Claimed ? 2 : achievement.Unlocked ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }
}
