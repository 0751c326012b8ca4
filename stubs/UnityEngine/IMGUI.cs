// Stand-in for the Unity engine's immediate-mode GUI: it draws nothing, but hit-tests buttons,
// text fields and controls against the events the host sends, scrolls scroll views with the mouse
// wheel, and remembers the labels of the last Repaint with their screen rectangles so a host can
// read the panel. Not the engine.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, ScrollWheel, Repaint, Layout, Used, Ignore }

    public enum KeyCode { None, Backspace }

    public enum FocusType { Keyboard, Passive }

    public class Event
    {
        private static Event _current;
        // Set by the host in screen coordinates; read back in the coordinates of the current
        // GUI.matrix and scroll view.
        private Vector2 _screenMouse;

        public EventType type;
        public int button;
        public char character;
        public KeyCode keyCode;
        /// <summary>For ScrollWheel, in lines; a positive y scrolls down.</summary>
        public Vector2 delta;

        /// <summary>Setting the event starts a new GUI pass.</summary>
        public static Event current
        {
            get => _current;
            set { _current = value; GUI.BeginPass(value); }
        }

        public Vector2 mousePosition
        {
            get => GUI.ToLocal(_screenMouse);
            set => _screenMouse = value;
        }

        internal Vector2 screenMouse => _screenMouse;

        public void Use() { type = EventType.Used; }

        /// <summary>While a control holds the mouse, other controls do not see mouse events.</summary>
        public EventType GetTypeForControl(int controlID)
        {
            bool mouse = type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag;
            return mouse && GUIUtility.hotControl != 0 && GUIUtility.hotControl != controlID ? EventType.Ignore : type;
        }
    }

    public static class GUIUtility
    {
        internal static int _nextControlID;
        public static int hotControl;
        internal static int keyboardControl;

        public static int GetControlID(FocusType focus) => ++_nextControlID;
    }

    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent(string.Empty);
        public string text;
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Color textColor;
        public Texture2D background;
    }

    public class GUIStyle
    {
        public static readonly GUIStyle none = new GUIStyle();

        public int fontSize;
        public RectOffset padding = new RectOffset(0, 0, 0, 0);
        public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
        public bool wordWrap;
        public bool richText;

        public GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            fontSize = other.fontSize;
            // Only the padding and the four text colours are copied, so the states of the copy
            // start with no background texture, whereas Unity's copy constructor copies the
            // backgrounds as well.
            padding = new RectOffset(other.padding.left, other.padding.right, other.padding.top, other.padding.bottom);
            normal.textColor = other.normal.textColor;
            hover.textColor = other.hover.textColor;
            active.textColor = other.active.textColor;
            focused.textColor = other.focused.textColor;
            wordWrap = other.wordWrap;
            richText = other.richText;
        }

        /// <summary>An estimate from the text length and font size, as no font is rendered.</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            int size = fontSize > 0 ? fontSize : 13;
            return new Vector2(content.text.Length * size * 0.55f, size * 1.3f);
        }
    }

    public class GUISettings
    {
        public Color cursorColor;
        public Color selectionColor;
    }

    public class GUISkin
    {
        public GUIStyle label = new GUIStyle();
        public GUIStyle button = new GUIStyle();
        public GUIStyle textField = new GUIStyle();
        public GUISettings settings = new GUISettings();
    }

    public static class GUI
    {
        private struct ScrollView
        {
            public Vector2 Offset;
            public Rect Clip;
        }

        private static readonly List<ScrollView> ScrollViews = new List<ScrollView>();

        public static int depth;
        public static Color color = Color.white;
        public static Matrix4x4 matrix = Matrix4x4.identity;
        public static GUISkin skin = new GUISkin();

        /// <summary>Stand-in only: each label of the last Repaint, in screen coordinates.</summary>
        public static readonly List<KeyValuePair<string, Rect>> Labels = new List<KeyValuePair<string, Rect>>();

        internal static void BeginPass(Event e)
        {
            GUIUtility._nextControlID = 0;
            ScrollViews.Clear();
            if (e != null && e.type == EventType.Repaint) Labels.Clear();
        }

        private static Vector2 Offset => ScrollViews.Count == 0 ? new Vector2(0f, 0f) : ScrollViews[ScrollViews.Count - 1].Offset;

        internal static Vector2 ToLocal(Vector2 screen) => matrix.InversePoint(screen) - Offset;

        // A point outside the innermost scroll view's visible area hits nothing.
        private static bool Hit(Rect position, Event e)
        {
            Vector2 unscrolled = matrix.InversePoint(e.screenMouse);
            return position.Contains(e.mousePosition)
                && (ScrollViews.Count == 0 || ScrollViews[ScrollViews.Count - 1].Clip.Contains(unscrolled));
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (Event.current.type != EventType.Repaint) return;
            Vector2 offset = Offset;
            Rect shown = new Rect(position.x + offset.x, position.y + offset.y, position.width, position.height);
            if (ScrollViews.Count > 0)
            {
                Rect clip = ScrollViews[ScrollViews.Count - 1].Clip;
                if (shown.xMax <= clip.x || shown.x >= clip.xMax || shown.yMax <= clip.y || shown.y >= clip.yMax) return;
            }
            Vector2 min = matrix.MultiplyPoint(shown.position);
            Vector2 max = matrix.MultiplyPoint(new Vector2(shown.xMax, shown.yMax));
            Labels.Add(new KeyValuePair<string, Rect>(text, new Rect(min.x, min.y, max.x - min.x, max.y - min.y)));
        }

        /// <summary>
        /// Draws nothing and ignores its arguments, unlike Unity, which draws the texture in the
        /// rectangle.
        /// </summary>
        public static void DrawTexture(Rect position, Texture2D image) { }

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            int id = GUIUtility.GetControlID(FocusType.Passive);
            Event e = Event.current;
            switch (e.GetTypeForControl(id))
            {
                case EventType.MouseDown:
                    if (e.button == 0 && Hit(position, e))
                    {
                        GUIUtility.hotControl = id;
                        e.Use();
                    }
                    break;
                case EventType.MouseUp:
                    if (GUIUtility.hotControl == id)
                    {
                        GUIUtility.hotControl = 0;
                        e.Use();
                        return Hit(position, e);
                    }
                    break;
            }
            return false;
        }

        public static string TextField(Rect position, string text, int maxLength, GUIStyle style)
        {
            int id = GUIUtility.GetControlID(FocusType.Keyboard);
            Event e = Event.current;
            if (e.type == EventType.MouseDown && e.button == 0 && Hit(position, e))
            {
                GUIUtility.keyboardControl = id;
                e.Use();
            }
            else if (e.type == EventType.KeyDown && GUIUtility.keyboardControl == id)
            {
                // Edits only at the end of the text: Backspace drops the last character and a
                // typed character is appended. Unity's text field keeps a cursor and a selection,
                // and edits there.
                if (e.keyCode == KeyCode.Backspace)
                {
                    if (text.Length > 0) text = text.Substring(0, text.Length - 1);
                }
                else if (e.character != '\0' && text.Length < maxLength)
                {
                    text += e.character;
                }
                e.Use();
            }
            return text;
        }

        public static void FocusControl(string name)
        {
            // Ignores the name and always clears keyboard focus, whereas Unity moves keyboard
            // focus to the control that was given that name.
            GUIUtility.keyboardControl = 0;
        }

        /// <summary>The mouse wheel scrolls the view under the point, 20 units a line, within the content.</summary>
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            Event e = Event.current;
            if (e.type == EventType.ScrollWheel && Hit(position, e))
            {
                scrollPosition.y = Mathf.Clamp(scrollPosition.y + e.delta.y * 20f, 0f, Mathf.Max(0f, viewRect.height - position.height));
                e.Use();
            }
            Vector2 offset = Offset;
            ScrollViews.Add(new ScrollView
            {
                Offset = offset + position.position - scrollPosition,
                Clip = new Rect(position.x + offset.x, position.y + offset.y, position.width, position.height)
            });
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            ScrollViews.RemoveAt(ScrollViews.Count - 1);
        }
    }
}
