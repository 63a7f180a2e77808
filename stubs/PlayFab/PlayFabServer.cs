// Stand-in for PlayFab's servers (the game's backend), and the stand-in's own API for the host and
// the tests (not part of the PlayFab SDK): its players, groups and entity files kept in the data
// folder (PlayFabServer.json beside PlayerPrefs) from one run to the next, on top of the embedded
// TitleData.json (title data, virtual currencies with their starting balances, the items a new
// player gets, the catalog); cloud-script handlers registered by name; forced failures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using PlayFab.Internal;
using PlayFab.Json;
using PlayFab.SharedModels;
using UnityEngine;
using EntityKey = PlayFab.EntityModels.EntityKey;
using EntityTypes = PlayFab.EntityModels.EntityTypes;

namespace PlayFab
{
    /// <summary>
    /// The stand-in PlayFab server: its state, and the calls with which the host and the tests set
    /// it up, read it, and answer cloud scripts.
    /// </summary>
    public static class PlayFabServer
    {
        private const string FileHost = "https://files.playfab.stand-in/";

        private static bool _loaded;
        private static long _serial;
        private static readonly Dictionary<string, string> _titleData = new Dictionary<string, string>();
        private static readonly Dictionary<string, int> _initialCurrencies = new Dictionary<string, int>();
        private static readonly List<string> _newPlayerItems = new List<string>();
        private static readonly List<CatalogItem> _catalog = new List<CatalogItem>();
        private static readonly List<ServerPlayer> _players = new List<ServerPlayer>();
        private static readonly List<ServerGroup> _groups = new List<ServerGroup>();
        private static readonly Dictionary<string, EntityProfile> _profiles = new Dictionary<string, EntityProfile>();
        private static readonly Dictionary<string, byte[]> _blobs = new Dictionary<string, byte[]>();
        private static readonly Dictionary<string, Func<JsonObject, object>> _cloudScripts = new Dictionary<string, Func<JsonObject, object>>();
        private static readonly Dictionary<string, PlayFabError> _forcedFailures = new Dictionary<string, PlayFabError>();
        private static ServerPlayer _current;

        #region Stand-in API: state

        /// <summary>
        /// Forgets every handler and forced failure and every answer still on its way, and starts
        /// again from TitleData.json and the players, groups and files that the data folder holds.
        /// </summary>
        public static void Reset()
        {
            _loaded = true;
            _serial = 0;
            _titleData.Clear();
            _initialCurrencies.Clear();
            _newPlayerItems.Clear();
            _catalog.Clear();
            _players.Clear();
            _groups.Clear();
            _profiles.Clear();
            _blobs.Clear();
            _cloudScripts.Clear();
            _forcedFailures.Clear();
            _current = null;
            PlayFabHttp.ClearQueue();
            LoadDefaults();
            LoadState();
        }

        /// <summary>
        /// The PlayFab id of the logged-in player, or null before a login.
        /// </summary>
        public static string CurrentPlayFabId
        {
            get
            {
                EnsureLoaded();
                return _current == null ? null : _current.PlayFabId;
            }
        }

        /// <summary>
        /// Makes a new player (with the starting currencies and items) and returns its PlayFab id.
        /// </summary>
        public static string CreatePlayer(string displayName = null)
        {
            EnsureLoaded();
            var player = NewPlayer();
            player.DisplayName = displayName;
            return player.PlayFabId;
        }

        /// <summary>
        /// Makes the given player the logged-in one, as if the client had logged in as them.
        /// </summary>
        public static void LoginAs(string playFabId)
        {
            _current = Player(playFabId);
        }

        /// <summary>
        /// Makes the next call of the named API (its method name, e.g. "GetLeaderboard") fail with
        /// the given error.
        /// </summary>
        public static void FailNext(string apiName, PlayFabErrorCode error = PlayFabErrorCode.ServiceUnavailable)
        {
            EnsureLoaded();
            _forcedFailures[apiName] = NewError(error, error.ToString());
        }

        /// <summary>
        /// Sets (or with null removes) a title data key.
        /// </summary>
        public static void SetTitleData(string key, string value)
        {
            EnsureLoaded();
            if (value == null)
            {
                _titleData.Remove(key);
            }
            else
            {
                _titleData[key] = value;
            }
        }

