/*
 * Loads a PlayFab leaderboard for one statistic in one of three modes chosen at construction: top
 * entries, entries around the player, or a country ranking returned by the GetCountries cloud
 * script. UpdateFromServer marks IsLoading and sends the request. The success handlers store the
 * entries and timestamp, clear IsLoading, fire SignalOnLoaded, then find the player's own entry
 * and fire SignalOnOwnPositionRefreshed. When the player is missing from a fetched board, a second
 * one-row request fetches their position while IsLoadingOwnPosition is set.
 */
using System;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using UnityEngine;

namespace Assets.Scripts.Playfab.Data
{
    public class Leaderboard
    {
        private readonly Signal _signalOnLoaded = new Signal();
        private readonly Signal _signalOnOwnPositionRefreshed = new Signal();
        private bool _bAroundPlayer;

        private bool _bCountries;
        private PlayerLeaderboardEntry _ownEntry;

        /// <summary>
        /// Sent with every leaderboard request so entries carry locations, display names and tags.
        /// </summary>
        public PlayerProfileViewConstraints ProfileConstraints = new PlayerProfileViewConstraints
        {
            ShowLocations = true,
            ShowDisplayName = true,
            ShowTags = true
        };

        /// <summary>
        /// The countries flag wins over aroundPlayer when both are set, and maxEntries is not used
        /// by the country request.
        /// </summary>
        public Leaderboard(string statisticName, bool aroundPlayer = false, int maxEntries = 100, bool countries = false)
        {
            StatisticName = statisticName;
            MaxEntries = maxEntries;
            _bAroundPlayer = aroundPlayer;
            _bCountries = countries;
        }

        public string StatisticName { get; protected set; }

        public int MaxEntries { get; private set; }

        public DateTime? LastUpdated { get; private set; }

        public TimeSpan? Age
        {
            // Null until the first successful load sets LastUpdated.
            get { return LastUpdated == null ? (TimeSpan?) null : DateTime.UtcNow - LastUpdated; }
        }

        public bool IsLoadedAndRecent
        {
            // A null Age compares as false, so a board never loaded is not recent. Example: loaded
            // 3 minutes ago gives true, 6 minutes ago gives false.
            get { return Entries != null && Age < TimeSpan.FromMinutes(5); }
        }

        public bool IsLoading { get; protected set; }

        public bool IsLoadingOwnPosition { get; protected set; }

        public DateTime? NextReset { get; private set; }

        public int? Version { get; private set; }

        public List<PlayerLeaderboardEntry> Entries { get; private set; }

        public Signal SignalOnLoaded
        {
            get { return _signalOnLoaded; }
        }

        public Signal SignalOnOwnPositionRefreshed
        {
            get { return _signalOnOwnPositionRefreshed; }
        }
        
        public PlayerLeaderboardEntry OwnEntry
        {
            get { return _ownEntry; }
            protected set { _ownEntry = value; }
        }



        /// <summary>
        /// The success handlers in this class clear IsLoading, and so does a failed request.
        /// </summary>
        public virtual void UpdateFromServer()
        {
            IsLoading = true;
            if (_bCountries)
            {
                 GetCountryLeaderboard();
            }
            else if (!_bAroundPlayer)
            {
                GetLeaderboard();
            }
            else
            {
                GetLeaderboardAroundPlayer();
            }

        }

        /// <summary>
        /// SignalOnLoaded is dispatched before OwnEntry is looked up, so its listeners still see
        /// the previous own entry; the own-position signal then fires even when the player was not
        /// found.
        /// </summary>
        private void OnLoaded(List<PlayerLeaderboardEntry> entries, DateTime? nextReset, int version)
        {

            Entries = entries;
            LastUpdated = DateTime.UtcNow;
            NextReset = nextReset;
            Version = version;

            IsLoading = false;
            _signalOnLoaded.Dispatch();
            
            OwnEntry = entries.Find(e => e.PlayFabId.Equals(Singleton<PlayfabManager>.Instance.PlayfabId));
            _signalOnOwnPositionRefreshed.Dispatch();

            if (OwnEntry == null)
            {
                IsLoadingOwnPosition = true;

                // Requests a single row for the same statistic and version, so the player's
                // position matches the board just loaded.
                var request = new GetLeaderboardAroundPlayerRequest
                {
                    PlayFabId = Singleton<PlayfabManager>.Instance.PlayfabId,
                    MaxResultsCount = 1,
                    StatisticName = StatisticName,
                    Version = version,
                    ProfileConstraints = ProfileConstraints
                };

                PlayFabClientAPI.GetLeaderboardAroundPlayer(request, OnPlayerPositionLoaded, Singleton<PlayfabManager>.Instance.OnApiError);
            }
        }

