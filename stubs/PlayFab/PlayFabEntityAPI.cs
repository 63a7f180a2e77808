// Stand-in for PlayFab.PlayFabEntityAPI (PlayFab SDK, the generation with groups, objects, files
// and profiles in one entity API): the entity calls that the game makes, answered by the stand-in
// server (PlayFabServer) on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.EntityModels;

namespace PlayFab
{
    /// <summary>
    /// The entity API: group memberships, applications and invitations, entity objects, profiles
    /// and policies, and entity files.
    /// </summary>
    public static class PlayFabEntityAPI
    {
        #region Groups

        public static void ListMembership(ListMembershipRequest request, Action<ListMembershipResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("ListMembership", resultCallback, errorCallback, () =>
            {
                var entityId = PlayerEntity(request.Entity).EntityId;
                // The stub builds each GroupWithRoles with only the group key and name, while the
                // PlayFab service also fills in the member's roles and the group's profile
                // version.
                return new ListMembershipResponse
                {
                    Groups = PlayFabServer.Groups
                        .Where(g => g.Members.Any(m => m.Key == entityId))
                        .Select(g => new GroupWithRoles { Group = PlayFabServer.GroupKey(g.Id), GroupName = g.Name }).ToList()
                };
            });
        }

        public static void ListMembershipOpportunities(ListMembershipOpportunitiesRequest request, Action<ListMembershipOpportunitiesResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("ListMembershipOpportunities", resultCallback, errorCallback, () =>
            {
                var entityId = PlayerEntity(request.Entity).EntityId;
                // Invitations is always an empty list in this stub, whereas the PlayFab service
                // also returns the group invitations pending for the entity.
                return new ListMembershipOpportunitiesResponse
                {
                    Applications = PlayFabServer.Groups.SelectMany(g => g.Applications).Where(a => a.Entity.Key.Id == entityId).Select(PlayFabServer.Copy).ToList(),
                    Invitations = new List<GroupInvitation>()
                };
            });
        }

        public static void ListGroupMembers(ListGroupMembersRequest request, Action<ListGroupMembersResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("ListGroupMembers", resultCallback, errorCallback, () =>
                PlayFabServer.ListGroupMembers(Group(request.Group).Id));
        }

        public static void ListGroupApplications(ListGroupApplicationsRequest request, Action<ListGroupApplicationsResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("ListGroupApplications", resultCallback, errorCallback, () =>
                new ListGroupApplicationsResponse { Applications = Group(request.Group).Applications.Select(PlayFabServer.Copy).ToList() });
        }

        public static void ListGroupInvitations(ListGroupInvitationsRequest request, Action<ListGroupInvitationsResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("ListGroupInvitations", resultCallback, errorCallback, () =>
            {
                Group(request.Group);
                // The stub checks only that the group exists and then always returns no
                // invitations, unlike PlayFab, which returns the group's outstanding invitations.
                return new ListGroupInvitationsResponse { Invitations = new List<GroupInvitation>() };
            });
        }

