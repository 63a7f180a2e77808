/*
 * Persists campaign-wide progress, such as last campaign and match IDs, tutorial flags, piggy
 * bank, lucky wheel, daily tournament and difficulty. It also keeps the player's team as a fixed
 * array of card IDs and the currently selected leveled card. The team array is created with eight
 * Undefined slots on the first SetPlayerTeamCardID call. The other team methods read it directly,
 * so it must already exist, either from such a call or from deserialization. Setting
 * CurrentLeveledCardID always dispatches SignalOnSelectedLeveledCardChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Objects.LeveledCards.Presets;
using DorlaVia.Saving;
using PlayFab.Json;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data
{
	public class CampaignGlobalSO : ASaveObject
	{
		public CardID GetPlayerTeamCardID(int i)
		{
			return this._playerTeamEnumIds[i];
		}

		/// <summary>
		/// Creates the eight-slot array lazily; after that the index must lie inside it.
		/// </summary>
		public void SetPlayerTeamCardID(int i, CardID id)
		{
			if (this._playerTeamEnumIds == null)
			{
				this._playerTeamEnumIds = Enumerable.Repeat<CardID>(CardID.Undefined, 8).ToArray<CardID>();
			}
			this._playerTeamEnumIds[i] = id;
		}

		/// <summary>
		/// Copies ids slot by slot, ignores ids past the array length, and resets the remaining
		/// slots to Undefined. With 8 slots and 5 ids, slots 0 to 4 are copied and 5 to 7 become
		/// Undefined; with 10 ids only the first 8 are kept.
		/// </summary>
		public void SetArrayCardsLikePlayerTeam(CardID[] ids)
		{
			for (int i = 0; i < ids.Length; i++)
			{
				if (this._playerTeamEnumIds.Length > i)
				{
					this.SetPlayerTeamCardID(i, ids[i]);
				}
			}
			if (this._playerTeamEnumIds.Length > ids.Length)
			{
				for (int j = ids.Length; j < this._playerTeamEnumIds.Length; j++)
				{
					this.SetPlayerTeamCardID(j, CardID.Undefined);
				}
			}
		}

		/// <summary>
		/// Counts the filled slots, meaning those that are not Undefined, so gaps anywhere in the
		/// array are skipped.
		/// </summary>
		public int GetNumCardsInPlayerTeam()
		{
			int count = 0;
			for (int i = 0; i < this._playerTeamEnumIds.Length; i++)
			{
				if (this._playerTeamEnumIds[i] != CardID.Undefined)
				{
					count++;
				}
			}
			return count;
		}

		/// <summary>
		/// Returns the internal array itself, so edits by the caller change the saved team
		/// directly.
		/// </summary>
		public CardID[] GetPlayerTeam()
		{
			return this._playerTeamEnumIds;
		}

		public bool PlayerTeamContains(CardID cardID)
		{
			return Enumerable.Contains<CardID>(this._playerTeamEnumIds, cardID);
		}

		/// <summary>
		/// Serializes the enum names as a JSON string array, for example one entry "Undefined" for
		/// each empty slot.
		/// </summary>
		public string GetStringPlayerTeam()
		{
			List<string> list = new List<string>();
			for (int i = 0; i < this._playerTeamEnumIds.Length; i++)
			{
				list.Add(this._playerTeamEnumIds[i].ToString());
			}
			return JsonWrapper.SerializeObject(list.ToArray());
		}

		public CardID CurrentLeveledCardID
		{
			get
			{
				return this._currentLeveledCardID;
			}
			set
			{
				this.SetCurrentCard(value);
			}
		}

		public Signal<CardID> SignalOnSelectedLeveledCardChange
		{
			get
			{
				return this._signalSelectedLeveledCardChange;
			}
		}

		/// <summary>
		/// Leaves the team array, the selected card, the difficulty values and the other lucky
		/// wheel fields at their type defaults.
		/// </summary>
		public override void WriteDefaults()
		{
			this.LastCampID = null;
			this.LastCampMatchID = null;
			this.Tutorial1Played = false;
			this.Tutorial2Played = false;
			this.PiggyBankBalance = 10;
			this.LuckyWheelFreeSpins = 1;
			this.DailyIncome = 0;
			this.DailyTournamentMatchesPlayed = 0;
		}

		public override void OnInitialized()
		{
			base.OnInitialized();
		}

		private void SetCurrentCard(CardID cardID)
		{
			this._currentLeveledCardID = cardID;
			this._signalSelectedLeveledCardChange.Dispatch(this._currentLeveledCardID);
		}

		public string LastCampID;

		public string LastCampMatchID;

		public int LastShownCrowns;

		public bool Tutorial1Played;

		public bool Tutorial2Played;

		public int PiggyBankBalance;

		public bool LuckyWheelReset;

		public int LuckyWheelFreeSpins;

		public int LuckyWheelDiamondsSpin;

		public bool LuckyWheelVideoSpin;

		public int DailyIncome;

		public int DailyTournamentMatchesPlayed;

		public int DailyTournamentLeaderboardVersion;

		/// <summary>
		/// Static, so one value is shared by all instances.
		/// </summary>
		public static int StarsAtLastCheck = 0;

		public int CurrentDifficulty;

		public int HighestDifficultySeen;

		[SerializeField]
		private CardID _currentLeveledCardID;

		[SerializeField]
		private CardID[] _playerTeamEnumIds;

		private readonly Signal<CardID> _signalSelectedLeveledCardChange = new Signal<CardID>();
	}
}
