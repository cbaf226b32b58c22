// Stand-in for the studio framework's named UI animation player (Scaffold.UI.UIAnimations), written from this project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>
    /// Plays named actions ("Show", "Start", ...). The stand-in has no keyframes: an action lasts the set duration
    /// (unscaled time) while the element is active, then its completion callback runs. An instant action completes at
    /// once.
    /// </summary>
    public class UIAnimations : MonoBehaviour
    {
        [SerializeField] private float m_Duration = 0.5f;

        private sealed class Playing
        {
            public string Action;
            public float Remaining;
            public Action OnComplete;
        }

        private readonly List<Playing> m_Playing = new List<Playing>();

        public void PlayAction(string actionName, bool instant = false, Action onComplete = null)
        {
            // A new run of an action replaces the one still playing; the replaced one does not complete.
            m_Playing.RemoveAll(p => p.Action == actionName);

            if (instant || m_Duration <= 0f)
            {
                onComplete?.Invoke();
                return;
            }

            m_Playing.Add(new Playing { Action = actionName, Remaining = m_Duration, OnComplete = onComplete });
        }

        private void Update()
        {
            if (m_Playing.Count == 0) return;

            foreach (var playing in m_Playing.ToArray())
            {
                playing.Remaining -= Time.unscaledDeltaTime;
                if (playing.Remaining <= 0f && m_Playing.Remove(playing))
                {
                    playing.OnComplete?.Invoke();
                }
            }
        }
    }
}
