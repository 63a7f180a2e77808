/*
 * Unlock contract: a read-only flag, an unlocked ratio, and a check that can go deep.
 */
using UnityEngine;

namespace DorlaVia.Unlockables
{
    public interface IUnlockable
    {
        bool Unlocked { get; }

        float GetUnlockedRatio();

        bool CheckUnlocked(bool deepCheck = false);
    }
}
