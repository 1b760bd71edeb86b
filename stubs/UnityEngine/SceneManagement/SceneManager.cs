// Stand-in for UnityEngine.SceneManagement (engine stand-in). Scene files are not here: the host gives a scene's
// content as a builder (SetContent); a scene without one loads empty. A load asked for in a frame happens at the start
// of the next, and is logged by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal int handle;

        internal Scene(int handle)
        {
            this.handle = handle;
        }

        SceneManager.SceneData Data
        {
            get { return SceneManager.Find(handle); }
        }

        public string name
        {
            get { return Data != null ? Data.Name : null; }
        }

        public string path
        {
            get { return Data != null ? Data.Path : null; }
        }

        public bool isLoaded
        {
            get { return Data != null && Data.Loaded; }
        }

        public int buildIndex
        {
            // Every scene gives -1 here. In Unity, -1 means a scene not listed in the build
            // settings.
            get { return -1; }
        }

        public bool IsValid()
        {
            return Data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in PlayerLoop.AllGameObjects())
                if (go.transform.parent == null && go.ownScene.handle == handle)
                    roots.Add(go);
            return roots.ToArray();
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return a.handle == b.handle;
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return a.handle != b.handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).handle == handle;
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
            public int Handle;
            public string Name;
            public string Path;
            public bool Loaded;
        }

        class Request
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        static readonly Dictionary<string, Action> contents = new Dictionary<string, Action>();
        static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly List<Request> requests = new List<Request>();
        static SceneData dontDestroy;
        static SceneData active;
        static SceneData building;
        static int nextHandle;

        static SceneManager()
        {
            Reset();
        }

        internal static void Reset()
        {
            scenes.Clear();
            requests.Clear();
            contents.Clear();
            building = null;
            dontDestroy = new SceneData { Handle = ++nextHandle, Name = "DontDestroyOnLoad", Path = "", Loaded = true };
            active = Create("boot");
        }

        static SceneData Create(string name)
        {
            SceneData data = new SceneData { Handle = ++nextHandle, Name = name.Substring(name.LastIndexOf('/') + 1), Path = "Assets/" + name + ".unity", Loaded = true };
            scenes.Add(data);
            return data;
        }

        internal static SceneData Find(int handle)
        {
            if (dontDestroy != null && handle == dontDestroy.Handle)
                return dontDestroy;
            return scenes.Find(s => s.Handle == handle);
        }

        internal static Scene SceneForNewObjects
        {
            get { return new Scene((building ?? active).Handle); }
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            root.ownScene = new Scene(dontDestroy.Handle);
        }

        /// <summary>The host's part: what a scene holds, built when the scene loads.</summary>
        public static void SetContent(string sceneName, Action build)
        {
            contents[sceneName] = build;
        }

        internal static bool HasContent(string sceneName)
        {
            foreach (string key in contents.Keys)
                if (key == sceneName || key.Substring(key.LastIndexOf('/') + 1) == sceneName)
                    return true;
            return false;
        }

        public static int sceneCount
        {
            get { return scenes.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(scenes[index].Handle);
        }

        public static Scene GetActiveScene()
        {
            return new Scene(active.Handle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = scenes.Find(s => s.Handle == scene.handle);
            if (data == null)
                throw new ArgumentException("SceneManager.SetActiveScene failed; scene is not loaded and therefore cannot be set active");
            active = data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in scenes)
                if (s.Name == name || s.Path == "Assets/" + name + ".unity")
                    return new Scene(s.Handle);
            return new Scene(0);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            requests.Add(new Request { Name = sceneName, Mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            requests.Add(new Request { Name = sceneName, Mode = mode, Operation = op });
            return op;
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(string sceneName)
        {
            return UnloadScene(GetSceneByName(sceneName));
        }

        [Obsolete("Use SceneManager.UnloadSceneAsync.")]
        public static bool UnloadScene(Scene scene)
        {
            SceneData data = scenes.Find(s => s.Handle == scene.handle);
            if (data == null)
                return false;
            Unload(data);
            return true;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // Unloads at once and returns an operation that is already done, even for a name that
            // matches no loaded scene. Unity's unload finishes over later frames.
            AsyncOperation op = new AsyncOperation();
            SceneData data = scenes.Find(s => s.Handle == GetSceneByName(sceneName).handle);
            if (data != null)
                Unload(data);
            op.Complete();
            return op;
        }

        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // Only records the scene on the object, without Unity's checks that the object is a
            // root and that the scene is loaded.
            go.ownScene = scene;
        }

        static void Unload(SceneData data)
        {
            foreach (GameObject root in new Scene(data.Handle).GetRootGameObjects())
                PlayerLoop.DestroyNow(root);
            data.Loaded = false;
            scenes.Remove(data);
            if (active == data && scenes.Count > 0)
                active = scenes[0];
            Debug.Log("Unloaded scene " + data.Path);
        }

        internal static void ProcessLoads()
        {
            foreach (Request r in requests.ToArray())
            {
                if (r.Operation != null && !r.Operation.allowSceneActivation)
                {
                    r.Operation.progress = 0.9f;
                    continue;
                }
                requests.Remove(r);
                foreach (string key in contents.Keys)
                    if (key.Substring(key.LastIndexOf('/') + 1) == r.Name)
                        r.Name = key;
                if (r.Mode == LoadSceneMode.Single)
                    foreach (SceneData s in scenes.ToArray())
                        Unload(s);
                SceneData data = Create(r.Name);
                if (r.Mode == LoadSceneMode.Single || scenes.Count == 1)
                    active = data;
                Action build;
                Debug.Log("Loaded scene " + r.Name + (contents.TryGetValue(r.Name, out build) ? "" : " (empty)"));
                if (build != null)
                {
                    building = data;
                    try
                    {
                        build();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                    building = null;
                }
                if (r.Operation != null)
                    r.Operation.Complete();
            }
        }
    }
}
