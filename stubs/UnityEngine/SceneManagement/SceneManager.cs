// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): loads the scenes that the host registers
// as code (StandIn.Engine.RegisterScene). As in Unity, LoadScene takes effect at the start of the next frame: it
// destroys what is not kept with DontDestroyOnLoad, builds the scene and raises sceneLoaded. LoadSceneAsync does
// the same a few frames later.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal sealed class SceneRecord
        {
            public int Handle;
            public string Name;
            public string Path;
        }

        private static readonly List<(string Name, Action Build)> _registered = new List<(string, Action)>();
        private static readonly Dictionary<int, SceneRecord> _records = new Dictionary<int, SceneRecord>();
        private static readonly List<AsyncOperation> _pending = new List<AsyncOperation>();
        private static int _nextHandle;
        private static readonly SceneRecord _keptOnLoad = Add("DontDestroyOnLoad", "");
        private static SceneRecord _active = Add("", "");
        private static readonly List<SceneRecord> _loaded = new List<SceneRecord> { _active };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Before the first load, the active scene is an untitled one (build index -1), as at Unity's start.</summary>
        public static Scene GetActiveScene() => new Scene(_active.Handle);

        public static Scene GetSceneAt(int index) => new Scene(_loaded[index].Handle);

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode)?.LoadNextFrame();
        }

        /// <summary>Null (with an error logged, as Unity does) when no scene is registered under that name or path.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            int index = _registered.FindIndex(s => s.Name == sceneName || PathOf(s.Name) == sceneName
                || System.IO.Path.GetFileNameWithoutExtension(sceneName ?? "") == s.Name);
            if (index < 0)
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been registered.");
                return null;
            }

            return Queue(index, mode);
        }

        internal static SceneRecord Record(int handle) => _records.TryGetValue(handle, out SceneRecord record) ? record : null;

        /// <summary>
        /// The scene of a GameObject (for GameObject.scene): none for a prefab template, the DontDestroyOnLoad scene
        /// for what is kept on load, else the active scene.
        /// </summary>
        internal static Scene SceneOf(GameObject go)
        {
            if (StandIn.Engine.InPrefab(go))
            {
                return default;
            }

            return new Scene(go.transform.root.gameObject.KeepOnLoad ? _keptOnLoad.Handle : _active.Handle);
        }

        internal static void Register(string name, Action build)
        {
            int index = _registered.FindIndex(s => s.Name == name);
            if (index >= 0)
            {
                _registered[index] = (name, build);
            }
            else
            {
                _registered.Add((name, build));
            }
        }

        /// <summary>At the start of each frame: moves each pending load on, in the order they were asked for.</summary>
        internal static void AdvanceLoads()
        {
            foreach (var op in _pending.ToArray())
            {
                if (op.Advance())
                {
                    _pending.Remove(op);
                }
            }
        }

        private static AsyncOperation Queue(int index, LoadSceneMode mode)
        {
            var op = new AsyncOperation(() => Load(index, mode));
            _pending.Add(op);
            return op;
        }

        private static string PathOf(string name) => "Assets/Scenes/" + name + ".unity";

        private static SceneRecord Add(string name, string path)
        {
            var record = new SceneRecord { Handle = ++_nextHandle, Name = name, Path = path };
            _records[record.Handle] = record;
            return record;
        }

        private static void Load(int index, LoadSceneMode mode)
        {
            var (name, build) = _registered[index];
            if (mode == LoadSceneMode.Single)
            {
                StandIn.Engine.DestroySceneObjects();
                foreach (var old in _loaded)
                {
                    _records.Remove(old.Handle);
                }

                _loaded.Clear();

                StandIn.Engine.MarkLevelLoaded();
            }

            var record = Add(name, PathOf(name));
            _loaded.Add(record);
            if (mode == LoadSceneMode.Single)
            {
                _active = record;
            }

            if (build != null)
            {
                StandIn.Engine.Build(build);
            }

            sceneLoaded?.Invoke(new Scene(record.Handle), mode);
        }
    }
}
