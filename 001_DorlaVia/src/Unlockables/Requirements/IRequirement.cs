/*
 * A requirement is an unlockable that can return a copy of itself.
 */
using UnityEngine;

namespace DorlaVia.Unlockables.Requirements
{
    public interface IRequirement : IUnlockable
    {
        IRequirement GetCopy();
    }
}
