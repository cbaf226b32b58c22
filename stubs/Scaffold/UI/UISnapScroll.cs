// Stand-in for the studio framework's snapping carousel (Scaffold.UI.UISnapScroll), written from this project's callers.
using System;
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>
    /// A horizontal carousel that rests on one item at a time: <see cref="Value"/> is the index of the item it rests
    /// on (its content's children, in order), and the content is moved so that item sits in the middle. Setting
    /// Value from code moves it silently; <see cref="ValueChanged"/> reports a move the player makes (a swipe,
    /// which headless runs do not produce).
    /// </summary>
    public class UISnapScroll : MonoBehaviour
    {
        [SerializeField] private RectTransform m_Content;

        private int m_Value;

        public event Action<UISnapScroll, int> ValueChanged;

        public int Value
        {
            get => m_Value;
            set
            {
                m_Value = Mathf.Max(0, value);
                SnapContent();
            }
        }

        private void SnapContent()
        {
            var content = m_Content != null && m_Content != transform ? m_Content : null;
            if (content == null || m_Value >= content.childCount) return;

            var item = content.GetChild(m_Value);
            var position = content.anchoredPosition;
            content.anchoredPosition = new Vector2(-item.localPosition.x, position.y);
        }
    }
}
