// Stand-in for the studio framework's dropdown (the UICVarDropdown.UIDropdown part, Scaffold.UI), written from this project's callers.
using System;
using System.Collections.Generic;
using Scaffold.Bindings;
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>
    /// A list of labelled options with one chosen (<see cref="Value"/>, the option index). Its items are child
    /// GameObjects, one per option, each with a TextView and an ImageView; <see cref="ItemCreated"/> reports each
    /// new item. The chosen option's label is shown in the caption TextView on the dropdown itself.
    /// </summary>
    public class UIDropdown : MonoBehaviour
    {
        private readonly List<GameObject> m_Items = new List<GameObject>();
        private string[] m_Options = Array.Empty<string>();
        private int m_Value;

        public event Action<int, TextView, ImageView> ItemCreated;

        /// <summary>Raised when the chosen option changes through <see cref="Value"/>.</summary>
        internal event Action<UIDropdown, int> ValueChanged;

        /// <summary>The chosen option; setting a different one (clamped to the options) raises the change.</summary>
        public int Value
        {
            get => m_Value;
            set
            {
                int clamped = m_Options.Length > 0 ? Mathf.Clamp(value, 0, m_Options.Length - 1) : 0;
                if (clamped == m_Value) return;
                SetValueSilently(clamped);
                ValueChanged?.Invoke(this, m_Value);
            }
        }

        /// <summary>Replaces the options (rebuilding the items) and chooses one, without raising a change.</summary>
        internal void SetOptions(string[] labels, int value)
        {
            foreach (var item in m_Items)
            {
                if (item != null) Destroy(item);
            }
            m_Items.Clear();

            m_Options = labels ?? Array.Empty<string>();
            for (int i = 0; i < m_Options.Length; ++i)
            {
                var item = new GameObject($"Item #{i}: {m_Options[i]}");
                item.transform.SetParent(transform, false);
                var text = item.AddComponent<TextView>();
                var image = item.AddComponent<ImageView>();
                text.SetText(m_Options[i]);
                m_Items.Add(item);
                ItemCreated?.Invoke(i, text, image);
            }

            SetValueSilently(m_Options.Length > 0 ? Mathf.Clamp(value, 0, m_Options.Length - 1) : 0);
        }

        internal void SetValueSilently(int value)
        {
            m_Value = value;
            var caption = GetComponent<TextView>();
            if (caption == null) caption = gameObject.AddComponent<TextView>();
            caption.SetText(m_Value < m_Options.Length ? m_Options[m_Value] : "");
        }
    }
}
