// Stand-in for the studio framework's screen view (Scaffold.UIScreens.IUIScreenView, UIScreenView), written from this project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scaffold.UIScreens
{
    /// <summary>A screen as its event handlers see it.</summary>
    public interface IUIScreenView
    {
    }

    /// <summary>
    /// A screen that the screen manager shows, focuses, unfocuses and hides. Its ID is its GameObject's name. It
    /// joins the screen manager's list when it wakes, and then hides itself (GameObject inactive) until opened:
    /// showing activates the GameObject and raises <see cref="Showing"/>; hiding raises <see cref="Hidden"/> and
    /// deactivates it. The top screen of the manager's stack is the focused one. The content of a screen wakes at its
    /// first show and starts before the next Update, so that first show (and focus) is raised then, after the content's
    /// Start, as the content expects.
    /// </summary>
    public class UIScreenView : MonoBehaviour, IUIScreenView
    {
        private static readonly List<UIScreenView> s_Screens = new List<UIScreenView>();

        public event Action<IUIScreenView> Showing;
        public event Action<IUIScreenView> Focused;
        public event Action<IUIScreenView> Unfocused;
        public event Action<IUIScreenView> Hidden;

        public bool IsShown { get; private set; }

        internal bool IsFocused { get; private set; }

        internal string ID => name;

        private bool m_ContentStarted;

        /// <summary>The live screen with this ID, or null.</summary>
        internal static UIScreenView Find(string id)
        {
            s_Screens.RemoveAll(s => s == null);
            return s_Screens.Find(s => s.ID == id);
        }

        internal void Show()
        {
            if (IsShown) return;
            IsShown = true;
            // Activating first wakes the screen's content, so the views on it are subscribed before Showing.
            gameObject.SetActive(true);
            if (m_ContentStarted) Showing?.Invoke(this);
        }

        internal void Focus()
        {
            if (IsFocused) return;
            IsFocused = true;
            if (m_ContentStarted) Focused?.Invoke(this);
        }

        internal void Unfocus()
        {
            if (!IsFocused) return;
            IsFocused = false;
            Unfocused?.Invoke(this);
        }

        internal void Hide()
        {
            if (!IsShown) return;
            Unfocus();
            IsShown = false;
            Hidden?.Invoke(this);
            gameObject.SetActive(false);
        }

        private void Awake()
        {
            if (!s_Screens.Contains(this)) s_Screens.Add(this);

            // Screens start closed; the screen manager opens them.
            if (!IsShown) gameObject.SetActive(false);
        }

        private void Update()
        {
            if (m_ContentStarted) return;
            m_ContentStarted = true;
            if (IsShown) Showing?.Invoke(this);
            if (IsFocused) Focused?.Invoke(this);
        }

        private void OnDestroy()
        {
            s_Screens.Remove(this);
        }
    }
}
