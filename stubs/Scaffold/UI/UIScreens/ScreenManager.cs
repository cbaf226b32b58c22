// Stand-in for the studio framework's screen manager service (Scaffold.UIScreens.IScreenManager and its implementation), written from this project's callers.
using System.Collections.Generic;
using UnityEngine;

namespace Scaffold.UIScreens
{
    public interface IScreenManager
    {
        void OpenScreen(string id, bool autoAddBack = false);
        void OpenModal(UIScreenView modal);
        void Close();
        void Close(UIScreenView screen);
        void CloseAll();
    }

    /// <summary>
    /// The screen service: registers itself as <see cref="IScreenManager"/> while it lives and keeps a stack of
    /// open screens. The top screen is shown and focused; a modal shows over the screens beneath it (they stay
    /// shown, unfocused), while a plain screen replaces them (they are hidden until it closes).
    /// </summary>
    public class ScreenManager : MonoBehaviour, IScreenManager
    {
        private readonly struct Entry
        {
            public readonly UIScreenView Screen;
            public readonly bool IsModal;

            public Entry(UIScreenView screen, bool isModal)
            {
                Screen = screen;
                IsModal = isModal;
            }
        }

        private readonly List<Entry> m_Stack = new List<Entry>();
        private UIScreenView m_Focused;
        private List<UIScreenView> m_Shown = new List<UIScreenView>();

        /// <param name="id">The screen's ID (its GameObject's name).</param>
        /// <param name="autoAddBack">
        /// True pushes the screen over the open ones, so <see cref="Close()"/> goes back to them; false makes it
        /// the only open screen.
        /// </param>
        public void OpenScreen(string id, bool autoAddBack = false)
        {
            var screen = UIScreenView.Find(id);
            if (screen == null)
            {
                Log.Warning($"ScreenManager: no screen '{id}'.");
                return;
            }

            Remove(screen);
            if (!autoAddBack) m_Stack.Clear();
            m_Stack.Add(new Entry(screen, false));
            Apply();
        }

        public void OpenModal(UIScreenView modal)
        {
            if (modal == null) return;

            Remove(modal);
            m_Stack.Add(new Entry(modal, true));
            Apply();
        }

        /// <summary>Closes the top screen; the one beneath it becomes the shown, focused one.</summary>
        public void Close()
        {
            Prune();
            if (m_Stack.Count == 0) return;

            m_Stack.RemoveAt(m_Stack.Count - 1);
            Apply();
        }

        public void Close(UIScreenView screen)
        {
            if (screen == null) return;

            Remove(screen);
            Apply();
        }

        public void CloseAll()
        {
            m_Stack.Clear();
            Apply();
        }

        private void Remove(UIScreenView screen)
        {
            m_Stack.RemoveAll(e => e.Screen == screen);
        }

        private void Prune()
        {
            m_Stack.RemoveAll(e => e.Screen == null);
        }

        /// <summary>
        /// Brings the screens in line with the stack: the top one and the ones beneath it down to the first plain
        /// screen are shown, everything else is hidden, and the top one is focused. Events run in the order
        /// unfocus, hide (top down), show (bottom up), focus.
        /// </summary>
        private void Apply()
        {
            Prune();

            var visible = new List<UIScreenView>();
            for (int i = m_Stack.Count - 1; i >= 0; --i)
            {
                visible.Add(m_Stack[i].Screen);
                if (!m_Stack[i].IsModal) break;
            }

            var top = m_Stack.Count > 0 ? m_Stack[m_Stack.Count - 1].Screen : null;

            if (m_Focused != null && m_Focused != top)
            {
                m_Focused.Unfocus();
            }

            // Every open screen that is no longer visible, plus any closed screen still showing.
            var toHide = new List<UIScreenView>();
            for (int i = m_Stack.Count - 1; i >= 0; --i)
            {
                var screen = m_Stack[i].Screen;
                if (!visible.Contains(screen) && screen.IsShown) toHide.Add(screen);
            }
            foreach (var screen in m_Shown)
            {
                if (screen != null && screen.IsShown && !visible.Contains(screen) && !toHide.Contains(screen)) toHide.Add(screen);
            }
            foreach (var screen in toHide)
            {
                screen.Hide();
            }

            for (int i = visible.Count - 1; i >= 0; --i)
            {
                visible[i].Show();
            }

            if (top != null)
            {
                top.Focus();
            }

            m_Focused = top;
            m_Shown = visible;
        }

        private void Awake()
        {
            Services.Register<IScreenManager>(this);
        }

        private void OnDestroy()
        {
            Services.Unregister<IScreenManager>(this);
        }
    }
}
