// Stand-in for PlayFab.ClientModels (PlayFab SDK): the request and result models of the client
// API calls that the game makes, with the fields that the game and the stand-in server use.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.ClientModels
{
    public enum CloudScriptRevisionOption
    {
        /// <summary>
        /// This stub names only Live, while PlayFab's CloudScriptRevisionOption also has Latest and
        /// Specific.
        /// </summary>
        Live
    }

    /// <summary>
    /// The entity type names, as the API spells them, in the order of EntityModels.EntityTypes
    /// (the game casts one to the other).
    /// </summary>
    public enum EntityTypes
    {
        title,
        master_player_account,
        title_player_account
    }

    /// <summary>
    /// An entity's key: its id and type.
    /// </summary>
    public class EntityKey
    {
        public string Id;
        public EntityTypes? Type;
    }

    /// <summary>
    /// The entity token that a login hands out, with the player's entity key.
    /// </summary>
    public class EntityTokenResponse
    {
        public EntityKey Entity;
    }

    #region Login and account

    /// <summary>
    /// What a login or GetPlayerCombinedInfo should return besides the login itself.
    /// </summary>
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetUserInventory;
        public bool GetUserVirtualCurrency;
        public bool GetUserData;
        public List<string> UserDataKeys;
        public bool GetUserReadOnlyData;
        public List<string> UserReadOnlyDataKeys;
        public bool GetTitleData;
        public List<string> TitleDataKeys;
        public bool GetPlayerStatistics;
        public List<string> PlayerStatisticNames;
        public bool GetPlayerProfile;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    /// <summary>
    /// The player's data that GetPlayerCombinedInfoRequestParams asked for.
    /// </summary>
    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, UserDataRecord> UserData;
        public Dictionary<string, UserDataRecord> UserReadOnlyData;
        public uint UserReadOnlyDataVersion;
        public Dictionary<string, string> TitleData;
        public List<StatisticValue> PlayerStatistics;
        public PlayerProfileModel PlayerProfile;
    }

    public class LoginResult : PlayFabResultCommon
    {
        public string PlayFabId;
        public bool NewlyCreated;
        public EntityTokenResponse EntityToken;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class LoginWithAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string TitleId;
        public string AndroidDeviceId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LinkCustomIDRequest : PlayFabRequestCommon
    {
        public string CustomId;
    }

    public class LinkCustomIDResult : PlayFabResultCommon
    {
    }

    public class LinkAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
        public bool? ForceLink;
    }

    public class LinkAndroidDeviceIDResult : PlayFabResultCommon
    {
    }

    public class UnlinkAndroidDeviceIDRequest : PlayFabRequestCommon
    {
        public string AndroidDeviceId;
    }

    public class UnlinkAndroidDeviceIDResult : PlayFabResultCommon
    {
    }

    public class AndroidDevicePushNotificationRegistrationRequest : PlayFabRequestCommon
    {
        public string DeviceToken;
    }

    public class AndroidDevicePushNotificationRegistrationResult : PlayFabResultCommon
    {
    }

    public class UserAccountInfo
    {
        public UserTitleInfo TitleInfo;
        public UserAndroidDeviceInfo AndroidDeviceInfo;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
    }

    public class UserAndroidDeviceInfo
    {
        public string AndroidDeviceId;
    }

    public class UpdateUserTitleDisplayNameRequest : PlayFabRequestCommon
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult : PlayFabResultCommon
    {
        public string DisplayName;
    }

    #endregion

    #region Profiles

    /// <summary>
    /// Which parts of a player's profile a call should return.
    /// </summary>
    public class PlayerProfileViewConstraints
    {
        public bool ShowDisplayName;
        public bool ShowLocations;
        public bool ShowStatistics;
        public bool ShowTags;
        public bool ShowTotalValueToDateInUsd;
    }

    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
        public List<LocationModel> Locations;
        public List<TagModel> Tags;
        public List<StatisticModel> Statistics;
        public uint? TotalValueToDateInUSD;
    }

    public enum CountryCode
    {
        /// <summary>
        /// Only US is defined in this stub, while PlayFab's CountryCode lists every ISO country
        /// code.
        /// </summary>
        US
    }

    public class LocationModel
    {
        public CountryCode? CountryCode;
    }

    public class TagModel
    {
        public string TagValue;
    }

    public class StatisticModel
    {
        public string Name;
        public int Value;
        public int Version;
    }

    public class GetPlayerProfileRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetPlayerProfileResult : PlayFabResultCommon
    {
        public PlayerProfileModel PlayerProfile;
    }

    public class GetPlayerCombinedInfoRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class GetPlayerCombinedInfoResult : PlayFabResultCommon
    {
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    #endregion

    #region Data

    /// <summary>
    /// One key of a player's data.
    /// </summary>
    public class UserDataRecord
    {
        public string Value;
    }

    public class GetUserDataRequest : PlayFabRequestCommon
    {
        public List<string> Keys;
    }

    public class GetUserDataResult : PlayFabResultCommon
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateUserDataRequest : PlayFabRequestCommon
    {
        public Dictionary<string, string> Data;
    }

    public class UpdateUserDataResult : PlayFabResultCommon
    {
    }

    public class GetTitleDataResult : PlayFabResultCommon
    {
        public Dictionary<string, string> Data;
    }

    #endregion

    #region Statistics and leaderboards

    public class StatisticValue
    {
        public string StatisticName;
        public int Value;
    }

    /// <summary>
    /// Empty in this stub, while PlayFab's result carries the player's Statistics list.
    /// </summary>
    public class GetPlayerStatisticsResult : PlayFabResultCommon
    {
    }

    public class GetPlayerStatisticVersionsRequest : PlayFabRequestCommon
    {
        public string StatisticName;
    }

    public class PlayerStatisticVersion
    {
        public uint Version;
    }

    public class GetPlayerStatisticVersionsResult : PlayFabResultCommon
    {
        public List<PlayerStatisticVersion> StatisticVersions;
    }

    /// <summary>
    /// One row of a leaderboard: the player, the zero-based position and the statistic's value.
    /// </summary>
    public class PlayerLeaderboardEntry
    {
        public string PlayFabId;
        public string DisplayName;
        public int Position;
        public int StatValue;
        public PlayerProfileModel Profile;
    }

    public class GetLeaderboardRequest : PlayFabRequestCommon
    {
        public string StatisticName;
        public int? MaxResultsCount;
        public int? Version;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public DateTime? NextReset;
        public int Version;
    }

    public class GetLeaderboardAroundPlayerRequest : PlayFabRequestCommon
    {
        public string PlayFabId;
        public string StatisticName;
        public int? MaxResultsCount;
        public int? Version;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardAroundPlayerResult : PlayFabResultCommon
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
        public DateTime? NextReset;
        public int Version;
    }

    #endregion

    #region Currency, catalog and inventory

    public class ModifyUserVirtualCurrencyResult : PlayFabResultCommon
    {
        public string VirtualCurrency;
        public int BalanceChange;
    }

    /// <summary>
    /// One item that a player owns.
    /// </summary>
    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public int? RemainingUses;
        public Dictionary<string, string> CustomData;
    }

    public class CatalogItemConsumableInfo
    {
        public uint? UsageCount;
    }

    public class CatalogItemBundleInfo
    {
        public List<string> BundledItems;
        public Dictionary<string, uint> BundledVirtualCurrencies;
    }

    /// <summary>
    /// One item of the title's catalog: its prices in virtual currency and what it holds.
    /// </summary>
    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public string CustomData;
        public CatalogItemConsumableInfo Consumable;
        public CatalogItemBundleInfo Bundle;
        public bool IsStackable;
    }

    public class GetCatalogItemsRequest : PlayFabRequestCommon
    {
    }

    public class GetCatalogItemsResult : PlayFabResultCommon
    {
        public List<CatalogItem> Catalog;
    }

    public class GetUserInventoryRequest : PlayFabRequestCommon
    {
    }

    /// <summary>
    /// Only the currency balances are here, while PlayFab's result also lists the player's
    /// Inventory and the currencies' recharge times.
    /// </summary>
    public class GetUserInventoryResult : PlayFabResultCommon
    {
        public Dictionary<string, int> VirtualCurrency;
    }

    public class PurchaseItemRequest : PlayFabRequestCommon
    {
        public string ItemId;
        public int Price;
        public string VirtualCurrency;
    }

    /// <summary>
    /// Empty in this stub, while PlayFab's result lists the granted Items.
    /// </summary>
    public class PurchaseItemResult : PlayFabResultCommon
    {
    }

    /// <summary>
    /// A Google Play purchase: the purchase data that the store signed and its signature.
    /// </summary>
    public class ValidateGooglePlayPurchaseRequest : PlayFabRequestCommon
    {
        public string ReceiptJson;
        public string Signature;
    }

    public class ValidateGooglePlayPurchaseResult : PlayFabResultCommon
    {
    }

    #endregion

    #region Cloud script

    public class ExecuteCloudScriptRequest : PlayFabRequestCommon
    {
        public string FunctionName;
        public object FunctionParameter;
        public bool? GeneratePlayStreamEvent;
        public CloudScriptRevisionOption? RevisionSelection;
    }

    /// <summary>
    /// A cloud script's answer: its return value (FunctionResult), its log lines, and the script's
    /// error, when it failed or was not found.
    /// </summary>
    public class ExecuteCloudScriptResult : PlayFabResultCommon
    {
        public string FunctionName;
        public object FunctionResult;
        public ScriptExecutionError Error;
        public List<LogStatement> Logs;
    }

    public class ScriptExecutionError
    {
        public string Error;
        public string Message;
        public string StackTrace;
    }

    public class LogStatement
    {
        public string Level;
        public string Message;
    }

    #endregion
}
