/*
 * Slides a tutorial text banner in when the banner manager requests it and waits for the continue
 * input. It then tells the manager the banner was dismissed and slides it away. Double square
 * brackets in the text become bold rich-text tags. Slide durations, eases and the input delay come
 * from the designer game-feel values.
 */
using Scaffold;
using Scaffold.Audio;
using System.Collections;
using TMPro;
using UnityEngine;
using DG.Tweening;

namespace Fentafen.Reigns.Jalnenor
{
    public class TutorialBannerView : MonoBehaviour
    {
        [SerializeField] private RectTransform m_Banner;
        [SerializeField] private TextMeshProUGUI m_TutorialTextTMP;
        [SerializeField] private Transform m_BannerBackground;
        [SerializeField] private SoundEffect m_BannerOpenSFX;
        [SerializeField] private SoundEffect m_BannerCloseSFX;   
        [SerializeField] private Transform m_ContinueNubbin;

        private ServiceRef<BannerManager> m_BannerManager;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;
        private ServiceRef<IContinueInputs> m_ContinueInputs;
        private GameFeel m_GameFeel => m_DesignerVars.Ref.GameFeel;
        /// <summary>
        /// Reads false while no continue-input service is available, so the banner keeps waiting
        /// instead of dismissing.
        /// </summary>
        private bool IsContinuePressed => m_ContinueInputs.Ref?.IsContinue ?? false;

        private Coroutine m_BannerCoroutine;

        private float m_StartYPos;

        private void Awake()
        {
            Services.Register(this);
            // The start Y is captured before the banner is hidden, and every slide-in begins from
            // it.
            m_StartYPos = m_Banner.anchoredPosition.y;
            m_Banner.gameObject.SetActive(false);
            m_BannerManager.Ref.TutorialBannerRequested += ShowTutorialBanner;
        }

        private void OnDestroy()
        {
            Services.Unregister<TutorialBannerView>(this);

            if (m_BannerManager.HasRef)
            {
                m_BannerManager.Ref.TutorialBannerRequested -= ShowTutorialBanner;
            }
        }

        public bool BannerActive => m_Banner.gameObject.activeSelf;

        private string ParseText(string text)
        {
            // The text must not be null. For example, 'Press [[Space]]' becomes 'Press
            // <b>Space</b>'.
            text = text.Replace("[[", "<b>");
            text = text.Replace("]]", "</b>");
            return text;
        }

        private void Hide()
        {
            if (m_BannerCoroutine != null)
            {
                StopCoroutine(m_BannerCoroutine);
                m_BannerCoroutine = null;
            }
            m_Banner.gameObject.SetActive(false);
        }

        public void ShowTutorialBanner(string tutorialText)
        {
            m_Banner.gameObject.SetActive(true);
            m_ContinueNubbin.gameObject.SetActive(false);
            if (m_BannerCoroutine != null)
            {
                StopCoroutine(m_BannerCoroutine);
                m_BannerCoroutine = null;
            }

            m_BannerBackground.gameObject.SetActive(true);
            m_TutorialTextTMP.text = ParseText(tutorialText);
            m_BannerCoroutine = StartCoroutine(DisplayBannerRoutine());
        }

        private IEnumerator DisplayBannerRoutine()
        {
            //Slide down to start
            var banner = m_Banner;
            // Old tweens are completed before the banner snaps to the start Y, so a slide from a
            // previous banner cannot move this one.
            banner.DOKill(true);
            banner.anchoredPosition = banner.anchoredPosition.SetY(m_StartYPos);
            banner.DOAnchorPosY(0f, m_GameFeel.TutorialBanner.slideInDuration).SetEase(m_GameFeel.TutorialBanner.easeIn);

            m_BannerOpenSFX.Play();
            yield return new WaitForSeconds(m_GameFeel.TutorialBanner.slideInDuration);

            //Input delay
            yield return new WaitForSeconds(m_GameFeel.TutorialBanner.inputDelayDuration);

            // The nubbin appears, and input is first checked, slideInDuration plus
            // inputDelayDuration after the request. For example, 0.4 + 0.5 gives 0.9 s.
            m_ContinueNubbin.gameObject.SetActive(true);
            // Input is polled once per frame, so the banner stays up for as long as continue is
            // not pressed.
            while (!IsContinuePressed)
            {
                yield return null;
            }

            m_BannerCoroutine = StartCoroutine(HideBannerRoutine());
        }

        private IEnumerator HideBannerRoutine()
        {
            m_BannerCloseSFX.Play();
            m_ContinueNubbin.gameObject.SetActive(false);

            // The manager is notified as the slide-out begins, not after it ends.
            m_BannerManager.Ref.TutorialBannerDismissed();

            //Slide up and away
            m_Banner.DOAnchorPosY(-m_StartYPos, m_GameFeel.TutorialBanner.slideOutDuration).SetEase(m_GameFeel.TutorialBanner.easeOut);
            yield return new WaitForSeconds(m_GameFeel.TutorialBanner.slideOutDuration);

            // Hide stops the stored coroutine, which is this one, and deactivates the banner.
            Hide();
        }
    }
}
