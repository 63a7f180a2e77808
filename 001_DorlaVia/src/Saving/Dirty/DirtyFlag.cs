using DorlaVia.DataStructures;

namespace DorlaVia.Saving.Dirty
{
    /// <summary>
    ///     Define when will save occur - if instance is dirty.
    /// </summary>
    public enum DirtyFlag
    {
        /// <summary>
        ///     No change at all. Default for DirtyFlag, used when saving is finished and not required anymore.
        /// </summary>
        NoChange,

        /// <summary>
        ///     Save will not be called automatically. Call save manually after editing (or set dirty flag to something else).
        /// </summary>
        Manual,

        /// <summary>
        ///     Gameobject is dirty, save will occur on app pause.
        /// </summary>
        OnApplicationPause,

        /// <summary>
        ///     Gameobject is dirty, save will occur within one second.
        /// </summary>
        WithinOneSecond,

        /// <summary>
        ///     Gameobject is dirty, save will occur at OnEndOfFrame.
        /// </summary>
        OnEndOfFrame
    }
}
