// Stand-in for the Unity engine (not Unity's code): immediate mode GUI that records what each frame draws.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor = Color.white;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public Font font;
        public TextAnchor alignment;
        public bool wordWrap;
        public RectOffset padding = new RectOffset();
    }

    // What a frame drew: its kind, its rect on the screen, its text or texture, and its alpha.
    public class Drawn
    {
        public string kind, text;
        public Rect rect;
        public float alpha;
        public override string ToString() { return kind + " " + rect + " " + text; }
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static readonly List<Drawn> drawn = new List<Drawn>();
        static readonly List<Rect> windows = new List<Rect>();
        static Vector2 press, release;
        static bool click, inWindow, windowOnTop;

        // Called by the loop before the frame's OnGUI: a click is a press and a release, both inside one button.
        internal static void BeginFrame()
        {
            var p = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
            if (Input.GetMouseButtonDown(0)) press = p;
            click = !Input.mouseButton && Input.lastButton;
            release = p;
            windowOnTop = click && windows.Any(w => w.Contains(release));
            windows.Clear();
            drawn.Clear();
        }

        static Rect Draw(string kind, Rect r, string text)
        {
            var a = matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0));
            var screen = new Rect(a.x, a.y, r.width * matrix.scale.x, r.height * matrix.scale.y);
            drawn.Add(new Drawn { kind = kind, rect = screen, text = text, alpha = color.a });
            return screen;
        }

        static bool Clicked(Rect screen)
        {
            if (!click || windowOnTop && !inWindow || !screen.Contains(press) || !screen.Contains(release)) return false;
            click = false;
            return true;
        }

        static string Name(Object o) { return o ? o.name : ""; }

        public static bool Button(Rect r, string text, GUIStyle style) { return Clicked(Draw("button", r, text != "" ? text : Name(style.normal.background))); }
        public static bool Button(Rect r, Texture image, GUIStyle style) { return Clicked(Draw("button", r, Name(image))); }
        public static void Box(Rect r, string text, GUIStyle style) { Draw("box", r, text != "" ? text : Name(style.normal.background)); }
        public static void Label(Rect r, string text, GUIStyle style) { Draw("label", r, text); }
        public static void DrawTexture(Rect r, Texture image) { Draw("texture", r, Name(image)); }

        // A window lies over what is drawn before it: a click inside it goes to its own controls only.
        public static Rect Window(int id, Rect r, WindowFunction func, string text, GUIStyle style)
        {
            windows.Add(Draw("window", r, text));
            var saved = matrix;
            matrix = Matrix4x4.TRS(matrix.MultiplyPoint3x4(new Vector3(r.x, r.y, 0)), Quaternion.identity, matrix.scale);
            inWindow = true;
            func(id);
            inWindow = false;
            matrix = saved;
            return r;
        }
    }
}
