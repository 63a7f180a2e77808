/*
 * Keeps one save object of type T and wires itself to it: each time it takes an object (defaults,
 * a parsed save, or null on Dispose), SetSaveObject moves its save listener from the old object to
 * the new one, so calling Save() on the object writes it through this storage. The constructor
 * either loads or writes defaults, and only then calls the object's OnInitialized, once an object
 * is in place. Saving serializes the object to text and passes it to SaveData, which encrypts it
 * when there is a key.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace DorlaVia.Saving
{
    /// <summary>
    /// Storage that saves its object as Json.NET JSON (the shared serializer, or one given to it).
    /// It listens to the object's Save(); Dispose lets the object go.
    /// </summary>
    public class JsonNetDataStorage<T> : AJsonNetDataStorage, IDisposable where T : ASaveObject, new()
    {
        protected T _saveObject;
        private readonly JsonSerializer _jsonSerializer;

        public JsonNetDataStorage(string uniqueSaveID, string kluc, bool autoLoad = true)
            : this(uniqueSaveID, kluc, GlobalJsonSerializer, autoLoad)
        {
        }

        /// <summary>
        /// Each storage built this way gets its own serializer holding the dictionary's converter.
        /// </summary>
        public JsonNetDataStorage(string uniqueSaveID, string kluc, ScriptableObjectDictionary customDictionary, bool autoLoad = true)
            : this(uniqueSaveID, kluc, CreateJsonSerializer(customDictionary), autoLoad)
        {
        }

        public JsonNetDataStorage(string uniqueSaveID, string kluc, JsonSerializer jsonSerializer, bool autoLoad = true)
            : base(uniqueSaveID, kluc)
        {
            _jsonSerializer = jsonSerializer;

            if (autoLoad)
            {
                // When nothing usable is stored, Load writes defaults, so either way _saveObject
                // is set before OnInitialized.
                Load(true);
            }
            else
            {
                WriteDefaults();
            }

            _saveObject.OnInitialized();
        }

        public T Data
        {
            get { return _saveObject; }
        }

        public override bool Save()
        {
            var stringWriter = new StringWriter(new StringBuilder(256), CultureInfo.InvariantCulture);
            using (var jsonWriter = new JsonTextWriter(stringWriter))
            {
                // The writer takes the serializer's Formatting; for the shared serializer that is
                // None.
                jsonWriter.Formatting = _jsonSerializer.Formatting;
                _jsonSerializer.Serialize(jsonWriter, _saveObject, typeof(T));
            }

            SaveData(stringWriter.ToString());
            // Always reports success once the text has been handed to SaveData.
            return true;
        }

        public override void WriteDefaults()
        {
            // The fresh object replaces the current one, which stops being listened to.
            SetSaveObject(new T());
            _saveObject.WriteDefaults();
        }

        protected override bool ParseData(string data, bool overrideExisting = true)
        {
            // With an object already held, the stored values are filled into it, so references
            // others keep to Data stay valid; otherwise a new object is deserialized.
            if (overrideExisting && _saveObject != null)
            {
                using (var reader = new StringReader(data))
                {
                    _jsonSerializer.Populate(reader, _saveObject);
                }

                return true;
            }

            T saveObject;
            using (var jsonReader = new JsonTextReader(new StringReader(data)))
            {
                saveObject = (T)_jsonSerializer.Deserialize(jsonReader, typeof(T));
            }

            // JSON null gives no object, which counts as a failed load, so Load writes defaults
            // instead.
            if (saveObject == null)
            {
                return false;
            }

            SetSaveObject(saveObject);
            return true;
        }

        public virtual void Dispose()
        {
            // Afterwards the object no longer saves through this storage, and Data returns null.
            SetSaveObject(null);
        }

        /// <summary>
        /// Called when the storage takes an object: it starts listening to its Save().
        /// </summary>
        protected virtual void OnSaveObjectCreated(T saveObject)
        {
            saveObject.AddSaveListener(OnSaveEvent);
        }

        /// <summary>
        /// Called when the storage lets an object go: it stops listening to it.
        /// </summary>
        protected virtual void OnSaveObjectDisposed(T saveObject)
        {
            saveObject.RemoveSaveListener(OnSaveEvent);
        }

        private void SetSaveObject(T saveObject)
        {
            if (_saveObject != null)
            {
                OnSaveObjectDisposed(_saveObject);
            }

            _saveObject = saveObject;

            if (_saveObject != null)
            {
                OnSaveObjectCreated(_saveObject);
            }
        }

        private void OnSaveEvent()
        {
            // Saves the whole object each time its Save() fires.
            Save();
        }
    }
}
