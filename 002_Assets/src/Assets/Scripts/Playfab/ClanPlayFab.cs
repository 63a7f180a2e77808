/*
 * Runs the client side of a clan system on PlayFab. Awake hooks the component into
 * PlayfabManager's login signals, which lets it request the clan title data, load the player's
 * group membership once the entity token exists, read weekly donation state and send clan point
 * changes after each multiplayer match. Most actions call a named CloudScript function and pass
 * the result either to the caller's callback or to the shared CloudScriptOkResponseTest handler.
 * Clan settings, invitations, applications and donations end up on the shared Clan object, and
 * signals report progress to listeners. The file section stores group files such as the chat on
 * the clan's group entity. A download runs through GetFiles metadata and an HTTP GET. An upload
 * runs through initiate, PUT and finalize, and one counting FileLock keeps these chains from
 * overlapping.
 */
using Assets.Scripts.Data;
using Assets.Scripts.Data.Multiplayer;
using Assets.Scripts.Utils.Firebase;
using Assets.Scripts.Windows;
using Assets.Scripts.Windows.Clan;
using DorlaVia.Server.Playfab;
using DorlaVia.Utils;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.EntityModels;
using PlayFab.Json;
using PlayFab.Internal;
using strange.extensions.signal.impl;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Log = PlayFab.Internal.Log;
using EntityKey = PlayFab.EntityModels.EntityKey;
using EntityTypes = PlayFab.EntityModels.EntityTypes;
using EmptyResult = PlayFab.EntityModels.EmptyResult;

namespace Assets.Scripts.Playfab
{

    /// <summary>
    /// A single component that owns the player's current clan state and every clan request the
    /// client sends. Handlers that run after a response often go through Instance instead of this,
    /// so only the first component created should be doing the work.
    /// </summary>
    public class ClanPlayFab : PlayfabController
    {

        /// <summary>
        /// Set to the first instance that wakes up. Any later copy destroys itself in Awake and
        /// never registers listeners.
        /// </summary>
        public static ClanPlayFab Instance;

        /// <summary>
        /// The codes that the server answers a failed clan creation or join with; 0 is success.
        /// </summary>
        public static class ClanCreationError
        {
            /// <summary>
            /// CreateClan and AddMemberToClan dispatch these values unchanged from a response's
            /// "FailID" field. A bare "Fail" field is reported as -1, which is outside this table.
            /// </summary>
            public const int NoName = 1;
            public const int UserAlreadyInClan = 2;
            public const int NameTaken = 3;
            public const int NoClan = 4;
            public const int NoUserToJoin = 5;
            public const int ClanIsFull = 6;
            public const int InsufficientFunds = 7;
        }

        /// <summary>
        /// Dispatched by CreateClan with 0 once the clan settings are parsed, with the server's
        /// FailID code, or with -1 when the response only says "Fail".
        /// </summary>
        private readonly Signal<int> _onTryClanCreated = new Signal<int>();
        private readonly Signal _onLoadedDonation = new Signal();
        /// <summary>
        /// Dispatched at the end of every groups result, whether or not a clan was found. It fires
        /// before the GetClan request started there has answered, so Clan settings may still be
        /// loading.
        /// </summary>
        private readonly Signal _onClanMemebershipLoaded = new Signal();
        /// <summary>
        /// Carries 0 on success, the server's error code when it is non-zero, or -1 when the code
        /// is 0 but an error message came back.
        /// </summary>
        private readonly Signal<int> _onClanSettingChange = new Signal<int>();
        /// <summary>
        /// Only dispatched on failure: with the FailID code, or with -1 for a bare "Fail".
        /// </summary>
        private readonly Signal<int> _onMemberAddToClan = new Signal<int>();
        private readonly Signal _onClanSettingsReloaded = new Signal();
        /// <summary>
        /// Title data keys that FillCombinedData requests at login. LoadData reads the same
        /// "ClanDefinition" key out of the combined result.
        /// </summary>
        private static readonly string[] _titleDataKeys = new[]
        {
            "ClanDefinition"
        };
        /// <summary>
        /// Null until the first membership or clan response arrives. It is replaced by a fresh
        /// ClanData when membership disappears and when a newly created clan is parsed. Many
        /// methods read Clan.ClanID directly, so they expect a membership load to have run first.
        /// </summary>
        public ClanData Clan;
        /// <summary>
        /// Set by FilesVersion when the server's chat file differs in checksum or size from the
        /// last chat copy saved locally. It is cleared whenever the chat file is downloaded.
        /// </summary>
        public bool NewClanMessage;
        /// <summary>
        /// The chat file metadata that the pending message was written against. CheckPendingFiles
        /// compares it with the server's current metadata to tell whether someone else changed the
        /// file in the meantime.
        /// </summary>
        private GetFileMetadata _pendingFileMetaData;
        /// <summary>
        /// The last GetFiles response taken during a chat write. Its ProfileVersion goes with
        /// version-checked uploads, and the field is cleared once an upload is finalized.
        /// </summary>
        private GetFilesResponse _pendingFilesData;

        /// <summary>
        /// The file the current upload chain works on. The abort, retry and finalize steps read it
        /// instead of taking a parameter, so only one upload can be in flight at a time.
        /// </summary>
        public string ActiveUploadFileName;
        public string NewFileName;

        /// <summary>
        /// Turned off when the clan profile lacks the chat write permission. It comes back on only
        /// if this player owns the clan and sends the corrected policy.
        /// </summary>
        public bool IsAviableChat = true;


        public Signal<int> OnTryClanCreated => _onTryClanCreated;

        public Signal OnLoadedDonation => _onLoadedDonation;
        public Signal OnClanMemebershipLoaded => _onClanMemebershipLoaded;
        public Signal<int> OnClanSettingChange => _onClanSettingChange;
        public Signal<int> OnMemberAddToClan => _onMemberAddToClan;
        public Signal OnClanSettingsReloaded => _onClanSettingsReloaded;

        /// <summary>
        /// Reading this can clear a lock that has sat untouched for 30 seconds, as a side effect of
        /// FileLock.IsUnlocked.
        /// </summary>
        public bool IsUploadingOrDownloading => !GlobalFileLock.IsUnlocked;
        /// <summary>
        /// Besides setting up the singleton, this wires the component into the login flow. It
        /// supplies the combined-info request parameters, loads groups once the entity token is
        /// set, and parses title data, period data and match results.
        /// </summary>
        private void Awake()
        {
            if (Instance != null)
            {
                Destroy(this);
                return;
            }
            Instance = this;
            PlayfabManager.Instance.SignalGetCombinedData.AddListener(FillCombinedData);
            PlayfabManager.Instance.SignalOnEntityTokenSet.AddListener(LoadClan);
            PlayfabManager.Instance.SignalTitleDataParseFinished.AddListener(LoadData);
            PlayfabManager.Instance.SignalParsePeriodData.AddListener(ParsePeriodData);
            PlayfabManager.Instance.SignalOnMatchResultReturn.AddListener(MatchResult);
        }

        /// <summary>
        /// Splits one match result into two clan point updates, one for the opponent's clan and one
        /// for the player's own. Example: MPPoints 1030 and OrigOwnPts 1000 give the own clan +30.
        /// If Won is true, the opponent's clan gets LoserP, or 0 when that key is absent; if Won is
        /// false, it gets WinnerP. The keys Won, OrigOwnPts and WinnerP are indexed directly, so
        /// they must be present whenever MPPoints is.
        /// </summary>
        private void MatchResult(PlayFab.Json.JsonObject matchResult)
        {
            if (matchResult.ContainsKey("MPPoints"))
            {
                bool won = Convert.ToBoolean(matchResult["Won"]);
                int mpPoints = Convert.ToInt32(matchResult["MPPoints"]);
                int own = Convert.ToInt32(matchResult["OrigOwnPts"]);
                int WinnerP = Convert.ToInt32(matchResult["WinnerP"]);
                int LoserP = 0;
                if (matchResult.ContainsKey("LoserP"))
                {
                    LoserP = Convert.ToInt32(matchResult["LoserP"]);
                }
                // Clan points are always addressed by the clan owner's PlayFab id, not by the clan
                // id.
                int gainPoints2opponent = 0;
                int gainPoints2Owner = mpPoints - own;
                if (won)
                {
                    gainPoints2opponent = LoserP;
                }
                else
                {
                    gainPoints2opponent = WinnerP;
                }
                // The opponent's clan is only updated when the opponent has a non-empty clan id.
                if (MultiplayerData.CurrentOpponent.ClanID != null
                    && !String.IsNullOrEmpty(MultiplayerData.CurrentOpponent.ClanID))
                {
                    UpdateClanPoints(MultiplayerData.CurrentOpponent.ClanOwner,gainPoints2opponent);
                }
                // The own clan is updated only after a membership load has set Clan and a clan id.
                if (Clan != null && Clan.ClanID != string.Empty)
                {
                    UpdateClanPoints(Clan.Owner,gainPoints2Owner);
                }
            }
        }

