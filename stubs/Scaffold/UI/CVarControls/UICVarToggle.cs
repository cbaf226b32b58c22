// Stand-in for the studio framework's console-variable toggle (Scaffold.UI.CVarControls.UICVarToggle), written from this project's callers.
using Scaffold.Console;
using UnityEngine;

namespace Scaffold.UI.CVarControls
{
    /// <summary>A toggle over a bool console variable; toggling it (with notification) sets the variable.</summary>
    public class UICVarToggle : UICVarControl
    {
        private UIToggleable m_BoundToggle;

        /// <summary>The toggle's UI element (its Toggleable part is the on/off state).</summary>
        public UIComponent UIComponent
        {
            get
            {
                if (this == null) return null;
                var component = GetComponent<UIComponent>();
                if (component == null) component = gameObject.AddComponent<UIComponent>();

                var toggle = component.Toggleable;
                if (m_BoundToggle != toggle)
                {
                    m_BoundToggle = toggle;
                    toggle.IsToggledChanged.AddListener(Toggle_IsToggledChanged);
                }
                return component;
            }
        }

        protected override void ReadCVar()
        {
            var component = UIComponent;
            if (component == null || !(FindCVar() is BoolCVar cvar)) return;

            component.Toggleable.SetIsToggled(cvar.Value, false, false);
        }

        private void Toggle_IsToggledChanged(UIToggleable toggle, bool isToggled)
        {
            if (FindCVar() is BoolCVar cvar) cvar.Value = isToggled;
        }
    }
}
