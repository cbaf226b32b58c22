// Stand-in for the studio framework's slider (the UICVarSlider.Slider part, Scaffold.UI), written from this project's callers.
using System;
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>A value within a range; setting it (clamped) raises the change unless told not to.</summary>
    public class UISlider : MonoBehaviour
    {
        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value = 1f;

        internal event Action<UISlider, float> ValueChanged;

        /// <param name="notify">Raise the change, so whatever the slider drives takes the new value.</param>
        public void SetValue(float value, bool notify = true)
        {
            float clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
            if (clamped == m_Value) return;

            m_Value = clamped;
            if (notify) ValueChanged?.Invoke(this, m_Value);
        }

        internal void SetRange(float min, float max)
        {
            m_MinValue = min;
            m_MaxValue = max;
            m_Value = Mathf.Clamp(m_Value, min, max);
        }
    }
}