        /// <summary>
        /// Hands the base handler this GameObject's ClanPlayFab component, adding one if none is
        /// found, in place of the checker it was given.
        /// </summary>
        public override void HandleResult<T>(T checker, ExecuteCloudScriptResult result)
        {
            var checkerCast = GetComponent<ClanPlayFab>() ?? gameObject.AddComponent<ClanPlayFab>();
            base.HandleResult(checkerCast, result);
        }

        /// <summary>
        /// Replaces GlobalData.ClanDefinition only when the title data has the key. Otherwise the
        /// previous definition is left as it was.
        /// </summary>
        private void LoadData(GetPlayerCombinedInfoResultPayload loadedData)
        {
            var titleData = loadedData.TitleData;
            if (titleData.ContainsKey("ClanDefinition"))
            {
                GlobalData.ClanDefinition = JsonWrapper.DeserializeObject<ClanDefinitionAndData>(titleData["ClanDefinition"]);
            }
        }

        /// <summary>
        /// Writes into GlobalData.ClanDefinition, so LoadData must have filled it first. A missing
        /// "Clan" or "Donated" entry sets Donated to 0.
        /// </summary>
        private void ParsePeriodData(PlayFab.Json.JsonObject jData)
        {
            if (jData.ContainsKey("Clan"))
            {
                var clanData = JsonWrapper.DeserializeObject<PlayFab.Json.JsonObject>(Convert.ToString(jData["Clan"]));
                if (clanData.ContainsKey("Donated"))
                {
                    GlobalData.ClanDefinition.Donated = Convert.ToInt32(clanData["Donated"]);
                }
                else
                {
                    GlobalData.ClanDefinition.Donated = 0; // not found mean new week
                }
            }
            else
            {
                GlobalData.ClanDefinition.Donated = 0;// clan not found mean new week, sam reason as Donation wont exist
            }
        }

        private void LoadClan()
        {
            GetPlayerGroups();
        }

        /// <summary>
        /// Assigns a whole new parameter object, so it asks for the clan title key with empty user
        /// data, read-only data and statistic lists, and replaces whatever value was there before.
        /// </summary>
        private void FillCombinedData()
        {
             PlayfabManager.Instance.InfoRequestParam = new GetPlayerCombinedInfoRequestParams
                    {
                        UserDataKeys = new List<string>(),
                        TitleDataKeys = new List<string>(_titleDataKeys),
                        UserReadOnlyDataKeys = new List<string>(),
                        PlayerStatisticNames = new List<string>()
                    };
        }

        /// <summary>
        /// Requests one profile per id, spaced out by the coroutine. The callback runs once for
        /// each profile that returns. A null callback only logs an error, and nothing is sent.
        /// </summary>
        public void GetUsersProfiles(string[] UsersID, PlayerProfileViewConstraints profileConstraints, Action<GetPlayerProfileResult> callBack, float delay = 1.4f)
        {
            if (callBack == null)
            {
                Debug.LogError("Missing call back");
                return;
            }
            StartCoroutine(GetUsersProfilesCorutine(UsersID, profileConstraints, callBack, delay));
        }

        /// <summary>
        /// Example with 5 ids and the default delay of 1.4 s: the requests go out at 0, 1.4, 2.8,
        /// 4.2 and 5.6 seconds. Responses can come back in any order.
        /// </summary>
        IEnumerator GetUsersProfilesCorutine(string[] UsersID, PlayerProfileViewConstraints profileConstraints, Action<GetPlayerProfileResult> callBack, float delay)
        {
            //used to prevent hit limit of call per second
            for (int i = 0; i < UsersID.Length; i++)
            {
                PlayFabClientAPI.GetPlayerProfile(new GetPlayerProfileRequest
                {
                    PlayFabId = UsersID[i],
                    ProfileConstraints = profileConstraints

                }, callBack, OnApiError);
                yield return new WaitForSeconds(delay); //the minimum time between calls
            }
        }