        public static void RemoveGroupApplication(RemoveGroupApplicationRequest request, Action<EmptyResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("RemoveGroupApplication", resultCallback, errorCallback, () =>
            {
                var group = Group(request.Group);
                if (request.Entity == null || group.Applications.RemoveAll(a => a.Entity.Key.Id == request.Entity.Id) == 0)
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.GroupApplicationNotFound, "Group application not found");
                }
                return new EmptyResult();
            });
        }

        private static ServerGroup Group(EntityKey key)
        {
            var group = key == null ? null : PlayFabServer.FindGroup(key.Id);
            if (group == null)
            {
                throw new PlayFabServer.Refusal(PlayFabErrorCode.GroupNotFound, "Group not found");
            }
            return group;
        }

        private static ServerPlayer PlayerEntity(EntityKey key)
        {
            var player = key == null ? null : PlayFabServer.PlayerByEntity(key.Id);
            if (player == null)
            {
                throw new PlayFabServer.Refusal(PlayFabErrorCode.ProfileDoesNotExist, "The entity does not exist");
            }
            return player;
        }

        #endregion

        #region Objects, profiles and policies

        public static void GetObjects(GetObjectsRequest request, Action<GetObjectsResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("GetObjects", resultCallback, errorCallback, () =>
            {
                var profile = PlayFabServer.Profile(request.Entity);
                return new GetObjectsResponse
                {
                    Objects = profile.Objects.ToDictionary(o => o.Key, o => new ObjectResult { DataObject = PlayFabServer.ToJsonValue(o.Value) })
                };
            });
        }

        public static void GetProfile(GetEntityProfileRequest request, Action<GetEntityProfileResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("GetProfile", resultCallback, errorCallback, () =>
            {
                var profile = PlayFabServer.Profile(request.Entity);
                // The profile carries only the permission statements in this stub; PlayFab's
                // entity profile also returns the entity key, display name, objects, files and
                // more.
                return new GetEntityProfileResponse
                {
                    Profile = new EntityProfileBody { Permissions = profile.Policy.Select(PlayFabServer.Copy).ToList() }
                };
            });
        }

        /// <summary>
        /// Replaces an entity's access policy with the given statements.
        /// </summary>
        public static void SetProfilePolicy(SetEntityProfilePolicyRequest request, Action<SetEntityProfilePolicyResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("SetProfilePolicy", resultCallback, errorCallback, () =>
            {
                var profile = PlayFabServer.Profile(request.Entity);
                profile.Policy = (request.Statements ?? new List<EntityPermissionStatement>()).Select(PlayFabServer.Copy).ToList();
                profile.Version++;
                return new SetEntityProfilePolicyResponse();
            });
        }

        public static void GetGlobalPolicy(GetGlobalPolicyRequest request, Action<GetGlobalPolicyResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            // The response here holds no permission statements, while PlayFab returns the title's
            // global policy.
            PlayFabServer.Call("GetGlobalPolicy", resultCallback, errorCallback, () =>
                new GetGlobalPolicyResponse());
        }

        #endregion

        #region Files

        /// <summary>
        /// An entity's files, each with the URL that serves its current version.
        /// </summary>
        public static void GetFiles(GetFilesRequest request, Action<GetFilesResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("GetFiles", resultCallback, errorCallback, () =>
            {
                var profile = PlayFabServer.Profile(request.Entity);
                return new GetFilesResponse
                {
                    ProfileVersion = profile.Version,
                    Metadata = PlayFabServer.FilesMetadata(profile)
                };
            });
        }

        /// <summary>
        /// Opens uploads: refused when the profile changed since the given version, or when one of
        /// the files has an upload open already.
        /// </summary>
        public static void InitiateFileUploads(InitiateFileUploadsRequest request, Action<InitiateFileUploadsResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("InitiateFileUploads", resultCallback, errorCallback, () =>
            {
                var profile = PlayFabServer.Profile(request.Entity);
                var fileNames = FileNames(request.FileNames);
                if (request.ProfileVersion.HasValue && request.ProfileVersion.Value != profile.Version)
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.VersionMismatch, "Your file data is not up to date. Retry with the latest data and changelist.");
                }
                if (fileNames.Any(profile.PendingUploads.ContainsKey))
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.LockedPendingFileUpload, "The file has an upload pending");
                }
                return new InitiateFileUploadsResponse
                {
                    UploadDetails = fileNames.Select(name => new InitiateFileUploadMetadata { UploadUrl = PlayFabServer.OpenUpload(profile, name) }).ToList()
                };
            });
        }

        /// <summary>
        /// Makes the uploaded files current; a file with no open upload is refused, one whose
        /// content never arrived fails as the CDN does.
        /// </summary>
        public static void FinalizeFileUploads(FinalizeFileUploadsRequest request, Action<FinalizeFileUploadsResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("FinalizeFileUploads", resultCallback, errorCallback, () =>
            {
                var profile = PlayFabServer.Profile(request.Entity);
                var fileNames = FileNames(request.FileNames);
                if (!fileNames.All(profile.PendingUploads.ContainsKey))
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.FileNotFound, "No upload pending for the file");
                }
                foreach (var name in fileNames)
                {
                    if (!PlayFabServer.FinalizeUpload(profile, name))
                    {
                        throw new PlayFabServer.Refusal(PlayFabErrorCode.FileNotFoundOnCDN, "The file was not found on the CDN");
                    }
                }
                profile.Version++;
                return new FinalizeFileUploadsResponse
                {
                    Metadata = PlayFabServer.FilesMetadata(profile)
                };
            });
        }

        /// <summary>
        /// Closes open uploads; a file with none open (finalized already) is refused.
        /// </summary>
        public static void AbortFileUploads(AbortFileUploadsRequest request, Action<AbortFileUploadsResponse> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabServer.Call("AbortFileUploads", resultCallback, errorCallback, () =>
            {
                var profile = PlayFabServer.Profile(request.Entity);
                var fileNames = FileNames(request.FileNames);
                if (!fileNames.All(profile.PendingUploads.ContainsKey))
                {
                    throw new PlayFabServer.Refusal(PlayFabErrorCode.PendingFileUploadAbort, "Cannot abort the upload because the file upload has been finalized already. Please retry uploading.");
                }
                foreach (var name in fileNames)
                {
                    PlayFabServer.CloseUpload(profile, name);
                }
                return new AbortFileUploadsResponse();
            });
        }

        private static List<string> FileNames(List<string> fileNames)
        {
            if (fileNames == null || fileNames.Count == 0 || fileNames.Any(string.IsNullOrEmpty))
            {
                throw new PlayFabServer.Refusal(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
            }
            return fileNames;
        }

        #endregion
    }
}
