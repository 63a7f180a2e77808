// Stand-in for PlayFab.EntityModels (PlayFab SDK, the generation that keeps groups, objects, files
// and profiles in one entity API): the models of the entity calls that the game makes.
using System;
using System.Collections.Generic;
using PlayFab.SharedModels;

namespace PlayFab.EntityModels
{
    /// <summary>
    /// An entity's key: its id and type ("title_player_account", "group"…).
    /// </summary>
    public class EntityKey
    {
        public string Id;
        public EntityTypes? Type;
    }

    /// <summary>
    /// The entity type names, as the API spells them.
    /// </summary>
    public enum EntityTypes
    {
        title,
        master_player_account,
        title_player_account,
        /// <summary>
        /// PlayFab also names character and service entity types, which this stub leaves out.
        /// </summary>
        group
    }

    public enum EffectType
    {
        /// <summary>
        /// Only Allow is defined here, while PlayFab's EffectType also has Deny.
        /// </summary>
        Allow
    }

    public class EmptyResult : PlayFabResultCommon
    {
    }

    /// <summary>
    /// An entity with the keys of the entities it belongs to (its master player account…).
    /// </summary>
    public class EntityWithLineage
    {
        public EntityKey Key;
        public Dictionary<string, EntityKey> Lineage;
    }

    #region Groups

    public class EntityMemberRole
    {
        public List<EntityWithLineage> Members;
    }

    public class GroupWithRoles
    {
        public EntityKey Group;
        public string GroupName;
    }

    public class GroupApplication
    {
        public EntityWithLineage Entity;
        public DateTime Expires;
        public EntityKey Group;
    }

    /// <summary>
    /// Empty in this stub, while PlayFab's invitation carries the group, the invited and inviting
    /// entities, the role and when it expires.
    /// </summary>
    public class GroupInvitation
    {
    }

    public class ApplyToGroupResponse : PlayFabResultCommon
    {
        public EntityWithLineage Entity;
        public DateTime Expires;
        public EntityKey Group;
    }

    public class ListGroupMembersRequest : PlayFabRequestCommon
    {
        public EntityKey Group;
    }

    public class ListGroupMembersResponse : PlayFabResultCommon
    {
        public List<EntityMemberRole> Members;
    }

    public class ListGroupApplicationsRequest : PlayFabRequestCommon
    {
        public EntityKey Group;
    }

    public class ListGroupApplicationsResponse : PlayFabResultCommon
    {
        public List<GroupApplication> Applications;
    }

    public class ListGroupInvitationsRequest : PlayFabRequestCommon
    {
        public EntityKey Group;
    }

    public class ListGroupInvitationsResponse : PlayFabResultCommon
    {
        public List<GroupInvitation> Invitations;
    }

    public class ListMembershipRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
    }

    public class ListMembershipResponse : PlayFabResultCommon
    {
        public List<GroupWithRoles> Groups;
    }

    public class ListMembershipOpportunitiesRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
    }

    public class ListMembershipOpportunitiesResponse : PlayFabResultCommon
    {
        public List<GroupApplication> Applications;
        public List<GroupInvitation> Invitations;
    }

    public class RemoveGroupApplicationRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public EntityKey Group;
    }

    #endregion

    #region Objects

    public class ObjectResult
    {
        public object DataObject;
        public string EscapedDataObject;
    }

    public class GetObjectsRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
    }

    public class GetObjectsResponse : PlayFabResultCommon
    {
        public Dictionary<string, ObjectResult> Objects;
    }

    #endregion

    #region Profiles and policies

    public class EntityPermissionStatement
    {
        public string Action;
        public string Comment;
        public object Condition;
        public EffectType Effect;
        public object Principal;
        public string Resource;
    }

    public class EntityProfileFileMetadata
    {
        public string Checksum;
        public int Size;
    }

    public class EntityProfileBody
    {
        public List<EntityPermissionStatement> Permissions;
    }

    public class GetEntityProfileRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
    }

    public class GetEntityProfileResponse : PlayFabResultCommon
    {
        public EntityProfileBody Profile;
    }

    public class SetEntityProfilePolicyRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public List<EntityPermissionStatement> Statements;
    }

    public class SetEntityProfilePolicyResponse : PlayFabResultCommon
    {
    }

    public class GetGlobalPolicyRequest : PlayFabRequestCommon
    {
    }

    /// <summary>
    /// Empty in this stub, while PlayFab's answer lists the global policy's Permissions statements.
    /// </summary>
    public class GetGlobalPolicyResponse : PlayFabResultCommon
    {
    }

    #endregion

    #region Files

    public class GetFileMetadata
    {
        public string Checksum;
        public string DownloadUrl;
        public string FileName;
        public int Size;
    }

    public class GetFilesRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
    }

    public class GetFilesResponse : PlayFabResultCommon
    {
        public Dictionary<string, GetFileMetadata> Metadata;
        public int? ProfileVersion;
    }

    public class InitiateFileUploadsRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public List<string> FileNames;
        public int? ProfileVersion;
    }

    public class InitiateFileUploadMetadata
    {
        public string UploadUrl;
    }

    public class InitiateFileUploadsResponse : PlayFabResultCommon
    {
        public List<InitiateFileUploadMetadata> UploadDetails;
    }

    public class FinalizeFileUploadsRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public List<string> FileNames;
    }

    public class FinalizeFileUploadsResponse : PlayFabResultCommon
    {
        public Dictionary<string, GetFileMetadata> Metadata;
    }

    public class AbortFileUploadsRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public List<string> FileNames;
    }

    public class AbortFileUploadsResponse : PlayFabResultCommon
    {
    }

    #endregion
}
