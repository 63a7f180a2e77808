using DorlaVia.DataStructures;

namespace DorlaVia.Saving.Dirty
{
    /// <summary>
    /// Define when will save occur at once DirtyFlag occur (eg. for a more fine control of the required save time). Specifically used by SavingManager.
    /// Just Dirty.
    /// </summary>
    public enum SavingTime
    {

        /// <summary>
        /// No change at all. Default for DirtyFlag, used when saving is finished and not required anymore.
        /// </summary>
        None,

        /// <summary>
        /// Gameobject is dirty, save will occur on app pause.
        /// </summary>
        ApplicationPaused,

        /// <summary>
        /// Gameobject is dirty, save will occur ASAP one second. (Call <see cref="IDataStorageDirty.SaveEventHandle(SavingTime)"/> directly.)
        /// </summary>
        OneSecond,

        /// <summary>
        /// Gameobject is dirty, save will occur at OnEndOfFrame.
        /// </summary>
        EndOfFrame
    }

}
