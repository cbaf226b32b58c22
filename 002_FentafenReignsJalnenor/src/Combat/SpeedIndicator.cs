/*
 * Flashes a hidden indicator on each minigame speed change. It snaps to full opacity at 1.2 times
 * scale, then DOTween shrinks it back to normal size over 0.5 seconds while fading it out over 1
 * second.
 */
namespace Fentafen.Reigns.Jalnenor.Combat
{
    using DG.Tweening;
    using Scaffold;
    using UnityEngine;

    public class SpeedIndicator : MonoBehaviour
    {
        [SerializeField] private CanvasGroup m_CanvasGroup = null;

        private ServiceRef<MinigameManager> m_MinigameManager = new ServiceRef<MinigameManager>();

        private void Start()
        {
            if (m_MinigameManager.Ref != null)
            {
                m_MinigameManager.Ref.SpeedChanging += MinigameManager_SpeedChanging;
            }

            // Stays invisible until the first speed change arrives.
            m_CanvasGroup.alpha = 0.0f;
        }


        private void OnDestroy()
        {
            if (m_MinigameManager.HasRef)
            {
                m_MinigameManager.Ref.SpeedChanging -= MinigameManager_SpeedChanging;
            }
        }

        private void MinigameManager_SpeedChanging()
        {
            m_CanvasGroup.alpha = 1.0f;
            // The scale reaches 1 halfway through the one-second fade.
            transform.localScale = Vector3.one * 1.2f;
            transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.InOutCirc);
            m_CanvasGroup.DOFade(0.0f, 1.0f);
        }
    }
}
