// Stand-in for the Unity engine (not Unity's code): immediate-mode GUI and input that answer the
// user's typed commands. Every control drawn in a frame is recorded with its text; a pending click
// presses the first button, toggle or grid cell drawn with that text, a pending text goes into the
// next text field. Input holds the keys and mouse the commands set.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum EventType { Repaint = 7 }
    public class Event
    {
        /// <summary>
        /// Event.current always reports a Repaint event, whereas Unity's Event.current also takes
        /// layout, mouse and keyboard event types.
        /// </summary>
        public EventType type = EventType.Repaint;
        public static Event current = new Event();
    }

    public class GUIStyleState { public Color textColor = Color.white; public Texture2D background; }
    public class GUIStyle
    {
        public string name = "";
        public GUIStyleState normal = new GUIStyleState();
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { name = other.name; normal = new GUIStyleState { textColor = other.normal.textColor, background = other.normal.background }; }
    }
    public class GUISkin : Object
    {
        public GUIStyle box = new GUIStyle { name = "box" }, button = new GUIStyle { name = "button" }, label = new GUIStyle { name = "label" },
                        toggle = new GUIStyle { name = "toggle" }, textField = new GUIStyle { name = "textfield" }, window = new GUIStyle { name = "window" };
        public GUIStyle[] customStyles = new GUIStyle[0];
        public GUIStyle GetStyle(string styleName)
        {
            foreach (GUIStyle s in new[] { box, button, label, toggle, textField, window }.Concat(customStyles))
                if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
            return new GUIStyle { name = styleName };
        }
    }
    public class GUIContent
    {
        public string text = "";
        public Texture image;
        public GUIContent(string text) { this.text = text; }
        public GUIContent(Texture image) { this.image = image; }
        public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
        internal string Label { get { return !string.IsNullOrEmpty(text) ? text : (image != null ? image.name : ""); } }
    }
    public sealed class GUILayoutOption { internal GUILayoutOption() { } }

    /// <summary>A control drawn in the last frame: its kind and its text.</summary>
    public struct GUIControl
    {
        public string Kind, Text;
        public override string ToString() { return "[" + Kind + "] " + Text; }
    }

    public static class GUI
    {
        static List<GUIControl> drawing = new List<GUIControl>();
        static string pendingClick, pendingText;
        static int pendingClickIndex;
        static GUISkin m_skin;
        public static bool changed;
        public static int depth;
        public delegate void WindowFunction(int id);

        /// <summary>The controls of the last finished frame.</summary>
        public static IList<GUIControl> LastFrame { get; private set; }
        /// <summary>Presses, in the coming frames, the nth (from 1) clickable control with this text.</summary>
        public static void Click(string text, int nth = 1) { pendingClick = text; pendingClickIndex = nth; }
        public static bool ClickPending { get { return pendingClick != null; } }
        public static void CancelClick() { pendingClick = null; }
        /// <summary>Types the text into the next text field drawn.</summary>
        public static void Type(string text) { pendingText = text; }

        internal static void Reset() { drawing = new List<GUIControl>(); LastFrame = new List<GUIControl>(); pendingClick = pendingText = null; m_skin = null; }
        internal static void BeginFrame() { drawing = new List<GUIControl>(); changed = false; clickSeen = 0; }
        internal static void EndFrame() { LastFrame = drawing; }
        static int clickSeen;

        internal static void Record(string kind, string text) { drawing.Add(new GUIControl { Kind = kind, Text = text ?? "" }); }
        internal static bool Clickable(string kind, string text)
        {
            Record(kind, text);
            if (pendingClick == null || (text ?? "") != pendingClick) return false;
            if (++clickSeen < pendingClickIndex) return false;
            pendingClick = null;
            changed = true;
            return true;
        }
        internal static string TextInput(string text)
        {
            if (pendingText != null) { text = pendingText; pendingText = null; changed = true; }
            Record("textfield", text);
            return text;
        }

        public static GUISkin skin { get { return m_skin ?? (m_skin = new GUISkin()); } set { m_skin = value; } }
        /// <summary>
        /// The rectangle is ignored: a button is pressed only by a pending Click with its text, not
        /// by the mouse inside the rectangle as in Unity.
        /// </summary>
        public static bool Button(Rect r, string text) { return Clickable("button", text); }
        public static bool Button(Rect r, GUIContent c) { return Clickable("button", c.Label); }
        public static void Label(Rect r, string text) { Record("label", text); }
        /// <summary>
        /// The texture is only recorded by name and nothing is drawn.
        /// </summary>
        public static void DrawTexture(Rect r, Texture image, ScaleMode mode, bool alphaBlend) { Record("image", image == null ? "" : image.name); }
        /// <summary>
        /// The control name is dropped, so unlike Unity, GUI.FocusControl and
        /// GUI.GetNameOfFocusedControl have no name to work with.
        /// </summary>
        public static void SetNextControlName(string name) { }
        public static int SelectionGrid(Rect r, int selected, string[] texts, int xCount)
        {
            for (int i = 0; i < texts.Length; i++) if (Clickable("cell", texts[i])) selected = i;
            return selected;
        }
    }

    public static class GUILayout
    {
        static GUILayoutOption O() { return new GUILayoutOption(); }
        /// <summary>
        /// Width and Height ignore their values, so layout options carry no size.
        /// </summary>
        public static GUILayoutOption Width(float w) { return O(); }
        public static GUILayoutOption Height(float h) { return O(); }
        public static bool Button(string text, params GUILayoutOption[] o) { return GUI.Clickable("button", text); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] o) { return GUI.Clickable("button", text); }
        public static bool Button(GUIContent c, GUIStyle style, params GUILayoutOption[] o) { return GUI.Clickable("button", c.Label); }
        public static bool Button(GUIContent c, params GUILayoutOption[] o) { return GUI.Clickable("button", c.Label); }
        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] o) { return GUI.Clickable("button", image == null ? "" : image.name); }
        public static bool Toggle(bool value, string text, params GUILayoutOption[] o) { return GUI.Clickable(value ? "toggle on" : "toggle off", text) ? !value : value; }
        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] o) { return Toggle(value, text); }
        public static void Box(string text, params GUILayoutOption[] o) { GUI.Record("box", text); }
        public static void Box(string text, GUIStyle style, params GUILayoutOption[] o) { GUI.Record("box", text); }
        public static void Label(string text, params GUILayoutOption[] o) { GUI.Record("label", text); }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] o) { GUI.Record("label", text); }
        public static string TextField(string text, params GUILayoutOption[] o) { return GUI.TextInput(text); }
        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] o) { return GUI.SelectionGrid(new Rect(), selected, texts, xCount); }
        /// <summary>
        /// The slider only records its value and returns it unchanged, whereas Unity lets the user
        /// drag it to a new value.
        /// </summary>
        public static float HorizontalSlider(float value, float left, float right, params GUILayoutOption[] o) { GUI.Record("slider", value.ToString()); return value; }
        /// <summary>
        /// Spacing, groups and scroll views do nothing here and return their input, so there is no
        /// layout or scrolling.
        /// </summary>
        public static void Space(float pixels) { }
        public static void BeginHorizontal(params GUILayoutOption[] o) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] o) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] o) { return scrollPosition; }
        public static void EndScrollView() { }
        /// <summary>
        /// The style is ignored and the rectangle is returned as given, whereas Unity's
        /// GUILayout.Window returns a rectangle sized to fit its contents.
        /// </summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, GUIStyle style, params GUILayoutOption[] o)
        {
            GUI.Record("window", text);
            func(id);
            return screenRect;
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308
    }

    /// <summary>Keys and mouse as the commands set them; a press shows as down for one frame.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressOnce = new HashSet<KeyCode>();
        static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
        static readonly bool[] mouseSetDown = new bool[3], mouseSetUp = new bool[3];
        static Vector3 mouse, lastMouse, pendingMouse;
        static bool mouseMoved;

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); pressOnce.Clear();
            for (int i = 0; i < 3; i++) mouseHeld[i] = mouseDown[i] = mouseUp[i] = mouseSetDown[i] = mouseSetUp[i] = false;
            mouse = lastMouse = pendingMouse = Vector3.zero; mouseMoved = false;
        }

        /// <summary>Holds a key from the next frame on (down in that frame).</summary>
        public static void Hold(KeyCode k) { if (!held.Contains(k)) { held.Add(k); down.Add(k); } }
        public static void Release(KeyCode k) { if (held.Remove(k)) up.Add(k); }
        /// <summary>Presses a key for one frame.</summary>
        public static void Press(KeyCode k) { Hold(k); pressOnce.Add(k); }
        public static void MouseButton(int button, bool isDown)
        {
            if (isDown) { mouseHeld[button] = true; mouseSetDown[button] = true; }
            else { mouseHeld[button] = false; mouseSetUp[button] = true; }
        }
        public static void MoveMouse(float x, float y) { pendingMouse = new Vector3(x, y, 0); mouseMoved = true; }

        internal static void BeginFrame()
        {
            lastMouse = mouse;
            if (mouseMoved) { mouse = pendingMouse; mouseMoved = false; }
            for (int i = 0; i < 3; i++) { mouseDown[i] = mouseSetDown[i]; mouseUp[i] = mouseSetUp[i]; mouseSetDown[i] = mouseSetUp[i] = false; }
        }
        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            foreach (KeyCode k in pressOnce.ToArray()) { held.Remove(k); up.Add(k); }
            pressOnce.Clear();
        }

        public static Vector3 mousePosition { get { return mouse; } }
        public static bool anyKey { get { return held.Count > 0 || mouseHeld.Any(b => b); } }
        public static bool GetKey(KeyCode k) { return held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return up.Contains(k); }
        public static bool GetMouseButton(int b) { return mouseHeld[b]; }
        public static bool GetMouseButtonDown(int b) { return mouseDown[b]; }
        public static bool GetMouseButtonUp(int b) { return mouseUp[b]; }

        public static float GetAxisRaw(string axis)
        {
            switch (axis)
            {
                case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1 : 0);
                case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1 : 0);
                case "Mouse X": return (mouse.x - lastMouse.x) * 0.1f;
                case "Mouse Y": return (mouse.y - lastMouse.y) * 0.1f;
                // An axis name that is not set up gives 0 here, whereas Unity throws an
                // ArgumentException.
                default: return 0;
            }
        }
        /// <summary>
        /// GetAxis is the same as GetAxisRaw here, whereas Unity smooths keyboard axes by their
        /// gravity and sensitivity settings.
        /// </summary>
        public static float GetAxis(string axis) { return GetAxisRaw(axis); }
    }
}
