/*
 * Holds persisted app-wide player settings and counters: sound and music switches, rate-app and
 * offer timing, ad-video usage, notification toggles, daily reward progress, promo flags and the
 * control type. WriteDefaults overrides the ASaveObject base to put a fresh save into a known
 * state. Fields it does not touch keep their initializers or type defaults. The control type lives
 * in a serialized private field, and changes to it go through SetControlType so that
 * SignalOnControlTypeChange fires. The server offer time is stored as a string and parsed again on
 * each read.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Mobile.PlayfabUtils;
using DorlaVia.Saving;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data.AppData
{
	public class AppDataSO : ASaveObject
	{
		public DateTime ServerOfferLastShownTime
		{
			get
			{
				DateTime result;
				// A null or unparsable string leaves result at default(DateTime), so the getter
				// returns DateTime.MinValue instead of throwing.
				DateTime.TryParse(this.ServerOfferLastShownTimeSave, out result);
				return result;
			}
			set
			{
				// Formats with the current culture, which is the same culture TryParse reads with.
				this.ServerOfferLastShownTimeSave = value.ToString();
			}
		}

		public bool FBPromoRewardClicked;

		public bool InstagramPromoRewardClicked;

		public Signal<string> SignalOnControlTypeChange
		{
			get
			{
				return this._signalControlTypeChange;
			}
		}

		public string ControlType
		{
			get
			{
				return this._controlType;
			}
			// Every assignment dispatches the change signal, even when the value is unchanged.
			set
			{
				this.SetControlType(value);
			}
		}

		public override void WriteDefaults()
		{
			// new DateTime() has zero ticks, so FirstRunDateTime returns DateTime.MinValue until
			// FirstRunTicks is assigned another value.
			this.FirstRunTicks = new DateTime().Ticks;
			this.AppOpenCount = 0;
			this.SoundEnabled = true;
			this.MusicEnabled = true;
			this.RateAppOff = false;
			this.RateAppComplete = false;
			this.RateAppLastShown = 0L;
			this.SpecialOfferLastShown = 0;
			this.ServerOfferLastShown = 0;
			this.MysteryVideoLastWatch = 0;
			this.MysteryVideoWatchCount = 0;
			this.SingleOfferVideosUsed = 0;
			this.BoughtOffersList = new List<string>();
			// Writes the backing field directly, so putting in the defaults raises no control-type
			// signal.
			this._controlType = "ctrl_1";
			this.DailyRewardIndex = 0;
			this.DailyRewNotifEnabled = true;
			this.FreeChestNotifEnabled = true;
			this.ChestOpeningNotifEnabled = true;
			this.FoodIsFullgNotifEnabled = true;
			this.FreeShopCoinsNotifEnabled = true;
			this.StadiumNotifEnabled = true;
			this.CoinsMultiplier = 1;
			this.MysteryCratesOpened = 0;
			this.MysteryPuzzlesObtained = 0;
			this.LastChampionshipPage = 1;
			this.FBPromoRewardClicked = false;
			this.FBReward = 100;
			this.InstagramPromoRewardClicked = false;
			this.InstagramReward = 100;
			this.LastOfferBoughtDT = string.Empty;
			this.VideoAdsOff = false;
			// The login type is stored as its string ID rather than as the enum value.
			this.PFLoginType = PlyfabLoginTypeExtensions.ToStringID(PlayfabLoginType.NoLogin);
		}

		public DateTime FirstRunDateTime()
		{
			return new DateTime(this.FirstRunTicks);
		}

		/// <summary>
		/// The value is stored before dispatch, so listeners that read ControlType see the new
		/// value.
		/// </summary>
		private void SetControlType(string type)
		{
			this._controlType = type;
			this._signalControlTypeChange.Dispatch(type);
		}

		public long FirstRunTicks;

		public int AppOpenCount;

		public bool SoundEnabled;

		public bool MusicEnabled;

		public bool RateAppOff;

		public bool RateAppComplete;

		public long RateAppLastShown;

		public int SpecialOfferLastShown;

		public int ServerOfferLastShown;

		public string ServerOfferLastShownTimeSave;

		public List<string> BoughtOffersList;

		public int VideoAdRemoveTime;

		public int UsedVideoAdRemoveTime;

		public int UsedVideoAdDouble;

		public int UsedVideoAdCardOffer;

		public int FreeCommonCardGot;

		public int FreeRareCardGot;

		public int FreeMaxCommonCard;

		public int FreeMaxRareCard;

		public int SingleOfferVideosUsed;

		public int DailyRewardIndex;

		public int DailyRewardAllTimeIndex;

		public bool DailyRewNotifEnabled;

		public long DailyRewardOpenedTicks;

		public bool StadiumNotifEnabled;

		public bool FreeChestNotifEnabled;

		public bool ChestOpeningNotifEnabled;

		public bool FoodIsFullgNotifEnabled;

		public bool FreeShopCoinsNotifEnabled;

		public int CoinsMultiplier;

		public int MysteryCratesOpened;

		public int MysteryPuzzlesObtained;

		public int MysteryVideoLastWatch;

		public int MysteryVideoWatchCount;

		public string LastOfferBoughtDT;

		public string PlayerCustomID;

		public int LastChampionshipPage;

		/// <summary>
		/// How far the live-ops event introduction has been shown (2 once the player went on to the
		/// event from the info window).
		/// </summary>
		public int LiveOpsEventNumShown;

		public bool PromoCodeInserted;

		public int ChangeNameSkippedTimes;

		public string PFLoginType;

		public bool VideoAdsOff;

		public int MaxUsesVideoAdRemoveTimeSmall = 2;

		public int MaxUsesVideoAdRemoveTimeBig = 4;

		public int MaxUseVideoAdCardOffer = 1;

		public int InstagramReward = 100;

		public int FBReward = 100;

		private readonly Signal<string> _signalControlTypeChange = new Signal<string>();

		/// <summary>
		/// Marked for Unity serialization even though it is private; the signal field above is not
		/// part of it.
		/// </summary>
		[SerializeField]
		private string _controlType;
	}
}
