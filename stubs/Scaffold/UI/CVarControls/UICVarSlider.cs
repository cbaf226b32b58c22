// Stand-in for the studio framework's console-variable slider (Scaffold.UI.CVarControls.UICVarSlider), written from this project's callers.
using Scaffold.Console;
using UnityEngine;

namespace Scaffold.UI.CVarControls
{
    /// <summary>A slider over a float console variable (its range, when it has one), showing its value; moving it sets the variable.</summary>
    public class UICVarSlider : UICVarControl
    {
        private UISlider m_BoundSlider;

        public UISlider Slider
        {
            get
            {
                if (this == null) return null;
                var slider = GetComponent<UISlider>();
                if (slider == null) slider = gameObject.AddComponent<UISlider>();
                if (m_BoundSlider != slider)
                {
                    m_BoundSlider = slider;
                    slider.ValueChanged += Slider_ValueChanged;
                }
                return slider;
            }
        }

        protected override void ReadCVar()
        {
            var slider = Slider;
            if (slider == null || !(FindCVar() is FloatCVar cvar)) return;

            if (cvar.Range != null) slider.SetRange(cvar.Range.Min, cvar.Range.Max);
            slider.SetValue(cvar.Value, false);
        }

        // The slider follows the variable when it is set elsewhere (the console, a reset).
        private void Update()
        {
            ReadCVar();
        }

        private void Slider_ValueChanged(UISlider slider, float value)
        {
            if (FindCVar() is FloatCVar cvar) cvar.Value = value;
        }
    }
}
