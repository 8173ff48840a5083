// Stand-in for Unity: UnityEngine.SceneManagement.SceneManager over a registry of scene builders (name -> Action) that the
// Player fills: the engine's scene files are not here, so a builder creates a scene's root objects in code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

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

        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded
        {
            get
            {
                int h = handle;
                return h != 0 && SceneManager.Loaded.Any(s => s.handle == h);
            }
        }
        public bool IsValid() => handle != 0;

        public GameObject[] GetRootGameObjects()
        {
            int h = handle;
            return GameObject.All.Where(go => go && go.transform.parent == null && go.scene.handle == h).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override bool Equals(object obj) => obj is Scene s && s.handle == handle;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        private static readonly List<(string name, Action build)> Registry = new List<(string, Action)>();
        private static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> PendingLoads = new List<(int, LoadSceneMode, AsyncOperation)>();
        private static readonly List<Component> CreatedWhileLoading = new List<Component>();
        private static int _nextHandle = 1;
        private static Scene _active;
        private static Scene _loading;

        internal static readonly List<Scene> Loaded = new List<Scene>();
        internal static readonly List<MonoBehaviour> DeferredActivations = new List<MonoBehaviour>();
        internal static int SuspendActivation;
        internal static Scene DontDestroyOnLoadScene = new Scene { handle = -1, name = "DontDestroyOnLoad", buildIndex = -1 };

        internal static bool DeferActivation => SuspendActivation > 0 || _loading.handle != 0;
        internal static Scene SceneForNewObjects => _loading.handle != 0 ? _loading : _active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCount => Loaded.Count;

        /// <summary>Stand-in API: adds a scene to the build list; its build index is its place in the list.</summary>
        public static void RegisterScene(string name, Action build)
        {
            Registry.RemoveAll(r => r.name == name);
            Registry.Add((name, build));
        }

        public static Scene GetActiveScene() => _active;
        public static Scene GetSceneAt(int index) => Loaded[index];
        public static Scene GetSceneByName(string name) => Loaded.FirstOrDefault(s => s.name == name);

        /// <summary>Loads at the start of the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(IndexOf(sceneName), mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneBuildIndex, mode);
        /// <summary>
        /// The async loads join the same queue as LoadScene and finish together when
        /// ProcessPendingLoads runs, whereas Unity spreads an async load over frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(IndexOf(sceneName), mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneBuildIndex, mode);

        public static AsyncOperation UnloadSceneAsync(string sceneName) => Unload(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => Unload(Loaded.FirstOrDefault(s => s.buildIndex == sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => Unload(scene);

        private static int IndexOf(string name)
        {
            int index = Registry.FindIndex(r => r.name == name);
            // An unknown scene name throws here, whereas Unity logs this error and loads nothing.
            if (index < 0) throw new ArgumentException($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
            return index;
        }

        private static AsyncOperation Queue(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= Registry.Count) throw new ArgumentException($"Scene with build index {index} is not in the build settings.");
            var op = new AsyncOperation();
            PendingLoads.Add((index, mode, op));
            return op;
        }

        internal static void ProcessPendingLoads()
        {
            while (PendingLoads.Count > 0)
            {
                var (index, mode, op) = PendingLoads[0];
                PendingLoads.RemoveAt(0);
                Load(index, mode);
                op.Complete();
            }
        }

        private static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (Scene old in Loaded.ToArray()) Unload(old);
            }
            var scene = new Scene { handle = _nextHandle++, name = Registry[index].name, buildIndex = index };
            Loaded.Add(scene);
            if (mode == LoadSceneMode.Single || _active.handle == 0) _active = scene;

            Scene outer = _loading;
            _loading = scene;
            try
            {
                Registry[index].build();
                for (int i = 0; i < CreatedWhileLoading.Count; i++)
                {
                    if (CreatedWhileLoading[i]) SerializedFields.FillReferences(CreatedWhileLoading[i]);
                }
            }
            finally
            {
                CreatedWhileLoading.Clear();
                _loading = outer;
            }
            ActivateDeferred();
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void OnComponentCreated(Component c)
        {
            if (_loading.handle != 0 && SerializedFields.IsProjectComponent(c)) CreatedWhileLoading.Add(c);
        }

        private static void ActivateDeferred()
        {
            if (DeferActivation) return;
            var pending = DeferredActivations.ToArray();
            DeferredActivations.Clear();
            foreach (MonoBehaviour mb in pending)
            {
                if (mb && mb.gameObject.activeInHierarchy) mb.Activated();
            }
        }

        private static AsyncOperation Unload(Scene scene)
        {
            var op = new AsyncOperation();
            if (!scene.isLoaded)
            {
                op.Complete();
                return op;
            }
            // The unload happens at once: the roots are destroyed and the operation completes
            // before it is returned, whereas Unity finishes an unload on a later frame and raises
            // sceneUnloaded, an event this stub does not have.
            foreach (GameObject root in scene.GetRootGameObjects()) root.DestroyNow();
            Loaded.RemoveAll(s => s.handle == scene.handle);
            if (_active.handle == scene.handle) _active = Loaded.FirstOrDefault();
            op.Complete();
            return op;
        }

        internal static void Reset()
        {
            Registry.Clear();
            Loaded.Clear();
            PendingLoads.Clear();
            DeferredActivations.Clear();
            CreatedWhileLoading.Clear();
            SuspendActivation = 0;
            _active = default;
            _loading = default;
        }
    }
}
