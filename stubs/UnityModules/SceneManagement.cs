// Stand-in for the engine's scene management (UnityEngine.SceneManagement: Scene, SceneManager), written from this project's callers.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// A scene. The headless engine has one, always loaded: its root GameObjects are the live objects without a
    /// parent, except those kept with DontDestroyOnLoad.
    /// </summary>
    public struct Scene
    {
        private readonly bool m_Valid;

        internal Scene(bool valid)
        {
            m_Valid = valid;
        }

        public bool isLoaded => m_Valid;

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            if (!m_Valid)
            {
                return roots.ToArray();
            }

            foreach (var root in Engine.roots)
            {
                var go = root.gameObject;
                if (!Object.IsNull(go) && !go.dontDestroyOnLoad)
                {
                    roots.Add(go);
                }
            }

            return roots.ToArray();
        }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(true);
    }
}
