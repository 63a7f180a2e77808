/*
 * Save contracts: a savable object reports success from Save, and a save object adds save
 * listeners and writes defaults.
 */
using System;

namespace DorlaVia.Saving
{
    public interface ISavableObject
    {
        bool Save();
    }

    public interface ISaveObject : ISavableObject
    {
        void AddSaveListener( Action listener );
        void RemoveSaveListener( Action listener );
        void WriteDefaults();
    }
}
