using System;

namespace DorlaVia.Saving.Dirty
{
    /// <summary>
    ///     Act as ASaveObject but can be also aware of next saving of data. And is aware of saving time.
    /// </summary>
    public interface ISaveObjectDirty : ISavableObject, IDirtyFlag
    {
        /// <summary>
        /// Listeners receive the object and its previous flag.
        /// </summary>
        void AddDirtyFlagChangeListener(Action<ISaveObjectDirty, DirtyFlag> listener);
        void RemoveDirtyFlagChangeListener(Action<ISaveObjectDirty, DirtyFlag> listener);
    }
}
