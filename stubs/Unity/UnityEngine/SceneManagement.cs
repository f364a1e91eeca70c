// Stand-in for UnityEngine.SceneManagement: scenes are not written, so a scene is what the start registered
// under its name (SceneManager.Register): loading it runs that builder, unloading destroys what it made.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get; internal set; }
        public bool IsValid() => name != null;
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Func<IEnumerable<GameObject>>> builders = new();
        static readonly Dictionary<string, List<GameObject>> loaded = new();
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        /// <summary>Says what a scene holds: the builder makes its root objects when it loads.</summary>
        public static void Register(string name, Func<IEnumerable<GameObject>> build) => builders[name] = build;
        public static Scene GetSceneByName(string name) => new() { name = name, isLoaded = loaded.ContainsKey(name) };

        public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => Load(name, mode);
        static void Load(string name, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(name, out var build)) { Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been registered."); return; }
            var roots = new List<GameObject>();
            Player.Load(() => roots.AddRange(build()));
            loaded[name] = roots;
            sceneLoaded?.Invoke(GetSceneByName(name), mode);
        }
        public static bool UnloadScene(string name) { Unload(name); return true; }
        static void Unload(string name)
        {
            if (!loaded.Remove(name, out var roots)) return;
            foreach (var go in roots) Object.Destroy(go);
            sceneUnloaded?.Invoke(new Scene { name = name });
        }
    }
}
