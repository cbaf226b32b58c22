/*
 * Pans a RectTransform from a fixed start anchored position to an end position with a DOTween
 * tween, optionally after a delay. Play stops any running coroutine and kills the current tween
 * before starting again, so repeated calls restart the pan. Both the delay and the tween run on
 * unscaled time, so a zero time scale does not stall them.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Scaffold;
using Scaffold.Audio;
using Scaffold.UI;
using Scaffold.UIScreens;


namespace Fentafen.Reigns.Jalnenor
{
    public class BgPanView : MonoBehaviour
    {
        [SerializeField] private RectTransform m_Target;
        [SerializeField] private float m_Duration = 1.0f;
        [SerializeField] private Ease m_Ease = Ease.InOutCubic;
        [SerializeField] private Vector2 m_StartPosition;
        [SerializeField] private Vector2 m_EndPosition;
        [SerializeField] private float m_Delay = 0.0f;

        private Coroutine m_Coroutine;
        private Tween m_Tween;

        public void Play()
        {
            if (m_Coroutine != null)
            {
                StopCoroutine(m_Coroutine);
            }
            m_Tween?.Kill();

            m_Coroutine = StartCoroutine(Pan_Coroutine());
        }

        protected IEnumerator Pan_Coroutine()
        {
            if (m_Target == null)
                yield break;

            // Snapping to the start first means a restarted pan never continues from where the
            // killed tween left off.
            m_Target.anchoredPosition = m_StartPosition;

            if (m_Delay > 0.0f)
            {
                yield return new WaitForSecondsRealtime(m_Delay);
            }
            m_Tween = m_Target.DOAnchorPos(m_EndPosition, m_Duration).SetEase(m_Ease).SetUpdate(true);
        }

    } // class
} // namespace
