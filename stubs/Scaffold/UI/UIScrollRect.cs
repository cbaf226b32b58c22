// Stand-in for the studio framework's scroll view (Scaffold.UI.UIScrollRect), written from this project's callers.
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>
    /// Scrolls its content RectTransform vertically inside its own rect. The normalised position runs from 1 (top)
    /// to 0 (bottom); a velocity (content units per second, positive moves the content up, towards the bottom end)
    /// moves it each frame on unscaled time and stops at either end. Content no taller than the view does not move.
    /// </summary>
    public class UIScrollRect : MonoBehaviour
    {
        [SerializeField] private RectTransform m_Content;

        private Vector2 m_NormalisedPosition = new Vector2(0f, 1f);

        public Vector2 Velocity { get; set; }

        public Vector2 NormalisedPosition
        {
            get => m_NormalisedPosition;
            set
            {
                m_NormalisedPosition = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                PlaceContent();
            }
        }

        public float VerticalNormalisedPosition => m_NormalisedPosition.y;

        private RectTransform Content => m_Content != null && m_Content != transform ? m_Content : null;

        /// <summary>How far the content can move: its height beyond the view's height.</summary>
        private float ScrollableHeight
        {
            get
            {
                var content = Content;
                var view = transform as RectTransform;
                if (content == null || view == null) return 0f;
                return Mathf.Max(0f, content.rect.height - view.rect.height);
            }
        }

        private void LateUpdate()
        {
            float height = ScrollableHeight;
            if (Velocity.y == 0f || height <= 0f) return;

            float y = m_NormalisedPosition.y - Velocity.y * Time.unscaledDeltaTime / height;
            if (y <= 0f || y >= 1f)
            {
                // Clamped at the end: the motion into the end is lost.
                Velocity = new Vector2(Velocity.x, 0f);
            }

            m_NormalisedPosition = new Vector2(m_NormalisedPosition.x, Mathf.Clamp01(y));
            PlaceContent();
        }

        private void PlaceContent()
        {
            var content = Content;
            if (content == null) return;

            var position = content.anchoredPosition;
            content.anchoredPosition = new Vector2(position.x, (1f - m_NormalisedPosition.y) * ScrollableHeight);
        }
    }
}