        /// <summary>
        /// Sets (or with null removes) a key of a player's data, or of their read-only data.
        /// </summary>
        public static void SetUserData(string playFabId, string key, string value, bool readOnly = false)
        {
            var player = Player(playFabId);
            WriteData(readOnly ? player.ReadOnlyData : player.Data, new Dictionary<string, string> { { key, value } });
            if (readOnly)
            {
                player.ReadOnlyDataVersion++;
            }
        }

        public static string GetUserData(string playFabId, string key, bool readOnly = false)
        {
            var player = Player(playFabId);
            UserDataRecord record;
            return (readOnly ? player.ReadOnlyData : player.Data).TryGetValue(key, out record) ? record.Value : null;
        }

        /// <summary>
        /// Sets a player's value of a statistic's current version.
        /// </summary>
        public static void SetStatistic(string playFabId, string statisticName, int value)
        {
            WriteStatistic(Player(playFabId), statisticName, value);
        }

        /// <summary>
        /// Adds (or with a negative amount takes) virtual currency and returns the new balance.
        /// </summary>
        public static int AddCurrency(string playFabId, string currencyCode, int amount)
        {
            var player = Player(playFabId);
            int balance;
            player.Currency.TryGetValue(currencyCode, out balance);
            player.Currency[currencyCode] = balance + amount;
            return balance + amount;
        }

        public static int GetCurrency(string playFabId, string currencyCode)
        {
            int balance;
            Player(playFabId).Currency.TryGetValue(currencyCode, out balance);
            return balance;
        }

        /// <summary>
        /// Grants a catalog item (a bundle with its contents) and returns the instances granted.
        /// </summary>
        public static List<ItemInstance> GrantItem(string playFabId, string itemId, Dictionary<string, string> customData = null)
        {
            var player = Player(playFabId);
            var item = CatalogItemById(itemId);
            if (item == null)
            {
                throw new ArgumentException("Item not in the catalog: " + itemId);
            }
            var granted = new List<ItemInstance>();
            Grant(player, item, granted);
            if (customData != null)
            {
                var instance = player.Inventory.First(i => i.ItemInstanceId == granted[0].ItemInstanceId);
                instance.CustomData = new Dictionary<string, string>(customData);
                granted[0].CustomData = new Dictionary<string, string>(customData);
            }
            return granted;
        }

        /// <summary>
        /// A copy of a player's items.
        /// </summary>
        public static List<ItemInstance> GetInventory(string playFabId)
        {
            return Player(playFabId).Inventory.Select(Copy).ToList();
        }

        /// <summary>
        /// Sets a player's item's remaining uses (an item stack's count); at zero the item goes.
        /// </summary>
        public static void SetItemUses(string playFabId, string itemInstanceId, int remainingUses)
        {
            var player = Player(playFabId);
            var instance = player.Inventory.First(i => i.ItemInstanceId == itemInstanceId);
            instance.RemainingUses = remainingUses;
            if (remainingUses <= 0)
            {
                player.Inventory.Remove(instance);
            }
        }

        public static string GetDisplayName(string playFabId)
        {
            return Player(playFabId).DisplayName;
        }

        /// <summary>
        /// The title entity key (title_player_account) of a player.
        /// </summary>
        public static EntityKey TitleEntityKey(string playFabId)
        {
            var player = Player(playFabId);
            return new EntityKey { Id = player.EntityId, Type = EntityTypes.title_player_account };
        }

        /// <summary>
        /// The push token that the player's device registered, or null.
        /// </summary>
        public static string GetPushToken(string playFabId)
        {
            return Player(playFabId).PushToken;
        }

        #endregion

        #region Stand-in API: cloud script

        /// <summary>
        /// Answers the named cloud script with the handler: it gets the call's arguments (an empty
        /// object when none were sent) and returns the function's result (null for none); what it
        /// throws becomes the script's error. CurrentPlayFabId is the caller.
        /// </summary>
        public static void RegisterCloudScript(string functionName, Func<JsonObject, object> handler)
        {
            EnsureLoaded();
            _cloudScripts[functionName] = handler;
        }

        #endregion

        #region Stand-in API: groups and entity objects

