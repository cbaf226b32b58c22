// Stand-in for the studio framework's selectable UI part (Scaffold.UI.UISelectable), written from this project's callers.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scaffold.UI
{
    /// <summary>
    /// Reports its element gaining or losing the UI selection (see <see cref="Scaffold.SelectionHelper"/>; a click
    /// on the element selects it too), with the kind of selection that caused it.
    /// </summary>
    public class UISelectable : MonoBehaviour, ISelectHandler, IDeselectHandler
    {
        public enum SelectionTypes
        {
            Default,
            Silent,
            Navigation,
            OVER,
        }

        public event Action<UISelectable, bool, SelectionTypes> IsSelectedChanged;

        /// <summary>Makes this element the selected one.</summary>
        /// <param name="playSelectEffects">Play the selection feedback; the stand-in has none to play.</param>
        public void Select(bool playSelectEffects = true)
        {
            SelectionHelper.SetSelected(gameObject, SelectionTypes.Default, playSelectEffects);
        }

        public void OnSelect(BaseEventData eventData)
        {
            IsSelectedChanged?.Invoke(this, true, SelectionHelper.CurrentSelectionType);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            IsSelectedChanged?.Invoke(this, false, SelectionHelper.CurrentSelectionType);
        }
    }
}
