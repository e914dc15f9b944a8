// Stand-in for UnityEngine.Cursor: the visible flag, kept.
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
