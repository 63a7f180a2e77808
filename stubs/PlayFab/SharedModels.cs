// Stand-in for PlayFab.SharedModels (PlayFab SDK): the bases of every request and result model.
// The empty PlayFab.GroupsModels namespace stands for the SDK's groups models, whose types this
// SDK generation keeps in PlayFab.EntityModels.
namespace PlayFab.SharedModels
{
    /// <summary>
    /// Base of every request model.
    /// </summary>
    public class PlayFabRequestCommon
    {
    }

    /// <summary>
    /// Base of every result model.
    /// </summary>
    public class PlayFabResultCommon
    {
    }
}

namespace PlayFab.GroupsModels
{
}