        /// <summary>
        /// Makes a group with the player as its administrator; null when the name is taken.
        /// </summary>
        public static string CreateGroup(string groupName, string ownerPlayFabId)
        {
            EnsureLoaded();
            if (_groups.Any(g => g.Name == groupName))
            {
                return null;
            }
            var group = new ServerGroup { Id = NewId(0x5A17C3), Name = groupName };
            group.Members.Add(new KeyValuePair<string, string>(Player(ownerPlayFabId).EntityId, "admins"));
            _groups.Add(group);
            return group.Id;
        }

        /// <summary>
        /// Makes a player a member of a group (moving them from another role), taking away their
        /// application.
        /// </summary>
        public static void AddGroupMember(string groupId, string playFabId)
        {
            var group = Group(groupId);
            var entityId = Player(playFabId).EntityId;
            group.Members.RemoveAll(m => m.Key == entityId);
            group.Members.Add(new KeyValuePair<string, string>(entityId, "members"));
            group.Applications.RemoveAll(a => a.Entity.Key.Id == entityId);
        }

        /// <summary>
        /// Files a player's application to a group (valid for a week).
        /// </summary>
        public static ApplyToGroupResponse ApplyToGroup(string groupId, string playFabId)
        {
            var group = Group(groupId);
            var player = Player(playFabId);
            group.Applications.RemoveAll(a => a.Entity.Key.Id == player.EntityId);
            var application = new GroupApplication { Entity = Lineage(player), Expires = DateTime.UtcNow.AddDays(7), Group = GroupKey(groupId) };
            group.Applications.Add(application);
            return new ApplyToGroupResponse { Entity = Lineage(player), Expires = application.Expires, Group = GroupKey(groupId) };
        }

        /// <summary>
        /// Makes an applicant a member; false when they had not applied.
        /// </summary>
        public static bool AcceptGroupApplication(string groupId, string playFabId)
        {
            var group = Group(groupId);
            var entityId = Player(playFabId).EntityId;
            if (!group.Applications.Any(a => a.Entity.Key.Id == entityId))
            {
                return false;
            }
            AddGroupMember(groupId, playFabId);
            return true;
        }

        /// <summary>
        /// The group ids of which the player is a member.
        /// </summary>
        public static List<string> GetPlayerGroups(string playFabId)
        {
            var entityId = Player(playFabId).EntityId;
            return _groups.Where(g => g.Members.Any(m => m.Key == entityId)).Select(g => g.Id).ToList();
        }

        /// <summary>
        /// A group's members by role, as ListGroupMembers gives them.
        /// </summary>
        public static ListGroupMembersResponse ListGroupMembers(string groupId)
        {
            var group = Group(groupId);
            return new ListGroupMembersResponse
            {
                Members = group.Roles.Select(role => new EntityMemberRole
                {
                    Members = group.Members.Where(m => m.Value == role).Select(m => Lineage(PlayerByEntity(m.Key))).ToList()
                }).ToList()
            };
        }

        public static EntityKey GroupKey(string groupId)
        {
            return new EntityKey { Id = groupId, Type = EntityTypes.group };
        }

        /// <summary>
        /// Sets (or with null removes) an object of an entity (a player's title entity or a group).
        /// </summary>
        public static void SetObject(EntityKey entity, string objectName, object data)
        {
            var profile = Profile(entity);
            if (data == null)
            {
                profile.Objects.Remove(objectName);
            }
            else
            {
                profile.Objects[objectName] = ToJsonValue(data);
            }
            profile.Version++;
        }

        /// <summary>
        /// An entity's object as the SDK would read it (JsonObject, JsonArray…), or null.
        /// </summary>
        public static object GetObject(EntityKey entity, string objectName)
        {
            object data;
            return Profile(entity).Objects.TryGetValue(objectName, out data) ? ToJsonValue(data) : null;
        }

        /// <summary>
        /// The text of an entity's file, or null when there is none.
        /// </summary>
        public static string GetFileText(EntityKey entity, string fileName)
        {
            StoredFile file;
            if (!Profile(entity).Files.TryGetValue(fileName, out file))
            {
                return null;
            }
            return Encoding.UTF8.GetString(_blobs[file.DownloadUrl]);
        }

        #endregion

        #region Calls

        /// <summary>
        /// Refuses a call with PlayFab's error.
        /// </summary>
        internal class Refusal : Exception
        {
            public readonly PlayFabError Error;

            public Refusal(PlayFabErrorCode code, string message) : base(message)
            {
                Error = NewError(code, message);
            }
        }

