/*
 * Builds one Leaderboard object per statistic name and maps each LeaderboardType to one of them,
 * so callers look boards up by type through GetLeaderboard. The shared instance is reached through
 * PlayfabManager rather than a static field here. When the Player board finishes loading, the
 * current player's rank and stat value are copied into PlayfabManager, and that loading step is
 * marked done.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Playfab.Data;
using DorlaVia.Server.Playfab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.Playfab
{
	public class Leaderboards
	{
		public static Leaderboards Instance
		{
			get
			{
				return PlayfabManager.Instance.Leaderboards;
			}
		}

		public Leaderboards()
		{
			this.Global = new Leaderboard("MPPoints", false, 100);
			this.Country = new Leaderboard("MPPoints", true, 20, true);
			this.Player = new Leaderboard("MPPoints", true, 100);
			this.CampaignStars = new Leaderboard("CampaignTotalStars", false, 100);
			this.TournamentDaily = new Leaderboard("tournament_daily_score", false, 100);
			this.TournamentWeekly = new Leaderboard("tournament_weekly_score", false, 100);
			this.TournamentMonthly = new Leaderboard("tournament_monthly_score", false, 100);
			this.LiveOpsEvent = new LiveOpsLeaderboard();
			// Subscribing here means PlayerPosition and Crowns are refreshed each time the Player
			// board signals it has loaded.
			this.Player.SignalOnLoaded.AddListener(new Action(this.OnPlayerLeaderboardLoaded));
			// LeaderboardType.none maps to null, so GetLeaderboard(none) returns null instead of
			// throwing.
			this.LeaderboardByType = new Dictionary<LeaderboardType, Leaderboard>
			{
				{
					LeaderboardType.Global,
					this.Global
				},
				{
					LeaderboardType.YourPos,
					this.Player
				},
				{
					LeaderboardType.Country,
					this.Country
				},
				{
					LeaderboardType.CampaignStars,
					this.CampaignStars
				},
				{
					LeaderboardType.TournamentDaily,
					this.TournamentDaily
				},
				{
					LeaderboardType.TournamentWeekly,
					this.TournamentWeekly
				},
				{
					LeaderboardType.TournamentMonthly,
					this.TournamentMonthly
				},
				{
					LeaderboardType.LiveOpsEvent,
					this.LiveOpsEvent
				},
				{
					LeaderboardType.none,
					null
				}
			};
		}

		private void OnPlayerLeaderboardLoaded()
		{
			foreach (PlayerLeaderboardEntry playerLeaderboardEntry in this.Player.Entries)
			{
				if (playerLeaderboardEntry.PlayFabId == PlayfabManager.Instance.PlayfabId)
				{
					// The +1 turns an entry Position of 0 into a displayed rank of 1.
					PlayfabManager.Instance.PlayerPosition = playerLeaderboardEntry.Position + 1;
					PlayfabManager.Instance.Crowns = playerLeaderboardEntry.StatValue;
					break;
				}
			}
			// Runs even when the player is absent from Entries, so loading still advances;
			// PlayerPosition and Crowns then keep their earlier values.
			PlayfabManager.bPlayerLeaderboardLoaded = true;
			PlayfabManager.Instance.UpdateLoadingProgress();
		}

		public Leaderboard GetLeaderboard(LeaderboardType type)
		{
			// The indexer throws KeyNotFoundException for any type missing from the map.
			return this.LeaderboardByType[type];
		}

		public Leaderboard Global;

		public Leaderboard Player;

		public Leaderboard Country;

		public Leaderboard CampaignStars;

		public Leaderboard TournamentDaily;

		public Leaderboard TournamentWeekly;

		public Leaderboard TournamentMonthly;

		public Leaderboard LiveOpsEvent;

		private Dictionary<LeaderboardType, Leaderboard> LeaderboardByType;
	}
}
