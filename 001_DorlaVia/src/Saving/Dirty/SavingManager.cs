/*
 * Schedules saves for dirty data storages across the game. The first AddDataStorage creates a
 * shared instance and registers it with AGame; removing the last storage unregisters and drops it.
 * Each storage's saving-time signal runs OnSavingTimeChange, which files the storage into an
 * end-of-frame list or a one-second deadline list. Update saves storages whose deadline has
 * passed, OnEndOfFrame saves and empties the end-of-frame list, and a pause saves storages waiting
 * for pause or one second. Each save clears the storage's flag, which signals back with
 * SavingTime.None.
 */
using DorlaVia.DataStructures;
using DorlaVia.Utils.GlobalManager;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DorlaVia.Saving.Dirty
{
    /// <summary>
    ///  Saving Manager. This is a game global manager as any data is allowed to set saving time.
    /// </summary>
    [Serializable]
    public class SavingManager : IApplicationPauseHandler, IOnEndOfFrameHandler, IUpdateHandler
    {
        /// <summary>
        /// Pairs a storage with its save deadline in Time.realtimeSinceStartup seconds, so time
        /// scaling does not delay it.
        /// </summary>
        private struct OneSecondTimerStamp
        {
            public float TimeStamp;
            public IDataStorageDirty DataStorage;

            public OneSecondTimerStamp(float timeStamp, IDataStorageDirty dataStorage)
            {
                TimeStamp = timeStamp;
                DataStorage = dataStorage;
            }
        }

        /// <summary>
        /// Shared instance; null until the first storage is added and again after the last is
        /// removed.
        /// </summary>
        private static SavingManager _instance;

        public List<IDataStorageDirty> DataStorages = new List<IDataStorageDirty>();
        private List<IDataStorageDirty> EndOfFrameDataStorages = new List<IDataStorageDirty>();
        private List<OneSecondTimerStamp> _oneSecondTimers = new List<OneSecondTimerStamp>();

        /// <summary>
        ///     Add new dataStorage for automatic saving management. If the static SavingManager instance is not yet created; it will be created.
        /// </summary>
        /// <param name="dataStorage"></param>
        public static void AddDataStorage(IDataStorageDirty dataStorage)
        {
            // Lazy creation needs AGame.Instance to exist, since the new manager registers itself
            // there.
            if (_instance == null)
            {
                _instance = new SavingManager();
                var game = AGame.Instance;
                game.RegisterManager<SavingManager>(_instance);
            }

            _instance.AddDataStorageInternal(dataStorage);
        }

        public static void RemoveDataStorage(IDataStorageDirty dataStorage)
        {
            if (_instance != null)
            {
                _instance.RemoveDataStorageInternal(dataStorage);

                // After the last storage leaves, the manager is unregistered, and the next
                // AddDataStorage builds a fresh one.
                if (_instance.DataStorages.Count == 0)
                {
                    // Destroy instance
                    var game = AGame.Instance;
                    game.UnregisterManager<SavingManager>(_instance);
                    _instance = null;
                }
            }
        }

        public void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                for (var i = 0; i < DataStorages.Count; i++)
                {
                    var ds = DataStorages[i];
                    var sequence = ds.CurrentSavingTime;
                    // EndOfFrame storages are skipped here since OnEndOfFrame saves them;
                    // OneSecond storages are saved now, before their deadline.
                    switch (sequence)
                    {
                        case SavingTime.ApplicationPaused:
                        case SavingTime.OneSecond:
                        {
                            ds.SaveEventHandle(SavingTime.ApplicationPaused);
                            break;
                        }
                    }
                }

                // Those deadlines are dropped because their storages were just saved.
                _oneSecondTimers.Clear();
            }
        }

        public void Update()
        {
            // Walks backwards so entries can be removed mid-loop; a deadline of 10.0 fires on the
            // first Update after real time passes 10.0.
            for (var i = _oneSecondTimers.Count - 1; i >= 0; i--)
            {
                var stamp = _oneSecondTimers[i];
                if (stamp.TimeStamp < Time.realtimeSinceStartup)
                {
                    // Save immediately
                    stamp.DataStorage.SaveEventHandle(SavingTime.OneSecond);

                    _oneSecondTimers.Remove(stamp);
                }
            }
        }

        public void OnEndOfFrame()
        {
            for (var i = EndOfFrameDataStorages.Count - 1; i >= 0; i--)
            {
                var ds = EndOfFrameDataStorages[i];
                ds.SaveEventHandle(SavingTime.EndOfFrame);
            }

            EndOfFrameDataStorages.Clear();
            // Turning the callback off notifies listeners, so end-of-frame calls stop until a
            // storage asks for EndOfFrame again.
            EndOfFrameCallbackEnabled = false;
        }


        /// <inheritdoc />
        public event DorlaVia.DataStructures.EventHandler<bool> OnEndOfFrameCallbackChange;
        private bool _endOfFrameCallbackEnabled;

        /// <inheritdoc />
        public bool EndOfFrameCallbackEnabled
        {
            get => _endOfFrameCallbackEnabled;
            protected set
            {
                // Listeners are notified only on an actual change, not on every assignment.
                if (_endOfFrameCallbackEnabled != value)
                {
                    _endOfFrameCallbackEnabled = value;
                    OnEndOfFrameCallbackChange?.Invoke(this, _endOfFrameCallbackEnabled);
                }
            }
        }

        private void OnSavingTimeChange(IDataStorageDirty dataStorage, SavingTime previousSavingTime)
        {
            var nextSavingTime = dataStorage.CurrentSavingTime;

            // Remove instance from lists when saving time increases, or none
            if (nextSavingTime > previousSavingTime || nextSavingTime == SavingTime.None)
            {
                // Here only a OneSecond state has an entry to drop; for example, a storage rising
                // from OneSecond to EndOfFrame loses its timer.
                switch (previousSavingTime)
                {
                    case SavingTime.OneSecond:
                    {
                        for (var i = 0; i < _oneSecondTimers.Count; i++)
                        {
                            if (_oneSecondTimers[i].DataStorage == dataStorage)
                            {
                                _oneSecondTimers.RemoveAt(i);
                                break;
                            }
                        }

                        break;
                    }
                }
            }

            // An end-of-frame entry is removed only when the storage clears to None, for example
            // after a save made before the frame ends.
            if (nextSavingTime == SavingTime.None && previousSavingTime == SavingTime.EndOfFrame)
            {
                EndOfFrameDataStorages.Remove(dataStorage);
            }

            // Add instance to list
            switch (dataStorage.CurrentSavingTime)
            {
                case SavingTime.EndOfFrame:
                {
                    EndOfFrameDataStorages.Add(dataStorage);

                    if (!EndOfFrameCallbackEnabled)
                    {
                        EndOfFrameCallbackEnabled = true;
                    }

                    break;
                }
                case SavingTime.OneSecond:
                {
                    // Example: a change at 5.2 seconds sets a deadline of 6.2; ApplicationPaused
                    // needs no entry because the pause handler scans DataStorages directly.
                    _oneSecondTimers.Add(new OneSecondTimerStamp(Time.realtimeSinceStartup + 1f, dataStorage));
                    break;
                }
            }
        }


        protected void AddDataStorageInternal(IDataStorageDirty dataStorage)
        {
            DataStorages.Add(dataStorage);
            // Subscribing here is what lets saving-time changes reach OnSavingTimeChange;
            // RemoveDataStorageInternal undoes it.
            dataStorage.OnSavingTimeChangeSignal.AddListener(OnSavingTimeChange);
        }

        protected void RemoveDataStorageInternal(IDataStorageDirty dataStorage)
        {
            DataStorages.Remove(dataStorage);
            dataStorage.OnSavingTimeChangeSignal.RemoveListener(OnSavingTimeChange);
        }
    }
}
