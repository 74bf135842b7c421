// Stand-in for the Unity engine's SceneManager (not the engine): scenes are builders the host registers; a load destroys the roots not kept and runs the builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        private static int? pending;
        private static int activeIndex = -1;

        /// <summary>Stand-in only: the host registers the builder of a scene.</summary>
        public static void Register(int buildIndex, Action build, string name = null)
        {
            builders[buildIndex] = build;
            names[buildIndex] = name ?? ("Scene" + buildIndex);
        }

        public static Scene GetActiveScene() =>
            new Scene { buildIndex = activeIndex, name = names.TryGetValue(activeIndex, out string n) ? n : "" };

        /// <summary>During a frame: at the end of that frame (after the destroys); otherwise at once.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!builders.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " couldn't be loaded because it has not been registered");
                return;
            }
            if (Engine.InFrame)
            {
                pending = sceneBuildIndex;
            }
            else
            {
                Load(sceneBuildIndex);
            }
        }

        internal static void LoadPending()
        {
            if (pending.HasValue)
            {
                int index = pending.Value;
                pending = null;
                Load(index);
            }
        }

        private static void Load(int index)
        {
            foreach (GameObject root in Engine.Roots())
            {
                if (!root.keepOnLoad)
                {
                    Engine.DestroyNow(root);
                }
            }
            Engine.Sweep();
            activeIndex = index;
            Engine.BeginBuild();
            try
            {
                builders[index]();
            }
            finally
            {
                Engine.EndBuild();
            }
        }

        // Engine.Reset: the builders are kept.
        internal static void Reset()
        {
            pending = null;
            activeIndex = -1;
        }
    }
}
