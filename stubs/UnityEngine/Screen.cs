// Stand-in for UnityEngine.Screen: a fixed 800 x 480 screen.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 800; } }
        public static int height { get { return 480; } }
    }
}
