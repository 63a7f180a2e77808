// Stand-in for Unity's immediate-mode GUI (Unity engine): GUI and GUIStyle accept the calls;
// nothing is drawn and no button or toggle is ever pressed.
namespace UnityEngine
{
    public enum TextAnchor
    {
        MiddleCenter = 4
    }

    /// <summary>The look of a GUI element in one state.</summary>
    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    /// <summary>The look of a GUI element.</summary>
    public class GUIStyle
    {
        public GUIStyleState normal { get; } = new GUIStyleState();

        public TextAnchor alignment { get; set; }

        public int fontSize { get; set; }
    }

    /// <summary>Immediate-mode GUI: nothing is drawn, buttons are never pressed.</summary>
    public static class GUI
    {
        public static int depth { get; set; }

        public static bool Button(Rect position, string text, GUIStyle style) { return false; }

        public static void Label(Rect position, string text) { }

        /// <summary>A toggle that is never clicked: it keeps the value it is given.</summary>
        public static bool Toggle(Rect position, bool value, string text) { return value; }
    }
}
