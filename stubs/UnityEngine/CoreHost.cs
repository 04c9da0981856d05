// Stand-in for the Unity engine (UnityEngine core): the player loop, messages by name, coroutines, Invoke,
// Instantiate/Destroy, and the host hooks (EngineHost is not Unity API) that the console player and tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        public static float FrameStep = 1f / 30f;
        public static string DataPath = AppContext.BaseDirectory;
        public static string UrlHostOverride;
        public static TextWriter Output = Console.Out;
        public static readonly List<string> Records = new List<string>();
        public static float Dpi = 160f;
        public static RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;
        public static SystemLanguage Language = SystemLanguage.English;
        public static bool QuitRequested;
        public static event Action FrameEnded;

        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, bool), MethodInfo> messageCache = new Dictionary<(Type, string, bool), MethodInfo>();
        internal static int suspendDepth;
        internal static int buildingScene;
        static int phase;
        const int PhaseUpdate = 1, PhaseFixed = 2, PhaseEndOfFrame = 3;

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        public static void Record(string kind, string text)
        {
            string line = "[" + kind + "] " + text;
            Records.Add(line);
            Output?.WriteLine(line);
        }

        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders[name] = build;
        }

        public static string PrefsPath
        {
            get { return PlayerPrefs.path; }
            set { PlayerPrefs.Open(value); }
        }

        public static void SetMouse(Vector2 position, bool down)
        {
            Input.hostMouse = position;
            Input.hostDown = down;
        }

        public static void PressKey(KeyCode key)
        {
            Input.queuedKeys.Add(key);
        }

        public static Vector3 Acceleration
        {
            get { return Input.hostAcceleration; }
            set { Input.hostAcceleration = value; }
        }

        public static void SetScreen(int width, int height)
        {
            Screen.widthValue = width;
            Screen.heightValue = height;
        }

        public static void Seed(int seed)
        {
            Random.InitState(seed);
        }

        public static void MakePrefab(GameObject go)
        {
            go.isPrefabAsset = true;
        }

        public static IEnumerable<T> AllLive<T>() where T : Component
        {
            return components.OfType<T>().Where(c => !c.destroyed && !c.gameObject.IsPrefab && c.gameObject.activeInHierarchy).ToList();
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
            {
                if (go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            Records.Clear();
            SceneManager.ResetAll();
            Time.Reset();
            Input.Reset();
            suspendDepth = 0;
            buildingScene = 0;
            QuitRequested = false;
        }

        public static void RunSeconds(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameStep));
            Step(frames);
        }

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                StepOnce();
            }
        }

        static void StepOnce()
        {
            Time.Advance(FrameStep);
            Input.BeginFrame();
            SceneManager.Tick();
            Networking.WebFetch.PollAll();
            RunStarts();
            phase = PhaseFixed;
            // Each enabled, started component gets exactly one FixedUpdate call and one physics
            // step per frame in this stub, each sized by the frame step. Unity instead runs
            // FixedUpdate zero or more times per frame, so that fixed steps of fixedDeltaTime keep
            // pace with elapsed game time.
            Broadcast("FixedUpdate");
            ResumeCoroutines(PhaseFixed);
            Physics.InternalStep(Time.fixedDeltaTime);
            Physics2D.InternalStep(Time.fixedDeltaTime);
            phase = PhaseUpdate;
            Broadcast("Update");
            RunInvokes();
            ResumeCoroutines(PhaseUpdate);
            Broadcast("LateUpdate");
            // Unity destroys objects before rendering, and WaitForEndOfFrame resumes after rendering.
            RunDestroys();
            phase = PhaseEndOfFrame;
            ResumeCoroutines(PhaseEndOfFrame);
            phase = 0;
            RunDestroys();
            FrameEnded?.Invoke();
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in components.ToList())
                {
                    if (c.enabledState && !c.started && !c.destroyed)
                    {
                        c.started = true;
                        any = true;
                        Call(c, "Start", null);
                    }
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (Component c in components.ToList())
            {
                if (c.enabledState && c.started && !c.destroyed)
                {
                    Call(c, message, null);
                }
            }
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (Component c in components.ToList())
            {
                if (c.enabledState && !c.destroyed)
                {
                    Call(c, "OnApplicationPause", paused);
                }
            }
        }

        public static void SendMessage(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                if (!c.destroyed)
                {
                    Call(c, message, arg);
                }
            }
        }

        static MethodInfo FindMessage(Type type, string name, bool withArgument)
        {
            if (messageCache.TryGetValue((type, name, withArgument), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && !m.IsGenericMethodDefinition).ToList();
                found = (withArgument ? candidates.FirstOrDefault(m => m.GetParameters().Length == 1) : null)
                    ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
                if (candidates.Count > 0)
                {
                    break;
                }
            }
            messageCache[(type, name, withArgument)] = found;
            return found;
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        static void Call(Component c, string message, object arg)
        {
            MethodInfo m = FindMessage(c.GetType(), message, arg != null);
            if (m == null)
            {
                return;
            }
            object result = Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            if (result is IEnumerator routine && c is MonoBehaviour mb)
            {
                StartCoroutine(mb, routine, null);
            }
        }

        static object Invoke(object target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void RegisterObject(GameObject go)
        {
            go.sceneHandle = buildingScene != 0 ? buildingScene : SceneManager.activeHandle;
            objects.Add(go);
        }

        internal static void RegisterComponent(Component c)
        {
            components.Add(c);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return objects.Where(go => !go.destroyed && !go.IsPrefab).ToList();
        }

        internal static IEnumerable<GameObject> AllObjects()
        {
            return objects.ToList();
        }

        internal static IEnumerable<Component> ComponentsInChildren(GameObject go, Type type, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy)
            {
                yield break;
            }
            foreach (Component c in go.components.ToList())
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    yield return c;
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                foreach (Component c in ComponentsInChildren(child.gameObject, type, includeInactive))
                {
                    yield return c;
                }
            }
        }

        internal static void RefreshHierarchy(GameObject go)
        {
            if (suspendDepth > 0 || go.IsPrefab || go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToList())
            {
                RefreshComponent(c);
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                RefreshHierarchy(child.gameObject);
            }
        }

        internal static void RefreshComponent(Component c)
        {
            GameObject go = c.gameObject;
            if (suspendDepth > 0 || c.destroyed || go.IsPrefab)
            {
                return;
            }
            bool active = go.activeInHierarchy;
            if (active && !c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake", null);
                if (c.destroyed)
                {
                    return;
                }
            }
            bool should = active && c.MessagesEnabled;
            if (should && !c.enabledState)
            {
                c.enabledState = true;
                Call(c, "OnEnable", null);
            }
            else if (!should && c.enabledState)
            {
                c.enabledState = false;
                Call(c, "OnDisable", null);
            }
            if (!active && c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
            }
        }

        internal static void ResumeSuspended(int sceneHandle)
        {
            foreach (GameObject go in objects.ToList())
            {
                if (!go.destroyed && go.transform.parent == null && go.sceneHandle == sceneHandle)
                {
                    RefreshHierarchy(go);
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (ReferenceEquals(obj, null))
            {
                return;
            }
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        static void RunDestroys()
        {
            foreach (var entry in destroyQueue.ToList())
            {
                if (entry.Value <= Time.time + 1e-5f)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToList())
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
                if (go.transform.parentTransform != null)
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
                objects.Remove(go);
            }
            else if (obj is Component comp)
            {
                // In this stub, destroying a Transform component returns silently and nothing is
                // destroyed. Unity also leaves the Transform in place, but it logs an error
                // telling the caller to destroy the GameObject instead.
                if (comp is Transform)
                {
                    return;
                }
                DestroyComponent(comp);
                comp.gameObject.components.Remove(comp);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.enabledState)
            {
                c.enabledState = false;
                Call(c, "OnDisable", null);
            }
            if (c.awoken)
            {
                Call(c, "OnDestroy", null);
            }
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, co => true);
                invokes.RemoveAll(i => i.owner == mb);
            }
            c.destroyed = true;
            components.Remove(c);
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var asset = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, asset, new Dictionary<Object, Object>(), false);
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            suspendDepth++;
            GameObject copy;
            try
            {
                copy = CloneTree(source, map);
                foreach (var pair in map.ToList())
                {
                    if (pair.Key is Component from && !(pair.Key is Transform && pair.Key.GetType() == typeof(Transform)))
                    {
                        CopyFields(from, pair.Value, map, true);
                    }
                }
                copy.name = source.name + "(Clone)";
                copy.transform.CopyLocalFrom(source.transform);
                if (parent != null)
                {
                    copy.transform.SetParent(parent, worldPositionStays);
                }
                if (position.HasValue)
                {
                    copy.transform.position = position.Value;
                    copy.transform.rotation = rotation.Value;
                }
            }
            finally
            {
                suspendDepth--;
            }
            RefreshHierarchy(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            Type[] transformType = source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0];
            var copy = new GameObject(source.name, transformType);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.activeSelfValue = source.activeSelfValue;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var added = (Component)Activator.CreateInstance(c.GetType(), true);
                added.AttachTo(copy);
                copy.components.Add(added);
                RegisterComponent(added);
                map[c] = added;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.CopyLocalFrom(child);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        static bool IsCoreType(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool serializedOnly)
        {
            for (Type t = from.GetType(); t != null && !IsCoreType(t) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if (serializedOnly && !engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    f.SetValue(to, Remap(f.GetValue(from), map, 0));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Remap(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(Remap(item, map, depth + 1));
                }
                return list;
            }
            if (type.IsClass && type != typeof(string) && type.IsSerializable && depth < 6 && type.Assembly != typeof(object).Assembly
                && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        {
                            f.SetValue(copy, Remap(f.GetValue(value), map, depth + 1));
                        }
                    }
                }
                return copy;
            }
            return value;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.owner == (object)owner && which(co))
                {
                    co.done = true;
                    coroutines.Remove(co);
                }
            }
        }

        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    moved = false;
                    co.stack.Clear();
                    co.stack.Push(top);
                }
                if (co.done)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        coroutines.Remove(co);
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitingOn = y;
                co.yieldFrame = Time.frameCount;
                co.yieldPhase = phase;
                if (y is WaitForSeconds w)
                {
                    co.resumeTime = Time.time + w.seconds;
                }
                return;
            }
        }

        static bool Ready(Coroutine co, int now)
        {
            object y = co.waitingOn;
            bool later = Time.frameCount > co.yieldFrame;
            switch (y)
            {
                case WaitForEndOfFrame _:
                    return now == PhaseEndOfFrame && (later || co.yieldPhase != PhaseEndOfFrame);
                case WaitForFixedUpdate _:
                    return now == PhaseFixed && (later || co.yieldPhase == PhaseUpdate);
                case WaitForSeconds _:
                    return now == PhaseUpdate && later && Time.time >= co.resumeTime - 1e-5f;
                case AsyncOperation op:
                    return now == PhaseUpdate && op.isDone;
                case CustomYieldInstruction custom:
                    return now == PhaseUpdate && !custom.keepWaiting;
                case Coroutine other:
                    return now == PhaseUpdate && other.done;
                default:
                    return now == PhaseUpdate && later;
            }
        }

        static void ResumeCoroutines(int now)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (!co.done && Ready(co, now))
                {
                    Advance(co);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Exists(i => i.owner == (object)owner && i.method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in invokes.OrderBy(i => i.time).ToList())
            {
                if (!invokes.Contains(entry) || entry.time > Time.time + 1e-5f)
                {
                    continue;
                }
                if (entry.repeat > 0f)
                {
                    entry.time += entry.repeat;
                }
                else
                {
                    invokes.Remove(entry);
                }
                if (entry.owner.destroyed)
                {
                    invokes.Remove(entry);
                    continue;
                }
                MethodInfo m = FindMethod(entry.owner.GetType(), entry.method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + entry.owner.GetType().Name + "." + entry.method + " couldn't be called.");
                    continue;
                }
                Invoke(entry.owner, m, null);
            }
        }
    }

    public static class Time
    {
        static float step = 1f / 30f;

        public static float timeScale { get; set; } = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        /// <summary>
        /// This stub's deltaTime is always the host's fixed frame step times timeScale, for example
        /// (1/30) × 0.5 ≈ 0.0167. In Unity, deltaTime is the measured duration of the previous
        /// frame, so it varies from frame to frame.
        /// </summary>
        public static float deltaTime { get { return step * timeScale; } }
        public static float unscaledDeltaTime { get { return step; } }
        /// <summary>
        /// In this stub, the setter ignores its value, and the getter returns the frame step scaled
        /// by timeScale. In Unity, fixedDeltaTime is a separate settable interval, 0.02 seconds by
        /// default, and it does not follow the frame rate.
        /// </summary>
        public static float fixedDeltaTime { get { return step * timeScale; } set { } }

        internal static void Advance(float frameStep)
        {
            step = frameStep;
            frameCount++;
            time += step * timeScale;
            unscaledTime += step;
        }

        internal static void Reset()
        {
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }
}