        /// <summary>
        /// An empty result returns at once, leaving OwnEntry and IsLoadingOwnPosition unchanged and
        /// dispatching nothing.
        /// </summary>
        protected virtual void OnPlayerPositionLoaded(GetLeaderboardAroundPlayerResult result)
        {
            if (result.Leaderboard == null || result.Leaderboard.Count < 1)
            {
                return;
            }

            OwnEntry = result.Leaderboard[0];

            // On a top-entries board a player with a zero score gets Position -1; around-player
            // boards keep the server's position.
            if(!_bAroundPlayer && _ownEntry != null && _ownEntry.StatValue == 0)
            {
                _ownEntry.Position = -1;
            }

            
            IsLoadingOwnPosition = false;
            _signalOnOwnPositionRefreshed.Dispatch();
        }

        /// <summary>
        /// The id of the timer that counts down to the board's reset.
        /// </summary>
        public virtual string GetResetTimerID()
        {
            return StatisticName;
        }

        private void GetLeaderboard()
        {
            var request = new GetLeaderboardRequest
            {
                StatisticName = StatisticName,
                MaxResultsCount = MaxEntries,
                ProfileConstraints = ProfileConstraints
            };
            PlayFabClientAPI.GetLeaderboard(request, OnGetLeaderboardSuccess, error => { IsLoading = false; Singleton<PlayfabManager>.Instance.OnApiError(error); });
        }

        protected void OnGetLeaderboardSuccess(GetLeaderboardResult result)
        {
            OnLoaded(result.Leaderboard, result.NextReset, result.Version);
        }

        private void GetLeaderboardAroundPlayer()
        {
            var request = new GetLeaderboardAroundPlayerRequest
            {
                StatisticName = StatisticName,
                MaxResultsCount = MaxEntries,
                ProfileConstraints = ProfileConstraints
            };
            PlayFabClientAPI.GetLeaderboardAroundPlayer(request, OnGetLeaderboardAroundPlayerSuccess, error => { IsLoading = false; Singleton<PlayfabManager>.Instance.OnApiError(error); });
        }

        private void OnGetLeaderboardAroundPlayerSuccess(GetLeaderboardAroundPlayerResult result)
        {
            OnLoaded(result.Leaderboard, result.NextReset, result.Version);
        }

        /// <summary>
        /// The country ranking comes from a cloud script run at the manager's revision rather than
        /// from a statistic, so StatisticName is not sent.
        /// </summary>
        private void GetCountryLeaderboard()
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetCountries",
                RevisionSelection = Singleton<PlayfabManager>.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(request, OnGetCountryLeaderboardSuccess, error => { IsLoading = false; Singleton<PlayfabManager>.Instance.OnApiError(error); });
        }

        /// <summary>
        /// Each entry's Position is its index in the returned array, counting null elements that
        /// are skipped. Example: [A, null, B] gives A position 0 and B position 2. The player's
        /// country gets the player's PlayFab id and every other country gets "Unknown". NextReset
        /// and Version are not updated here.
        /// </summary>
        private void OnGetCountryLeaderboardSuccess(ExecuteCloudScriptResult result)
        {
            JsonArray jsonResult = result.FunctionResult as JsonArray;
            CountryItem[] countries = JsonWrapper.DeserializeObject<CountryItem[]>(jsonResult.ToString());
            
            Entries = new List<PlayerLeaderboardEntry>();

            for (int i = 0; i < countries.Length; i++)
            {
                if (countries[i] != null)
                {
                    string tmpPlayfabId;
                    if (Singleton<PlayfabManager>.Instance.PlayerCountry != null)
                    {
                        if (countries[i].Country == Singleton<PlayfabManager>.Instance.PlayerCountry)
                        {
                            //this works to highlight your country in a ranking
                            tmpPlayfabId = Singleton<PlayfabManager>.Instance.PlayfabId;
                        }
                        else
                        {
                            tmpPlayfabId = "Unknown";
                        }
                    }
                    else
                    {
                        tmpPlayfabId = "Unknown";
                    }

                    var pleTmp = new PlayerLeaderboardEntry
                    {
                        DisplayName = countries[i].Country,
                        PlayFabId = tmpPlayfabId,
                        Position = i,
                        StatValue = countries[i].Crowns
                    };

                    Entries.Add(pleTmp);
                }
                
            }

            LastUpdated = DateTime.UtcNow;

            IsLoading = false;
            _signalOnLoaded.Dispatch();
            
            // The own entry is matched by country name instead of PlayFab id, and no follow-up
            // request is made when it is absent.
            OwnEntry = Entries.Find(e => e.DisplayName.Equals(Singleton<PlayfabManager>.Instance.PlayerCountry));
            _signalOnOwnPositionRefreshed.Dispatch();
        }
        
        /// <summary>
        /// Shape of each element returned by the cloud script: a country name and its crown total.
        /// </summary>
        [Serializable]
        public class CountryItem
        {
            public string Country { get; set; }

            public int Crowns { get; set; }

        }

        [Serializable]
        public class CountryBoard
        {
            public CountryItem[] Countries { get; set; }
        }
    }
}
