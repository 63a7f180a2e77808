/*
 * Wraps one card's saved state, a CardDataSO, with change-notifying properties and keeps a static
 * cache of wrappers keyed by CardID. GetCachedCardData creates and loads a wrapper on the first
 * request and returns that same instance afterwards. It takes the state from InventoryServer once
 * that has loaded, and from GlobalData.LeveledCardsData otherwise. Property setters write through
 * to PlData and raise OnDataChanged with the kind of change, but only when the value actually
 * changes. ClearCatchedData empties the cache, so the next request loads again.
 */
using System.Linq;
using Assets.Scripts.Mobile.PlayfabUtils;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Objects.LeveledCards.Presets;
using PlayFab.GroupsModels;
using strange.extensions.signal.impl;
using UnityEngine;
using CardID = Assets.Scripts.Objects.LeveledCards.Presets.CardID;

namespace Assets.Scripts.Data.Cards
{
	using System;
	using System.Collections.Generic;
	using Playfab;
	[System.Serializable]
	public class CardData : ICardData
	{
		public delegate void DataChangedAction(CardData data, CardChangeType changeType);
		public delegate void NewAtributChangeAction(CardData data);
		public string CardFullID { get; private set; }
		public CardDataSO PlData { get; private set; }

		private static readonly Signal<CardData> _signalNewPlayerAdded = new Signal<CardData>();
		public static Signal<CardData> SignalNewPlayerAdded => _signalNewPlayerAdded;

		public static Signal SignalNotifyChange = new Signal();

		/// <summary>
		/// Raised when a card's new state is cancelled
		/// </summary>
		public static event NewAtributChangeAction OnNewStateCancle;

		public event DataChangedAction OnDataChanged;
		private static Dictionary<CardID, CardData> _cachedCardData;

		/// <summary>
		/// The cache dictionary is created on first use. A miss loads the card by its string ID and
		/// stores the wrapper, so later calls share one instance and one set of event handlers.
		/// </summary>
		public static CardData GetCachedCardData(CardID cardID)
		{
			if (_cachedCardData == null)
			{
				_cachedCardData = new Dictionary<CardID, CardData>();
			}
			CardData outVal;
			if (_cachedCardData.ContainsKey(cardID))
			{
				_cachedCardData.TryGetValue(cardID, out outVal);
				return outVal;
			}

			outVal = new CardData();
			outVal.LoadCard(CardIDUtils.ToStringID(cardID));

			_cachedCardData[cardID] = outVal;
			return outVal;
		}

		public void RequestSave()
		{
			GlobalData.LeveledCardsData.Save();
		}

		/// <summary>
		/// The source is chosen by InventoryServer.Instance.Loaded at call time, so a wrapper
		/// loaded before the server is ready keeps the local save object.
		/// </summary>
		public void LoadCard(string cardFullID)
		{
			if (InventoryServer.Instance.Loaded)
			{
				PlData = InventoryServer.Instance.GetLoadedCards(cardFullID);
			}
			else
			{
				var leveledCardsSo = GlobalData.LeveledCardsData;
				PlData = leveledCardsSo.GetSO(cardFullID);
			}
			CardFullID = cardFullID;
			// When called from GetCachedCardData, no handler is attached yet as this fires.
			DipatchChangeEvent(CardChangeType.All);
		}

		[SerializeField]
		public int NumOfCardsOwned
		{
			get => PlData.NumOfCards; set
			{
				if (PlData.NumOfCards != value)
				{
					PlData.NumOfCards = value;
					DipatchChangeEvent(CardChangeType.NumOfCards);
				}
			}
		}

		/// <summary>
		/// A level change raises two events in order, Level and then Quality.
		/// </summary>
		[SerializeField]
		public int Level
		{
			get => PlData.Level; set
			{
				if (PlData.Level != value)
				{
					PlData.Level = value;
					DipatchChangeEvent(CardChangeType.Level);
					DipatchChangeEvent(CardChangeType.Quality);
				}
			}
		}

		/// <summary>
		/// AltName and SelectedAbility change silently and raise no OnDataChanged.
		/// </summary>
		[SerializeField]
		public string AltName
		{
			get => PlData.AltName; set
			{
				if (PlData.AltName != value)
				{
					PlData.AltName = value;
				}
			}
		}

		[SerializeField]
		public int SelectedAbility
		{
			get => PlData.SelectedAbility; set
			{
				if (PlData.SelectedAbility != value)
				{
					PlData.SelectedAbility = value;
				}
			}
		}

		/// <summary>
		/// OnNewStateCancle is raised only on a true-to-false change, after the NewCard change
		/// event.
		/// </summary>
		public bool NewCard
		{
			get { return PlData.New; }
			set
			{
				if (PlData.New != value)
				{
					PlData.New = value;
					DipatchChangeEvent(CardChangeType.NewCard);

					if (!value)
					{
						OnNewStateCancle?.Invoke(this);
					}
				}
			}
		}

		/// <summary>
		/// OnDataChanged fires first; SignalNewPlayerAdded follows only when the card becomes
		/// owned, not when ownership is removed.
		/// </summary>
		[SerializeField]
		public bool Owned
		{
			get => PlData.Own;
			set
			{
				if (PlData.Own != value)
				{
					PlData.Own = value;
					DipatchChangeEvent(CardChangeType.Own);
					if (PlData.Own)
					{
						_signalNewPlayerAdded.Dispatch(this);
					}
				}
			}
		}

		/// <summary>
		/// Always true for this card data.
		/// </summary>
		public bool Complete => true;

		void DipatchChangeEvent(CardChangeType changeType)
		{
			OnDataChanged?.Invoke(this, changeType);
		}

		/// <summary>
		/// Wrappers already held by callers stay usable but are no longer returned by
		/// GetCachedCardData.
		/// </summary>
		public static void ClearCatchedData()
		{
			_cachedCardData?.Clear();
		}
	}

	/// <summary>
	/// Plain serializable card state; AltName defaults to an empty string instead of null.
	/// </summary>
	[System.Serializable]
	public class CardDataSO
	{
		public string ID;
		public bool Unlck;
		public bool Own;
		public bool New;
		public int NumOfCards;
		public int Level;
		public int SelectedAbility;
		public string AltName = string.Empty;
	}
}
