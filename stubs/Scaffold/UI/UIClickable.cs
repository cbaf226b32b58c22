// Stand-in for the studio framework's clickable UI part (Scaffold.UI.UIClickable), written from this project's callers.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Scaffold.UI
{
    /// <summary>
    /// Raises <see cref="Clicked"/> when a pointer click (or a submit, while selected) is delivered to its
    /// GameObject, as long as the element is active, enabled and interactable (see <see cref="UIDisableable"/>).
    /// </summary>
    public class UIClickable : MonoBehaviour, IPointerClickHandler, ISubmitHandler
    {
        private readonly UnityEvent<UIClickable> m_Clicked = new UnityEvent<UIClickable>();

        public UnityEvent<UIClickable> Clicked => m_Clicked;

        /// <summary>The same event as <see cref="Clicked"/>, under the other name the callers use.</summary>
        public UnityEvent<UIClickable> OnClick => m_Clicked;

        public void OnPointerClick(PointerEventData eventData) => Click();

        public void OnSubmit(BaseEventData eventData) => Click();

        private void Click()
        {
            if (!UIDisableable.CanInteract(this)) return;

            m_Clicked.Invoke(this);
        }
    }
}
