/*
 * Keeps a save object of type T in memory and persists it as JSON through the base storage's
 * SaveData. The constructor either loads stored data or writes defaults, then subscribes to the
 * object's save event so the object itself can trigger Save.
 */
using I2.Loc;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DorlaVia.Saving{
	
	using Inspector;
	
	[System.Serializable]
	public class JSDataStorage<T> : ADataStorage where T : ASaveObject, new()
	{
		[SerializeField] protected T _saveObject;
		
		public JSDataStorage(string uniqueSaveID, string kluc, bool suppressLoading=false) : base(uniqueSaveID, kluc)
		{
			if (!suppressLoading)
			{
				Load(true);
			}
			else
			{
				WriteDefaults();
			}
			
			_saveObject.AddSaveListener(OnSaveEvent);
			_saveObject.OnInitialized();
		}

		public T Data
		{
			get { return _saveObject; }
		}

		public override bool Save()
		{
			string json = JsonUtility.ToJson(_saveObject);
			SaveData(json);

			return true;
		}

		/// <summary>
		/// On an existing object this resets its values in place; a new T is created only when none
		/// exists.
		/// </summary>
		public sealed override void WriteDefaults()
		{
			if (_saveObject == null)
				_saveObject = new T();

			if(_saveObject!=null)
				_saveObject.WriteDefaults();
		}

		private void OnSaveEvent()
		{
			Save();
		}

		protected override bool ParseData(string data, bool overrideExisting=true)
		{
			bool replaced = false;
			// When not overriding, the old object is detached and replaced by a fresh default one,
			// which then gets the listener and OnInitialized. Otherwise the fields are overwritten
			// in place and the existing subscription is kept.
			if (!overrideExisting && _saveObject!=null)
			{
				_saveObject.RemoveSaveListener(OnSaveEvent);
				_saveObject = null;
				replaced = true;
			}
			
			if (_saveObject == null)
			{
				WriteDefaults();
			}

			JsonUtility.FromJsonOverwrite(data, _saveObject);
			if (replaced)
			{
				_saveObject.AddSaveListener(OnSaveEvent);
				_saveObject.OnInitialized();
			}
			return true;
		}

		~JSDataStorage ()
		{
			_saveObject.RemoveSaveListener(OnSaveEvent);
			_saveObject = null;
		}
	}
}
