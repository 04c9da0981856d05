/*
 * Runs a text script line by line against EngineHost: Run splits a line on whitespace, ignores
 * blank and # lines, records the line and hands the tokens to Execute. Run returns false only for
 * quit, which tells the caller to stop. Tap, Hold, Drag and Shake play gestures as sequences of
 * mouse or acceleration states, each followed by EngineHost.Step calls. A point can be two numbers
 * or an object's name, which ScreenPointOf turns into screen coordinates using CameraFor; Show and
 * Menu look objects up by name to log them or run their context-menu actions. Execute also accepts
 * a server command.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    // The player's command language, one command a line: wait, tap, drag, hold, key, tilt, shake, pause, scene, show, menu, quit.
    public class Commands
    {
        static float F(string s)
        {
            // The invariant culture makes "0.5" parse the same on any system locale; a bad number
            // throws FormatException, which Run records.
            return float.Parse(s, CultureInfo.InvariantCulture);
        }

        public bool Run(string line)
        {
            // A null separator array splits on any whitespace and empty entries are dropped, so
            // "tap   10 20" gives tap, 10 and 20.
            string[] p = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0 || p[0].StartsWith("#"))
            {
                return true;
            }
            EngineHost.Record("command", line.Trim());
            try
            {
                return Execute(p, line);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                EngineHost.Record("error", e.Message);
                return true;
            }
        }

        bool Execute(string[] p, string line)
        {
            switch (p[0])
            {
                case "wait":
                    EngineHost.RunSeconds(F(p[1]));
                    break;
                case "tap":
                    Tap(Point(p, 1, out _));
                    break;
                case "drag":
                    // Each point takes one or two tokens, so next tracks where the following
                    // argument starts: "drag 10 20 Ball 1" gives from (10, 20), to the centre of
                    // Ball, and 1 second; without the last token the drag takes 0.5 seconds.
                    Vector2 from = Point(p, 1, out int next);
                    Vector2 to = Point(p, next, out next);
                    Drag(from, to, p.Length > next ? F(p[next]) : 0.5f);
                    break;
                case "hold":
                    Vector2 at = Point(p, 1, out next);
                    // The duration is required here; leaving it out throws IndexOutOfRange, which
                    // Run records.
                    Hold(at, F(p[next]));
                    break;
                case "key":
                    // Key names are matched ignoring case, so "escape" gives KeyCode.Escape.
                    EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), p[1], true));
                    EngineHost.Step();
                    break;
                case "tilt":
                    EngineHost.Acceleration = new Vector3(F(p[1]), F(p[2]), F(p[3]));
                    EngineHost.Step();
                    break;
                case "shake":
                    Shake();
                    break;
                case "pause":
                    // Any word other than "on" counts as off.
                    EngineHost.ApplicationPause(p[1] == "on");
                    EngineHost.Step();
                    break;
                case "server":
                    // Any word other than "stop" starts the server.
                    if (p[1] == "stop")
                    {
                        CinemaServer.LocalServer.Stop();
                    }
                    else
                    {
                        CinemaServer.LocalServer.Start();
                    }
                    break;
                case "scene":
                    UnityEngine.SceneManagement.SceneManager.LoadScene(p[1]);
                    EngineHost.Step();
                    break;
                case "show":
                    // Rejoining the tokens lets names contain spaces, though runs of spaces
                    // collapse to one.
                    Show(string.Join(" ", p.Skip(1)));
                    break;
                case "menu":
                    // The object name is the single token after menu; everything after it is the
                    // action text.
                    Menu(p[1], string.Join(" ", p.Skip(2)));
                    EngineHost.Step();
                    break;
                case "quit":
                    return false;
                default:
                    EngineHost.Record("error", "unknown command: " + line.Trim());
                    break;
            }
            return true;
        }

        public static void Tap(Vector2 at)
        {
            // A frame with the button up at the point comes first, then two frames pressed and two
            // released, so scripts see the pointer at its place before the press and the release
            // in its own frames.
            EngineHost.SetMouse(at, false);
            EngineHost.Step();
            EngineHost.SetMouse(at, true);
            EngineHost.Step(2);
            EngineHost.SetMouse(at, false);
            EngineHost.Step(2);
        }

        public static void Hold(Vector2 at, float seconds)
        {
            EngineHost.SetMouse(at, false);
            EngineHost.Step();
            EngineHost.SetMouse(at, true);
            EngineHost.RunSeconds(seconds);
            EngineHost.SetMouse(at, false);
            EngineHost.Step(2);
        }

        public static void Drag(Vector2 from, Vector2 to, float seconds)
        {
            EngineHost.SetMouse(from, false);
            EngineHost.Step();
            EngineHost.SetMouse(from, true);
            EngineHost.Step();
            // 0.5 seconds at a FrameStep of 1/60 gives 30 frames; a very short drag still gets
            // one, and since i runs up to frames the last pressed position is exactly the end
            // point.
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / EngineHost.FrameStep));
            for (int i = 1; i <= frames; i++)
            {
                EngineHost.SetMouse(Vector2.Lerp(from, to, i / (float)frames), true);
                EngineHost.Step();
            }
            EngineHost.SetMouse(to, false);
            EngineHost.Step(2);
        }

        public static void Shake()
        {
            // The 2.5 jump on y lasts one frame, after which any tilt set earlier is restored.
            Vector3 rest = EngineHost.Acceleration;
            EngineHost.Acceleration = rest + new Vector3(0f, 2.5f, 0f);
            EngineHost.Step();
            EngineHost.Acceleration = rest;
            EngineHost.Step(2);
        }

        // Logs the named object's state (active or not): parent, position, rotation, scale, children, its texture, text,
        // animator and text mesh. "A/B/C" names C under B under an object named A.
        static void Show(string name)
        {
            string[] path = name.Split('/');
            // Searches every loaded scene, inactive objects included, and takes the last match for
            // the first name; the rest of the path is then found beneath it, so "A/B/C" looks up
            // "B/C" under A.
            Transform t = Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount)
                .SelectMany(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).GetRootGameObjects())
                .SelectMany(g => g.GetComponentsInChildren<Transform>(true)).LastOrDefault(x => x.name == path[0]);
            t = t != null && path.Length > 1 ? t.Find(string.Join("/", path.Skip(1))) : t;
            if (t == null)
            {
                EngineHost.Record("show", name + " not found");
                return;
            }
            string line = name + " active=" + t.gameObject.activeInHierarchy + " parent=" + (t.parent != null ? t.parent.name : "-")
                + " position=" + t.position + " rotation=" + t.eulerAngles + " scale=" + t.localScale
                + " children=[" + string.Join(",", Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).name)) + "]";
            Renderer renderer = t.GetComponent<Renderer>();
            Texture texture = renderer != null ? renderer.material.mainTexture : null;
            line += renderer != null ? " colour=" + (renderer is SpriteRenderer sprite ? sprite.color : renderer.material.color) : string.Empty;
            if (texture != null)
            {
                line += " texture=" + texture.GetType().Name + " " + texture.width + "x" + texture.height;
                if (texture is Texture2D tex2d)
                {
                    // Counts only pixels exactly equal to opaque black.
                    line += " black=" + tex2d.GetPixels().Count(c => c == Color.black);
                }
            }
            Animator animator = t.GetComponent<Animator>();
            if (animator != null && animator.isInitialized)
            {
                // Only the animator's bool parameters are listed.
                line += " animator=[" + string.Join(",", animator.parameters.Where(a => a.type == AnimatorControllerParameterType.Bool).Select(a => a.name + "=" + animator.GetBool(a.name))) + "]"
                    + " state=" + (animator.currentStateName ?? "-") + " stepped=" + animator.steppedTime.ToString("0.00", CultureInfo.InvariantCulture);
            }
            Text label = t.GetComponent<Text>();
            TMPro.TMP_Text text = t.GetComponent<TMPro.TMP_Text>();
            if (label != null || text != null)
            {
                // When both text kinds exist, the uGUI Text wins.
                line += " text=\"" + (label != null ? label.text : text.text) + "\"";
            }
            if (text != null && text.textInfo.meshInfo[0].mesh != null)
            {
                // The width of each glyph's quad in the text's mesh, as drawn.
                Vector3[] v = text.textInfo.meshInfo[0].mesh.vertices;
                // Vertices 4i and 4i + 2 give each quad's width, so 12 vertices yield three
                // widths; only the first mesh of the text is read.
                line += " glyphs=[" + string.Join(",", Enumerable.Range(0, v.Length / 4).Select(i => (v[i * 4 + 2].x - v[i * 4].x).ToString("0.00", CultureInfo.InvariantCulture))) + "]";
            }
            EngineHost.Record("show", line);
        }

        // Runs the [ContextMenu] action of that name on a component of the named object, as its inspector menu does.
        static void Menu(string name, string action)
        {
            // FindObjectsOfType returns only active objects; the last one with the name wins.
            GameObject go = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).LastOrDefault(g => g.name == name);
            foreach (MonoBehaviour c in go != null ? go.GetComponents<MonoBehaviour>() : new MonoBehaviour[0])
            {
                // Only parameterless methods, public or not, whose ContextMenu text equals the
                // action exactly are matched; the first component with one runs it.
                MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.GetParameters().Length == 0 && x.GetCustomAttribute<ContextMenu>()?.menuItem == action);
                if (m != null)
                {
                    m.Invoke(c, null);
                    return;
                }
            }
            // Also reached when no active object has the name.
            EngineHost.Record("error", "no menu action " + action + " on " + name);
        }

        // "X Y" as numbers, or the name of an active object: the centre of its UI rect or of its collider on screen.
        static Vector2 Point(string[] p, int index, out int next)
        {
            // Both tokens must parse; "tap 10 Ball" reads "10" as an object name, and a number as
            // the final token is likewise taken as a name.
            if (index + 1 < p.Length && float.TryParse(p[index], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                && float.TryParse(p[index + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
            {
                next = index + 2;
                return new Vector2(x, y);
            }
            next = index + 1;
            return ScreenPointOf(p[index]);
        }

        public static Vector2 ScreenPointOf(string name)
        {
            GameObject go = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).LastOrDefault(g => g.name == name);
            if (go == null)
            {
                throw new ArgumentException("no active object named " + name);
            }
            if (go.transform is RectTransform rect)
            {
                var corners = new Vector3[4];
                rect.GetWorldCorners(corners);
                // Corners 0 and 2 are opposite corners, so their midpoint is the centre; for an
                // overlay canvas world positions are screen pixels and are returned as they are,
                // otherwise the canvas camera projects them.
                Vector3 centre = (corners[0] + corners[2]) * 0.5f;
                Canvas canvas = go.GetComponentInParent<Canvas>();
                if (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay && canvas.worldCamera != null)
                {
                    return canvas.worldCamera.WorldToScreenPoint(centre);
                }
                return centre;
            }
            Collider collider = go.GetComponent<Collider>();
            // Without a collider the object's pivot is projected instead.
            Vector3 world = collider != null ? collider.bounds.center : go.transform.position;
            Camera camera = CameraFor(go);
            return camera.WorldToScreenPoint(world);
        }

        static Camera CameraFor(GameObject go)
        {
            // Picks the enabled camera of highest depth whose culling mask includes the object's
            // layer, the first found on a tie, falling back to Camera.main.
            Camera best = null;
            foreach (Camera c in UnityEngine.Object.FindObjectsOfType<Camera>())
            {
                if (c.enabled && (c.cullingMask & (1 << go.layer)) != 0 && (best == null || c.depth > best.depth))
                {
                    best = c;
                }
            }
            return best ?? Camera.main;
        }
    }
}
