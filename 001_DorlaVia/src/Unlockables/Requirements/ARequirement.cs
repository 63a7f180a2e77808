using UnityEngine;

namespace DorlaVia.Unlockables.Requirements
{
    /// <summary>
    /// Base of the requirement assets that an achievement (or another unlockable) must meet.
    /// </summary>
    public abstract class ARequirement : ScriptableObject, IRequirement
    {
        /// <summary>
        /// Whether the requirement is met now.
        /// </summary>
        public abstract bool Unlocked { get; }

        public abstract float GetUnlockedRatio();

        public virtual bool CheckUnlocked(bool deepCheck = false)
        {
            return Unlocked;
        }

        public virtual IRequirement GetCopy()
        {
            return Instantiate(this);
        }
    }
}
