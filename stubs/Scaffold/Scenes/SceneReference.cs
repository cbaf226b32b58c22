// Stand-in for the studio framework's scene reference (Scaffold.Scenes.SceneReference), written from this project's callers.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Scaffold.Scenes
{
    /// <summary>
    /// A reference to a scene by name. The headless engine holds every object in its one scene, so a named
    /// reference is that scene; an unnamed one refers to no scene (not loaded).
    /// </summary>
    [Serializable]
    public class SceneReference
    {
        [SerializeField] string m_SceneName = "";

        public Scene Scene => string.IsNullOrEmpty(m_SceneName) ? default : SceneManager.GetActiveScene();
    }
}
