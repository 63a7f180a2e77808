/*
 * Applies the results of server calls to the running game. Each public handler takes one untyped
 * result, checks it or casts it to a PlayFab JsonObject, and writes the values into shared
 * singletons such as PlayfabManager, ChestManager, WindowManager, Currency, Leaderboards and
 * GlobalData. Some failure paths call ResyncData after logging, and several handlers call
 * GetQuestboard so quests reflect the latest action. The failure key is spelled "Fail" in
 * addUserCurrency and AddChestToPlayer, "FAIL" in ResetPeriodData and GetTitleDataAB, and "Error"
 * in UpgradeCard and EvolveCard, so each handler only reacts to its own spelling. Chest rewards go
 * through a shared sequence: parse a ChestSlotReward, map currency and card IDs, close the offer
 * windows, then open ClaimChest on the root.
 */
using System;
using System.Collections.Generic;
using Assets.ExternalAssets.DorlaVia.CampaignSystem.SoccerSystem;
using Assets.Scripts.SoccerMatchManager;
using Assets.Scripts.Data;
using Assets.Scripts.Objects.LeveledCards;
using Assets.Scripts.Playfab;
using Assets.Scripts.Playfab.Data;
using Assets.Scripts.Utils.Firebase;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using DorlaVia.View.Window;
using DorlaVia.Saving;
using Assets.Scripts.Core.Dough;
using UnityEngine;
using PlayFab.Json;
using Assets.Scripts.Windows;
using static Assets.Scripts.Core.Game;
using Assets.Scripts.Core.View.Screen;
using Assets.Scripts.Screens.TournamentScreen;
using Assets.Scripts.Objects;
using System.Linq;
using Assets.Scripts.Data.Multiplayer;
using DorlaVia.View;
using Assets.Scripts.Utils;
using JO = PlayFab.Json.JsonObject;
using Assets.Scripts.Objects.Chests;

namespace Assets.Scripts.Playfab
{
	/// <summary>
	/// Keeps no game state of its own; every change a handler makes lands in other singletons or
	/// GlobalData.
	/// </summary>
	public class PlayFabResultChecker : PlayfabController
	{
		public object SubscriptionManager { get; private set; }

		void Start()
		{
		}

		void Update()
		{

		}

		public void addUserCurrency(object result)
		{
			JO resultJson = (JO)result;

			// A failed call only logs the reason and then reloads server state through ResyncData,
			// so the local balance is not touched here.
			if (resultJson.ContainsKey("Fail"))
			{
				Debug.LogError("addUserCurrency fail reason: " + resultJson["Fail"]);
				Singleton<PlayfabManager>.Instance.ResyncData();
				return;
			}

			resultJson.TryGetValue("VirtualCurrency", out var currency);
			resultJson.TryGetValue("Balance", out var curr);

			// The server's currency code must be a key in Abbreviations; any other code stops here
			// with a warning before the lookup below could fail.
			if (!Currency.Instance.Abbreviations.ContainsKey((string)currency))
			{
				Debug.LogWarning("Unknown currency");
				return;
			}
			// Unboxing needs the boxed Balance to be exactly a ulong; a boxed long or int throws
			// InvalidCastException. The code is mapped to a local currency through Abbreviations
			// and SaveIDtoID before the local amount is read.
			if ((long)(ulong)curr != Currency.Instance.GetCurrency(CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[(string)currency])))
			{
			}
		}

