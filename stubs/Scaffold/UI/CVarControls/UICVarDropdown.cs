// Stand-in for the studio framework's console-variable dropdown (Scaffold.UI.CVarControls.UICVarDropdown), written from this project's callers.
using System;
using System.Linq;
using Scaffold.Console;
using UnityEngine;

namespace Scaffold.UI.CVarControls
{
    /// <summary>
    /// A dropdown over the values of an enum console variable: one option per value (labelled through
    /// <see cref="ValueToStringCallback"/> when set), the chosen one being the variable's value; choosing an option
    /// sets the variable.
    /// </summary>
    public class UICVarDropdown : UICVarControl
    {
        private Func<string, string> m_ValueToStringCallback;
        private string[] m_Values = Array.Empty<string>();
        private UIDropdown m_BoundDropdown;

        public UIDropdown UIDropdown
        {
            get
            {
                if (this == null) return null;
                var dropdown = GetComponent<UIDropdown>();
                if (dropdown == null) dropdown = gameObject.AddComponent<UIDropdown>();
                if (m_BoundDropdown != dropdown)
                {
                    m_BoundDropdown = dropdown;
                    dropdown.ValueChanged += Dropdown_ValueChanged;
                }
                return dropdown;
            }
        }

        /// <summary>Turns a variable value into the option's label; null shows the values as they are.</summary>
        public Func<string, string> ValueToStringCallback
        {
            get => m_ValueToStringCallback;
            set
            {
                m_ValueToStringCallback = value;
                Refresh();
            }
        }

        /// <summary>Rebuilds the options from the variable (e.g. after a language change) and shows its value.</summary>
        public void Refresh()
        {
            ReadCVar();
        }

        protected override void ReadCVar()
        {
            var dropdown = UIDropdown;
            if (dropdown == null) return;

            var cvar = FindCVar() as EnumCVar;
            m_Values = cvar?.Values ?? Array.Empty<string>();
            string current = cvar?.Value;

            var labels = m_Values.Select(v => m_ValueToStringCallback != null ? m_ValueToStringCallback(v) : v).ToArray();
            int index = Array.FindIndex(m_Values, v => string.Equals(v, current, StringComparison.OrdinalIgnoreCase));
            dropdown.SetOptions(labels, Math.Max(0, index));
        }

        private void Dropdown_ValueChanged(UIDropdown dropdown, int index)
        {
            if (index < 0 || index >= m_Values.Length) return;

            if (FindCVar() is EnumCVar cvar && !cvar.TrySetValueText(m_Values[index], out var error))
            {
                Log.Warning($"{name}: {error}");
            }
        }
    }
}
