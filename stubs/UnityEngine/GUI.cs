// Stand-in for UnityEngine.GUI: immediate-mode buttons answered by the host's clicks; nothing is drawn.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// True once after the host clicked a button with this label.
        /// </summary>
        public static bool Button(Rect position, string text)
        {
            return EngineHost.ConsumeGuiClick(text);
        }
    }
}