		/// <summary>
		/// Unlike addUserCurrency, it has no Fail check and no unknown-code guard. It always ends
		/// by refreshing the questboard.
		/// </summary>
		public void subtractUserCurrency(object result)
		{
			JO resultJson = (JO)result;
			resultJson.TryGetValue("VirtualCurrency", out var currency);
			resultJson.TryGetValue("Balance", out var curr);
			if ((long)(ulong)curr != Currency.Instance.GetCurrency(CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[(string)currency])))
			{
			}
			Singleton<PlayfabManager>.Instance.GetQuestboard();
		}

		public void AddUserItemUses(object result)
		{
			JO resultJson = (JO)result;
			resultJson.TryGetValue("RemainingUses", out var curr);
		}

		public void UpdatePlayerTeam(object result)
		{
		}

		public void GetChest(object result)
		{
			if (result is bool)
			{
				return;
			}

			if (result is string)
			{
			}
		}

		/// <summary>
		/// Expects a JsonObject whose "Data" is either a bool or a JSON string, plus an optional
		/// "firstUpdate" timer value. ClaimDailyReward and ClaimCampaignChest also call it with a
		/// nested "Chest" object.
		/// </summary>
		public void AddChestToPlayer(object result)
		{
			JO resultJson = (JO)result;
			resultJson.TryGetValue("Data", out var chestJsonData);
			resultJson.TryGetValue("firstUpdate", out var time);

			// On failure, it closes every chest or offer window that could be waiting on this
			// result. It also dispatches both chest-loaded signals so their listeners are
			// notified, then resyncs.
			if (resultJson.ContainsKey("Fail"))
			{
				foreach (WindowDetail window in Singleton<WindowManager>.Instance.OpenedWindows)
				{
					if (window.WindowDefinition.ID == WindowID.ChestSpeedup)
						Singleton<WindowManager>.Instance.CloseWindow(WindowID.ChestSpeedup);
					if (window.WindowDefinition.ID == WindowID.DailyRewards)
						Singleton<WindowManager>.Instance.CloseWindow(WindowID.DailyRewards);
					if (window.WindowDefinition.ID == WindowID.ServerOffer)
						Singleton<WindowManager>.Instance.CloseWindow(WindowID.ServerOffer);
					if (window.WindowDefinition.ID == WindowID.SpecialOffer)
						Singleton<WindowManager>.Instance.CloseWindow(WindowID.SpecialOffer);
				}

				Singleton<PlayfabManager>.Instance.OnFreeChestLoaded.Dispatch();
				Singleton<PlayfabManager>.Instance.OnSkullChestLoaded.Dispatch();
				Singleton<PlayfabManager>.Instance.ResyncData();
				Debug.LogError("AddChestToPlayer return fail: " + resultJson["Fail"]);
				return;
			}

			if (chestJsonData is bool)
			{
			}
			else if (chestJsonData is string)
			{
				string chestRewardJson = (string)chestJsonData;

				ChestsData chestData = JsonUtility.FromJson<ChestsData>(chestRewardJson);

				// A non-empty SlotRewards list means the payload is the full slot layout.
				// Otherwise the same JSON is read again below as a single reward to claim.
				if (chestData.SlotRewards.Count != 0)
				{
					// Convert.ToInt32 returns 0 for a missing (null) firstUpdate, so a missing
					// value still starts the timer with 0. Only negative values skip it.
					if (Convert.ToInt32(time) >= 0)
					{
						Singleton<PlayfabManager>.Instance.StartTimer(Convert.ToInt32(time));
					}

					// Local slots whose timer is running (StartTime not -1) keep their timing over
					// the server copy with the same SlotId. For example, local slot 2 with
					// StartTime 1000 and Duration 3600 overwrites the server's StartTime -1 for
					// slot 2 before the list is replaced.
					foreach (var chestOriginal in Singleton<ChestManager>.Instance.SlotRewards)
					{
						if (chestOriginal.StartTime == -1)
							continue;
						var chestSlot = chestData.SlotRewards.Find(c => c.SlotId == chestOriginal.SlotId);
						if (chestSlot == null)
							continue;
						chestSlot.StartTime = chestOriginal.StartTime;
						chestSlot.Duration = chestOriginal.Duration;
					}

					// The merged server list replaces the local list wholesale. Local slots the
					// server did not send are dropped.
					Singleton<ChestManager>.Instance.SlotRewards = chestData.SlotRewards;
					Singleton<ChestManager>.Instance.AddChestsToSlots(true);
				}
				else
				{
					ChestSlotReward chestReward = JsonUtility.FromJson<ChestSlotReward>(chestRewardJson);

					List<CurrencyAmount> amounts = new List<CurrencyAmount>();
					List<CardAmount> cards = new List<CardAmount>();

					// Currency IDs are server abbreviations and are turned into local IDs via
					// Abbreviations and SaveIDtoID. Card IDs go through CardDef.StringToID. Both
					// helpers take the lists by ref.
					foreach (ChestSlotReward.ServerSlotReward curr in chestReward.Currs)
						CurrencyAmount.AddCurrencyAmount(ref amounts, CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[curr.ID]), curr.Amount);

					foreach (ChestSlotReward.ServerSlotReward card in chestReward.Cards)
						CardAmount.AddCardAmount(ref cards, CardDef.StringToID(card.ID), card.Amount);

					// Free and Skull chests each have a loaded signal. Other chest IDs dispatch
					// neither.
					if (chestReward.ChestId == ChestID.Free)
					{
						Singleton<PlayfabManager>.Instance.OnFreeChestLoaded.Dispatch();
					}

					if (chestReward.ChestId == ChestID.Skull)
					{
						Singleton<PlayfabManager>.Instance.OnSkullChestLoaded.Dispatch();
					}

					foreach (WindowDetail window in Singleton<WindowManager>.Instance.OpenedWindows)
					{
						if (window.WindowDefinition.ID == WindowID.ChestSpeedup)
							Singleton<WindowManager>.Instance.CloseWindow(WindowID.ChestSpeedup);
						if (window.WindowDefinition.ID == WindowID.DailyRewards)
							Singleton<WindowManager>.Instance.CloseWindow(WindowID.DailyRewards);
						if (window.WindowDefinition.ID == WindowID.ServerOffer)
							Singleton<WindowManager>.Instance.CloseWindow(WindowID.ServerOffer);
						if (window.WindowDefinition.ID == WindowID.SpecialOffer)
							Singleton<WindowManager>.Instance.CloseWindow(WindowID.SpecialOffer);
					}

					// The claim window receives the reward lists and the gift flag from the server
					// reward, with no secondary chest ID.
					Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.ClaimChest, new ClaimChestParams(chestReward.ChestId, ChestSecondaryID.Undefined, amounts, cards, chestReward.Gift));
				}
			}
		}

		/// <summary>
		/// Ignores null and results without "Slot". The zero-based server slot index is turned into
		/// the one-based slot name, so 0 becomes "Slot1", before asking the manager to open it with
		/// false.
		/// </summary>
		public void SkipSlotChest(object result)
		{
			if (result is null)
				return;
			if (result is JO resultJson && resultJson.TryGetValue("Slot", out var id))
			{
				var convertedSlot = Convert.ToInt32(id) + 1;
				var slot = "Slot" + convertedSlot;
				Singleton<PlayfabManager>.Instance.OpenChest(ChestIDUtils.ChestSlotStringToID(slot), false);
			}
		}

		/// <summary>
		/// Uses the same zero-based to "SlotN" mapping as SkipSlotChest. It removes the slot's
		/// reward, clears the matching one-based TruhlyData entry, and resets chest timers before
		/// announcing OnChestOpened.
		/// </summary>
		public void OpenChest(object result)
		{
			if (result != null)
			{
				var jo = result as JO;
				if (jo != null && jo.TryGetValue("Slot", out var id))
				{
					var convertedSlot = Convert.ToInt32(id) + 1;
					var slot = "Slot" + convertedSlot;
					Singleton<ChestManager>.Instance.RemoveSlotReward(ChestIDUtils.ChestSlotStringToID(slot));
					GlobalData.TruhlyData.ClearTruhlu(convertedSlot);
					Singleton<PlayfabManager>.Instance.ResetChestTimers();

					Singleton<PlayfabManager>.Instance.OnChestOpened.Dispatch();
				}
			}
		}

		public void RemoveChestEntry(object result)
		{
		}

		public void AddChestTimestamp(object result)
		{
		}

		/// <summary>
		/// A non-null result that is not a JsonObject throws InvalidCastException here.
		/// </summary>
		public void ResetDailyData(object result)
		{
			if (result != null)
			{
				Singleton<PlayfabManager>.Instance.ParseDailyData((JO)result);
			}
		}

		/// <summary>
		/// Runs when a period resets. A "FAIL" payload is handed to RechargTimeSet instead of
		/// resetting anything.
		/// </summary>
		public void ResetPeriodData(object result)
		{
			if (result != null)
			{
				if (result is JO resultJson)
				{
					if (resultJson.ContainsKey("FAIL"))
					{
						Singleton<PlayfabManager>.Instance.RechargTimeSet(resultJson["FAIL"]);
					}
					else
					{
						if (resultJson.ContainsKey("Energy"))
						{
							// Only positive energy grants are added to the local balance. Zero or
							// negative values are ignored.
							int energy = Convert.ToInt32(resultJson["Energy"]);
							if (energy > 0)
							{
								Currency.Instance.AddCurrencyLocal(CurrencyID.Energy, energy);
							}
						}

						// These per-period ad and free-card counters go back to their start values
						// (one video card offer allowed) and are saved before ParsePeriodData runs
						// with data version 0.
						GlobalData.ApplicationData.UsedVideoAdCardOffer = 0;
						GlobalData.ApplicationData.MaxUseVideoAdCardOffer = 1;
						GlobalData.ApplicationData.FreeCommonCardGot = 0;
						GlobalData.ApplicationData.FreeRareCardGot = 0;
						GlobalData.ApplicationData.SingleOfferVideosUsed = 0;
						GlobalData.ApplicationDS.Save();

						Singleton<PlayfabManager>.Instance.ParsePeriodData(resultJson, 0u);
					}

					// Checked outside the FAIL branch, so a questboard in the payload is applied
					// on both paths.
					if (resultJson.ContainsKey("Questboard"))
					{
						Singleton<PlayfabManager>.Instance.SetQuestboard(Convert.ToString(resultJson["Questboard"]));
					}
				}
			}
		}

		public void ResetDailyTournamentMatches(object result)
		{
			if (result != null)
			{
				if (result is JO resultJson)
				{
					// Each counter is updated only if its key is present, but the campaign data is
					// saved either way.
					if (resultJson.ContainsKey("TournamentDailyM"))
						GlobalData.CampaignGlobalData.DailyTournamentMatchesPlayed = Convert.ToInt32(resultJson["TournamentDailyM"]);
					if (resultJson.ContainsKey("TournamentLBVer"))
						GlobalData.CampaignGlobalData.DailyTournamentLeaderboardVersion = Convert.ToInt32(resultJson["TournamentLBVer"]);
					GlobalData.CampaignGlobalData.Save();
				}

				// The entry fee display is refreshed whenever the tournament screen is active,
				// even if the result was not a JsonObject.
				if (ScreenMgr.ActiveSceneController is TournamentScreenController)
					((TournamentScreenController)ScreenMgr.ActiveSceneController).UpdateEntryFeeDisplay();
			}
		}

		public void ResetOnlyCardsOffer(object result)
		{
			if (result != null)
			{
				if (result is JO resultJson)
				{
					// Short-circuit: SetCardOffer is not called when "Cards" is missing. Both a
					// missing key and a false return give the same error log.
					if (!resultJson.ContainsKey("Cards") || !Singleton<PlayfabManager>.Instance.SetCardOffer(resultJson["Cards"]))
					{
						Debug.LogError("Cannot load cards offer");
					}
				}
			}
		}

		/// <summary>
		/// Ignores the result and reconnects.
		/// </summary>
		public void DebugPurchaseItem(object result)
		{
			Singleton<PlayfabManager>.Instance.Reconnect();
		}

		public void UseVideoAdDouble(object result)
		{
		}

		public void AddUserItemsUses(object result)
		{
		}

		/// <summary>
		/// Accepts either an already-parsed JsonObject or a JSON string. Anything else, or a "FAIL"
		/// payload, leaves the level-up rewards unchanged.
		/// </summary>
		public void GetTitleDataAB(object result)
		{
			var jsonUsers = result as PlayFab.Json.JsonObject;
			if (jsonUsers == null)
			{
				var jsonString = result as string;
				if (jsonString != null)
				{
					jsonUsers = PlayFab.Json.JsonWrapper.DeserializeObject<PlayFab.Json.JsonObject>(jsonString);
				}
			}

			if (jsonUsers == null)
			{
				return;
			}

			if (jsonUsers.ContainsKey("FAIL"))
			{
				return;
			}

			if (jsonUsers.TryGetValue("ProfileLvlUpRew", out var increaRew))
			{
				// The value is turned back into text and deserialized as an array of
				// ProfileLvlUpRew, replacing the player's LevelUpReward.
				Singleton<PlayfabManager>.Instance.Player.LevelUpReward = JsonWrapper.DeserializeObject<ProfileLvlUpRew[]>(Convert.ToString(increaRew));
			}
		}

		public void BuyCardSpecialOffer(object result)
		{
			if (result != null)
			{
				JO jObj = ((JO)result);
				jObj.TryGetValue("valid", out var curr);
				// "valid" must be present: unboxing a missing (null) value throws
				// NullReferenceException. A false value opens the resync window, whose close
				// callback is OnResyncDataDone.
				if (!(bool)curr)
				{
					WindowMgr.OpenWindowOnRoot(WindowID.ServerSyncWindow, PlayfabManager.DataResyncContext.FreeCardsCountMismatch, OnResyncDataDone);
				}
				jObj.TryGetValue("BuyCards", out var cards);
				if (cards != null)
				{
					int count = Convert.ToInt32(cards);
					FirebaseManager.LogOnboardingOtherEvent("BuyCard", count);
				}
			}

			// Runs for every call, including a null result.
			Singleton<PlayfabManager>.Instance.GetQuestboard();
		}

		/// <summary>
		/// Called after the resync window returns. It drops all open windows at once and goes back
		/// to the main screen.
		/// </summary>
		void OnResyncDataDone(WindowReturnData windowReturnData)
		{
			WindowMgr.CloseAllWindowsImmediately();
			ScreenMgr.ChangeScreen(ScreenIDs.MAIN_SCREEN);
		}

		public void TmpMatchCoins(object result)
		{
			Singleton<PlayfabManager>.Instance.GetQuestboard();
		}

		/// <summary>
		/// The questboard refresh is requested first, so it happens even when the result is null or
		/// reports an error.
		/// </summary>
		public void UpgradeCard(object result)
		{
			Singleton<PlayfabManager>.Instance.GetQuestboard();
			JO resultJson2;
			var success2 = result != null;
			int remain = 0;

			if (!success2)
			{
				Debug.LogWarning("Card after upgrade not in invetory");
				return;
			}

			resultJson2 = (JO)result;

			resultJson2.TryGetValue("Error", out var error);
			if (error != null)
			{
				Debug.LogError(error);
				Singleton<PlayfabManager>.Instance.ResyncData();
				return;
			}

			int level = 0;

			// Both "ItemId" and "RemainingUses" are required; the &= keeps success false if either
			// is missing.
			success2 = resultJson2.TryGetValue("ItemId", out var id);
			success2 &= resultJson2.TryGetValue("RemainingUses", out var remainRaw);
			if (!success2)
			{
				Debug.LogWarning("Card after upgrade not match");
				return;
			}

			remain = Convert.ToInt32(remainRaw);
			var itemid = id as string;


			// The level is the "lvl" of a CustomData object. It becomes 1 when CustomData exists
			// without "lvl", and stays 0 when CustomData is absent.
			resultJson2.TryGetValue("CustomData", out var levelRaw);
			if (levelRaw != null)
			{
				if (levelRaw is JO resultJson && resultJson.ContainsKey("lvl"))
					level = Convert.ToInt32(resultJson["lvl"]);
				else
					level = 1;
			}

			resultJson2.TryGetValue("UpgradeUsed", out var used);
			if (used != null)
			{
				int count = Convert.ToInt32(used);
				FirebaseManager.LogOnboardingOtherEvent("UpgradeCard", count);
			}

			var card = Card.GetCachedCard(itemid);
			// Only compares the server values with the cached card and warns on mismatch. For
			// example, server level 3 with 5 left against a local level 3 with 7 owned logs a
			// warning but changes nothing.
			if (card.Data.Level != level || card.Data.NumOfCardsOwned != remain)
			{
				Debug.LogWarning("Card after upgrade not match");
			}
		}

		public void ReportDataResync(object result)
		{
		}

		/// <summary>
		/// The result must carry "Won". The presence of "MPPoints" selects the multiplayer branch;
		/// otherwise the payload is read as a tournament result. ArgumentNullException,
		/// NullReferenceException and InvalidCastException are logged; any other exception type
		/// propagates.
		/// </summary>
		public void TmpMatchResult(object result)
		{
			try
			{
				JO resultJson = (JO)result;
				bool Won = Convert.ToBoolean(resultJson["Won"]);
				// Invoke finds GetDelayedLeaderboard by name, so renaming that method silently
				// stops the delayed refresh.
				Invoke("GetDelayedLeaderboard", 0.5f);

				// The raw result is dispatched before Crowns and LastMatchResults are set below.
				Singleton<PlayfabManager>.Instance.SignalOnMatchResultReturn.Dispatch(resultJson);
				if (resultJson.ContainsKey("MPPoints"))
				{
					int MPPoints = Convert.ToInt32(resultJson["MPPoints"]);
					Singleton<PlayfabManager>.Instance.Crowns = MPPoints;

					// All five point keys are read without presence checks, so each must be in a
					// multiplayer result.
					int OrigOwnPts = Convert.ToInt32(resultJson["OrigOwnPts"]);
					int OrigOppPts = Convert.ToInt32(resultJson["OrigOppPts"]);
					int DiffPts = Convert.ToInt32(resultJson["DiffPts"]);
					int Winner = Convert.ToInt32(resultJson["WinnerP"]);
					int Loser = Convert.ToInt32(resultJson["LoserP"]);

					Singleton<PlayfabManager>.Instance.LastMatchResults = new MatchResults(
						OrigOwnPts,
						OrigOppPts,
						DiffPts,
						Won,
						Winner,
						Loser);
					// The previous position is stored before GetOpponentTeam, so both positions
					// are available for comparison after the match.
					Singleton<PlayfabManager>.Instance.LastPlayerPosition = Singleton<PlayfabManager>.Instance.PlayerPosition;
					Singleton<PlayfabManager>.Instance.GetOpponentTeam();
				}
				else//tournament
				{
					int tokenDiff = Convert.ToInt32(resultJson["tokenDiff"]);

					Leaderboards.Instance.TournamentMonthly.UpdateFromServer();
					Leaderboards.Instance.TournamentWeekly.UpdateFromServer();
					Leaderboards.Instance.TournamentDaily.UpdateFromServer();

					// Tournament results have no point totals: -1 marks both originals, tokenDiff
					// takes the difference slot, and winner and loser are 0.
					Singleton<PlayfabManager>.Instance.LastMatchResults = new MatchResults(
						-1,
						-1,
						tokenDiff,
						Won,
						0,
						0);
					Singleton<PlayfabManager>.Instance.GetQuestboard();
					//to know how many left daily games to play tournament
					int dailyMatches = Convert.ToInt32(resultJson["dailyMatches"]);
					GlobalData.CampaignGlobalData.DailyTournamentMatchesPlayed = dailyMatches;
					Singleton<PlayfabManager>.Instance.GetTournamentOpponent();

				}

				// Streaks are optional in both branches and overwrite the player's values only
				// when sent.
				if (resultJson.ContainsKey("WinningStreak"))
					Singleton<PlayfabManager>.Instance.Player.WinningStreak = Convert.ToInt32(resultJson["WinningStreak"]);
				if (resultJson.ContainsKey("LosingStreak"))
					Singleton<PlayfabManager>.Instance.Player.LosingStreak = Convert.ToInt32(resultJson["LosingStreak"]);
			}
			catch (ArgumentNullException e)
			{
				Debug.LogError(e);
			}
			catch (NullReferenceException e)
			{
				Debug.LogError(e);
			}
			catch (InvalidCastException e)
			{
				Debug.LogError(e);
			}
		}

		/// <summary>
		/// Public so Invoke can reach it by name from TmpMatchResult.
		/// </summary>
		public void GetDelayedLeaderboard()
		{
			Leaderboards.Instance.Player.UpdateFromServer();
			Leaderboards.Instance.Global.UpdateFromServer();
		}

		public void BossFix(object result)
		{
		}

		/// <summary>
		/// Like TmpMatchResult, but player and global leaderboards refresh at once, there is no
		/// tournament branch, and "OrigOppPts" and "LoserP" are optional with 0 as default.
		/// </summary>
		public void BossMatchResult(object result)
		{
			try
			{
				JO resultJson = (JO)result;
				Leaderboards.Instance.Player.UpdateFromServer();
				Leaderboards.Instance.Global.UpdateFromServer();
				bool Won = Convert.ToBoolean(resultJson["Won"]);

				Singleton<PlayfabManager>.Instance.SignalOnMatchResultReturn.Dispatch(resultJson);
				if (resultJson.ContainsKey("MPPoints"))
				{
					int MPPoints = Convert.ToInt32(resultJson["MPPoints"]);
					Singleton<PlayfabManager>.Instance.Crowns = MPPoints;
					int OrigOwnPts = Convert.ToInt32(resultJson["OrigOwnPts"]);
					int OrigOppPts = 0;
					if (resultJson.ContainsKey("OrigOppPts"))
						OrigOppPts = Convert.ToInt32(resultJson["OrigOppPts"]);
					int DiffPts = Convert.ToInt32(resultJson["DiffPts"]);
					int Winner = Convert.ToInt32(resultJson["WinnerP"]);
					int Loser = 0;
					if (resultJson.ContainsKey("LoserP"))
						Loser = Convert.ToInt32(resultJson["LoserP"]);

					Singleton<PlayfabManager>.Instance.LastMatchResults = new MatchResults(
						OrigOwnPts,
						OrigOppPts,
						DiffPts,
						Won,
						Winner,
						Loser);
					Singleton<PlayfabManager>.Instance.LastPlayerPosition = Singleton<PlayfabManager>.Instance.PlayerPosition;
					Singleton<PlayfabManager>.Instance.GetOpponentTeam();
					// On a win, the current opponent's PlayfabID must be numeric, since it is
					// converted to an int to record the last killed boss.
					if (Won)
						Singleton<PlayfabManager>.Instance.Player.LastKilledBoss = Convert.ToInt32(MultiplayerData.CurrentOpponent.PlayfabID);
				}

				if (resultJson.ContainsKey("WinningStreak"))
					Singleton<PlayfabManager>.Instance.Player.WinningStreak = Convert.ToInt32(resultJson["WinningStreak"]);
				if (resultJson.ContainsKey("LosingStreak"))
					Singleton<PlayfabManager>.Instance.Player.LosingStreak = Convert.ToInt32(resultJson["LosingStreak"]);
			}
			catch (ArgumentNullException e)
			{
				Debug.LogError(e);
			}
			catch (NullReferenceException e)
			{
				Debug.LogError(e);
			}
			catch (InvalidCastException e)
			{
				Debug.LogError(e);
			}

		}

		/// <summary>
		/// Only logs the server-side video ad count when the key is present; no game state changes.
		/// </summary>
		public void LogUseVideoReward(object result)
		{
			var resultJson = result as JO;
			if (resultJson != null && resultJson.ContainsKey("UsedVideoRewardAds"))
			{
				var UsedVideoRewardAds = Convert.ToInt32(resultJson["UsedVideoRewardAds"]);
				FirebaseManager.LogVideoAdWatchServerSide(UsedVideoRewardAds);
			}
		}

		public void TutorialFinished(object result)
		{
		}

		public void TutorialSkip(object result)
		{
		}

		public void SetHistory(object result)
		{
		}

		public void updateRevenge(object result)
		{
		}

		public void SetPlayerAsTournamentWinner(object result)
		{
		}

		public void SetTournamentReward(object result)
		{
		}

		public void DeleteTournamentReward(object result)
		{
		}

		/// <summary>
		/// A non-null result that is not a JsonObject throws on the cast. Null and a missing
		/// "DataVersion" both trigger a full resync.
		/// </summary>
		public void ClaimPiggyBank(object result)
		{
			JO resultJsonObj = (JO)result;
			if (resultJsonObj == null || !resultJsonObj.TryGetValue("DataVersion", out var dataVersion))
			{
				Singleton<PlayfabManager>.Instance.ResyncData();
				return;
			}

			// Update balance
			Singleton<PlayfabManager>.Instance.ParsePiggyBankData(resultJsonObj, Convert.ToUInt32(dataVersion));

			// Even after a successful parse, the claim forces a resync; DowngradePiggyBank does
			// not.
			Singleton<PlayfabManager>.Instance.ResyncData();
		}

		public void DowngradePiggyBank(object result)
		{
			JO resultJsonObj = (JO)result;
			if (resultJsonObj == null || !resultJsonObj.TryGetValue("DataVersion", out var dataVersion))
			{
				Singleton<PlayfabManager>.Instance.ResyncData();
				return;
			}

			// Update balance
			Singleton<PlayfabManager>.Instance.ParsePiggyBankData(resultJsonObj, Convert.ToUInt32(dataVersion));
		}

		// External Registration rewards callbacks
		public void InitializeCountryEntry(object result)
		{
		}

		public void RequestAppUpdateReward(object result)
		{
		}

		public void RequestFBromoReward(object result)
		{
		}

		public void ClaimFBPromoReward(object result)
		{
		}

		public void PigVideoCompleted(object result)
		{
			// Only a boxed int updates the balance; any other numeric type is ignored.
			if (result is int)
			{
				Singleton<PiggyBankManager>.Instance.Balance = (int)result;
			}
		}

		public void PayFromPriceTable(object result)
		{
		}

		public void UpdateVideoTimestamp(object result)
		{
			if (result != null)
			{
				// The result is converted to text and parsed again into a JsonObject before chest
				// data is read from it.
				Singleton<PlayfabManager>.Instance.ParseChestData(JsonWrapper.DeserializeObject<JO>(Convert.ToString(result)));
			}
		}

		public void CheckAvailableOffers(object result)
		{
			if (result != null)
			{
				List<object> resultJson = result as List<object>;
				if (resultJson == null)
					return;

				// Offers are cleared before parsing, so a malformed list leaves fewer offers
				// rather than stale ones.
				Singleton<ServerSpecialOfferManager>.Instance.AvailableOffers.Clear();

				for (int i = 0; i < resultJson.Count; i++)
				{
					// At most the first two offers are read; for example, three valid entries add
					// two offers.
					if (i > 1)
						break;
					var el = resultJson[i] as JO;
					// An entry that is not an object, or lacks ID, type, timeRemaining or price,
					// ends the whole call. Offers already added stay, but their timers are not
					// started.
					if (el == null)
						return;

					if (!el.TryGetValue("ID", out var id))
						return;
					if (!el.TryGetValue("type", out var type))
						return;
					if (!el.TryGetValue("timeRemaining", out var time))
						return;
					if (!el.TryGetValue("price", out var price))
						return;
					el.TryGetValue("content", out var content);
					el.TryGetValue("discount", out var discount);
					el.TryGetValue("multiplier", out var multiplier);
					el.TryGetValue("effectDuration", out var duration);
					// Missing duration, multiplier or discount default to 0, while content and
					// price are passed as raw objects.
					Singleton<ServerSpecialOfferManager>.Instance.AvailableOffers.Add(new ServerSpecialOfferManager.ServerSpecialOffer((string)id, (string)type, content, Convert.ToInt32(time), price,
						duration != null ? Convert.ToInt32(duration) : 0,
						multiplier != null ? Convert.ToInt32(multiplier) : 0,
						discount != null ? Convert.ToInt32(discount) : 0
					));
				}

				// Timers start only when the loop finished without an early return and the server
				// list was non-empty.
				if (resultJson.Count > 0)
					Singleton<ServerSpecialOfferManager>.Instance.StartSpecialOfferTimers();
			}
		}

		public void BuySpecialOffer(object result)
		{
			if (result is JO resultJson)
			{
				// "Data", "NoChestTimers" and "IncomeMultiplier" are exclusive here: the first key
				// found wins, and its value must be a string. "offerID" is logged independently of
				// which one matched.
				if (resultJson.TryGetValue("Data", out var chestJsonData))
				{
					ChestSlotReward chestReward = JsonUtility.FromJson<ChestSlotReward>((string)chestJsonData);

					List<CurrencyAmount> amounts = new List<CurrencyAmount>();
					List<CardAmount> cards = new List<CardAmount>();

					foreach (ChestSlotReward.ServerSlotReward curr in chestReward.Currs)
						CurrencyAmount.AddCurrencyAmount(ref amounts, CurrencyUtils.SaveIDtoID(Currency.Instance.Abbreviations[curr.ID]), curr.Amount);

					foreach (ChestSlotReward.ServerSlotReward card in chestReward.Cards)
						CardAmount.AddCardAmount(ref cards, CardDef.StringToID(card.ID), card.Amount);

					// Only the two offer windows are closed before the claim window opens, unlike
					// AddChestToPlayer, which also closes the speedup and daily reward windows.
					foreach (WindowDetail window in Singleton<WindowManager>.Instance.OpenedWindows)
					{
						if (window.WindowDefinition.ID == WindowID.ServerOffer)
							Singleton<WindowManager>.Instance.CloseWindow(WindowID.ServerOffer);
						if (window.WindowDefinition.ID == WindowID.SpecialOffer)
							Singleton<WindowManager>.Instance.CloseWindow(WindowID.SpecialOffer);
					}

					Singleton<WindowManager>.Instance.OpenWindowOnRoot(WindowID.ClaimChest, new ClaimChestParams(chestReward.ChestId, ChestSecondaryID.Undefined, amounts, cards, chestReward.Gift));
				}
				else if (resultJson.TryGetValue("NoChestTimers", out chestJsonData))
				{
					Singleton<PlayfabManager>.Instance.ParseNoChestTimers((string)chestJsonData);
				}
				else if (resultJson.TryGetValue("IncomeMultiplier", out chestJsonData))
				{
					Singleton<PlayfabManager>.Instance.ParseIncomeMultiplier((string)chestJsonData);
				}

				if (resultJson.TryGetValue("offerID", out chestJsonData))
				{
					FirebaseManager.LogServerSpecialOfferBought((string)chestJsonData);
				}
			}
		}

		public void ClaimDailyReward(object result)
		{
			JO resultJson = (JO)result;
			Singleton<PlayfabManager>.Instance.ParseDailyRewardData(resultJson);
			// The nested chest must have the shape AddChestToPlayer expects, with "Data" and an
			// optional "firstUpdate".
			if(resultJson.ContainsKey("Chest"))
				AddChestToPlayer(resultJson["Chest"]);
		}

		public void InitializeDailyReward(object result)
		{
			Singleton<PlayfabManager>.Instance.ParseDailyRewardData((JO)result);
		}

		public void ClaimDailyQuest(object result)
		{
			// A null result and a payload missing "Id" or "Flag" both fall back to reloading the
			// whole questboard.
			if (result is null)
			{
				Singleton<PlayfabManager>.Instance.GetQuestboard();
				return;
			}

			if (result is JO resultJson)
			{
				if (resultJson.TryGetValue("Id", out var IdObj) && resultJson.TryGetValue("Flag", out var flagObj))
				{
					var req = Singleton<PlayfabManager>.Instance.Qboard.QuestsData.FirstOrDefault(q => q.id == Convert.ToString(IdObj));
					if (req != null)
					{
						// The claimed state is the inverse of Flag, so Flag false marks the quest
						// claimed, and its progress value is reset to 0.
						req.claimed = !Convert.ToBoolean(flagObj);
						req.value = 0;
					}

					// The change is signalled even if no local quest has that id.
					Singleton<PlayfabManager>.Instance.SignalOnQuestboardChanged.Dispatch(Convert.ToBoolean(flagObj), Convert.ToString(IdObj));
				}
				else
				{
					Singleton<PlayfabManager>.Instance.GetQuestboard();
				}
			}
		}

		public void AfterMatchDailyQuestUpdate(object result)
		{
			Singleton<PlayfabManager>.Instance.GetQuestboard();
		}

		public void EvolveCard(object result)
		{
			if (result is JO resultJson)
			{
				// An "Error" is logged and followed by a resync; otherwise only the evolve count
				// is logged.
				resultJson.TryGetValue("Error", out var error);
				if (error != null)
				{
					Debug.LogError(error);
					Singleton<PlayfabManager>.Instance.ResyncData();
					return;
				}
				resultJson.TryGetValue("EvolveUsed", out var used);
				var count = 0;
				
				if (used != null)
				{
					count = Convert.ToInt32(used);
					FirebaseManager.LogOnboardingOtherEvent("EvolveCard", count);
				}
			}
		}

		public void onMatchStarting(object result)
		{
		}

		public void onMatchFinished(object result)
		{
		}

		public void BuyVCSingleOffer(object result)
		{
		}

		public void ClaimCrossPromo(object result)
		{
		}

		public void ClaimCampaignChest(object result)
		{
			// A non-JsonObject result throws on the cast. Without "Chest", nothing is claimed and
			// the season is unchanged.
			JO resultJson = (JO)result;
			if (resultJson.ContainsKey("Chest"))
			{
				AddChestToPlayer(resultJson["Chest"]);
				//increase seasonLastReward
				var id = resultJson["seasonId"] as string;
				SoccerSeason mySeason = SoccerCampaignsManager.Instance.GetSoccerSeason(id);
				mySeason.LastRewardClaimed++;
			}
		}

		public void SavePlayerTeamQuality(object result)
		{
		}

		public void BuyInstantChests(object result)
		{
			if (result is JO resultJson)
			{
				// Unlike BuySpecialOffer, both keys are checked and both can apply. Here the
				// values are passed as JsonObjects, and chest data is reloaded after the no-timer
				// update.
				if (resultJson.TryGetValue("NoChestTimers", out var chestJsonData))
				{
					Singleton<PlayfabManager>.Instance.ParseNoChestTimers(chestJsonData as JO);
					Singleton<PlayfabManager>.Instance.GetChestData();
				}

				if (resultJson.TryGetValue("IncomeMultiplier", out chestJsonData))
				{
					Singleton<PlayfabManager>.Instance.ParseIncomeMultiplier(chestJsonData as JO);
				}
			}
		}

		/// <summary>
		/// The four subscription handlers share one rule: both "userSubs" and "version" must be
		/// present, and the subscriptions are replaced with the given data version; otherwise the
		/// result is ignored.
		/// </summary>
		public void SubscribeForSubscriptions(object result)
		{
			JO resultJson = result as JO;
			if(resultJson!=null && resultJson.TryGetValue("userSubs",out var subsRaw) && resultJson.TryGetValue("version",out var version))
				Singleton<PlayfabManager>.Instance.ParseSubscribedSubscriptions((PlayFab.Json.JsonObject)subsRaw, Convert.ToUInt32(version));
		}

		public void ClaimSubscription(object result)
		{
			JO resultJson = result as JO;
			if(resultJson!=null && resultJson.TryGetValue("userSubs",out var subsRaw) && resultJson.TryGetValue("version",out var version))
				Singleton<PlayfabManager>.Instance.ParseSubscribedSubscriptions((PlayFab.Json.JsonObject)subsRaw, Convert.ToUInt32(version));
		}

		public void CancelSubscription(object result)
		{
			JO resultJson = result as JO;
			if(resultJson!=null && resultJson.TryGetValue("userSubs",out var subsRaw) && resultJson.TryGetValue("version",out var version))
				Singleton<PlayfabManager>.Instance.ParseSubscribedSubscriptions((PlayFab.Json.JsonObject)subsRaw, Convert.ToUInt32(version));
		}

		public void RenewSubscription(object result)
		{
			JO resultJson = result as JO;
			if(resultJson!=null && resultJson.TryGetValue("userSubs",out var subsRaw) && resultJson.TryGetValue("version",out var version))
				Singleton<PlayfabManager>.Instance.ParseSubscribedSubscriptions((PlayFab.Json.JsonObject)subsRaw, Convert.ToUInt32(version));
		}

		public void GrantFirstPurchaseToken(object result)
		{
		}

		/// <summary>
		/// The result is turned into text and mapped onto FirstPurchase by field name before the
		/// stats are logged.
		/// </summary>
		public void LogPurchase(object result)
		{
			if (result is null)
				return;
			var resultJson = JsonWrapper.DeserializeObject<FirstPurchase>(Convert.ToString(result));
			if (resultJson != null)
				FirebaseManager.LogFirstPurchase(resultJson.Days, resultJson.MPMatchesWon, resultJson.MPMatchesPlayed,
					resultJson.CampMatchesWon, resultJson.CampMatchesPlayed);
		}

		/// <summary>
		/// Field names must match the server's JSON keys for deserialization to fill them. Days is
		/// a float, so partial days survive.
		/// </summary>
		class FirstPurchase
		{
			public float Days;
			public int MPMatchesPlayed;
			public int MPMatchesWon;
			public int CampMatchesPlayed;
			public int CampMatchesWon;
		}
	}
}
