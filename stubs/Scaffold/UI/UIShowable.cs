// Stand-in for the studio framework's show/hide transition part (Scaffold.UI.UIShowable), written from this project's callers.
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>
    /// Shows and hides its GameObject with a fade: Show activates it and fades the CanvasGroup on it (if any) in,
    /// Hide fades it out and then deactivates it (at once when instant). Fades run on unscaled time.
    /// </summary>
    public class UIShowable : MonoBehaviour
    {
        [SerializeField] private float m_ShowDuration = 0.25f;
        [SerializeField] private float m_HideDuration = 0.25f;

        // 0 = hidden, 1 = fully shown; an element that is active when it starts counts as shown.
        private float m_Visibility = 1f;
        // +1 while showing, -1 while hiding, 0 when still.
        private int m_Direction;

        public bool IsFullyShown => m_Direction == 0 && m_Visibility >= 1f && gameObject.activeInHierarchy;

        public void Show()
        {
            bool wasActive = gameObject.activeSelf;
            gameObject.SetActive(true);
            if (!wasActive) m_Visibility = 0f;

            m_Direction = 1;
            Advance(0f);
        }

        public void Hide(bool instant = false)
        {
            m_Direction = -1;
            if (instant) m_Visibility = 0f;
            Advance(0f);
        }

        private void Update()
        {
            if (m_Direction != 0) Advance(Time.unscaledDeltaTime);
        }

        private void Advance(float deltaTime)
        {
            float duration = m_Direction > 0 ? m_ShowDuration : m_HideDuration;
            float step = duration > 0f ? deltaTime / duration : 1f;
            m_Visibility = Mathf.Clamp01(m_Visibility + m_Direction * step);

            var canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup != null) canvasGroup.alpha = m_Visibility;

            if (m_Direction > 0 && m_Visibility >= 1f)
            {
                m_Direction = 0;
            }
            else if (m_Direction < 0 && m_Visibility <= 0f)
            {
                m_Direction = 0;
                gameObject.SetActive(false);
            }
        }
    }
}
