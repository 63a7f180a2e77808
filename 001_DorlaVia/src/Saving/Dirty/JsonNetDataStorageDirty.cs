/*
 * Connects a dirty-tracking save object to the global SavingManager. Every constructor registers
 * the storage with the manager. Once the save object is created, the storage listens to its
 * dirty-flag changes, maps the new DirtyFlag to a SavingTime, and signals the previous time
 * whenever the mapped time differs. The manager later calls SaveEventHandle, which saves. The save
 * clears the flag, which maps back to SavingTime.None and lets the manager drop the storage from
 * its pending lists.
 */
using strange.extensions.signal.impl;
using System;

namespace DorlaVia.Saving.Dirty
{
    public class JsonNetDataStorageDirty<T> : JsonNetDataStorage<T>, IDataStorageDirty where T : ASaveObjectDirty, new()
    {
        /// <inheritdoc />
        public JsonNetDataStorageDirty(string uniqueSaveID, string kluc, bool autoLoad = true) : base(uniqueSaveID, kluc, autoLoad)
        {
            Initialize();
        }

        /// <inheritdoc />
        public JsonNetDataStorageDirty(string uniqueSaveID, string kluc, ScriptableObjectDictionary customDictionary, bool autoLoad = true) : base(uniqueSaveID, kluc, customDictionary, autoLoad)
        {
            Initialize();
        }

        /// <inheritdoc />
        public JsonNetDataStorageDirty(string uniqueSaveID, string kluc, Newtonsoft.Json.JsonSerializer jsonSerializer, bool autoLoad = true) : base(uniqueSaveID, kluc, jsonSerializer, autoLoad)
        {
            Initialize();
        }

        /// <summary>
        /// Set only after the base constructor returns, so a dirty-flag change raised during base
        /// construction, such as while defaults are written, makes OnDirtyFlagChange throw.
        /// </summary>
        private bool _isInitialized;
        Signal<IDataStorageDirty, SavingTime> _onSavingTimeChangeSignal = new Signal<IDataStorageDirty, SavingTime>();
        public Signal<IDataStorageDirty, SavingTime> OnSavingTimeChangeSignal => _onSavingTimeChangeSignal;

        /// <summary>
        /// The savingTime argument is not read; every call performs a full save.
        /// </summary>
        public void SaveEventHandle(SavingTime savingTime)
        {
            Save();
        }

        public SavingTime CurrentSavingTime { get; protected set; }

        /// <inheritdoc />
        public DirtyFlag DirtyFlag => _saveObject.DirtyFlag;

        /// <inheritdoc />
        public bool IsDirty()
        {
            return DirtyFlag != DirtyFlag.NoChange;
        }

        /// <inheritdoc />
        public void SetDirty(DirtyFlag dirtyFlag = DirtyFlag.OnApplicationPause)
        {
            _saveObject.SetDirty(dirtyFlag);
        }

        /// <inheritdoc />
        public void ClearDirty()
        {
            _saveObject.ClearDirty();
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            // Unregistering first stops the manager from calling SaveEventHandle on a disposed
            // storage; removing the last storage also tears the manager down.
            SavingManager.RemoveDataStorage(this);
            base.Dispose();
        }

        private void Initialize()
        {
            SavingManager.AddDataStorage(this);
            _isInitialized = true;
        }

        protected override void SaveData(string data)
        {
            base.SaveData(data);
            // Clearing after the write sets NoChange, so OnDirtyFlagChange moves CurrentSavingTime
            // to None and the manager forgets any pending timer or end-of-frame entry.
            ClearDirty();
        }

        private void OnDirtyFlagChange(ISaveObjectDirty obj, DirtyFlag previousFlag)
        {
            if (!_isInitialized)
            {
                throw new Exception("[JsonNetDataStorageDirty] Setting dirty flag before data storage is fully initialized. Perhaps SetDirty was called in WriteDefaults() of the SaveObject?");
            }

            // Example: a flag raised from OnApplicationPause to WithinOneSecond gives prevTime
            // ApplicationPaused and new time OneSecond, so the signal fires with
            // ApplicationPaused.
            var prevTime = CurrentSavingTime;

            switch (obj.DirtyFlag)
            {
                case DirtyFlag.NoChange:
                {
                    CurrentSavingTime = SavingTime.None;
                    break;
                }
                case DirtyFlag.Manual:
                {
                    // Manual leaves CurrentSavingTime unchanged, so this case alone dispatches
                    // nothing and schedules nothing.
                    break;
                }
                case DirtyFlag.OnApplicationPause:
                {
                    CurrentSavingTime = SavingTime.ApplicationPaused;
                    break;
                }
                case DirtyFlag.WithinOneSecond:
                {
                    CurrentSavingTime = SavingTime.OneSecond;
                    break;
                }
                case DirtyFlag.OnEndOfFrame:
                {
                    CurrentSavingTime = SavingTime.EndOfFrame;
                    break;
                }
                default:
                {
                    throw new ArgumentOutOfRangeException("DirtyFlag", obj.DirtyFlag, null);
                }
            }

            // Invoke dirty flag change
            if (prevTime != CurrentSavingTime)
            {
                // Only the previous time is passed; listeners read the new one from
                // CurrentSavingTime.
                OnSavingTimeChangeSignal.Dispatch(this, prevTime);
            }
        }

        /// <inheritdoc />
        protected override void OnSaveObjectCreated(T saveObject)
        {
            base.OnSaveObjectCreated(saveObject);
            // Subscribing here, and unsubscribing on disposal below, ties each save object's flag
            // changes to this storage.
            saveObject.AddDirtyFlagChangeListener(OnDirtyFlagChange);
        }

        /// <inheritdoc />
        protected override void OnSaveObjectDisposed(T saveObject)
        {
            base.OnSaveObjectDisposed(saveObject);
            saveObject.RemoveDirtyFlagChangeListener(OnDirtyFlagChange);
        }
    }
}
