using DorlaVia.Utils.GlobalManager;
using System;

namespace DorlaVia.Saving.Dirty
{
    /// <summary>
    /// Base for save objects that carry a pending-save urgency and tell listeners when it changes.
    /// </summary>
    public abstract class ASaveObjectDirty : ASaveObject, ISaveObjectDirty
    {
        public abstract DirtyFlag DirtyFlag { get; protected set; }

        private event Action<ISaveObjectDirty, DirtyFlag> OnDirtyChangeEvent;

        public void AddDirtyFlagChangeListener(Action<ISaveObjectDirty, DirtyFlag> listener)
        {
            OnDirtyChangeEvent += listener;
        }

        public void RemoveDirtyFlagChangeListener(Action<ISaveObjectDirty, DirtyFlag> listener)
        {
            OnDirtyChangeEvent -= listener;
        }

        /// <summary>
        ///     Sets object as dirty (ready to be saved at given time). Default is save within specified time (NOT Imeidiately).
        /// </summary>
        /// <param name="dirtyFlag"></param>
        public void SetDirty(DirtyFlag dirtyFlag = DirtyFlag.OnApplicationPause)
        {
            // The flag only ever rises: a request less urgent than the current one is ignored, so
            // OnEndOfFrame is never lowered to OnApplicationPause here. Only ClearDirty lowers it.
            if ((int) dirtyFlag > (int) DirtyFlag)
            {
                var previousFlag = DirtyFlag;
                DirtyFlag = dirtyFlag;
                if (OnDirtyChangeEvent != null)
                {
                    // Listeners get the previous flag; the new one is read from the object itself.
                    OnDirtyChangeEvent(this, previousFlag);
                }
            }
        }

        /// <summary>
        ///     Clear saving flag (meaning no other saving is required.)
        /// </summary>
        public void ClearDirty()
        {
            // Clearing a clean object raises no event.
            if (DirtyFlag != DirtyFlag.NoChange)
            {
                var previousFlag = DirtyFlag;
                DirtyFlag = DirtyFlag.NoChange;

                if (OnDirtyChangeEvent != null)
                {
                    OnDirtyChangeEvent(this, previousFlag);
                }
            }
        }

        public bool IsDirty()
        {
            return DirtyFlag != DirtyFlag.NoChange;
        }
    }
}
