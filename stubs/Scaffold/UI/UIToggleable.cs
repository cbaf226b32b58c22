// Stand-in for the studio framework's toggleable UI part (Scaffold.UI.UIToggleable), written from this project's callers.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Scaffold.UI
{
    /// <summary>
    /// An on/off state. A click (or a submit while selected) flips it (in a group, a click only turns it on); a change raises
    /// <see cref="IsToggledChanged"/> unless the caller asks for no notification. In a <see cref="UIToggleGroup"/>,
    /// turning one on turns the others off.
    /// </summary>
    public class UIToggleable : MonoBehaviour, IPointerClickHandler, ISubmitHandler
    {
        [SerializeField] private bool m_IsToggled;

        private readonly UnityEvent<UIToggleable, bool> m_IsToggledChanged = new UnityEvent<UIToggleable, bool>();
        private UIToggleGroup m_Group;

        public UnityEvent<UIToggleable, bool> IsToggledChanged => m_IsToggledChanged;

        public bool IsToggled
        {
            get => m_IsToggled;
            set => SetIsToggled(value);
        }

        public UIToggleGroup Group
        {
            get => m_Group;
            set
            {
                if (m_Group == value) return;
                m_Group?.Remove(this);
                m_Group = value;
                m_Group?.Add(this);
            }
        }

        /// <param name="notify">Raise IsToggledChanged for the change (and for the group's others turning off).</param>
        /// <param name="playEffects">Play the toggle's feedback; the stand-in has none to play.</param>
        public void SetIsToggled(bool isToggled, bool notify = true, bool playEffects = true)
        {
            if (m_IsToggled == isToggled) return;

            m_IsToggled = isToggled;

            if (isToggled && m_Group != null)
            {
                m_Group.TurnOffOthers(this, notify, playEffects);
            }

            if (notify)
            {
                m_IsToggledChanged.Invoke(this, isToggled);
            }
        }

        public void OnPointerClick(PointerEventData eventData) => Click();

        public void OnSubmit(BaseEventData eventData) => Click();

        private void Click()
        {
            if (!UIDisableable.CanInteract(this)) return;

            SetIsToggled(m_Group != null || !m_IsToggled);
        }

        private void OnDestroy()
        {
            Group = null;
        }
    }
}
