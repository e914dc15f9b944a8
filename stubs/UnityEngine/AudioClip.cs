// Stand-in for UnityEngine.AudioClip: a named sound placeholder; nothing is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