        /// <summary>
        /// Runs one API call on the server now and queues its answer for a later frame.
        /// </summary>
        internal static void Call<TResult>(string api, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, Func<TResult> handle, bool needsLogin = true)
            where TResult : PlayFabResultCommon
        {
            EnsureLoaded();
            TResult result = null;
            PlayFabError error;
            if (_forcedFailures.TryGetValue(api, out error))
            {
                _forcedFailures.Remove(api);
            }
            else if (needsLogin && _current == null)
            {
                error = NewError(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
            }
            else
            {
                try
                {
                    result = handle();
                }
                catch (Refusal refusal)
                {
                    error = refusal.Error;
                }
                SaveState();
            }

            if (error != null)
            {
                error.ApiEndpoint = "/" + api;
            }

            PlayFabHttp.Enqueue(() =>
            {
                if (error != null)
                {
                    if (errorCallback != null)
                    {
                        errorCallback(error);
                    }
                    else
                    {
                        Debug.LogWarning("[PlayFab] " + error.GenerateErrorReport());
                    }
                }
                else if (resultCallback != null)
                {
                    resultCallback(result);
                }
            });
        }

        internal static PlayFabError NewError(PlayFabErrorCode code, string message)
        {
            return new PlayFabError { Error = code, ErrorMessage = message };
        }

        /// <summary>
        /// The logged-in player.
        /// </summary>
        internal static ServerPlayer Current
        {
            get { return _current; }
        }

        /// <summary>
        /// Answers a cloud script from its registered handler, or with PlayFab's error for a
        /// function that does not exist.
        /// </summary>
        internal static ExecuteCloudScriptResult RunCloudScript(ExecuteCloudScriptRequest request)
        {
            var result = new ExecuteCloudScriptResult { FunctionName = request.FunctionName, Logs = new List<LogStatement>() };
            Func<JsonObject, object> handler;
            if (request.FunctionName == null || !_cloudScripts.TryGetValue(request.FunctionName, out handler))
            {
                result.Error = new ScriptExecutionError
                {
                    Error = "CloudScriptNotFound",
                    Message = "No function named " + request.FunctionName + " was found to execute"
                };
                return result;
            }

            var args = request.FunctionParameter == null ? new JsonObject() : ToJsonValue(request.FunctionParameter) as JsonObject ?? new JsonObject();
            try
            {
                result.FunctionResult = ToJsonValue(handler(args));
            }
            catch (Exception e)
            {
                result.Error = new ScriptExecutionError { Error = "JavascriptException", Message = e.Message, StackTrace = e.StackTrace };
            }
            return result;
        }

        /// <summary>
        /// A value as it arrives over the wire: JSON text parsed into the SDK's JSON values.
        /// </summary>
        internal static object ToJsonValue(object value)
        {
            if (value == null)
            {
                return null;
            }
            return PlayFabSimpleJson.DeserializeObject(PlayFabSimpleJson.SerializeObject(value));
        }

        /// <summary>
        /// A deep copy of a model, so the client never holds the server's own objects.
        /// </summary>
        internal static T Copy<T>(T value)
        {
            if (value == null)
            {
                return default(T);
            }
            return PlayFabSimpleJson.DeserializeObject<T>(PlayFabSimpleJson.SerializeObject(value));
        }

        #endregion

        #region Players, data and statistics

        internal static ServerPlayer Player(string playFabId)
        {
            EnsureLoaded();
            var player = _players.Find(p => p.PlayFabId == playFabId);
            if (player == null)
            {
                throw new ArgumentException("No player with the PlayFab id " + playFabId);
            }
            return player;
        }

        internal static ServerPlayer FindPlayer(string playFabId)
        {
            return _players.Find(p => p.PlayFabId == playFabId);
        }

        internal static ServerPlayer FindPlayer(Func<ServerPlayer, bool> match)
        {
            return _players.FirstOrDefault(match);
        }

        internal static ServerPlayer PlayerByEntity(string entityId)
        {
            return _players.Find(p => p.EntityId == entityId);
        }

        /// <summary>
        /// Makes a player with the title's starting currencies and items.
        /// </summary>
        internal static ServerPlayer NewPlayer()
        {
            var player = new ServerPlayer
            {
                PlayFabId = NewId(0x91A3),
                EntityId = NewId(0x3E7B)
            };
            foreach (var currency in _initialCurrencies)
            {
                player.Currency[currency.Key] = currency.Value;
            }
            _players.Add(player);
            foreach (var itemId in _newPlayerItems)
            {
                var item = CatalogItemById(itemId);
                if (item != null)
                {
                    Grant(player, item, new List<ItemInstance>());
                }
            }
            return player;
        }

        internal static void Login(ServerPlayer player)
        {
            _current = player;
        }

        /// <summary>
        /// Writes keys (a null value removes its key).
        /// </summary>
        internal static void WriteData(Dictionary<string, UserDataRecord> data, Dictionary<string, string> values)
        {
            if (values != null)
            {
                foreach (var pair in values)
                {
                    if (pair.Value == null)
                    {
                        data.Remove(pair.Key);
                    }
                    else
                    {
                        data[pair.Key] = new UserDataRecord { Value = pair.Value };
                    }
                }
            }
        }

        /// <summary>
        /// Copies of the records of the given keys (all when keys is null).
        /// </summary>
        internal static Dictionary<string, UserDataRecord> ReadData(Dictionary<string, UserDataRecord> data, List<string> keys)
        {
            var read = new Dictionary<string, UserDataRecord>();
            foreach (var pair in data)
            {
                if (keys != null && !keys.Contains(pair.Key))
                {
                    continue;
                }
                read[pair.Key] = new UserDataRecord { Value = pair.Value.Value };
            }
            return read;
        }

        internal static Dictionary<string, string> ReadTitleData(List<string> keys)
        {
            return _titleData.Where(p => keys == null || keys.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
        }

        /// <summary>
        /// The versions of a statistic: its first (0) once a player has a value of it, else none.
        /// Nothing starts a new version, so a statistic keeps its first.
        /// </summary>
        internal static List<PlayerStatisticVersion> StatisticVersions(string statisticName)
        {
            var exists = statisticName != null && _players.Any(p => p.Statistics.ContainsKey(statisticName));
            return exists ? new List<PlayerStatisticVersion> { new PlayerStatisticVersion { Version = 0 } } : new List<PlayerStatisticVersion>();
        }

        internal static void WriteStatistic(ServerPlayer player, string statisticName, int value)
        {
            StatisticEntry entry;
            if (!player.Statistics.TryGetValue(statisticName, out entry) || entry.Value != value)
            {
                player.Statistics[statisticName] = new StatisticEntry { Value = value, Order = ++_serial };
            }
        }

        /// <summary>
        /// The players' values of one statistic version, best first (equal values: reached first,
        /// ranked first); a version other than the first has none.
        /// </summary>
        internal static List<KeyValuePair<ServerPlayer, int>> Ranking(string statisticName, uint version)
        {
            var ranked = new List<KeyValuePair<ServerPlayer, StatisticEntry>>();
            foreach (var player in _players)
            {
                StatisticEntry entry;
                if (version == 0 && player.Statistics.TryGetValue(statisticName, out entry))
                {
                    ranked.Add(new KeyValuePair<ServerPlayer, StatisticEntry>(player, entry));
                }
            }
            return ranked.OrderByDescending(p => p.Value.Value).ThenBy(p => p.Value.Order)
                .Select(p => new KeyValuePair<ServerPlayer, int>(p.Key, p.Value.Value)).ToList();
        }

        /// <summary>
        /// A player's profile with the parts that the constraints ask for (the display name when
        /// there are none).
        /// </summary>
        internal static PlayerProfileModel BuildProfile(ServerPlayer player, PlayerProfileViewConstraints constraints)
        {
            var profile = new PlayerProfileModel { PlayerId = player.PlayFabId };
            if (constraints == null || constraints.ShowDisplayName)
            {
                profile.DisplayName = player.DisplayName;
            }
            if (constraints == null)
            {
                return profile;
            }
            if (constraints.ShowLocations)
            {
                profile.Locations = new List<LocationModel> { new LocationModel { CountryCode = CountryCode.US } };
            }
            if (constraints.ShowTags)
            {
                profile.Tags = new List<TagModel>();
            }
            if (constraints.ShowStatistics)
            {
                profile.Statistics = player.Statistics.Select(s => new StatisticModel { Name = s.Key, Value = s.Value.Value, Version = 0 }).ToList();
            }
            return profile;
        }

        internal static UserAccountInfo BuildAccountInfo(ServerPlayer player)
        {
            return new UserAccountInfo
            {
                TitleInfo = new UserTitleInfo { DisplayName = player.DisplayName },
                AndroidDeviceInfo = player.AndroidDeviceId == null ? null : new UserAndroidDeviceInfo { AndroidDeviceId = player.AndroidDeviceId }
            };
        }

        /// <summary>
        /// The combined info that the flags of the parameters ask for.
        /// </summary>
        internal static GetPlayerCombinedInfoResultPayload BuildCombinedInfo(ServerPlayer player, GetPlayerCombinedInfoRequestParams info)
        {
            var payload = new GetPlayerCombinedInfoResultPayload();
            if (info.GetUserAccountInfo)
            {
                payload.AccountInfo = BuildAccountInfo(player);
            }
            if (info.GetUserInventory)
            {
                payload.UserInventory = player.Inventory.Select(Copy).ToList();
            }
            if (info.GetUserVirtualCurrency)
            {
                payload.UserVirtualCurrency = new Dictionary<string, int>(player.Currency);
            }
            if (info.GetUserData)
            {
                payload.UserData = ReadData(player.Data, info.UserDataKeys);
            }
            if (info.GetUserReadOnlyData)
            {
                payload.UserReadOnlyData = ReadData(player.ReadOnlyData, info.UserReadOnlyDataKeys);
                payload.UserReadOnlyDataVersion = player.ReadOnlyDataVersion;
            }
            if (info.GetTitleData)
            {
                payload.TitleData = ReadTitleData(info.TitleDataKeys);
            }
            if (info.GetPlayerStatistics)
            {
                payload.PlayerStatistics = PlayerStatistics(player, info.PlayerStatisticNames);
            }
            if (info.GetPlayerProfile)
            {
                payload.PlayerProfile = BuildProfile(player, info.ProfileConstraints);
            }
            return payload;
        }

        internal static List<StatisticValue> PlayerStatistics(ServerPlayer player, List<string> names)
        {
            var values = new List<StatisticValue>();
            foreach (var statistic in player.Statistics)
            {
                if (names == null || names.Contains(statistic.Key))
                {
                    values.Add(new StatisticValue { StatisticName = statistic.Key, Value = statistic.Value.Value });
                }
            }
            return values;
        }

        #endregion

        #region Catalog and inventory

        internal static CatalogItem CatalogItemById(string itemId)
        {
            return _catalog.Find(i => i.ItemId == itemId);
        }

        internal static List<CatalogItem> Catalog
        {
            get { return _catalog; }
        }

        /// <summary>
        /// Grants an item as PlayFab does: a stackable item adds its uses to the stack the player
        /// has, a bundle also grants its items and currencies.
        /// </summary>
        internal static void Grant(ServerPlayer player, CatalogItem item, List<ItemInstance> granted)
        {
            var uses = item.Consumable != null && item.Consumable.UsageCount.HasValue ? (int?)item.Consumable.UsageCount.Value : null;
            var instance = item.IsStackable ? player.Inventory.Find(i => i.ItemId == item.ItemId) : null;
            if (instance != null)
            {
                if (uses.HasValue)
                {
                    instance.RemainingUses = (instance.RemainingUses ?? 0) + uses.Value;
                }
            }
            else
            {
                instance = new ItemInstance
                {
                    ItemId = item.ItemId,
                    ItemInstanceId = NewId(0x1A7E),
                    ItemClass = item.ItemClass,
                    RemainingUses = uses
                };
                player.Inventory.Add(instance);
            }
            granted.Add(Copy(instance));

            if (item.Bundle == null)
            {
                return;
            }
            if (item.Bundle.BundledVirtualCurrencies != null)
            {
                foreach (var currency in item.Bundle.BundledVirtualCurrencies)
                {
                    int balance;
                    player.Currency.TryGetValue(currency.Key, out balance);
                    player.Currency[currency.Key] = balance + (int)currency.Value;
                }
            }
            if (item.Bundle.BundledItems != null)
            {
                foreach (var bundled in item.Bundle.BundledItems)
                {
                    var bundledItem = CatalogItemById(bundled);
                    if (bundledItem != null)
                    {
                        Grant(player, bundledItem, granted);
                    }
                }
            }
        }

        #endregion

        #region Groups, entity profiles and files

        internal static IEnumerable<ServerGroup> Groups
        {
            get { return _groups; }
        }

        internal static ServerGroup FindGroup(string groupId)
        {
            return _groups.Find(g => g.Id == groupId);
        }

        private static ServerGroup Group(string groupId)
        {
            EnsureLoaded();
            var group = FindGroup(groupId);
            if (group == null)
            {
                throw new ArgumentException("No group with the id " + groupId);
            }
            return group;
        }

        /// <summary>
        /// A player's title entity with its lineage (the master account is the PlayFab id).
        /// </summary>
        internal static EntityWithLineage Lineage(ServerPlayer player)
        {
            return new EntityWithLineage
            {
                Key = new EntityKey { Id = player.EntityId, Type = EntityTypes.title_player_account },
                Lineage = new Dictionary<string, EntityKey>
                {
                    { "master_player_account", new EntityKey { Id = player.PlayFabId, Type = EntityTypes.master_player_account } },
                    { "title", new EntityKey { Id = PlayFabSettings.TitleId, Type = EntityTypes.title } }
                }
            };
        }

        internal static string ProfileId(EntityKey entity)
        {
            return (entity.Type.HasValue ? entity.Type.Value.ToString() : "title_player_account") + "!" + entity.Id;
        }

        /// <summary>
        /// The profile of an existing player's title entity or group; refused for any other.
        /// </summary>
        internal static EntityProfile Profile(EntityKey entity)
        {
            EnsureLoaded();
            if (entity == null || entity.Id == null)
            {
                throw new Refusal(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
            }
            var type = entity.Type ?? EntityTypes.title_player_account;
            var exists = type == EntityTypes.group ? FindGroup(entity.Id) != null
                : type == EntityTypes.title_player_account && PlayerByEntity(entity.Id) != null;
            if (!exists)
            {
                throw new Refusal(PlayFabErrorCode.ProfileDoesNotExist, "The entity " + ProfileId(entity) + " does not exist");
            }
            var id = ProfileId(entity);
            EntityProfile profile;
            if (!_profiles.TryGetValue(id, out profile))
            {
                profile = new EntityProfile { Key = new EntityKey { Id = entity.Id, Type = type } };
                _profiles[id] = profile;
            }
            return profile;
        }

        /// <summary>
        /// The entity's current files by name, as GetFiles and FinalizeFileUploads give them.
        /// </summary>
        internal static Dictionary<string, GetFileMetadata> FilesMetadata(EntityProfile profile)
        {
            return profile.Files.ToDictionary(f => f.Key, f => new GetFileMetadata
            {
                Checksum = f.Value.Checksum,
                DownloadUrl = f.Value.DownloadUrl,
                FileName = f.Key,
                Size = f.Value.Size
            });
        }

        /// <summary>
        /// Opens an upload of one file and returns the URL that takes its content.
        /// </summary>
        internal static string OpenUpload(EntityProfile profile, string fileName)
        {
            var url = FileHost + "upload/" + NewId(0x7F11);
            profile.PendingUploads[fileName] = url;
            return url;
        }

        /// <summary>
        /// Closes an open upload, dropping what was put at its URL.
        /// </summary>
        internal static void CloseUpload(EntityProfile profile, string fileName)
        {
            _blobs.Remove(profile.PendingUploads[fileName]);
            profile.PendingUploads.Remove(fileName);
        }

        /// <summary>
        /// Makes an uploaded file the entity's current version of it; false when nothing was put
        /// at its upload URL.
        /// </summary>
        internal static bool FinalizeUpload(EntityProfile profile, string fileName)
        {
            var uploadUrl = profile.PendingUploads[fileName];
            byte[] content;
            if (!_blobs.TryGetValue(uploadUrl, out content))
            {
                return false;
            }
            _blobs.Remove(uploadUrl);
            profile.PendingUploads.Remove(fileName);
            var downloadUrl = FileHost + ProfileId(profile.Key).Replace('!', '/') + "/" + fileName + "?v=" + (++_serial);
            _blobs[downloadUrl] = content;
            string checksum;
            using (var md5 = MD5.Create())
            {
                checksum = BitConverter.ToString(md5.ComputeHash(content)).Replace("-", "").ToLowerInvariant();
            }
            profile.Files[fileName] = new StoredFile { Checksum = checksum, Size = content.Length, DownloadUrl = downloadUrl };
            return true;
        }

        internal static bool Download(string url, out byte[] content, out string error)
        {
            EnsureLoaded();
            error = null;
            if (url != null && _blobs.TryGetValue(url, out content) && !url.StartsWith(FileHost + "upload/", StringComparison.Ordinal))
            {
                content = (byte[])content.Clone();
                return true;
            }
            content = null;
            error = "404 Not Found";
            return false;
        }

        internal static bool Upload(string url, byte[] payload, out string error)
        {
            EnsureLoaded();
            error = null;
            var open = url != null && _profiles.Values.Any(p => p.PendingUploads.ContainsValue(url));
            if (!open)
            {
                error = "404 Not Found";
                return false;
            }
            _blobs[url] = (byte[])payload.Clone();
            return true;
        }

        #endregion

        #region Start-up

        private static void EnsureLoaded()
        {
            if (!_loaded)
            {
                Reset();
            }
        }

        /// <summary>
        /// What the server keeps in the data folder from one run to the next.
        /// </summary>
        private class SavedState
        {
            public long Serial;
            public List<ServerPlayer> Players;
            public List<ServerGroup> Groups;
            public Dictionary<string, EntityProfile> Profiles;
            public Dictionary<string, byte[]> Blobs;
        }

        private static string StatePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayFabServer.json"); }
        }

        /// <summary>
        /// Reads what an earlier run left in the data folder; a folder without it is a new server.
        /// </summary>
        private static void LoadState()
        {
            if (!File.Exists(StatePath))
            {
                return;
            }
            var saved = PlayFabSimpleJson.DeserializeObject<SavedState>(File.ReadAllText(StatePath));
            _serial = saved.Serial;
            _players.AddRange(saved.Players);
            _groups.AddRange(saved.Groups);
            foreach (var profile in saved.Profiles)
            {
                _profiles[profile.Key] = profile.Value;
            }
            foreach (var blob in saved.Blobs)
            {
                _blobs[blob.Key] = blob.Value;
            }
        }

        /// <summary>
        /// Writes the players, groups and files to the data folder after each call (what the
        /// stand-in API changes goes with the next call).
        /// </summary>
        private static void SaveState()
        {
            var state = new SavedState { Serial = _serial, Players = _players, Groups = _groups, Profiles = _profiles, Blobs = _blobs };
            File.WriteAllText(StatePath, PlayFabSimpleJson.SerializeObject(state));
        }

        /// <summary>
        /// A fresh 16-digit hex id, the same in every run that makes the same calls.
        /// </summary>
        private static string NewId(long salt)
        {
            var value = (ulong)(++_serial + salt * 7919) * 0x9E3779B97F4A7C15UL;
            return value.ToString("X16");
        }

        /// <summary>
        /// Reads TitleData.json: "TitleData" (a value that is not a string is kept as its JSON
        /// text), "VirtualCurrencies" (code → starting balance), "NewPlayerItems" (item ids) and
        /// "Catalog" (catalog items).
        /// </summary>
        private static void LoadDefaults()
        {
            var stream = typeof(PlayFabServer).Assembly.GetManifestResourceStream("PlayFab.TitleData.json");
            if (stream == null)
            {
                return;
            }
            string text;
            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }
            var file = PlayFabSimpleJson.DeserializeObject<JsonObject>(text);
            object section;
            if (file.TryGetValue("TitleData", out section) && section is JsonObject)
            {
                foreach (var pair in (JsonObject)section)
                {
                    _titleData[pair.Key] = pair.Value as string ?? PlayFabSimpleJson.SerializeObject(pair.Value);
                }
            }
            if (file.TryGetValue("VirtualCurrencies", out section) && section is JsonObject)
            {
                foreach (var pair in (JsonObject)section)
                {
                    _initialCurrencies[pair.Key] = Convert.ToInt32(pair.Value);
                }
            }
            if (file.TryGetValue("NewPlayerItems", out section) && section is JsonArray)
            {
                _newPlayerItems.AddRange(((JsonArray)section).Select(Convert.ToString));
            }
            if (file.TryGetValue("Catalog", out section) && section is JsonArray)
            {
                _catalog.AddRange(PlayFabSimpleJson.DeserializeObject<List<CatalogItem>>(PlayFabSimpleJson.SerializeObject(section)));
            }
        }

        #endregion
    }
}