        /// <summary>
        /// Only the bundle id is sent. CloudScriptOkResponseTest handles the result.
        /// </summary>
        public void BuyInstantChests(string bundleID)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "BuyInstantChests",
                FunctionParameter = new { bundleID },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponseTest, OnApiError);
        }

        /// <summary>
        /// With no callback, the result updates the player's own Clan through GetOwnClanResult.
        /// Pass a callback to look at another clan without touching Clan.
        /// </summary>
        public void GetClan(string clanID, Action<ExecuteCloudScriptResult> callBack = null)
        {
            if (callBack == null) {
                callBack = GetOwnClanResult;
            }
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetClansData",
                FunctionParameter = new { ClanID = clanID},
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(request, callBack, OnApiError);
        }

        /// <summary>
        /// Makes sure Clan exists before parsing. A non-zero response code only logs the error and
        /// leaves Clan unchanged.
        /// </summary>
        private void GetOwnClanResult(ExecuteCloudScriptResult result)
        {
            if (Clan == null)
            {
                Clan = new ClanData();
            }
            var responds = ClanErrorResponds.ParseResponds(result.FunctionResult);
            if (responds.Code != 0)
            {
                Debug.LogError("GetOwnClanResult: " + responds.Message);
                return;
            }
            SetUpClan(result);
        }

        /// <summary>
        /// Returns false when the result does not deserialize into an object set, or when it has no
        /// "Settings" object. In both cases Clan is left unchanged. On success it applies the
        /// settings and then starts several asynchronous follow-ups: owner-only invitation and
        /// application lists, the player's donation objects, a chat version check, and the chat and
        /// donation policy fixes. It returns true before any of these answer. Clan must already be
        /// non-null.
        /// </summary>
        public bool SetUpClan(ExecuteCloudScriptResult result)
        {
            var loadedOjects = JsonWrapper.DeserializeObject<GetObjectsResponse>(result.FunctionResult.ToString());
            if (loadedOjects == null || loadedOjects.Objects == null)
            {
                return false;
            }

            if (loadedOjects.Objects.ContainsKey("Settings"))
            {
                Clan.SetUpClanSettings(loadedOjects.Objects);
            }
            else
            {
                return false;
            }

            // Only the clan owner loads pending invitations and applications, since only the owner
            // acts on them.
            if (Clan.IsInClan && Clan.Owner == PlayfabManager.Instance.PlayfabId)
            {
                var listInvationsRequest = new ListGroupInvitationsRequest
                {
                    Group = CreateGroupKey(Clan.ClanID),
                };
                var listApplications = new ListGroupApplicationsRequest
                {
                    Group = CreateGroupKey(Clan.ClanID),
                };
                PlayFabEntityAPI.ListGroupInvitations(listInvationsRequest, Clan.LoadListInvations, OnApiError);
                PlayFabEntityAPI.ListGroupApplications(listApplications, Clan.LoadListApplications, OnApiError);

            }

            // Reads the player's own entity objects. LoadedObjects picks the donation entry for
            // this clan out of them.
            var objectRequest = new GetObjectsRequest
            {
                Entity = PlayfabManager.Instance.EntityKey
            };
            PlayFabEntityAPI.GetObjects(objectRequest, LoadedObjects, OnApiError);
            FilesVersion(result);
            FixClanPolicy(result);
            FixOwnPolicy();

            
            return true;
        }

        /// <summary>
        /// The defaults make a public clan with a crown limit of 0 and faction 0. The player's
        /// entity key goes along with the settings.
        /// </summary>
        public void CreateClanFunction(string name, int flagHash, bool privateClan = false, int crownLimit = 0, int faction = 0)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "CreateClan",
                FunctionParameter = new
                {
                    ClanName=name,
                    FlagHash = flagHash,
                    Private= privateClan,
                    CrownLimit=crownLimit,
                    Faction=faction,
                    EntityKey=PlayfabManager.Instance.EntityKey
               },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request,  CloudScriptOkResponseTest, OnApiError);
        }
        /// <summary>
        /// Editor context-menu action that fetches the title's global policy.
        /// </summary>
        [ContextMenu("GlobalPolicy")]
        public void TestGlobalPolicy()
        {
            PlayFabEntityAPI.GetGlobalPolicy(new GetGlobalPolicyRequest(),ResultGlobalPolicy, OnApiError);
            
        }

        public void ResultGlobalPolicy(GetGlobalPolicyResponse respons)
        {
        }



        /// <summary>
        /// Resets NewClanMessage to false for every JSON result. It sets it back to true only when
        /// the result lists a Chat file, a saved chat copy exists, and the checksum or size differ.
        /// Example: a saved chat of size 120 against a server size of 180 means there is a new
        /// message. With no saved copy, the flag stays false.
        /// </summary>
        private void FilesVersion(ExecuteCloudScriptResult result)
        {
            if (result.FunctionResult is JsonObject JSONResult)
            {
                NewClanMessage = false;
                if (JSONResult.ContainsKey("Files"))
                {
                    var files = JsonWrapper.DeserializeObject<Dictionary<string, EntityProfileFileMetadata>>(JSONResult["Files"].ToString());
                    if (files.ContainsKey("Chat") && GlobalData.ClanFilesData.ChatFileLastLoaded != null)
                    {
                        NewClanMessage = !(files["Chat"].Checksum == GlobalData.ClanFilesData.ChatFileLastLoaded.MetaData.Checksum && files["Chat"].Size == GlobalData.ClanFilesData.ChatFileLastLoaded.MetaData.Size);
                    }
                }
            }
        }

        /// <summary>
        /// Makes sure the clan profile policy lets group members with the "members" role write the
        /// chat file. A statement is added only when no statement exists for that resource; an
        /// existing one is left alone whatever it grants.
        /// </summary>
        public void FixClanPolicy(ExecuteCloudScriptResult result)
        {
            if (result.FunctionResult is JsonObject JSONResult)
            {
                if (JSONResult.ContainsKey("Policy"))
                {
                    bool changed = false;
                    var policy = JsonWrapper.DeserializeObject<List<EntityPermissionStatement>>(JSONResult["Policy"].ToString());
                    // The resource path is built from the clan id. FindIndex matches it by exact
                    // string, so any change to this format makes every existing statement look
                    // missing.
                    string clanChat = "pfrn:data--title_player_account!" + Clan.ClanID + "/Profile/Files/Chat";
                    int index = policy.FindIndex(x => x.Resource == (clanChat));
                    if (index == -1)
                    {
                        var statement = new EntityPermissionStatement
                        {
                            Action = "Write",
                            Effect = EffectType.Allow,
                            Resource = clanChat,
                            Principal = new JsonObject
                            {
                                { "MemberOf", new JsonObject
                                    {
                                    { "MemberOf",Clan.ClanID},
                                    {"RoleId","members" }
                                    }
                                }
                            },
                            Comment = "Allow edit chat file all members of group",
                            Condition = null
                        };
                        policy.Add(statement);
                        changed = true;
                        // Chat is marked unavailable as soon as the permission is found missing,
                        // and stays so for players who cannot send the corrected policy.
                        IsAviableChat = false;
                    }
                    // Only the owner sends the policy. It replaces the whole statement list on the
                    // group's profile with the list built here, including the new entry.
                    if (changed && Clan.Owner == PlayfabManager.Instance.PlayfabId)
                    {
                        IsAviableChat = true;
                        PlayFabEntityAPI.SetProfilePolicy(new SetEntityProfilePolicyRequest
                        {
                            Entity = CreateGroupKey(Clan.ClanID),
                            Statements = policy
                        }, null, OnApiError);
                    }

                }
            }
        }

        /// <summary>
        /// Sends the full set of settings fields. Any field left at its default overwrites the
        /// clan's current value with that default.
        /// </summary>
        public void SaveClanSettings(string clanID, int flagHash, bool privateClan = false, int crownLimit = 0, int faction = 0)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "UpdateClanSettings",
                FunctionParameter = new
                {
                    ClanID = clanID,
                    FlagHash = flagHash,
                    Private = privateClan,
                    CrownLimit = crownLimit,
                    Faction=faction
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponseTest, OnApiError);
        }

        /// <summary>
        /// Lists every group the player's entity belongs to. GetPlayerGroupsResult decides which
        /// one is the clan. ReloadClanData and the entity-token signal both start here.
        /// </summary>
        private void GetPlayerGroups()
        {
            var request = new ListMembershipRequest
            {
                Entity = PlayfabManager.Instance.EntityKey
            };
            PlayFabEntityAPI.ListMembership(request, GetPlayerGroupsResult, OnApiError);
        }

        /// <summary>
        /// Donations are stored in the player's CardsDonation object, keyed by clan id. A matching
        /// entry sets LocalDonation and raises OnLoadedDonation. Any other case clears
        /// LocalDonation without a signal.
        /// </summary>
        private void LoadedObjects(GetObjectsResponse obj)
        {
            if (obj != null
                && obj.Objects != null
                && obj.Objects.ContainsKey("CardsDonation")
                && obj.Objects["CardsDonation"].DataObject is JsonObject JsonData)
            {
                if (JsonData.ContainsKey(Clan.ClanID))
                {
                    Clan.LocalDonation = JsonWrapper.DeserializeObject<ClanCardDonation>(JsonData[Clan.ClanID].ToString());
                    OnLoadedDonation.Dispatch();
                    return;
                }
            }
            Clan.LocalDonation = null;
        }

        /// <summary>
        /// Clans are groups whose name starts with "Clan_". The text after the prefix is the clan
        /// name, so "Clan_Wolves" gives "Wolves". When several match, an error is logged and the
        /// first one is used. With no groups at all, any stored clan is reset to a fresh ClanData.
        /// Groups that exist but include no clan leave Clan as it was.
        /// </summary>
        private void GetPlayerGroupsResult(ListMembershipResponse response)
        {
            if (Clan == null)
            {
                Clan = new ClanData();
            }
            if (response != null && response.Groups.Count > 0)
            {
                var clans = response.Groups.FindAll(group => group.GroupName.StartsWith("Clan_"));
                if (clans != null && clans.Count > 0)
                {
                    if (clans.Count > 1)
                    {
                        Debug.LogError("Wut, how many clans have?");
                    }
                    Clan.ClanID = clans[0].Group.Id;
                    Clan.ClanName = clans[0].GroupName.Substring("Clan_".Length);
                    // Fetches the full clan data. Its result arrives later through
                    // GetOwnClanResult and SetUpClan.
                    GetClan(clans[0].Group.Id);
                }
            }
            else {
                if(Clan.ClanID != string.Empty)
                {
                    Clan = new ClanData();
                }
                
            }
            // A player without a clan loads their open invitations and applications so they can
            // respond to them.
            if (Clan.ClanID == string.Empty)
            {
                var opportunitiesInvationsRequest = new ListMembershipOpportunitiesRequest
                {
                    Entity = PlayfabManager.Instance.EntityKey
                };
                PlayFabEntityAPI.ListMembershipOpportunities(opportunitiesInvationsRequest, InvationsAndAplicationsRespons, OnApiError);
            }
            OnClanMemebershipLoaded.Dispatch();
        }

        /// <summary>
        /// Fills the clan lists with the invitations and applications for the player, which only
        /// happens while they have no clan.
        /// </summary>
        private void InvationsAndAplicationsRespons(ListMembershipOpportunitiesResponse Opportunities)
        {
            Clan.LoadListInvations(Opportunities.Invitations);
            Clan.LoadListApplications(Opportunities.Applications);
        }

        /// <summary>
        /// Editor context-menu action that reads the profile of the single group whose id is
        /// written into the request and hands it to GroupProfileResult.
        /// </summary>
        [ContextMenu("TestGroupProfile")]
        public void GetGroupProfile()
        {
            var request = new GetEntityProfileRequest { Entity = CreateGroupKey("7B4B5B1D0DB8DF93") };
            PlayFabEntityAPI.GetProfile(request, GroupProfileResult, OnApiError);

        }

        /// <summary>
        /// Builds a JSON-like text listing each permission statement. The Condition value is quoted
        /// when set and written as null otherwise.
        /// </summary>
        private void GroupProfileResult(GetEntityProfileResponse obj)
        {
            string result = string.Empty;
            foreach (var statement in obj.Profile.Permissions)
            {
                result += " { ";
                result += "\n \"Action\": \"" + statement.Action;
                result += "\",\n \"Effect\": \"" + statement.Effect;
                result += "\",\n \"Principal\": " + statement.Principal;
                result += ",\n \"Resource\": \"" + statement.Resource;
                result += "\",\n \"Comment\": \"" + statement.Comment;
                result += "\",\n \"Condition\": " + (statement.Condition != null ? ("\"" + statement.Condition + "\"") : "null}\n");
            }
        }

        /// <summary>
        /// The caller's callback receives the member list. RemoveMemberFromOwnClan uses this with
        /// Clan.SetUpMembers to resync members.
        /// </summary>
        public void GetGroupsMembers(string ID, Action<ListGroupMembersResponse> callBack)
        {
            var request = new ListGroupMembersRequest
            {
                Group = CreateGroupKey(ID)
            };
            PlayFabEntityAPI.ListGroupMembers(request, callBack, OnApiError);
        }

        /// <summary>
        /// Always asks for the full leaderboard of clans that can be joined.
        /// </summary>
        [ContextMenu("GetClansToJoin")]
        public void GetJoinableClans(Action<ExecuteCloudScriptResult> callback)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetClansToJoin",
                FunctionParameter = new { FullLeaderboard = true },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, callback, OnApiError);
        }

        /// <summary>
        /// Editor context-menu action that deletes the player's current clan.
        /// </summary>
        [ContextMenu("Debug Delete")]
        void DeleteDebug()
        {
            DeleteClan(Clan.ClanID);
        }

        /// <summary>
        /// With no callback, the result goes to the shared CloudScriptOkResponseTest handler.
        /// </summary>
        public void DeleteClan(string clanID, Action<ExecuteCloudScriptResult> callBack = null)
        {
            if (callBack == null)
            {
                callBack = CloudScriptOkResponseTest;
            }
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "DeleteClan",
                FunctionParameter = new
                {
                    ClanID = clanID,

                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(request, callBack, OnApiError);
        }

        /// <summary>
        /// Wraps a group id in an entity key of type group. Every group-level entity call in this
        /// class builds its key here.
        /// </summary>
        private EntityKey CreateGroupKey(string groupID)
        {

            return new EntityKey
            {
                Id = groupID,
                Type = EntityTypes.group
            };
        }

        /// <summary>
        /// Sends the player's own entity key so the server can file the application for this
        /// player.
        /// </summary>
        public void ApplyToClan(string clanID, Action<ExecuteCloudScriptResult> callBack = null)
        {
            if (callBack == null)
            {
                callBack = ApplyToClanResult;
            }
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "ApplyToClan",
                FunctionParameter = new
                {
                    ClanID = clanID,
                    Entity = PlayfabManager.Instance.EntityKey

                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

           PlayFabClientAPI.ExecuteCloudScript(request, callBack, OnApiError);
        }
        private void ApplyToClanResult(ExecuteCloudScriptResult obj)
        {
        }
        /// <summary>
        /// The member's title entity key is looked up in the loaded Clan data. Errors go to
        /// PlayfabManager's OnApiError rather than this class's handler.
        /// </summary>
        public void RemoveClanMember(string id)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "RemoveMemberFromOwnClan",
                FunctionParameter = new
                {
                    MemberPlayfabID = id,
                    MemberKey = Clan.GetTitleEntityKey(id),
                    ClanID = Clan.ClanID
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };

            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponseTest, PlayfabManager.Instance.OnApiError);
        }

        /// <summary>
        /// The generic call asks the SDK to read FunctionResult as a GetPlayerStatisticsResult
        /// before the callback sees it.
        /// </summary>
        internal void GetClansPoints(string owner, Action<ExecuteCloudScriptResult> callBack)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetClanPoints",
                FunctionParameter = new
                {
                    Owner=owner
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript<GetPlayerStatisticsResult>(request, callBack, OnApiError);
        }

        /// <summary>
        /// Reads each settings key when it is present and falls back to the defaults above when it
        /// is not. A missing Private key means the clan is treated as private. A non-null parse
        /// always replaces Clan. The new object is filled in only when a clan id was found, and its
        /// member list starts with the owner alone. A null parse leaves Clan untouched.
        /// </summary>
        public void ParseCreatedClanSettings(string rawData)
        {
            var clanSettings = JsonWrapper.DeserializeObject<PlayFab.Json.JsonObject>(rawData);
            string clanID = string.Empty;
            string clanName = string.Empty;
            int clanFlag = 0;
            int maxMemebers = 0;
            string owner = string.Empty;
            bool isPrivate = true;
            int crownLimit = 0;
            int crownsValue = 0;
            int faction = 0;

            if (clanSettings != null)
            {
                if (clanSettings.ContainsKey("ClanID"))
                {
                    clanID = clanSettings["ClanID"] as string;
                }
                if (clanSettings.ContainsKey("ClanName"))
                {
                    clanName = clanSettings["ClanName"] as string;
                }
                if (clanSettings.ContainsKey("ClanMaxMembers"))
                {
                    maxMemebers = Convert.ToInt32(clanSettings["ClanMaxMembers"]);
                }
                if (clanSettings.ContainsKey("Owner"))
                {
                    owner = clanSettings["Owner"] as string;
                }
                if (clanSettings.ContainsKey("ClanFlag"))
                {
                    clanFlag = Convert.ToInt32(clanSettings["ClanFlag"]);
                }
                if (clanSettings.ContainsKey("Private"))
                {
                    isPrivate = Convert.ToBoolean(clanSettings["Private"]);
                }
                if (clanSettings.ContainsKey("CrownLimit"))
                {
                    crownLimit = Convert.ToInt32(clanSettings["CrownLimit"]);
                }
                if (clanSettings.ContainsKey("Crowns"))
                {
                    crownsValue = Convert.ToInt32(clanSettings["Crowns"]);
                }
                if (clanSettings.ContainsKey("Faction"))
                {
                    faction = Convert.ToInt32(clanSettings["Faction"]);
                }

                string[] members = new string[] { owner };

                Clan = new ClanData();
                if (clanID != string.Empty)
                {
                    Clan.ClanID = clanID;
                    Clan.ClanName = clanName;
                    Clan.Owner = owner;
                    Clan.Members = new List<string>(members);
                    Clan.MaxMembers = maxMemebers;
                    Clan.FlagData = clanFlag;
                    Clan.IsPrivate = isPrivate;
                    Clan.CrownLimit = crownLimit;
                    Clan.ClanCrowns = crownsValue;
                    Clan.Faction = faction;
                }

            }
        }

        /// <summary>
        /// Runs the same membership path as login, so every state derived from the groups result is
        /// rebuilt.
        /// </summary>
        public void ReloadClanData()
        {
            GetPlayerGroups();
        }

        /// <summary>
        /// Removes the given entity's application from the current clan. The caller's callback gets
        /// an empty result.
        /// </summary>
        internal void DeclineMemberRequest(EntityKey key, Action<EmptyResult> callBack)
        {
            var request = new RemoveGroupApplicationRequest
            {
                Entity = key,
                Group = CreateGroupKey(Clan.ClanID)
            };
            PlayFabEntityAPI.RemoveGroupApplication(request, callBack, OnApiError);
        }

        /// <summary>
        /// Pulls the PlayFab id out of the entity's lineage and forwards it together with the
        /// entity key.
        /// </summary>
        internal void AcceptMemberRequest(EntityWithLineage Entity, Action<ExecuteCloudScriptResult> callBack)
        {
            AcceptMemberRequest(ClanData.GetPlayfabIDFromLineage(Entity), Entity.Key, callBack);
        }

        /// <summary>
        /// Sends the clan's group key, the member's entity key and the member's PlayFab id, so the
        /// server has both identities of the applicant.
        /// </summary>
        internal void AcceptMemberRequest(string MemberPlayfabID, EntityKey MemberKey, Action<ExecuteCloudScriptResult> callBack)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "AcceptMemberRequest",
                FunctionParameter = new
                {
                    GroupKey = CreateGroupKey(Clan.ClanID),
                    MemberKey,
                    MemberPlayfabID
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, callBack, OnApiError);
        }

        /// <summary>
        /// diffPoints may be negative; for example, -20 lowers the owner's clan points by 20.
        /// Overflow is always sent as true.
        /// </summary>
        internal void UpdateClanPoints(string ownerID, int diffPoints)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "UpdateClanPoints",
                FunctionParameter = new
                {
                    Owner = ownerID,
                    Diffpoints = diffPoints,
                    Overflow = true
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponseTest, OnApiError);
        }

        /// <summary>
        /// Looks a clan up by its exact name on the server and passes the raw result to the
        /// callback.
        /// </summary>
        public void SreachForClan(string clanName, Action<ExecuteCloudScriptResult> callBack)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetClanByName",
                FunctionParameter = new
                {
                    ClanName = clanName
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, callBack, OnApiError);
        }

        /// <summary>
        /// Finds a clan through its owner's PlayFab id, the same id that clan points use.
        /// </summary>
        internal void GetClanSettingsByOwner(string ownerID, Action<ExecuteCloudScriptResult> callBack)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetClanSettingsByOwner",
                FunctionParameter = new
                {
                    OwnerID=ownerID
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, callBack, OnApiError);
        }

        /// <summary>
        /// Page starts at 0, which is the first page of the clan leaderboard.
        /// </summary>
        internal void GetClansLeaderboard(Action<ExecuteCloudScriptResult> callBack,int page=0)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetClansLeaderboard",
                FunctionParameter = new
                {
                    Page = page
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, callBack, OnApiError);
        }

        /// <summary>
        /// Sends an absolute points value for the owner's clan, where UpdateClanPoints sends a
        /// difference.
        /// </summary>
        internal void FixClanStatistics(string owner, int points)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "FixClanStatistics",
                FunctionParameter = new
                {
                    Owner = owner,
                    Points=points
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponseTest, OnApiError);
        }

        /// <summary>
        /// Sends the count under the parameter name Card, together with the receiving entity and
        /// the clan id.
        /// </summary>
        internal void ClanDonateCard(string clanID, EntityKey target, int count, Action<ExecuteCloudScriptResult> callBack)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "Donate",
                FunctionParameter = new
                {
                    Target = target,
                    ClanID = clanID,
                    Card = count
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, callBack, OnApiError);
        }

        /// <summary>
        /// Parameter names here, spelling included, are what the CloudScript function receives.
        /// Renaming one changes the request the server sees.
        /// </summary>
        internal void ClanDonationRequest(string card, string clanID)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "DonationRequest",
                FunctionParameter = new
                {
                    Enity = PlayfabManager.Instance.EntityKey,
                    Card = card,
                    Clan = clanID
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, CloudScriptOkResponseTest, OnApiError);
        }

        /// <summary>
        /// Claims donations for the player's own entity in the current clan. Clan must already be
        /// loaded.
        /// </summary>
        internal void ClaimDonation(Action<ExecuteCloudScriptResult> callBack)
        {
            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "ClaimDonate",
                FunctionParameter = new
                {
                    Target = PlayfabManager.Instance.EntityKey,
                    ClanID = Clan.ClanID
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, callBack, OnApiError);
        }
        /// <summary>
        /// loadInfo chooses whether member info is requested along with the donation data.
        /// </summary>
        internal void GetMemberDonationAndInfo(string playfabID, EntityKey titleID, bool loadInfo, Action<ExecuteCloudScriptResult> callBack)
        {

            var request = new ExecuteCloudScriptRequest
            {
                FunctionName = "GetDonationAndInfo",
                FunctionParameter = new
                {
                    PlayfabID = playfabID,
                    TitleID = titleID,
                    LoadInfo = loadInfo
                },
                RevisionSelection = PlayfabManager.Instance.CloudScriptRevision,
                GeneratePlayStreamEvent = true
            };
            PlayFabClientAPI.ExecuteCloudScript(request, callBack, OnApiError);
        }
        /// <summary>
        /// Editor context-menu action that is also called from SetUpClan. It reads the player's own
        /// entity profile so the donation permission can be checked.
        /// </summary>
        [ContextMenu("Test")]
        private void FixOwnPolicy()
        {
            var request = new GetEntityProfileRequest { Entity = PlayfabManager.Instance.EntityKey };
            PlayFabEntityAPI.GetProfile(request, FixClanOwnPolicyResult, OnApiError);
        }

        /// <summary>
        /// Checks the permissions only when the profile carries them, then formats the statements
        /// with GroupProfileResult.
        /// </summary>
        private void FixClanOwnPolicyResult(GetEntityProfileResponse obj)
        {
            if(obj.Profile != null 
                && obj.Profile.Permissions != null)
            {
                FixClanSendNewPolicy(obj.Profile.Permissions);
            }

            GroupProfileResult(obj);
        }

        /// <summary>
        /// Makes sure members of the current clan may write the player's CardsDonation object.
        /// Principals are compared as serialized JSON. After the player moves to another clan, the
        /// stored principal still names the old clan id, so the statement is replaced. The full
        /// list is sent back only when something changed.
        /// </summary>
        private void FixClanSendNewPolicy(List<EntityPermissionStatement> oldData)
        {
            bool changed = false;
            string Donations = "pfrn:data--title_player_account!"+PlayfabManager.Instance.EntityKey.Id + "/Profile/Objects/CardsDonation";
            var members = new JsonObject { { "MemberOf", new JsonObject { { "MemberOf", Clan.ClanID }, { "RoleId", "members" } } } };
            int index = oldData.FindIndex(x => x.Resource == (Donations));
            // A statement for another clan, or the older one open to anyone, is replaced.
            if (index == -1 || JsonWrapper.SerializeObject(oldData[index].Principal) != JsonWrapper.SerializeObject(members))
            {
                var statement = new EntityPermissionStatement
                {
                    Action = "Write",
                    Effect = EffectType.Allow,
                    Resource = Donations,
                    Principal = members,//Members of the clan can apply request
                    Comment = "Donation available",
                    Condition = null
                };
                // The old statement is removed before the new one is added, so a resource never
                // ends up with two statements.
                if (index != -1) oldData.RemoveAt(index);
                oldData.Add(statement);
                changed = true;
            }
            if (changed)
            {
                PlayFabEntityAPI.SetProfilePolicy(new SetEntityProfilePolicyRequest
                {
                    Entity = PlayfabManager.Instance.EntityKey,
                    Statements = oldData
                }, null, OnApiError);
            }
        }
        /// <summary>
        /// Follows the same lookup as LoadedObjects. On a match it logs a card-request analytics
        /// event instead of raising OnLoadedDonation. If nothing matches, LocalDonation is cleared.
        /// </summary>
        public void DonationRequest(object result)
        {
            if (result is JsonObject JsonData)
            {
                if (JsonData.ContainsKey(Clan.ClanID))
                {
                    Clan.LocalDonation = JsonWrapper.DeserializeObject<ClanCardDonation>(JsonData[Clan.ClanID].ToString());
                    FirebaseManager.LogClanCardRequested();
                    return;
                }
            }
            Clan.LocalDonation = null;
        }

        /// <summary>
        /// Any non-zero code or non-empty message counts as failure. On success the settings are
        /// applied from the result read as a JSON object and listeners receive 0.
        /// </summary>
        public void UpdateClanSettings(object result)
        {
            var JsonData = result as JsonObject;
            var responds = ClanErrorResponds.ParseResponds(result);
            if (responds.Code != 0 || (!string.IsNullOrEmpty(responds.Message)))
            {
                Debug.LogErrorFormat("Update clan settings Error  {0} : {1}", responds.Code, responds.Message);
                if (responds.Code == 0)
                {
                    OnClanSettingChange.Dispatch(-1);
                }
                else
                {
                    OnClanSettingChange.Dispatch(responds.Code);
                }
            }
            else
            {

                Clan.SetupClanSettings(JsonData);
                
                OnClanSettingChange.Dispatch(0);
            }
        }

        /// <summary>
        /// Checks the result fields in the order FailID, Fail, ClanSettings. The first one found
        /// decides the signal, and a result with none of them dispatches nothing. On success the
        /// settings are parsed before the 0 signal, so listeners already see the new Clan.
        /// </summary>
        public void CreateClan(object result)
        {
            if (result != null)
            {
                object response;
                if (result is JsonObject data)
                {
                    if (data.TryGetValue("FailID", out response))
                    {
                        Instance.OnTryClanCreated.Dispatch(Convert.ToInt32(response));
                    }
                    else if (data.TryGetValue("Fail", out response))
                    {

                        Instance.OnTryClanCreated.Dispatch(-1);
                    }
                    else if (data.TryGetValue("ClanSettings", out response))
                    {
                        ParseCreatedClanSettings(Convert.ToString(response));
                        Instance.OnTryClanCreated.Dispatch(0);
                    }
                }
            }
        }

        /// <summary>
        /// Only failures raise a signal. A successful add is silent here.
        /// </summary>
        public void AddMemberToClan(object result)
        {
            if (result != null)
            {
                object response;
                if (result is JsonObject data)
                {
                    if (data.TryGetValue("FailID", out response))
                    {
                        OnMemberAddToClan.Dispatch(Convert.ToInt32(response));
                    }
                    else if (data.TryGetValue("Fail", out response))
                    {

                        OnMemberAddToClan.Dispatch(-1);
                    }
                }
            }
        }

        /// <summary>
        /// On success the result is read as a member list and applied to Clan. On failure the
        /// member list is fetched again from the server, so the local list matches the server
        /// either way.
        /// </summary>
        public void RemoveMemberFromOwnClan(object result)
        {

            var responds = ClanErrorResponds.ParseResponds(result);
            if (responds.Code == 0)
            {
                if (result is JsonObject data)
                {
                    var groupMembers = JsonWrapper.DeserializeObject<ListGroupMembersResponse>(result.ToString());
                    if (groupMembers != null)
                    {
                        Clan.SetUpMembers(groupMembers);
                    }
                }
            }
            else
            {
                
                GetGroupsMembers(Instance.Clan.ClanID, Instance.Clan.SetUpMembers);
            }

        }

        public void UpdateClanPoints(object result)
        {
        }

        [ContextMenu("TestSaved")]
        public void TestSavedData()
        {
        }


        /// <summary>
        /// Takes the file lock for this chain. OnGetChatFileMeta releases it. If the lock is held,
        /// the method only logs an error, and no OnFileLoaded signal follows.
        /// </summary>
        public void GetChat()
        {
            if (!GlobalFileLock.IsUnlocked)
            {
                GlobalFileLock.PrintHistory();
                Log.Error("This example overly restricts file operations for safety. Careful consideration must be made when doing multiple file operations in parallel to avoid conflict. GlobalFileLock: " + GlobalFileLock);
                return;
            }

            GlobalFileLock.AddLock("GetChat");
            var request = new GetFilesRequest
            {
                Entity = CreateGroupKey(Clan.ClanID),
            };
            PlayFabEntityAPI.GetFiles(request, OnGetChatFileMeta, OnApiError);
        }

        /// <summary>
        /// The local copy is updated before the upload starts. If the lock refuses the upload, the
        /// cache already holds data the server does not have.
        /// </summary>
        public void UploadFile(string name, string rawData, bool checkVersion = false)
        {
            if (_entityFileJson.ContainsKey(name))
            {
                _entityFileJson[name].SetData(rawData);
            }
            else
            {
                _entityFileJson.Add(name, new FileData(rawData));
            }
            UploadFile(name, checkVersion);
        }


        #region File Common


        /// <summary>
        /// Dispatched once the lock count drains to zero after downloads. DownloadError also
        /// dispatches it after a failure, so listeners cannot take it to mean success.
        /// </summary>
        private readonly Signal _onFileLoaded = new Signal();
        /// <summary>
        /// Raised only after an upload is finalized.
        /// </summary>
        private readonly Signal _onFileUploaded = new Signal();

        public Signal OnFileLoaded => _onFileLoaded;

        public Signal OnFileUploaded => _onFileUploaded;

        /// <summary>
        /// Counts the file steps still running and keeps a history of them. Each AddLock must be
        /// matched by exactly one RemoveLock. The count is not clamped, so a surplus removal reads
        /// as locked until the timeout clears it.
        /// </summary>
        private class FileLock
        {
            int _lock;
            float timeStapm;
            float TimeToLock = 30;
            List<string> _history = new List<string>();

            public bool IsUnlocked
            {
                get
                {
                    // Time.time is in seconds. If the last add or remove was more than 30 seconds
                    // ago, the lock is cleared on read. Example: AddLock at 100 s with nothing
                    // after it means a read at 131 s returns unlocked.
                    if (Time.time - timeStapm > TimeToLock)
                    {
                        ClearLock();
                    }
                    return _lock == 0;
                }
            }

            public void AddLock(string Action)
            {
                _lock++;
                _history.Add("Add " + Action);
                timeStapm = Time.time;
            }

            public void RemoveLock(string Action)
            {
                // Also refreshes the timestamp, so each completed step restarts the 30-second
                // window.
                _lock--;
                _history.Add("Remove " + Action);
                timeStapm = Time.time;
            }


            /// <summary>
            /// Clears the history once every step has finished. The result tells callers whether to
            /// signal completion.
            /// </summary>
            public bool Finished()
            {
                if (IsUnlocked)
                {
                    _history.Clear();
                }

                return IsUnlocked;
            }

            public void PrintHistory()
            {
                for (int i = 0; i < _history.Count; i++)
                {
                }
            }

            /// <summary>
            /// Resets the count and history but not the timestamp.
            /// </summary>
            public void ClearLock()
            {
                _history.Clear();
                _lock = 0;
            }
        }



        /// <summary>
        /// The chat line waiting to be written. It stays set through every retry and is cleared
        /// only by OnUploadSuccess.
        /// </summary>
        private string _pendingMessage = string.Empty;

        /// <summary>
        /// The name of the file being written. DownloadError retries only while it is non-empty,
        /// and OnUploadSuccess updates metadata only for this name.
        /// </summary>
        private string _pendingFileName = string.Empty;

        /// <summary>
        /// One lock for every file operation of this component, so downloads and uploads never
        /// overlap.
        /// </summary>
        private FileLock GlobalFileLock = new FileLock(); //we cant eniable more operations on single file

        /// <summary>
        /// File data is json with metaData
        /// </summary>
        private Dictionary<string, FileData> _entityFileJson = new Dictionary<string, FileData>();

        private readonly Dictionary<string, string> _tempUpdates = new Dictionary<string, string>();



        #region File API calls

        /// <summary>
        /// Takes the lock for a full listing of the clan's files. OnGetFileMeta releases it.
        /// </summary>
        private void LoadAllFiles()
        {
            if (!GlobalFileLock.IsUnlocked)
            {
                GlobalFileLock.PrintHistory();
                Log.Error("There is another file operation running. Careful consideration must be made when doing multiple file operations in parallel to avoid conflict.");
                return;
            }

            GlobalFileLock.AddLock("LoadAllFiles");
            var request = new GetFilesRequest
            {
                Entity = CreateGroupKey(Clan.ClanID),
            };
            PlayFabEntityAPI.GetFiles(request, OnGetFileMeta, OnApiError);
        }

        /// <summary>
        /// Rebuilds the cache from the server's list. Files whose checksum and size still match
        /// keep their cached data. Changed or new files get fresh metadata and a download. Files no
        /// longer on the server are dropped.
        /// </summary>
        private void OnGetFileMeta(GetFilesResponse result)
        {
            var oldData = _entityFileJson;
            _entityFileJson = new Dictionary<string, FileData>();

            foreach (var eachFileInfo in result.Metadata)
            {
                if (oldData.ContainsKey(eachFileInfo.Key) && oldData[eachFileInfo.Key].MetaData.Checksum == eachFileInfo.Value.Checksum && oldData[eachFileInfo.Key].MetaData.Size == eachFileInfo.Value.Size)
                {
                    _entityFileJson.Add(eachFileInfo.Key, oldData[eachFileInfo.Key]);
                }
                else
                {
                    _entityFileJson.Add(eachFileInfo.Key, new FileData(eachFileInfo.Value));
                    GetActualFile(eachFileInfo.Value);
                }
            }
            // Released after the downloads have taken their own locks, so OnFileLoaded fires only
            // when the last download ends. Example with 2 changed files: the count goes 1, 3, 2,
            // then each download lowers it, and the second one reaching 0 dispatches the signal.
            GlobalFileLock.RemoveLock("OnGetFileMeta");
            if (GlobalFileLock.Finished())
            {
                OnFileLoaded.Dispatch();
            }
        }

        /// <summary>
        /// Handles only the Chat entry. If the saved chat copy matches the server's checksum and
        /// size, that copy is reused and no download happens.
        /// </summary>
        private void OnGetChatFileMeta(GetFilesResponse result)
        {
            if (result.Metadata.ContainsKey("Chat"))
            {
                if (GlobalData.ClanFilesData.ChatFileLastLoaded != null
                    && GlobalData.ClanFilesData.ChatFileLastLoaded.MetaData.Checksum == result.Metadata["Chat"].Checksum
                    && GlobalData.ClanFilesData.ChatFileLastLoaded.MetaData.Size == result.Metadata["Chat"].Size)
                {
                    if (_entityFileJson.ContainsKey("Chat"))
                    {
                        _entityFileJson["Chat"] = GlobalData.ClanFilesData.ChatFileLastLoaded;
                    }
                    else
                    {
                        _entityFileJson.Add("Chat", GlobalData.ClanFilesData.ChatFileLastLoaded);
                    }
                }
                else
                {
                    // Otherwise the cached entry gets the new metadata and the text is downloaded
                    // again.
                    if (_entityFileJson.ContainsKey("Chat"))
                    {
                        _entityFileJson["Chat"] = new FileData(result.Metadata["Chat"]);
                        if (_entityFileJson["Chat"].Data == null || _entityFileJson["Chat"].Data == string.Empty)
                        {
                            GetActualFile(result.Metadata["Chat"]);
                        }
                    }
                    else
                    {
                        _entityFileJson.Add("Chat", new FileData(result.Metadata["Chat"]));
                        GetActualFile(result.Metadata["Chat"]);
                    }
                }
            }
            // Released after any download has added its own lock, so completion waits for the chat
            // text as well.
            GlobalFileLock.RemoveLock("OnGetChatMetaFile");
            if (GlobalFileLock.Finished())
            {
                OnFileLoaded.Dispatch();
            }
        }

        /// <summary>
        /// Adds a lock per download and removes it in the success callback, or in DownloadError on
        /// failure. The cache entry for this name must already exist, because the callback writes
        /// into it.
        /// </summary>
        private void GetActualFile(GetFileMetadata fileData)
        {
            GlobalFileLock.AddLock("GetActualFile");

            PlayFabHttp.SimpleGetCall(fileData.DownloadUrl, result =>
            {
                // The downloaded bytes are decoded as UTF-8 text.
                _entityFileJson[fileData.FileName].Data = Encoding.UTF8.GetString(result);
                // A fresh chat copy is saved as the last loaded version, so later metadata checks
                // compare against it, and it clears the new-message flag.
                if (fileData.FileName == "Chat")
                {
                    GlobalData.ClanFilesData.ChatFileLastLoaded = _entityFileJson[fileData.FileName];
                    GlobalData.ClanFilesDS.Save();
                    NewClanMessage = false;
                }
                GlobalFileLock.RemoveLock("GetActualFile");
                if (GlobalFileLock.Finished())
                {
                    OnFileLoaded.Dispatch();
                }
            }, DownloadError);
        }

        /// <summary>
        /// A 404 during a pending chat write retries the whole write 10 seconds later. Any other
        /// error still dispatches OnFileLoaded.
        /// </summary>
        private void DownloadError(string error)
        {
            GlobalFileLock.RemoveLock("Downloaderror");
            Debug.LogError(error);
            if (error == "404 Not Found" && _pendingFileName != string.Empty)
            {
                Invoke(nameof(OnRefreshFile), 10);
                return;
            }
            OnFileLoaded.Dispatch();
        }

        /// <summary>
        /// Entry point for sending a chat line. On a first attempt the base version is the cached
        /// metadata; on a retry it is taken from the previous server response. The server's current
        /// file list is then fetched so CheckPendingFiles can compare.
        /// </summary>
        public void UpdateChatFile(string fileName, string newMessage)
        {
            _pendingMessage = newMessage;
            _pendingFileName = fileName;
            if (_pendingFilesData == null)
            {
                _pendingFileMetaData = (_entityFileJson.ContainsKey(fileName)) ? _entityFileJson[fileName].MetaData : null;
            }
            else
            {
                _pendingFileMetaData = _pendingFilesData.Metadata[_pendingFileName];
            }

            var request = new GetFilesRequest
            {
                Entity = CreateGroupKey(Clan.ClanID),
            };
            PlayFabEntityAPI.GetFiles(request, CheckPendingFiles, OnApiError);
        }

        /// <summary>
        /// Handles three cases. If the server file still matches the base version, the line is
        /// appended and uploaded with a version check. If it has changed, it is downloaded again
        /// and the write is retried. If the server has no such file yet, one is created from the
        /// cached text or from an empty one.
        /// </summary>
        private void CheckPendingFiles(GetFilesResponse respons)
        {
            _pendingFilesData = respons;
            if (_pendingFilesData.Metadata.ContainsKey(_pendingFileName))
            {
                if (_pendingFileMetaData != null
                    && _pendingFilesData.Metadata[_pendingFileName].Checksum == _pendingFileMetaData.Checksum
                    && _pendingFilesData.Metadata[_pendingFileName].Size == _pendingFileMetaData.Size)
                {
                    string result = ClanChatWindowController.AddLineToChatFile(_entityFileJson[_pendingFileName].Data, _pendingMessage);
                    // The base version moves to the server's current one before uploading, so a
                    // retry starts from there.
                    _pendingFileMetaData = _pendingFilesData.Metadata[_pendingFileName];
                    UploadFile(_pendingFileName, result, true);
                }
                else
                {
                    if (!_entityFileJson.ContainsKey(_pendingFileName))
                    {
                        _entityFileJson.Add(_pendingFileName, new FileData(_pendingFilesData.Metadata[_pendingFileName]));
                    }
                    // Downloads the newer text. OnRefreshFile then appends the same message to it.
                    RefreshFile(_pendingFileName);
                }
            }
            else
            {
                string result = string.Empty;
                if (_entityFileJson.ContainsKey(_pendingFileName))
                {
                    result = ClanChatWindowController.AddLineToChatFile(_entityFileJson[_pendingFileName].Data, _pendingMessage);
                }
                else
                {
                    result = ClanChatWindowController.AddLineToChatFile(string.Empty, _pendingMessage);
                }
                // Even a brand-new file is uploaded with the version check, using the profile
                // version from this response.
                UploadFile(_pendingFileName, result, true);
            }

        }

        /// <summary>
        /// OnRefreshFile runs once on the next OnFileLoaded signal, which comes after the download
        /// and any other locked steps finish.
        /// </summary>
        private void RefreshFile(string fileName)
        {
            OnFileLoaded.AddOnce(OnRefreshFile);
            GetActualFile(_pendingFilesData.Metadata[_pendingFileName]);

        }

        /// <summary>
        /// Restarts the whole chat write with the same file name and message.
        /// </summary>
        private void OnRefreshFile()
        {
            UpdateChatFile(_pendingFileName, _pendingMessage);
        }

        /// <summary>
        /// When checkVersion is true, the profile version from the last GetFiles response goes with
        /// the request. If the profile has changed since then, initiation fails with
        /// VersionMismatch. In that case _pendingFilesData must be set, which the chat write path
        /// ensures.
        /// </summary>
        private void UploadFile(string fileName, bool checkVersion = false)
        {
            if (!GlobalFileLock.IsUnlocked)
            {
                GlobalFileLock.PrintHistory();
                Log.Error("There is another file operation running. Careful consideration must be made when doing multiple file operations in parallel to avoid conflict.");
                return;
            }
            ActiveUploadFileName = fileName;
            GlobalFileLock.AddLock("UploadFile");

            var request = new InitiateFileUploadsRequest
            {
                Entity = CreateGroupKey(Clan.ClanID),
                FileNames = new List<string> { ActiveUploadFileName },
                ProfileVersion = checkVersion ? _pendingFilesData.ProfileVersion : null
            };
            PlayFabEntityAPI.InitiateFileUploads(request, OnInitFileUpload, OnInitFailed);
        }

        /// <summary>
        /// The paired AddLock and RemoveLock around each abort cancel out at once. The abort's
        /// success callback is what releases the lock UploadFile took, so the retry after it passes
        /// the lock check.
        /// </summary>
        private void OnInitFailed(PlayFabError error)
        {
            var request = new AbortFileUploadsRequest
            {
                Entity = CreateGroupKey(Clan.ClanID),
                FileNames = new List<string> { ActiveUploadFileName }
            };

            switch (error.Error)
            {
                // The file changed on the server. After the abort, the chat write restarts from a
                // fresh GetFiles.
                case PlayFabErrorCode.VersionMismatch:
                    {
                        //Rec 1352 VersionMismatch Your file data is not up to date. Retry with the latest data and changelist.
                        GlobalFileLock.AddLock("InitFailed profile version");
                        PlayFabEntityAPI.AbortFileUploads(request, result =>
                        {
                            GlobalFileLock.RemoveLock("AbortUploading");
                            OnRefreshFile();
                        }, OnInitFailedError);
                        GlobalFileLock.RemoveLock("InitFailed  profile version");
                    }
                    break;
                // An earlier upload is still open. After the abort, the same file is uploaded
                // again without a version check.
                case PlayFabErrorCode.LockedPendingFileUpload: //1350
                    {
                        GlobalFileLock.AddLock("InitFailed wait on pending file");
                        PlayFabEntityAPI.AbortFileUploads(request, result =>
                        {
                            GlobalFileLock.RemoveLock("AbortUploading");
                            UploadFile(ActiveUploadFileName);
                        }, OnInitFailedError);
                        GlobalFileLock.RemoveLock("InitFailed wait on pending file");
                    }
                    break;
                default:
                    OnApiError(error);
                    break;
            }
        }

        /// <summary>
        /// The abort came too late because that upload was already finalized, so the lock is
        /// released and the upload is retried.
        /// </summary>
        private void OnInitFailedError(PlayFabError error)
        {
            //PlayFabErrorCode.PendingFileUploadAbort 1351 Cannot abort the upload because the file upload has been finalized already. Please retry uploading.
            if (error.Error == PlayFabErrorCode.PendingFileUploadAbort)
            {
                GlobalFileLock.RemoveLock("OnInitFailedError");
                UploadFile(ActiveUploadFileName);
            }
            else { OnApiError(error); }
        }

        /// <summary>
        /// The lock UploadFile took stays held through the PUT. This step adds one and removes one
        /// after starting the call, FinalizeUpload does the same, and OnUploadSuccess releases the
        /// original. The count goes 1, 2, 1, 2, 1, 0 across the chain. A file missing from the
        /// cache is uploaded as "[]".
        /// </summary>
        private void OnInitFileUpload(InitiateFileUploadsResponse response)
        {

            if (!_entityFileJson.TryGetValue(ActiveUploadFileName, out var localAssetFileData))
            {
                localAssetFileData = new FileData("[]");
            }
            // Only one file name was requested, so the first upload detail is the one that
            // matters.
            var bytes = Encoding.UTF8.GetBytes(localAssetFileData.Data);

            GlobalFileLock.AddLock("InitFileUpload");
            PlayFabHttp.SimplePutCall(response.UploadDetails[0].UploadUrl, bytes, FinalizeUpload, (error) =>
            {
                GlobalFileLock.RemoveLock("UploadError");
                Debug.LogError(error);
            });
            GlobalFileLock.RemoveLock("FinishInitiateUploads");
        }

        /// <summary>
        /// Tells PlayFab the PUT is complete so the new file version becomes current on the group.
        /// </summary>
        void FinalizeUpload()
        {
            GlobalFileLock.AddLock(" Start FinalizeFileUploads");
            var request = new FinalizeFileUploadsRequest
            {
                Entity = CreateGroupKey(Clan.ClanID),
                FileNames = new List<string> { ActiveUploadFileName }
            };
            PlayFabEntityAPI.FinalizeFileUploads(request, OnUploadSuccess, FinalizeError);
            GlobalFileLock.RemoveLock("Finish SimplePutCall");
        }

        /// <summary>
        /// If the CDN cannot find the uploaded file, the lock is cleared entirely and the chat
        /// write restarts after 10 seconds.
        /// </summary>
        private void FinalizeError(PlayFabError error)
        {
            //1045 FileNotFoundOnCDN Error message from the CDN when it cannot find the file.
            if (error.Error == PlayFabErrorCode.FileNotFoundOnCDN)
            {
                GlobalFileLock.ClearLock();
                Invoke(nameof(OnRefreshFile), 10);
            }
            else { OnApiError(error); }
        }

        /// <summary>
        /// Updates the cached metadata for the file set by UpdateChatFile. A chat file is also
        /// saved as the last loaded copy, so the next version check does not mistake this player's
        /// own write for a new message. All pending chat state is cleared before OnFileUploaded
        /// fires.
        /// </summary>
        private void OnUploadSuccess(FinalizeFileUploadsResponse result)
        {
            if (result.Metadata.ContainsKey(_pendingFileName) && _entityFileJson.ContainsKey(_pendingFileName))
            {
                _entityFileJson[_pendingFileName].MetaData = result.Metadata[_pendingFileName];
                if (_pendingFileName == "Chat")
                {
                    GlobalData.ClanFilesData.ChatFileLastLoaded = _entityFileJson[_pendingFileName];
                    GlobalData.ClanFilesData.Save();
                }
            }
            GlobalFileLock.RemoveLock("FinalizeFileUploads");
            _pendingMessage = string.Empty;
            _pendingFileName = string.Empty;
            _pendingFileMetaData = null;
            _pendingFilesData = null;
            OnFileUploaded.Dispatch();
            GlobalFileLock.Finished();
        }

        /// <summary>
        /// Returns the cached text, or an empty string when the file is not cached or has no data,
        /// so callers never get null.
        /// </summary>
        public string GetFiles(string name)
        {
            if (_entityFileJson != null && _entityFileJson.ContainsKey(name))
            {
                return _entityFileJson[name].Data != null ? _entityFileJson[name].Data : string.Empty;
            }
            return string.Empty;
        }

        #endregion

        #endregion //File

    }
}
