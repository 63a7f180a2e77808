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
        character,
        group,
        service
    }

    public enum EffectType
    {
        Allow,
        Deny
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
        public string RoleId;
        public string RoleName;
        public List<EntityWithLineage> Members;
    }

    public class GroupRole
    {
        public string RoleId;
        public string RoleName;
    }

    public class GroupWithRoles
    {
        public EntityKey Group;
        public string GroupName;
        public int ProfileVersion;
        public List<GroupRole> Roles;
    }

    public class GroupApplication
    {
        public EntityWithLineage Entity;
        public DateTime Expires;
        public EntityKey Group;
    }

    public class GroupInvitation
    {
        public DateTime Expires;
        public EntityKey Group;
        public EntityWithLineage InvitedByEntity;
        public EntityWithLineage InvitedEntity;
        public string RoleId;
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
        public string ObjectName;
        public object DataObject;
        public string EscapedDataObject;
    }

    public class GetObjectsRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public bool? EscapeObject;
    }

    public class GetObjectsResponse : PlayFabResultCommon
    {
        public EntityKey Entity;
        public Dictionary<string, ObjectResult> Objects;
        public int ProfileVersion;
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
        public string FileName;
        public DateTime LastModified;
        public int Size;
    }

    public class EntityProfileBody
    {
        public EntityKey Entity;
        public string EntityChain;
        public Dictionary<string, EntityProfileFileMetadata> Files;
        public List<EntityPermissionStatement> Permissions;
        public int VersionNumber;
    }

    public class GetEntityProfileRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public bool? DataAsObject;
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
        public List<EntityPermissionStatement> Permissions;
    }

    public class GetGlobalPolicyRequest : PlayFabRequestCommon
    {
    }

    public class GetGlobalPolicyResponse : PlayFabResultCommon
    {
        public List<EntityPermissionStatement> Permissions;
    }

    #endregion

    #region Files

    public class GetFileMetadata
    {
        public string Checksum;
        public string DownloadUrl;
        public string FileName;
        public DateTime LastModified;
        public int Size;
    }

    public class GetFilesRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
    }

    public class GetFilesResponse : PlayFabResultCommon
    {
        public EntityKey Entity;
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
        public string FileName;
        public string UploadUrl;
    }

    public class InitiateFileUploadsResponse : PlayFabResultCommon
    {
        public EntityKey Entity;
        public int ProfileVersion;
        public List<InitiateFileUploadMetadata> UploadDetails;
    }

    public class FinalizeFileUploadsRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public List<string> FileNames;
        public int ProfileVersion;
    }

    public class FinalizeFileUploadsResponse : PlayFabResultCommon
    {
        public EntityKey Entity;
        public Dictionary<string, GetFileMetadata> Metadata;
        public int ProfileVersion;
    }

    public class AbortFileUploadsRequest : PlayFabRequestCommon
    {
        public EntityKey Entity;
        public List<string> FileNames;
        public int? ProfileVersion;
    }

    public class AbortFileUploadsResponse : PlayFabResultCommon
    {
        public EntityKey Entity;
        public int ProfileVersion;
    }

    #endregion
}
