using System;
using System.Collections.Generic;
using Assets.Scripts.Playfab;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using PlayFab.Json;
using strange.extensions.signal.impl;
using UnityEngine;

namespace Assets.Scripts.Data.Multiplayer
{
    /// <summary>
    /// A clan as the server holds it: its settings (the group's "Settings" object), its members
    /// with their profiles, the open applications, and the player's own card request in it. An
    /// empty ClanID means no clan.
    /// </summary>
    public class ClanData
    {
        private const string SettingsObjectName = "Settings";
        private const string MasterPlayerAccount = "master_player_account";

        public string ClanID = string.Empty;
        public string ClanName = string.Empty;
        public string Owner = string.Empty;
        public int FlagData;
        public bool IsPrivate;
        public int CrownLimit;
        public int ClanCrowns;
        public int Faction;
        public int ClanLevel;
        public int MaxMembers;

        /// <summary>
        /// PlayFab IDs of the members.
        /// </summary>
        public List<string> Members;
        public List<PlayerProfileModel> MembersInfo;
        public List<GroupApplication> Applications;

        /// <summary>
        /// Set when the members changed here, so the clan is fetched again before it is shown.
        /// </summary>
        public bool Dirty;

        public ClanCardDonation LocalDonation;

        /// <summary>
        /// Dispatched when the member list has arrived.
        /// </summary>
        public readonly Signal SignalGottenMembers = new Signal();

        /// <summary>
        /// Dispatched when the profile of every member has arrived.
        /// </summary>
        public readonly Signal SignalOnMembersLoaded = new Signal();

        private readonly Dictionary<string, PlayFab.EntityModels.EntityKey> _titleEntityKeys = new Dictionary<string, PlayFab.EntityModels.EntityKey>();
        private int _profilesToLoad;

        private static readonly PlayerProfileViewConstraints MemberProfileConstraints = new PlayerProfileViewConstraints
        {
            ShowDisplayName = true,
            ShowLocations = true,
            ShowStatistics = true
        };

        public bool IsInClan
        {
            get { return !string.IsNullOrEmpty(ClanID); }
        }

        /// <summary>
        /// The PlayFab ID of the account that an entity (a member or an applicant) belongs to, or
        /// null when its lineage does not name one.
        /// </summary>
        public static string GetPlayfabIDFromLineage(EntityWithLineage entity)
        {
            PlayFab.EntityModels.EntityKey master;
            if (entity != null && entity.Lineage != null && entity.Lineage.TryGetValue(MasterPlayerAccount, out master) && master != null)
            {
                return master.Id;
            }

            return null;
        }

        /// <summary>
        /// The title entity of a member, known once the member list has arrived; null otherwise.
        /// </summary>
        public PlayFab.EntityModels.EntityKey GetTitleEntityKey(string playfabID)
        {
            PlayFab.EntityModels.EntityKey key;
            if (playfabID != null && _titleEntityKeys.TryGetValue(playfabID, out key))
            {
                return key;
            }

            return null;
        }

        /// <summary>
        /// Reads the group's "Settings" object and then asks for the member list, which
        /// SignalGottenMembers announces.
        /// </summary>
        public void SetUpClanSettings(Dictionary<string, ObjectResult> objects)
        {
            ObjectResult settings;
            if (objects == null || !objects.TryGetValue(SettingsObjectName, out settings) || settings == null)
            {
                Debug.LogError("[ClanData] The clan has no settings object");
                return;
            }

            JsonObject data = settings.DataObject as JsonObject;
            if (data == null && settings.EscapedDataObject != null)
            {
                data = JsonWrapper.DeserializeObject<JsonObject>(settings.EscapedDataObject);
            }

            SetupClanSettings(data);

            if (IsInClan)
            {
                ClanPlayFab.Instance.GetGroupsMembers(ClanID, SetUpMembers);
            }
        }

