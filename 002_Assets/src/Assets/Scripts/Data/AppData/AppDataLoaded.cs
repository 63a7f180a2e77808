/*
 * Holds runtime tuning values and limits as plain fields, most with built-in defaults, plus a
 * free-chest readiness flag that announces its rise through a signal. BossesForLeagues, Potions,
 * SwitchUnlockLevel and Ver get no default here.
 */
using Assets.Scripts.Core.Dough;
using Assets.Scripts.Screens.LevelScreen;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data.AppData
{
	public class AppDataLoaded
	{
		public AppDataLoaded()
		{
		}

		public Signal SignalOnFreeChestReady
		{
			get
			{
				return this._signalOnFreeChestReady;
			}
		}

		public bool FreeChestReady
		{
			get
			{
				return this._freeChestReady;
			}
			// The signal fires only on a false-to-true change, and it fires before the new value
			// is stored, so a listener that reads FreeChestReady during dispatch still sees false.
			// Setting true twice or setting false never dispatches.
			set
			{
				if (value && value != this._freeChestReady)
				{
					this.SignalOnFreeChestReady.Dispatch();
				}
				this._freeChestReady = value;
			}
		}

		/// <summary>
		/// True from the third multiplayer win on: 2 wins gives false, 3 gives true.
		/// </summary>
		public bool UnlockedCardDetail()
		{
			return GlobalData.StatsData.MatchesWonMultiplayer > 2;
		}

		internal int MaxSkippedAds = 5;

		internal int AddSkipAdOnWatch = 2;

		internal int MaxWinningStreak = 5;

		internal int MaxLosingStreak = 3;

		internal int BaseSwitchesCount = 3;

		internal int BuyNumSwitch = 5;

		internal int SwitchUnlockLevel;

		internal int VideoBuyNumSwitch = 3;

		internal int MaxUsedVideoSwitch = 2;

		internal int MaxNumOfFoodAds = 2;

		internal int NumOfFoodPerVideoAd = 5;

		internal int MaxEnergyPoints = 50;

		internal int MatchRegenUpTo = 20;

		internal int MatchEnergyPriceCmp = 5;

		internal int NumMatchesBeforeShowDouble = 30;

		private Signal _signalOnFreeChestReady = new Signal();

		private bool _freeChestReady;

		/// <summary>
		/// The default free offer is 24 coins.
		/// </summary>
		public CurrencyAmount FreeOffer = new CurrencyAmount(CurrencyID.Coins, 24L);

		public uint FreeOfferMultiplicator = 3U;

		public int FreeOfferTime = 3600;

		internal int CrownsSpaceAfterLeagues = 1000;

		internal BossDefinition[] BossesForLeagues;

		internal Assets.Scripts.Windows.PotionDefinition[] Potions;

		internal int RewardUpdate = 101;

		internal int OfferTimeSpaceShow = 600;

		internal int ShowAutoplayAfterMatches = 5;

		internal string Ver;
	}
}
