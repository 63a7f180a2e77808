/*
 * Storage that carries a dirty flag, announces saving-time changes through a signal, and saves
 * when given a saving time.
 */
using DorlaVia.DataStructures;
using DorlaVia.Utils.GlobalManager;

namespace DorlaVia.Saving.Dirty
{
    public interface IDataStorageDirty : IDirtyFlag
    {
        strange.extensions.signal.impl.Signal<IDataStorageDirty, SavingTime> OnSavingTimeChangeSignal { get; }
        void SaveEventHandle(SavingTime savingTime);
        SavingTime CurrentSavingTime { get; }
    }
}
