// Stand-in for the Unity engine (SceneManagement): loads and unloads scenes that the host registered as builders,
// additively and asynchronously with progress.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        internal int handle;

        public string name
        {
            get { return SceneManager.Find(handle)?.name; }
        }

        public bool isLoaded
        {
            get { return SceneManager.Find(handle)?.loaded == true; }
        }

        public bool IsValid()
        {
            return SceneManager.Find(handle) != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return EngineHost.LiveObjects().Where(go => go.transform.parent == null && go.sceneHandle == h).ToArray();
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s.handle == handle;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            public int handle;
            public string name;
            public bool loaded;
            public bool removed;
        }

        class Pending
        {
            public SceneData data;
            public string name;
            public LoadSceneMode mode;
            public bool unload;
            public AsyncOperation operation;
            public int frames;
        }

        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<Pending> pending = new List<Pending>();
        static int nextHandle;
        internal static int activeHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static SceneData Find(int handle)
        {
            return scenes.FirstOrDefault(s => s.handle == handle && !s.removed);
        }

        internal static Scene SceneFromHandle(int handle)
        {
            return new Scene { handle = handle };
        }

        internal static void ResetAll()
        {
            scenes.Clear();
            pending.Clear();
            activeHandle = 0;
        }

        public static int sceneCount
        {
            get { return scenes.Count(s => !s.removed); }
        }

        public static Scene GetSceneAt(int index)
        {
            return SceneFromHandle(scenes.Where(s => !s.removed).ElementAt(index).handle);
        }

        public static Scene GetActiveScene()
        {
            return SceneFromHandle(activeHandle);
        }

        /// <summary>
        /// Only a registered handle is needed, so a scene whose load is still pending can be made
        /// active. Unity throws unless the scene is loaded.
        /// </summary>
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid())
            {
                return false;
            }
            Scene old = GetActiveScene();
            activeHandle = scene.handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            SceneData data = scenes.FirstOrDefault(s => !s.removed && s.name == name);
            return SceneFromHandle(data == null ? 0 : data.handle);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            pending.Add(new Pending { data = Begin(sceneName), name = sceneName, mode = mode, operation = new AsyncOperation(), frames = 99 });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!EngineHost.sceneBuilders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var p = new Pending { data = Begin(sceneName), name = sceneName, mode = mode, operation = new AsyncOperation() };
            pending.Add(p);
            return p.operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Only validity is checked here. Unity refuses to unload the last loaded scene,
            // whereas Unload here drops it and resets activeHandle to 0.
            if (!scene.IsValid())
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            // The unload is queued by name, so with two loaded scenes of that name Unload removes
            // the first one found, not necessarily the Scene passed in, as Unity would.
            var p = new Pending { name = scene.name, unload = true, operation = new AsyncOperation() };
            pending.Add(p);
            return p.operation;
        }

        internal static void Tick()
        {
            foreach (Pending p in pending.ToList())
            {
                p.frames++;
                if (p.unload)
                {
                    pending.Remove(p);
                    Unload(p.name);
                    p.operation.SetDone();
                    continue;
                }
                // Progress is counted in Ticks rather than real loading work as in Unity. Ticks 1,
                // 2 and 3 give 0.3, 0.6 and 0.9, and the third Tick finishes the load when
                // activation is allowed.
                p.operation.SetProgress(Mathf.Min(0.9f, p.frames * 0.3f));
                if (p.frames >= 3 && p.operation.allowSceneActivation)
                {
                    pending.Remove(p);
                    Load(p.data, p.mode);
                    p.operation.SetDone();
                }
            }
        }

        static void Unload(string name)
        {
            SceneData data = scenes.FirstOrDefault(s => s.loaded && !s.removed && s.name == name);
            if (data == null)
            {
                return;
            }
            EngineHost.Record("scene", "unload " + name);
            foreach (GameObject go in EngineHost.AllObjects())
            {
                if (!go.destroyed && go.transform.parent == null && go.sceneHandle == data.handle && !go.dontDestroy)
                {
                    EngineHost.DestroyNow(go);
                }
            }
            data.loaded = false;
            data.removed = true;
            if (activeHandle == data.handle)
            {
                SceneData next = scenes.FirstOrDefault(s => s.loaded && !s.removed);
                activeHandle = next == null ? 0 : next.handle;
            }
            sceneUnloaded?.Invoke(SceneFromHandle(data.handle));
        }

        // A scene counts as valid from the moment its load is asked for, as in Unity.
        static SceneData Begin(string name)
        {
            var data = new SceneData { handle = ++nextHandle, name = name };
            scenes.Add(data);
            return data;
        }

        static void Load(SceneData data, LoadSceneMode mode)
        {
            string name = data.name;
            if (!EngineHost.sceneBuilders.TryGetValue(name, out Action build))
            {
                data.removed = true;
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData old in scenes.Where(s => s.loaded && !s.removed).ToList())
                {
                    Unload(old.name);
                }
            }
            data.loaded = true;
            if (mode == LoadSceneMode.Single || activeHandle == 0)
            {
                activeHandle = data.handle;
            }
            EngineHost.Record("scene", "load " + name + (mode == LoadSceneMode.Additive ? " (additive)" : ""));
            EngineHost.buildingScene = data.handle;
            EngineHost.suspendDepth++;
            try
            {
                build();
            }
            finally
            {
                EngineHost.suspendDepth--;
                EngineHost.buildingScene = 0;
            }
            EngineHost.ResumeSuspended(data.handle);
            sceneLoaded?.Invoke(SceneFromHandle(data.handle), mode);
        }
    }
}
