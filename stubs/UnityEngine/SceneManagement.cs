// Stand-in for Unity's SceneManagement: scenes built by the host's registered builds, loaded additively or singly, unloaded by destroying their objects.
using System;
using System.Collections.Generic;
using StubEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    internal sealed class SceneData
    {
        private static int nextHandle;

        internal readonly int handle = ++nextHandle;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal string name;
        internal int buildIndex;
        internal bool loaded;
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public bool isLoaded => data != null && data.loaded;

        public bool IsValid()
        {
            return data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            // An invalid scene gives an empty array here, where Unity throws.
            return data != null ? data.roots.ToArray() : new GameObject[0];
        }

        public static bool operator ==(Scene a, Scene b)
        {
            return ReferenceEquals(a.data, b.data);
        }

        public static bool operator !=(Scene a, Scene b)
        {
            return !ReferenceEquals(a.data, b.data);
        }

        public override bool Equals(object other)
        {
            return other is Scene s && s == this;
        }

        public override int GetHashCode()
        {
            return data != null ? data.handle : 0;
        }
    }

    /// <summary>
    /// LoadScene builds at once; LoadSceneAsync and UnloadSceneAsync take effect at the start of the next frame.
    /// The first scene loaded becomes the active one; Single mode unloads the others first and becomes active.
    /// </summary>
    public static class SceneManager
    {
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly List<KeyValuePair<AsyncOperation, Action>> pending = new List<KeyValuePair<AsyncOperation, Action>>();
        private static SceneData active;
        private static SceneData building;
        private static SceneData dontDestroy;

        internal static SceneData SceneForNewObjects => building ?? active;

        internal static SceneData DontDestroyScene
        {
            get
            {
                if (dontDestroy == null)
                {
                    dontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
                }
                return dontDestroy;
            }
        }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(loaded[index]);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.loaded || !loaded.Contains(scene.data))
            {
                return false;
            }
            active = scene.data;
            return true;
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return new Scene(loaded.Find(s => s.buildIndex == buildIndex));
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(loaded.Find(s => s.name == name));
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            // Unlike Unity, which finishes LoadScene in the next frame, this builds the scene
            // before returning. Code after the call already sees the new objects, and in Single
            // mode the old scenes are already destroyed.
            Load(sceneBuildIndex, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!Engine.sceneBuilds.ContainsKey(sceneBuildIndex))
            {
                Console.Error.WriteLine("[engine] Scene with build index " + sceneBuildIndex + " is not registered");
                return null;
            }
            return Queue(() => Load(sceneBuildIndex, mode));
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData data = scene.data;
            if (data == null || !data.loaded)
            {
                return null;
            }
            // Nothing stops the last loaded scene from being unloaded, unlike Unity, which refuses
            // that. When it goes, Unload leaves no active scene, so new objects get no scene until
            // the next load.
            return Queue(() => Unload(data));
        }

        private static AsyncOperation Queue(Action work)
        {
            AsyncOperation op = new AsyncOperation();
            pending.Add(new KeyValuePair<AsyncOperation, Action>(op, work));
            return op;
        }

        internal static void RunPending()
        {
            KeyValuePair<AsyncOperation, Action>[] batch = pending.ToArray();
            pending.Clear();
            foreach (KeyValuePair<AsyncOperation, Action> p in batch)
            {
                p.Value();
                p.Key.Complete();
            }
        }

        private static void Load(int buildIndex, LoadSceneMode mode)
        {
            if (!Engine.sceneBuilds.TryGetValue(buildIndex, out KeyValuePair<string, Action> entry))
            {
                Console.Error.WriteLine("[engine] Scene with build index " + buildIndex + " is not registered");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in loaded.ToArray())
                {
                    Unload(s);
                }
            }
            SceneData data = new SceneData { name = entry.Key, buildIndex = buildIndex, loaded = true };
            loaded.Add(data);
            if (active == null || mode == LoadSceneMode.Single)
            {
                active = data;
            }
            SceneData outer = building;
            building = data;
            Lifecycle.BeginBuild();
            try
            {
                entry.Value();
            }
            finally
            {
                building = outer;
                foreach (GameObject root in data.roots.ToArray())
                {
                    Lifecycle.ActivateTree(root);
                }
                Lifecycle.EndBuild();
            }
        }

        private static void Unload(SceneData data)
        {
            if (!data.loaded)
            {
                return;
            }
            foreach (GameObject root in data.roots.ToArray())
            {
                Lifecycle.DestroyNow(root);
            }
            data.loaded = false;
            loaded.Remove(data);
            if (active == data)
            {
                active = loaded.Count > 0 ? loaded[0] : null;
            }
        }

        /// <summary>
        /// Every object of the loaded scenes (then DontDestroyOnLoad), depth-first in hierarchy order.
        /// </summary>
        internal static List<GameObject> AllSceneObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (SceneData s in loaded)
            {
                foreach (GameObject root in s.roots)
                {
                    AddTree(root.transform, list);
                }
            }
            if (dontDestroy != null)
            {
                foreach (GameObject root in dontDestroy.roots)
                {
                    AddTree(root.transform, list);
                }
            }
            return list;
        }

        private static void AddTree(Transform t, List<GameObject> list)
        {
            list.Add(t.go);
            foreach (Transform child in t.children)
            {
                AddTree(child, list);
            }
        }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Only isDone is kept. There is no progress, completed event or allowSceneActivation, so a
    /// queued load or unload runs in full when RunPending reaches it.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        internal void Complete()
        {
            isDone = true;
        }
    }
}
