// Stand-in for the studio framework's interactable switch of a UI element (the UIComponent.Disableable part), written from this project's callers.
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>Whether the element answers clicks, toggles and navigation; an element without this part is interactable.</summary>
    public class UIDisableable : MonoBehaviour
    {
        [SerializeField] private bool m_IsInteractable = true;

        public bool IsInteractable
        {
            get => m_IsInteractable;
            set => SetInteractable(value);
        }

        public void SetInteractable(bool isInteractable)
        {
            m_IsInteractable = isInteractable;
        }

        /// <summary>True when the part's element is active, enabled, and not switched off by a UIDisableable.</summary>
        internal static bool CanInteract(Behaviour part)
        {
            if (part == null || !part.isActiveAndEnabled) return false;
            var disableable = part.GetComponent<UIDisableable>();
            return disableable == null || disableable.IsInteractable;
        }
    }
}
