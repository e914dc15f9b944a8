// Stand-in for the UnityEngine.SocialPlatforms and UnityEngine.Serialization namespaces: imported by the game, nothing in them used.
namespace UnityEngine.SocialPlatforms
{
    internal static class Placeholder
    {
    }
}

namespace UnityEngine.Serialization
{
    internal static class Placeholder
    {
    }
}
