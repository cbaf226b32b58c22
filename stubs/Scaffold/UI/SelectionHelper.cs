// Stand-in for the studio framework's UI selection helper (Scaffold.SelectionHelper), written from this project's callers.
using Scaffold.UI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scaffold
{
    /// <summary>
    /// The one selected UI GameObject (what keyboard or gamepad input acts on): the current EventSystem's selection,
    /// or, with no EventSystem in the scene, one kept here. Changing it sends deselect/select to the old and new
    /// object (active ones only, as the engine does), which their <see cref="UISelectable"/> parts report together
    /// with the selection type.
    /// </summary>
    public static class SelectionHelper
    {
        private static GameObject s_Selected;

        /// <summary>The type of the selection being made; a selection from elsewhere (a click) is a Default one.</summary>
        internal static UISelectable.SelectionTypes CurrentSelectionType { get; private set; } = UISelectable.SelectionTypes.Default;

        /// <summary>The selected GameObject, or null when nothing (or a since destroyed object) is selected.</summary>
        public static GameObject GetSelected()
        {
            var eventSystem = EventSystem.current;
            var selected = eventSystem != null ? eventSystem.currentSelectedGameObject : s_Selected;
            return selected != null ? selected : null;
        }

        /// <param name="target">The object to select; null clears the selection.</param>
        /// <param name="selectionType">Reported to the UISelectable parts of the old and new selection.</param>
        /// <param name="playEffects">Play the selection feedback; the stand-in has none to play.</param>
        /// <param name="force">Announce the selection again even when the target is already selected.</param>
        public static void SetSelected(this GameObject target, UISelectable.SelectionTypes selectionType = UISelectable.SelectionTypes.Default,
                                       bool playEffects = true, bool force = false)
        {
            if (target == null) target = null;
            var previous = GetSelected();
            if (previous == target && !force) return;

            var eventSystem = EventSystem.current;
            var data = new BaseEventData(eventSystem);
            CurrentSelectionType = selectionType;
            try
            {
                if (previous == target)
                {
                    ExecuteEvents.Execute<ISelectHandler>(target, data, (h, d) => h.OnSelect(d));
                }
                else if (eventSystem != null)
                {
                    eventSystem.SetSelectedGameObject(target, data);
                }
                else
                {
                    ExecuteEvents.Execute<IDeselectHandler>(previous, data, (h, d) => h.OnDeselect(d));
                    s_Selected = target;
                    ExecuteEvents.Execute<ISelectHandler>(target, data, (h, d) => h.OnSelect(d));
                }
            }
            finally
            {
                CurrentSelectionType = UISelectable.SelectionTypes.Default;
            }
        }
    }
}
