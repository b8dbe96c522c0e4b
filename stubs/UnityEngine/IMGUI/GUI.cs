// Stand-in for Unity's IMGUI (GUI, GUIStyle, GUIStyleState, GUIContent, TextAnchor): working replacement (nothing drawn; a button answers GUI.SimulateTap), written for this headless build.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft }

    public class GUIContent
    {
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public int fontSize;
        public Font font;
        public TextAnchor alignment;
        public GUIStyleState normal = new GUIStyleState();
        // Rough size: half an em per character (13 px when fontSize is 0), one line per line break.
        public Vector2 CalcSize(GUIContent content)
        {
            var lines = (content.text ?? "").Split('\n');
            int size = fontSize > 0 ? fontSize : 13, longest = 0;
            foreach (var l in lines) longest = Mathf.Max(longest, l.Length);
            return new Vector2(longest * size * 0.5f, lines.Length * size * 1.2f);
        }
    }

    public static class GUI
    {
        static readonly HashSet<string> seen = new HashSet<string>(), seenBefore = new HashSet<string>();
        static int seenFrame = -1;
        static string armed;

        internal static void Reset() { armed = null; seen.Clear(); seenBefore.Clear(); seenFrame = -1; }

        // Arms the button with this label (its line breaks written as spaces) if OnGUI drew it in the last frame; GUI.Button with that label then returns true once.
        public static bool SimulateTap(string label)
        {
            Seen();
            string drawn = seen.Concat(seenBefore).FirstOrDefault(s => s.Replace('\n', ' ') == label);
            if (drawn == null) return false;
            armed = drawn;
            return true;
        }

        static void Seen()
        {
            if (seenFrame == Time.frameCount) return;
            seenBefore.Clear();
            if (seenFrame == Time.frameCount - 1) seenBefore.UnionWith(seen);
            seen.Clear();
            seenFrame = Time.frameCount;
        }

        public static bool Button(Rect position, string text)
        {
            Seen();
            seen.Add(text);
            if (armed != text) return false;
            armed = null;
            return true;
        }

        public static void Label(Rect position, string text) { }
        public static void Label(Rect position, string text, GUIStyle style) { }
    }
}
