// Stand-in for UnityEngine.SceneManagement: scenes are built by the builders the host registers per build index.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        static int pendingIndex = -1;
        static AsyncOperation pending;

        public static int activeSceneIndex { get; private set; } = -1;

        public static void RegisterBuilder(int buildIndex, Action builder) { builders[buildIndex] = builder; }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            pendingIndex = sceneBuildIndex;
            pending = new AsyncOperation();
            return pending;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            // Unity finishes a LoadScene call in the next frame, while here the old root objects
            // are destroyed and the new scene is built at once.
            foreach (var g in Engine.objects.Where(g => g.transform.parent == null && !g.keep).ToArray()) Object.DestroyImmediate(g);
            activeSceneIndex = sceneBuildIndex;
            builders[sceneBuildIndex]();
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            var op = pending;
            pending = null;
            LoadScene(pendingIndex);
            op.isDone = true;
        }

        internal static void Reset()
        {
            pending = null;
            activeSceneIndex = -1;
        }
    }
}
