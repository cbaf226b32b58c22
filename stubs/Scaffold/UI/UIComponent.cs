// Stand-in for the studio framework's UI component facade (Scaffold.UI.UIComponent), written from this project's callers.
using Scaffold.Bindings;
using UnityEngine;
using UnityEngine.Events;

namespace Scaffold.UI
{
    /// <summary>
    /// One UI element, seen through its behaviour parts (clickable, toggleable, disableable, navigable, selectable,
    /// label). The parts are sibling components on the same GameObject; a part the game asks for is added when the
    /// element does not have it yet, so any element the game uses as a button or a toggle works as one.
    /// </summary>
    public class UIComponent : MonoBehaviour
    {
        public UIClickable Clickable => Part<UIClickable>();

        public UIToggleable Toggleable => Part<UIToggleable>();

        public UIDisableable Disableable => Part<UIDisableable>();

        public UINavigable Navigable => Part<UINavigable>();

        public UISelectable Selectable => Part<UISelectable>();

        /// <summary>The element's label: the first TextView on it or below it, else one added to it.</summary>
        public TextView Text
        {
            get
            {
                if (this == null) return null;
                var text = GetComponentInChildren<TextView>(true);
                return text != null ? text : gameObject.AddComponent<TextView>();
            }
        }

        public UnityEvent<UIClickable> Clicked => Clickable?.Clicked;

        public UnityEvent<UIToggleable, bool> IsToggledChanged => Toggleable?.IsToggledChanged;

        private T Part<T>() where T : Component
        {
            // A destroyed element has no parts.
            if (this == null) return null;
            var part = GetComponent<T>();
            return part != null ? part : gameObject.AddComponent<T>();
        }
    }
}
