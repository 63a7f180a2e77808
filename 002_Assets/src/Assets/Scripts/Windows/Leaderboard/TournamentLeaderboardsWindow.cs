/*
 * Shows the top rows of the previous weekly and monthly tournament statistic versions. On Start it
 * asks PlayFab for the version list of each statistic. Each answer stores the highest version in a
 * per-type field, then requests the top 10 of the version one below it, which needs nothing from
 * the other type. Each leaderboard success fills its display list, shows its own panel and hides
 * the other, so whichever response arrives last decides which panel stays visible.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Windows.Extensions;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Assets.Scripts.Windows.Leaderboard
{
    public class TournamentLeaderboardsWindow : WindowControllerExtended
    {
		#region Constants
		
		public const string WStatsName = "tournament_weekly_score";
		
		public const String MStatsName = "tournament_monthly_score";
		
		#endregion
		
		#region Fields
		
		/// <summary>
		/// Highest known version of the monthly statistic. It stays -1 until a version list has
		/// been read, which makes the derived request version negative and suppresses the
		/// leaderboard call.
		/// </summary>
		private Int32 _latestMonthlyVersion = -1;
        
        private Int32 _latestWeeklyVersion = -1;
		
		#endregion
		
		#region Game object fields

        public GameObject WeeklyLeaderboardsGO;
		
        public GameObject MonthlyLeaderboardsGO;
        
		public List<LeaderboardEntryDisplay> WeeklyLeaderboards;
		
        public List<LeaderboardEntryDisplay> MonthlyLeaderboards;
		
		#endregion

		#region Window Callbacks

        public override void PrepareToOpenWindow(object context)
        {
        }

        #endregion


        #region Monobehaviour Callbacks

        void Start()
        {
        	// Both queries start together and are answered asynchronously. Their callbacks write
        	// separate fields, so the order of the answers does not affect the stored versions.
        	this.GetPlayerStatisticsVersion(WStatsName, OnGetPlayerWStatVersions);
        	this.GetPlayerStatisticsVersion(MStatsName, OnGetPlayerMStatVersions);
        }

        void Update()
        {
        }

        #endregion

		enum LType
		{
			Monthly,
			Weekly,
		}
		
        #region LoadingLeaderboards

        /// <summary>
        /// Wraps the PlayFab version query and routes errors to the shared PlayfabManager handler
        /// instead of the given callback.
        /// </summary>
        private void GetPlayerStatisticsVersion
        (
        	String statName, Action<GetPlayerStatisticVersionsResult> callback)
        {
	        var request                   = new GetPlayerStatisticVersionsRequest();
	        request.StatisticName         = statName;
            PlayFabClientAPI.GetPlayerStatisticVersions(request, callback,
	        	Singleton<PlayfabManager>.Instance.OnApiError);
        }

        void OnGetPlayerWStatVersions(GetPlayerStatisticVersionsResult result)
        {
        	OnGetPlayerStatVersions(result, LType.Weekly);
        }
        void OnGetPlayerMStatVersions(GetPlayerStatisticVersionsResult result)
        {
        	OnGetPlayerStatVersions(result, LType.Monthly);
        }
        /// <summary>
        /// A null result leaves the stored version unchanged and requests no leaderboard.
        /// </summary>
        void OnGetPlayerStatVersions(GetPlayerStatisticVersionsResult result, LType ltype)
        {
        	if (result != null)
        	{
        		// Get latest version and use that version to call leaderboards
				this.GetLatestStatisticVersion(result.StatisticVersions, ltype);
				
				this.GetLeaderBoards(ltype);
        	}
        }
        
        /// <summary>
        /// Scans for the largest Version value and stores it for the given type. Example: versions
        /// 0, 1, 2 give 2, so the leaderboard later asks for version 1. An empty list keeps -1.
        /// Convert.ToInt32 throws OverflowException for a value beyond Int32 range.
        /// </summary>
        void GetLatestStatisticVersion(List<PlayerStatisticVersion> versions, LType lType)
        {
        	Int32 latestVersion = -1;
        	Int32 latestIndex = -1;
        	for (Int32 i=0; i<versions.Count; i++)
        	{
        		if (versions[i].Version > latestVersion)
        		{
        			latestIndex = Convert.ToInt32(versions[i].Version);
        			latestVersion = latestIndex;
        		}
        	}
			
			if (lType == LType.Weekly)
				_latestWeeklyVersion = latestIndex;
			else
				_latestMonthlyVersion = latestIndex;
        }
        
        void GetLeaderBoards(LType lType)
        {
        	String statsName = lType == LType.Monthly ? MStatsName : WStatsName;
        	// Subtracting one targets the finished period. A stored latest of 0 gives -1 and an
        	// empty list gives -2, and both end the method at the negative check below.
        	Int32 statsVersion = lType == LType.Monthly ? 
				_latestMonthlyVersion - 1 : _latestWeeklyVersion - 1;
			
			// Gets the top 10 for the version before the latest one
	        var request                   = new GetLeaderboardRequest();
	        request.StatisticName         = statsName;
	        request.MaxResultsCount       = 10;
	        request.Version               = statsVersion;
	        // The profile constraints ask PlayFab to include location and display name in each
	        // returned row's profile.
	        request.ProfileConstraints    = new PlayerProfileViewConstraints();
	        request.ProfileConstraints.ShowLocations = true;
	        request.ProfileConstraints.ShowDisplayName = true;
	        
	        Action<PlayFab.ClientModels.GetLeaderboardResult> successCallback;
	        if (lType == LType.Monthly)
	        	successCallback = OnGetMLeaderBoardSuccess;
	        else
	        	successCallback = OnGetWLeaderBoardSuccess;
	        
	        // The request is already built, but for a negative version nothing is sent and neither
	        // panel changes.
	        if (statsVersion < 0)
        		return;
			
            PlayFabClientAPI.GetLeaderboard
            (request, successCallback, Singleton<PlayfabManager>.Instance.OnApiError);
        }

		void OnGetWLeaderBoardSuccess(GetLeaderboardResult result)
		{
			this.SetLeaderboardEntries(WeeklyLeaderboards, result);
			
			// Showing one panel hides the other, so after any success only one list is visible.
			WeeklyLeaderboardsGO.SetActive(true);
			MonthlyLeaderboardsGO.SetActive(false);
		}

		void OnGetMLeaderBoardSuccess(GetLeaderboardResult result)
		{
			this.SetLeaderboardEntries(MonthlyLeaderboards, result);
			
			WeeklyLeaderboardsGO.SetActive(false);
			MonthlyLeaderboardsGO.SetActive(true);
		}

		
		/// <summary>
		/// Fills one display per returned row, up to the number of displays.
		/// </summary>
		void SetLeaderboardEntries
		(List<LeaderboardEntryDisplay> entries, GetLeaderboardResult result)
		{
			// Bounded by both counts. With 10 displays and 4 rows, displays 0 to 3 are initialized
			// and 4 to 9 keep whatever they showed before.
			for (Int32 i=0; i<entries.Count && i<result.Leaderboard.Count; i++)
			{
				entries[i].Initialize(result.Leaderboard[i]);
			}
			
		}

        #endregion

    }
}
