/*
 * Contract for setting, clearing, testing and reading a pending-save flag.
 */
namespace DorlaVia.Saving.Dirty
{
    public interface IDirtyFlag
    {
        void SetDirty(DirtyFlag dirtyFlag = DirtyFlag.OnApplicationPause);
        void ClearDirty();
        bool IsDirty();
        DirtyFlag DirtyFlag { get; }
    }
}
