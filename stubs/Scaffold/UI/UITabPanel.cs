// Stand-in for the studio framework's tab panel (Scaffold.UI.UITabPanel), written from this project's callers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>
    /// Tabs with their panels: one tab is selected at a time; its toggle is on and its panels are active, the other
    /// tabs are off and their panels inactive. Toggling a tab on (a click) selects it. A panel that has not been shown yet is
    /// hidden only once its content has woken and started (with its screen's first show), so that content's Start comes
    /// before its first activation by a tab, as the content expects.
    /// </summary>
    public class UITabPanel : MonoBehaviour
    {
        private sealed class Tab
        {
            public UIToggleable Toggle;
            public Action Selected;
            public GameObject[] Panels;
        }

        private readonly List<Tab> m_Tabs = new List<Tab>();
        private readonly HashSet<GameObject> m_Started = new HashSet<GameObject>();
        private int m_SelectedID = -1;
        private bool m_Applying;

        /// <summary>The index (in registration order) of the selected tab; -1 for none.</summary>
        public int SelectedID
        {
            get => m_SelectedID;
            set => Select(value);
        }

        /// <param name="toggle">The tab's toggle.</param>
        /// <param name="selected">Runs each time the tab becomes the selected one (may be null).</param>
        /// <param name="panels">Shown while the tab is selected, hidden otherwise (may be null).</param>
        public void RegisterTab(UIToggleable toggle, Action selected, GameObject[] panels)
        {
            if (toggle == null) return;

            var tab = new Tab { Toggle = toggle, Selected = selected, Panels = panels ?? Array.Empty<GameObject>() };
            m_Tabs.Add(tab);
            int id = m_Tabs.Count - 1;

            toggle.IsToggledChanged.AddListener((_, isToggled) =>
            {
                if (isToggled && !m_Applying) Select(id);
            });

            SetPanelsActive(tab, id == m_SelectedID);
        }

        private void Select(int id)
        {
            if (m_Applying) return;

            bool changed = id != m_SelectedID;
            m_SelectedID = id;
            m_Applying = true;
            try
            {
                for (int i = 0; i < m_Tabs.Count; ++i)
                {
                    var tab = m_Tabs[i];
                    if (tab.Toggle != null) tab.Toggle.SetIsToggled(i == id);
                    SetPanelsActive(tab, i == id);
                }
            }
            finally
            {
                m_Applying = false;
            }

            if (changed && id >= 0 && id < m_Tabs.Count)
            {
                m_Tabs[id].Selected?.Invoke();
            }
        }

        private void SetPanelsActive(Tab tab, bool active)
        {
            foreach (var panel in tab.Panels)
            {
                if (panel != null && (active || m_Started.Contains(panel))) panel.SetActive(active);
            }
        }

        // Runs after the Start of what woke since the last frame: a panel seen shown for the first time has started.
        private void Update()
        {
            for (int i = 0; i < m_Tabs.Count; ++i)
            {
                foreach (var panel in m_Tabs[i].Panels)
                {
                    if (panel != null && panel.activeInHierarchy && m_Started.Add(panel) && i != m_SelectedID) panel.SetActive(false);
                }
            }
        }
    }
}
