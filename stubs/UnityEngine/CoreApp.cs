// Stand-in for the Unity engine (UnityEngine core): Input, Screen, Application, Debug and PlayerPrefs, fed and stored by the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled,
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Vector2 hostMouse;
        internal static bool hostDown;
        internal static Vector3 hostAcceleration = new Vector3(0f, 0f, -1f);
        internal static readonly HashSet<KeyCode> queuedKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> keysThisFrame = new HashSet<KeyCode>();
        static Vector2 mouse, lastMouse;
        static bool down, wasDown;

        internal static void BeginFrame()
        {
            wasDown = down;
            down = hostDown;
            lastMouse = mouse;
            mouse = hostMouse;
            keysThisFrame = new HashSet<KeyCode>(queuedKeys);
            queuedKeys.Clear();
        }

        internal static void Reset()
        {
            hostDown = down = wasDown = false;
            hostMouse = mouse = lastMouse = Vector2.zero;
            queuedKeys.Clear();
            keysThisFrame.Clear();
            hostAcceleration = new Vector3(0f, 0f, -1f);
        }

        static bool Mobile
        {
            get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; }
        }

        public static Vector3 mousePosition
        {
            get { return new Vector3(mouse.x, mouse.y, 0f); }
        }

        public static bool GetMouseButton(int button)
        {
            // Only the left button (0) is tracked here; Unity also reports buttons 1 and 2 from
            // the real mouse.
            return button == 0 && down;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && down && !wasDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !down && wasDown;
        }

        public static int touchCount
        {
            // Touch input in this stub is the mouse state, reported as one touch on Android and
            // iPhone only; Unity reads real touches and can report several fingers.
            get { return Mobile && (down || wasDown) ? 1 : 0; }
        }

        public static Touch GetTouch(int index)
        {
            if (index != 0 || touchCount == 0)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            TouchPhase phase = down && !wasDown ? TouchPhase.Began
                : !down ? TouchPhase.Ended
                : mouse != lastMouse ? TouchPhase.Moved : TouchPhase.Stationary;
            return new Touch
            {
                fingerId = 0,
                position = mouse,
                deltaPosition = phase == TouchPhase.Began ? Vector2.zero : mouse - lastMouse,
                deltaTime = Time.deltaTime,
                tapCount = 1,
                phase = phase,
            };
        }

        public static Vector3 acceleration
        {
            get { return hostAcceleration; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysThisFrame.Contains(key);
        }

        public static bool GetKey(KeyCode key)
        {
            // This gives the same answer as GetKeyDown, being true only in the frame a queued key
            // arrives; Unity's GetKey stays true for as long as the key is held.
            return keysThisFrame.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            // This returns raw values of -1, 0 or 1 with no smoothing; Unity's axes are configured
            // in the Input Manager and ease in and out through gravity and sensitivity.
            if (axisName == "Horizontal")
            {
                return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
            }
            if (axisName == "Vertical")
            {
                return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
            }
            return 0f;
        }
    }

    public static class Screen
    {
        internal static int widthValue = 1920;
        internal static int heightValue = 1080;

        public static int width
        {
            get { return widthValue; }
        }

        public static int height
        {
            get { return heightValue; }
        }

        public static float dpi
        {
            get { return EngineHost.Dpi; }
        }
    }

    public static class Application
    {
        public static RuntimePlatform platform
        {
            get { return EngineHost.Platform; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return EngineHost.Language; }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(EngineHost.DataPath, "StreamingAssets"); }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.Record("log", Text(message));
        }

        public static void LogWarning(object message)
        {
            EngineHost.Record("warning", Text(message));
        }

        public static void LogError(object message)
        {
            EngineHost.Record("error", Text(message));
        }

        public static void LogException(Exception exception)
        {
            string[] frames = (exception.StackTrace ?? "").Split('\n');
            // Only the first two stack frames are recorded here, whereas Unity logs the full stack
            // trace.
            EngineHost.Record("exception", exception.GetType().Name + ": " + exception.Message + " " + string.Join(" / ", frames.Take(2).Select(f => f.Trim())));
        }

        /// <summary>
        /// Empty in this stub; Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f)
        {
        }

        static string Text(object message)
        {
            if (message == null)
            {
                return "Null";
            }
            if (message is bool b)
            {
                return b ? "True" : "False";
            }
            return Convert.ToString(message, CultureInfo.InvariantCulture);
        }
    }

    public static class PlayerPrefs
    {
        internal static string path;
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal static void Open(string file)
        {
            path = file;
            values.Clear();
            if (file == null || !File.Exists(file))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split('\t');
                if (parts.Length < 3)
                {
                    continue;
                }
                string value = string.Join("\t", parts.Skip(2)).Replace("\\n", "\n").Replace("\\\\", "\\");
                switch (parts[0])
                {
                    case "int":
                        values[parts[1]] = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "float":
                        values[parts[1]] = float.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    default:
                        values[parts[1]] = value;
                        break;
                }
            }
        }

        public static void Save()
        {
            if (path == null)
            {
                return;
            }
            var lines = values.Select(kv => (kv.Value is int ? "int" : kv.Value is float ? "float" : "string") + "\t" + kv.Key + "\t"
                + Convert.ToString(kv.Value, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\n", "\\n"));
            File.WriteAllLines(path, lines);
        }

        static T Get<T>(string key, T defaultValue)
        {
            return values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;
        }

        static void Set(string key, object value)
        {
            values[key] = value;
            // This stub writes the whole file on every set, whereas Unity keeps changes in memory
            // until Save is called or the application quits.
            Save();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Get(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Get(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void DeleteAll()
        {
            values.Clear();
            Save();
        }
    }
}
