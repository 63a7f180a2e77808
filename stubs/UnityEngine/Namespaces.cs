// Stand-in for the Unity engine namespaces that the game imports without using anything from them
// (Unity engine): UnityEngine.Assertions and UnityEngine.SocialPlatforms.
namespace UnityEngine.Assertions
{
}

namespace UnityEngine.SocialPlatforms.Impl
{
}
