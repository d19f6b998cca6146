// Stands in for Unity's engine: immediate-mode GUI; draws nothing, no control is ever pressed.
namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }

    public class GUIStyle
    {
        public TextAnchor alignment;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            // Only alignment is copied; Unity copies every style setting.
            alignment = other.alignment;
        }
    }

    public class GUISkin
    {
        public GUIStyle button = new GUIStyle();
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        public static GUISkin skin = new GUISkin();
    }

    public static class GUILayout
    {
        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void FlexibleSpace()
        {
        }

        public static void Space(float pixels)
        {
        }

        public static GUILayoutOption Width(float width) => new GUILayoutOption();

        public static bool Button(string text, params GUILayoutOption[] options) => false;

        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) => selected;

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;

        public static void EndScrollView()
        {
        }

        public static string TextArea(string text, params GUILayoutOption[] options) => text;
    }
}
