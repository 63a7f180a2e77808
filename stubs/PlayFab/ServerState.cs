// Stand-in for PlayFab's servers (the game's backend): the state — title data, catalog, players,
// statistics, groups and entity profiles (objects, files, policies) — that PlayFabServer,
// PlayFabClientAPI and PlayFabEntityAPI work on; PlayFabServer keeps the players, groups and
// profiles in the data folder.
using System.Collections.Generic;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using EntityKey = PlayFab.EntityModels.EntityKey;

namespace PlayFab
{
    /// <summary>
    /// One player account: its logins, data, statistics, currencies and items.
    /// </summary>
    internal class ServerPlayer
    {
        public string PlayFabId;
        public string EntityId;
        public string CustomId;
        public string AndroidDeviceId;
        public string PushToken;
        public string DisplayName;
        public readonly Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
        public readonly Dictionary<string, UserDataRecord> ReadOnlyData = new Dictionary<string, UserDataRecord>();
        public uint ReadOnlyDataVersion;
        public readonly Dictionary<string, int> Currency = new Dictionary<string, int>();
        public readonly List<ItemInstance> Inventory = new List<ItemInstance>();

        /// <summary>
        /// Statistic name → value (of the statistic's only version).
        /// </summary>
        public readonly Dictionary<string, StatisticEntry> Statistics = new Dictionary<string, StatisticEntry>();
    }

    /// <summary>
    /// A player's value of a statistic, with the order in which it was reached (earlier ranks first
    /// among equal values).
    /// </summary>
    internal class StatisticEntry
    {
        public int Value;
        public long Order;
    }

    /// <summary>
    /// A group (clan): its roles, members and applications.
    /// </summary>
    internal class ServerGroup
    {
        public string Id;
        public string Name;
        public readonly List<string> Roles = new List<string> { "admins", "members" };

        /// <summary>
        /// Member entity id → role id, in joining order.
        /// </summary>
        public readonly List<KeyValuePair<string, string>> Members = new List<KeyValuePair<string, string>>();
        public readonly List<GroupApplication> Applications = new List<GroupApplication>();
    }

    /// <summary>
    /// An entity's profile: objects, files (with uploads in progress) and access policy.
    /// </summary>
    internal class EntityProfile
    {
        public EntityKey Key;
        public int Version;
        public readonly Dictionary<string, object> Objects = new Dictionary<string, object>();
        public readonly Dictionary<string, StoredFile> Files = new Dictionary<string, StoredFile>();
        public readonly Dictionary<string, string> PendingUploads = new Dictionary<string, string>();
        public List<EntityPermissionStatement> Policy = new List<EntityPermissionStatement>();
    }

    /// <summary>
    /// A finalized entity file and the URL that serves this version of it.
    /// </summary>
    internal class StoredFile
    {
        public string Checksum;
        public int Size;
        public string DownloadUrl;
    }
}
