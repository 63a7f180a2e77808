using System;

namespace DorlaVia.Saving
{
    /// <summary>
    /// Base of the objects that a data storage saves. Save() does not write anything itself: it
    /// tells the listeners (the storage that holds the object), and they write it.
    /// </summary>
    [Serializable]
    public abstract class ASaveObject : ISaveObject
    {
        [NonSerialized] private Action _onSave;

        /// <summary>
        /// Fires the save listeners; false when nothing listens, so nothing was saved.
        /// </summary>
        public bool Save()
        {
            if (_onSave == null)
            {
                return false;
            }

            _onSave();
            return true;
        }

        public void AddSaveListener(Action listener)
        {
            _onSave += listener;
        }

        public void RemoveSaveListener(Action listener)
        {
            _onSave -= listener;
        }

        /// <summary>
        /// Sets the values of a fresh save, used when nothing was stored yet.
        /// </summary>
        public abstract void WriteDefaults();

        /// <summary>
        /// Runs once the storage has loaded the object (or written its defaults) and listens to it.
        /// </summary>
        public virtual void OnInitialized()
        {
        }
    }
}
