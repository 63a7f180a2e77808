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
    /// Base of every result model: carries the request it answers and the caller's custom data.
    /// </summary>
    public class PlayFabResultCommon
    {
        public PlayFabRequestCommon Request;
        public object CustomData;
    }
}

namespace PlayFab.GroupsModels
{
}