        /// <summary>
        /// Takes the values that the settings hold; values that are missing stay as they were.
        /// </summary>
        public void SetupClanSettings(JsonObject settings)
        {
            if (settings == null)
            {
                return;
            }

            object value;
            if (settings.TryGetValue("ClanID", out value) && value != null)
            {
                ClanID = Convert.ToString(value);
            }
            if (settings.TryGetValue("ClanName", out value) && value != null)
            {
                ClanName = Convert.ToString(value);
            }
            if (settings.TryGetValue("Owner", out value) && value != null)
            {
                Owner = Convert.ToString(value);
            }
            MaxMembers = ReadInt(settings, "ClanMaxMembers", MaxMembers);
            FlagData = ReadInt(settings, "ClanFlag", FlagData);
            if (settings.TryGetValue("Private", out value))
            {
                IsPrivate = Convert.ToBoolean(value);
            }
            CrownLimit = ReadInt(settings, "CrownLimit", CrownLimit);
            ClanCrowns = ReadInt(settings, "Crowns", ClanCrowns);
            Faction = ReadInt(settings, "Faction", Faction);
            ClanLevel = ReadInt(settings, "ClanLevel", ClanLevel);
        }

        private static int ReadInt(JsonObject settings, string key, int current)
        {
            object value;
            return settings.TryGetValue(key, out value) ? Convert.ToInt32(value) : current;
        }

        /// <summary>
        /// Takes the members of every role, with their title entities.
        /// </summary>
        public void SetUpMembers(ListGroupMembersResponse response)
        {
            Members = new List<string>();
            _titleEntityKeys.Clear();

            if (response != null && response.Members != null)
            {
                foreach (EntityMemberRole role in response.Members)
                {
                    if (role == null || role.Members == null)
                    {
                        continue;
                    }

                    foreach (EntityWithLineage member in role.Members)
                    {
                        string playfabID = GetPlayfabIDFromLineage(member);
                        if (playfabID == null || Members.Contains(playfabID))
                        {
                            continue;
                        }

                        Members.Add(playfabID);
                        _titleEntityKeys[playfabID] = member.Key;
                    }
                }
            }

            Dirty = false;
            SignalGottenMembers.Dispatch();
        }

        /// <summary>
        /// Asks for the profile of every member; SignalOnMembersLoaded follows the last one.
        /// </summary>
        public void LoadClanMembersInfo()
        {
            MembersInfo = new List<PlayerProfileModel>();
            if (Members == null || Members.Count == 0)
            {
                SignalOnMembersLoaded.Dispatch();
                return;
            }

            _profilesToLoad = Members.Count;
            ClanPlayFab.Instance.GetUsersProfiles(Members.ToArray(), MemberProfileConstraints, OnMemberProfile);
        }

        public void LoadListApplications(ListGroupApplicationsResponse response)
        {
            LoadListApplications(response != null ? response.Applications : null);
        }

        public void LoadListApplications(List<GroupApplication> applications)
        {
            Applications = applications != null ? new List<GroupApplication>(applications) : new List<GroupApplication>();
        }

        /// <summary>
        /// Nothing shows the clan's invitations, so they are not kept.
        /// </summary>
        public void LoadListInvations(ListGroupInvitationsResponse response)
        {
        }

        public void LoadListInvations(List<GroupInvitation> invitations)
        {
        }

        private void OnMemberProfile(GetPlayerProfileResult result)
        {
            if (result != null && result.PlayerProfile != null)
            {
                int index = MembersInfo.FindIndex(x => x.PlayerId == result.PlayerProfile.PlayerId);
                if (index == -1)
                {
                    MembersInfo.Add(result.PlayerProfile);
                }
                else
                {
                    MembersInfo[index] = result.PlayerProfile;
                }
            }

            _profilesToLoad--;
            if (_profilesToLoad == 0)
            {
                SignalOnMembersLoaded.Dispatch();
            }
        }
    }
}
