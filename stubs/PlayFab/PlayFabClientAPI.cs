// Stand-in for PlayFab.PlayFabClientAPI (PlayFab SDK): the client calls that the game makes,
// answered by the stand-in server (PlayFabServer) on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Json;

namespace PlayFab
{
    /// <summary>
    /// The client API: logins and links, player data, statistics and leaderboards, currencies,
    /// catalog and inventory, store receipts, profiles and cloud script.
    /// </summary>
    public static class PlayFabClientAPI
    {
        #region Login and account

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("LoginWithAndroidDeviceID", resultCallback, errorCallback, () =>
                Login(request.AndroidDeviceId, p => p.AndroidDeviceId == request.AndroidDeviceId, (p, id) => p.AndroidDeviceId = id, request.CreateAccount, request.InfoRequestParameters), false);
        }

        /// <summary>
        /// Logs in the player linked to the id; an unknown id makes a new player when asked to,
        /// else it is refused.
        /// </summary>
        private static LoginResult Login(string id, Func<ServerPlayer, bool> linkedTo, Action<ServerPlayer, string> link, bool? createAccount, GetPlayerCombinedInfoRequestParams info)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new PlayFabServer.Refusal(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
            }
            var player = PlayFabServer.FindPlayer(linkedTo);
            var created = false;
            if (player == null)
            {
                if (createAccount != true)
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.AccountNotFound, "User not found");
                }
                player = PlayFabServer.NewPlayer();
                link(player, id);
                created = true;
            }
            PlayFabServer.Login(player);
            return new LoginResult
            {
                PlayFabId = player.PlayFabId,
                NewlyCreated = created,
                EntityToken = new EntityTokenResponse
                {
                    Entity = new EntityKey { Id = player.EntityId, Type = EntityTypes.title_player_account }
                },
                InfoResultPayload = info == null ? null : PlayFabServer.BuildCombinedInfo(player, info)
            };
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("LinkCustomID", resultCallback, errorCallback, () =>
            {
                // This stub passes no force flag for custom ids, so an id held by another player
                // is always refused; PlayFab's LinkCustomIDRequest has a ForceLink flag that takes
                // it over.
                Link(request.CustomId, null, p => p.CustomId, (p, id) => p.CustomId = id);
                return new LinkCustomIDResult();
            });
        }

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("LinkAndroidDeviceID", resultCallback, errorCallback, () =>
            {
                Link(request.AndroidDeviceId, request.ForceLink, p => p.AndroidDeviceId, (p, id) => p.AndroidDeviceId = id);
                return new LinkAndroidDeviceIDResult();
            });
        }

        /// <summary>
        /// Links an id to the logged-in player: refused when the player already has another one,
        /// or when another player holds it (unless forced, which takes it from them).
        /// </summary>
        private static void Link(string id, bool? forceLink, Func<ServerPlayer, string> linked, Action<ServerPlayer, string> link)
        {
            var player = PlayFabServer.Current;
            if (string.IsNullOrEmpty(id))
            {
                throw new PlayFabServer.Refusal(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
            }
            if (linked(player) == id)
            {
                return;
            }
            if (linked(player) != null)
            {
                throw new PlayFabServer.Refusal(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to another id");
            }
            var holder = PlayFabServer.FindPlayer(p => linked(p) == id);
            if (holder != null)
            {
                if (forceLink != true)
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This id is already linked to another account");
                }
                link(holder, null);
            }
            link(player, id);
        }

        public static void UnlinkAndroidDeviceID(UnlinkAndroidDeviceIDRequest request, Action<UnlinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("UnlinkAndroidDeviceID", resultCallback, errorCallback, () =>
            {
                var player = PlayFabServer.Current;
                if (player.AndroidDeviceId == null || (request.AndroidDeviceId != null && request.AndroidDeviceId != player.AndroidDeviceId))
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.AccountNotLinked, "This account is not linked to that Android device");
                }
                player.AndroidDeviceId = null;
                return new UnlinkAndroidDeviceIDResult();
            });
        }

        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("AndroidDevicePushNotificationRegistration", resultCallback, errorCallback, () =>
            {
                if (string.IsNullOrEmpty(request.DeviceToken))
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
                }
                PlayFabServer.Current.PushToken = request.DeviceToken;
                return new AndroidDevicePushNotificationRegistrationResult();
            });
        }

        /// <summary>
        /// Sets the player's display name: 3 to 25 characters, not taken by another player.
        /// </summary>
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("UpdateUserTitleDisplayName", resultCallback, errorCallback, () =>
            {
                var name = request.DisplayName;
                if (name == null || name.Length < 3 || name.Length > 25)
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
                }
                var player = PlayFabServer.Current;
                if (PlayFabServer.FindPlayer(p => p != player && string.Equals(p.DisplayName, name, StringComparison.OrdinalIgnoreCase)) != null)
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.NameNotAvailable, "Name not available");
                }
                player.DisplayName = name;
                return new UpdateUserTitleDisplayNameResult { DisplayName = name };
            });
        }

        public static void GetPlayerProfile(GetPlayerProfileRequest request, Action<GetPlayerProfileResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("GetPlayerProfile", resultCallback, errorCallback, () =>
                new GetPlayerProfileResult { PlayerProfile = PlayFabServer.BuildProfile(Target(request.PlayFabId), request.ProfileConstraints) });
        }

        public static void GetPlayerCombinedInfo(GetPlayerCombinedInfoRequest request, Action<GetPlayerCombinedInfoResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("GetPlayerCombinedInfo", resultCallback, errorCallback, () =>
            {
                var player = Target(request.PlayFabId);
                return new GetPlayerCombinedInfoResult
                {
                    InfoResultPayload = PlayFabServer.BuildCombinedInfo(player, request.InfoRequestParameters ?? new GetPlayerCombinedInfoRequestParams())
                };
            });
        }

        /// <summary>
        /// The player a request names, or the logged-in one.
        /// </summary>
        private static ServerPlayer Target(string playFabId)
        {
            if (string.IsNullOrEmpty(playFabId))
            {
                return PlayFabServer.Current;
            }
            var player = PlayFabServer.FindPlayer(playFabId);
            if (player == null)
            {
                throw new PlayFabServer.Refusal(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            return player;
        }

        #endregion

        #region Data

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // customData is ignored by this stub, while PlayFab's SDK hands it back on the
            // result's CustomData.
            PlayFabServer.Call("GetUserReadOnlyData", resultCallback, errorCallback, () =>
            {
                return new GetUserDataResult { Data = PlayFabServer.ReadData(PlayFabServer.Current.ReadOnlyData, request.Keys) };
            });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // customData is ignored here as well, unlike PlayFab's SDK, which sets it on the
            // result.
            PlayFabServer.Call("UpdateUserData", resultCallback, errorCallback, () =>
            {
                PlayFabServer.WriteData(PlayFabServer.Current.Data, request.Data);
                return new UpdateUserDataResult();
            });
        }

        #endregion

        #region Statistics and leaderboards

        public static void GetPlayerStatisticVersions(GetPlayerStatisticVersionsRequest request, Action<GetPlayerStatisticVersionsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("GetPlayerStatisticVersions", resultCallback, errorCallback, () =>
                new GetPlayerStatisticVersionsResult
                {
                    StatisticVersions = PlayFabServer.StatisticVersions(request.StatisticName)
                });
        }

        /// <summary>
        /// A page of a statistic version's ranking (10 rows unless asked, at most 100).
        /// </summary>
        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("GetLeaderboard", resultCallback, errorCallback, () =>
            {
                var version = LeaderboardVersion(request.StatisticName, request.Version);
                var ranking = PlayFabServer.Ranking(request.StatisticName, version);
                var count = Math.Min(request.MaxResultsCount ?? 10, 100);
                return new GetLeaderboardResult
                {
                    Leaderboard = Rows(ranking, 0, count, request.ProfileConstraints),
                    Version = (int)version
                };
            });
        }

        /// <summary>
        /// The rows of a statistic version's ranking around a player (the logged-in one unless
        /// named); a player with no value stands last with 0.
        /// </summary>
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("GetLeaderboardAroundPlayer", resultCallback, errorCallback, () =>
            {
                var player = Target(request.PlayFabId);
                var version = LeaderboardVersion(request.StatisticName, request.Version);
                var ranking = PlayFabServer.Ranking(request.StatisticName, version);
                var index = ranking.FindIndex(r => r.Key == player);
                if (index < 0)
                {
                    ranking.Add(new KeyValuePair<ServerPlayer, int>(player, 0));
                    index = ranking.Count - 1;
                }
                var count = Math.Min(request.MaxResultsCount ?? 10, 100);
                var start = Math.Max(0, Math.Min(index - (count - 1) / 2, ranking.Count - count));
                return new GetLeaderboardAroundPlayerResult
                {
                    Leaderboard = Rows(ranking, start, count, request.ProfileConstraints),
                    Version = (int)version
                };
            });
        }

        private static uint LeaderboardVersion(string statisticName, int? version)
        {
            if (string.IsNullOrEmpty(statisticName))
            {
                throw new PlayFabServer.Refusal(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
            }
            // With no version asked for, this stub reads version 0, while PlayFab reads the
            // statistic's current version.
            return version.HasValue ? (uint)version.Value : 0;
        }

        private static List<PlayerLeaderboardEntry> Rows(List<KeyValuePair<ServerPlayer, int>> ranking, int start, int count, PlayerProfileViewConstraints constraints)
        {
            var rows = new List<PlayerLeaderboardEntry>();
            for (var i = start; i < ranking.Count && i < start + count; i++)
            {
                var player = ranking[i].Key;
                rows.Add(new PlayerLeaderboardEntry
                {
                    PlayFabId = player.PlayFabId,
                    DisplayName = player.DisplayName,
                    Position = i,
                    StatValue = ranking[i].Value,
                    Profile = PlayFabServer.BuildProfile(player, constraints)
                });
            }
            return rows;
        }

        #endregion

        #region Currency, catalog and inventory

        public static void GetCatalogItems(GetCatalogItemsRequest request, Action<GetCatalogItemsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("GetCatalogItems", resultCallback, errorCallback, () =>
                new GetCatalogItemsResult { Catalog = PlayFabServer.Catalog.Select(PlayFabServer.Copy).ToList() });
        }

        public static void GetUserInventory(GetUserInventoryRequest request, Action<GetUserInventoryResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            // Only the balances come back here, while PlayFab's answer also lists the items the
            // player owns.
            PlayFabServer.Call("GetUserInventory", resultCallback, errorCallback, () =>
                new GetUserInventoryResult { VirtualCurrency = new Dictionary<string, int>(PlayFabServer.Current.Currency) });
        }

        /// <summary>
        /// Buys a catalog item at its price in the given currency; refused for an unknown item, a
        /// wrong currency or price, or a balance that is short.
        /// </summary>
        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("PurchaseItem", resultCallback, errorCallback, () =>
            {
                var item = PlayFabServer.CatalogItemById(request.ItemId);
                if (item == null)
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.ItemNotFound, "Item not found");
                }
                uint price;
                if (request.VirtualCurrency == null || item.VirtualCurrencyPrices == null || !item.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency, out price))
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.WrongVirtualCurrency, "This item is not for sale in that currency");
                }
                if (price != request.Price)
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.WrongPrice, "The price is " + price + " " + request.VirtualCurrency);
                }
                var player = PlayFabServer.Current;
                int balance;
                player.Currency.TryGetValue(request.VirtualCurrency, out balance);
                if (balance < price)
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
                }
                player.Currency[request.VirtualCurrency] = balance - (int)price;
                // The items that Grant collects into this new list are dropped, while PlayFab's
                // PurchaseItemResult returns them in Items.
                PlayFabServer.Grant(player, item, new List<ItemInstance>());
                return new PurchaseItemResult();
            });
        }

        /// <summary>
        /// Validates a Google Play purchase as PlayFab does: refused unless the store paid it with
        /// that signature; else the player gets the catalog item whose id is the purchase's
        /// product, with what its bundle holds.
        /// </summary>
        public static void ValidateGooglePlayPurchase(ValidateGooglePlayPurchaseRequest request, Action<ValidateGooglePlayPurchaseResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("ValidateGooglePlayPurchase", resultCallback, errorCallback, () =>
            {
                string signature;
                if (request.ReceiptJson == null || !UnityEngine.Purchasing.UnityPurchasing.StandInPaid.TryGetValue(request.ReceiptJson, out signature) || signature != request.Signature)
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.InvalidReceipt, "Invalid receipt");
                }
                var item = PlayFabServer.CatalogItemById((string)PlayFabSimpleJson.DeserializeObject<JsonObject>(request.ReceiptJson)["productId"]);
                if (item == null)
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.ItemNotFound, "Item not found");
                }
                PlayFabServer.Grant(PlayFabServer.Current, item, new List<ItemInstance>());
                return new ValidateGooglePlayPurchaseResult();
            });
        }

        #endregion

        #region Cloud script

        /// <summary>
        /// Runs a cloud script: the handler registered on the stand-in server answers; a function
        /// with no handler answers with the script error CloudScriptNotFound.
        /// </summary>
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("ExecuteCloudScript", resultCallback, errorCallback, () =>
                PlayFabServer.RunCloudScript(request));
        }

        /// <summary>
        /// As ExecuteCloudScript, with FunctionResult read into a TOut.
        /// </summary>
        public static void ExecuteCloudScript<TOut>(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // customData is ignored in this overload too, while PlayFab's SDK sets it on the
            // result's CustomData.
            PlayFabServer.Call("ExecuteCloudScript", resultCallback, errorCallback, () =>
            {
                var result = PlayFabServer.RunCloudScript(request);
                if (result.FunctionResult != null)
                {
                    result.FunctionResult = JsonWrapper.DeserializeObject<TOut>(JsonWrapper.SerializeObject(result.FunctionResult));
                }
                return result;
            });
        }

        #endregion
    }
}
