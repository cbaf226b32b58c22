// Stand-in for the studio framework's toggle group (Scaffold.UI.UIToggleGroup), written from this project's callers.
using System.Collections.Generic;
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>Keeps at most one of its toggles on: a toggle turning on turns the group's others off.</summary>
    public class UIToggleGroup : MonoBehaviour
    {
        private readonly List<UIToggleable> m_Toggles = new List<UIToggleable>();

        internal void Add(UIToggleable toggle)
        {
            if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle);
        }

        internal void Remove(UIToggleable toggle)
        {
            m_Toggles.Remove(toggle);
        }

        internal void TurnOffOthers(UIToggleable toggledOn, bool notify, bool playEffects)
        {
            // A copy, because a listener may move toggles between groups.
            foreach (var toggle in m_Toggles.ToArray())
            {
                if (toggle != null && toggle != toggledOn)
                {
                    toggle.SetIsToggled(false, notify, playEffects);
                }
            }
        }
    }
}
