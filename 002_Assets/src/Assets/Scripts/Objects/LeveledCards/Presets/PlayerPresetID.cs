/*
 * Serializable pairing of a CardID with a free-form string Value, which ToString returns.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	[Serializable]
	public class PlayerPresetID
	{
		[SerializeField] CardID _presetID;
		public CardID PresetID
		{
			get
			{
				return _presetID;
			}
			set
			{
				_presetID = value;
				UpdateStringValue();
			}
		}
		public string Value;


		public bool SetWithValue(string value)
		{
			return true;
		}


		public void UpdateStringValue()
		{
		}

		public override string ToString()
		{
			// Returns the field as stored, so the result is null if Value was never assigned.
			return Value;
		}
	}
}
