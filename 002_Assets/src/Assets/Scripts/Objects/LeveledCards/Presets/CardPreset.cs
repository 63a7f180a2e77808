/*
 * Unity component holding a card's ID and level. Setting the ID, by property or by SetCardID,
 * rebuilds PlayerStats from that ID's current base stats and raises OnStatChange. Start re-runs
 * this for the serialized ID.
 */
using UnityEngine;
using System;
using Assets.Scripts.Objects.LeveledCards.Stats;

namespace Assets.Scripts.Objects.LeveledCards.Presets
{
	[Serializable]
	public class CardPreset : MonoBehaviour,
		IPlayerStatsHolder
	{
		[SerializeField] private CardID _ID;
		public CardID ID
		{
			get
			{
				return _ID;
			}
			set
			{
				SetCardID(value);
			}
		}


		[SerializeField] private int _level;
		public int Level
		{
			get
			{
				return _level;
			}
			set
			{
				SetLevel(value);
			}
		}

		[SerializeField] private PlayerStats _playerStats;
		public PlayerStats PlayerStats
		{
			get
			{
				return _playerStats;
			}
		}


		public delegate void OnStatChangeAction();
		public event OnStatChangeAction OnStatChange;


		public void SetCardID(CardID newCardID)
		{
			_ID = newCardID;

			_playerStats = PlayerStats.GetWithCurrentBaseStats(newCardID);

			// Raising an event that has no subscribers would throw, hence the null check.
			if (OnStatChange != null)
			{
				OnStatChange.Invoke();
			}
		}

		/// <summary>
		/// Only stores the level; it does not rebuild stats or raise OnStatChange.
		/// </summary>
		public void SetLevel(int level)
		{
			_level = level;
		}


		void Start()
		{
			SetCardID(ID);
		}

	}
}
