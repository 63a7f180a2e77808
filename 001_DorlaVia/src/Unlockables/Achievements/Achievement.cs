using System.Collections.Generic;
using DorlaVia.Unlockables.Requirements;
using UnityEngine;

namespace DorlaVia.Unlockables.Achievements
{
    /// <summary>
    /// An achievement asset: it unlocks once all its requirements are met, and can then be claimed
    /// once. The achievements manager checks it and keeps its state.
    /// </summary>
    [CreateAssetMenu(fileName = "Achievement", menuName = "DorlaVia/Achievement")]
    public class Achievement : ScriptableObject, IAchievement
    {
        [SerializeField] private string _id;
        [SerializeField] private string _androidID;
        [SerializeField] private string _amazonID;
        [SerializeField] private string _iosID;
        [SerializeField] private string _webID;
        [SerializeField] private List<AchievementGroup> _groups = new List<AchievementGroup>();
        [SerializeField] private ARequirement[] _requirements = new ARequirement[0];

        public List<AchievementGroup> Groups
        {
            get { return _groups; }
            set { _groups = value; }
        }

        public string ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public string AndroidID
        {
            get { return _androidID; }
            set { _androidID = value; }
        }

        public string AmazonID
        {
            get { return _amazonID; }
            set { _amazonID = value; }
        }

        public string IosID
        {
            get { return _iosID; }
            set { _iosID = value; }
        }

        public string WebID
        {
            get { return _webID; }
            set { _webID = value; }
        }

        public object Param { get; set; }

        public bool Unlocked { get; private set; }

        public bool Claimed { get; set; }

        public bool JustUnlockedFlag { get; set; }

        public ARequirement[] Requirements
        {
            get { return _requirements; }
        }

        /// <summary>
        /// Marks the achievement unlocked (once).
        /// </summary>
        public void Unlock()
        {
            if (Unlocked)
            {
                return;
            }

            Unlocked = true;
            JustUnlockedFlag = true;
        }

        /// <summary>
        /// Unlocked already, or all requirements met now (deepCheck asks each requirement to check
        /// itself in depth).
        /// </summary>
        public bool CheckUnlocked(bool deepCheck = false)
        {
            if (Unlocked)
            {
                return true;
            }

            for (var i = 0; i < _requirements.Length; i++)
            {
                if (_requirements[i] == null || !_requirements[i].CheckUnlocked(deepCheck))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The mean progress of the requirements (1 once unlocked).
        /// </summary>
        public float GetUnlockedRatio()
        {
            if (Unlocked || _requirements.Length == 0)
            {
                return Unlocked ? 1f : 0f;
            }

            var sum = 0f;
            for (var i = 0; i < _requirements.Length; i++)
            {
                if (_requirements[i] != null)
                {
                    sum += _requirements[i].GetUnlockedRatio();
                }
            }

            return sum / _requirements.Length;
        }

        public bool IsClaimable()
        {
            return Unlocked && !Claimed;
        }

        /// <summary>
        /// Sets the saved state (used by the achievements manager when it loads).
        /// </summary>
        internal void SetState(bool unlocked, bool claimed)
        {
            Unlocked = unlocked;
            Claimed = claimed;
        }
    }
}
