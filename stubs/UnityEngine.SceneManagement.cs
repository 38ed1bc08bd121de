// Stand-in for UnityEngine.SceneManagement: scenes are builders the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static readonly List<(AsyncOperation op, string scene)> Pending = new List<(AsyncOperation, string)>();
        private static string _active = "";

        /// <summary>Host API: <paramref name="build"/> creates the scene's objects; Awake/OnEnable run after it returns.</summary>
        public static void Register(string sceneName, Action build) => Builders[sceneName] = build;

        public static Scene GetActiveScene() => new Scene { name = _active };

        /// <summary>Destroys every object not kept by DontDestroyOnLoad (OnDestroy now), then builds the scene.</summary>
        public static void LoadScene(string sceneName)
        {
            if (!Builders.TryGetValue(sceneName ?? "", out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered");
                return;
            }

            _active = sceneName;
            PlayerLoop.LoadScene(build);
        }

        /// <summary>Progress reaches 0.9 on the next frame; the load happens on a later frame once activation is allowed.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Builders.ContainsKey(sceneName ?? ""))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered");
                return null;
            }

            var op = new AsyncOperation();
            Pending.Add((op, sceneName));
            return op;
        }

        internal static void EngineTick()
        {
            foreach ((AsyncOperation op, string scene) in Pending.ToArray())
            {
                if (op.progress < 0.9f)
                {
                    op.progress = 0.9f;
                }
                else if (op.allowSceneActivation)
                {
                    Pending.Remove((op, scene));
                    LoadScene(scene);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
        }

        internal static void Reset()
        {
            Pending.Clear();
            _active = "";
        }
    }
}
