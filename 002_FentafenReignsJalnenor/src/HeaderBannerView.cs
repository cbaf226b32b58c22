/*
 * Unfurls and furls a header banner in response to the banner manager's header requests and
 * dismiss requests, playing an open and a close sound. A request sets the text and runs a
 * coroutine that widens the body mask, punches its height and spreads the end caps. It then
 * reveals the text and, if asked, furls the banner again after a delay. Sizes, offsets, durations
 * and eases come from the designer achievement-banner values. m_BannerCoroutine holds the latest
 * display or hide coroutine, and each new request or dismiss stops it before starting its own.
 */
using Scaffold;
using System.Collections;
using TMPro;
using UnityEngine;
using DG.Tweening;
using Scaffold.Audio;

namespace Fentafen.Reigns.Jalnenor
{
    public class HeaderBannerView : MonoBehaviour
    {
        [SerializeField] private RectTransform m_Banner;

        [SerializeField] private Transform m_HeaderTextParent;
        [SerializeField] private TextMeshProUGUI m_HeaderBannerTMP;

        [SerializeField] private RectTransform m_HeaderBannerBodyMask;

        [SerializeField] private Transform m_HeaderBannerEndLeft;
        [SerializeField] private Transform m_HeaderBannerEndRight;
        [SerializeField] private SoundEffect m_BannerOpenSFX;
        [SerializeField] private SoundEffect m_BannerCloseSFX;

        private ServiceRef<BannerManager> m_BannerManager;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;
        private AchievementBannerParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.AchievementBanner;

        private Coroutine m_BannerCoroutine;

        private void Awake()
        {
            Services.Register(this);
            m_Banner.gameObject.SetActive(false);
            // Subscribing in Awake needs the BannerManager reference to resolve here. OnDestroy
            // unsubscribes only when HasRef reports a reference.
            m_BannerManager.Ref.HeaderBannerRequested += BannerManager_HeaderBannerRequested;
            m_BannerManager.Ref.HeaderBannerDismissRequested += BannerManager_HeaderBannerDismissRequested;
        }

        private void OnDestroy()
        {
            Services.Unregister<HeaderBannerView>(this);

            if (m_BannerManager.HasRef)
            {
                m_BannerManager.Ref.HeaderBannerRequested -= BannerManager_HeaderBannerRequested;
                m_BannerManager.Ref.HeaderBannerDismissRequested -= BannerManager_HeaderBannerDismissRequested;
            }
        }

        /// <summary>
        /// Stays true for the whole furl animation, until Hide deactivates the banner.
        /// </summary>
        public bool BannerActive => m_Banner.gameObject.activeSelf;

        private void Hide()
        {
            if (m_BannerCoroutine != null)
            {
                StopCoroutine(m_BannerCoroutine);
                m_BannerCoroutine = null;
            }
            m_Banner.gameObject.SetActive(false);
        }

        private void BannerManager_HeaderBannerRequested(BannerManager.BannerRequest request)
        {
            m_Banner.gameObject.SetActive(true);

            if (m_BannerCoroutine != null)
            {
                StopCoroutine(m_BannerCoroutine);
                m_BannerCoroutine = null;
            }

            m_HeaderBannerTMP.text = request.BannerName;
            m_BannerCoroutine = StartCoroutine(DisplayBannerCoroutine(request.AutoDismiss));
        }

        private void BannerManager_HeaderBannerDismissRequested()
        {
            // A dismiss that arrives while the banner is inactive does nothing, so no furl or
            // close sound plays for a banner that is not shown.
            if (!m_Banner.gameObject.activeSelf)
            {
                return;
            }

            if (m_BannerCoroutine != null)
            {
                StopCoroutine(m_BannerCoroutine);
                m_BannerCoroutine = null;
            }

            m_BannerCoroutine = StartCoroutine(HideBannerCoroutine());
        }

        private IEnumerator DisplayBannerCoroutine(bool autoDismiss)
        {
            var banner = m_HeaderBannerBodyMask;
            var bannerEndLeft = m_HeaderBannerEndLeft;
            var bannerEndRight = m_HeaderBannerEndRight;
            var textParent = m_HeaderTextParent;

            float unfurledHeight = m_GameFeel.headerBannerHeight;
            float punchAmount = m_GameFeel.bannerYScale;
            // When the mask's Y scale is already below 1, the punch amount drops to 0, so the
            // unfurl adds no further punch to a scale that is off its rest value.
            if (banner.localScale.y < 1f)
            {
                punchAmount = 0f;
            }

            banner.DOSizeDelta(new Vector2(m_GameFeel.unfurledWidth, unfurledHeight), m_GameFeel.unfurlDuration).SetEase(m_GameFeel.unfurlEase);
            banner.DOPunchScale(new Vector3(0f, punchAmount, 0), m_GameFeel.unfurlDuration, m_GameFeel.bannerVibrato, m_GameFeel.bannerElasticity);
            // The end caps move to mirrored X positions. For example, an offset of 200 puts the
            // left cap at -200 and the right cap at 200.
            bannerEndLeft.DOLocalMoveX(-m_GameFeel.unfurledEndOffset, m_GameFeel.unfurlDuration).SetEase(m_GameFeel.unfurlEase);
            bannerEndRight.DOLocalMoveX(m_GameFeel.unfurledEndOffset, m_GameFeel.unfurlDuration).SetEase(m_GameFeel.unfurlEase);

            m_BannerOpenSFX.Play();

            //Extra time for OG feel, especially if the previous banner still on screen
            yield return new WaitForSeconds(m_GameFeel.unfurlDuration * 1.2f);

            //Display text
            textParent.gameObject.SetActive(true);

            // Without auto-dismiss, the banner stays unfurled until a dismiss request arrives.
            if (autoDismiss)
            {
                //Wait then dismiss
                yield return new WaitForSeconds(m_GameFeel.autoDismissTime);

                // The hide coroutine's handle replaces this one in m_BannerCoroutine, so a later
                // request or dismiss stops the hide instead.
                m_BannerCoroutine = StartCoroutine(HideBannerCoroutine());
            }
        }

        private IEnumerator HideBannerCoroutine()
        {
            var mask = m_HeaderBannerBodyMask;
            var bannerEndLeft = m_HeaderBannerEndLeft;
            var bannerEndRight = m_HeaderBannerEndRight;
            var textParent = m_HeaderTextParent;

            float achievementBannerHeight = m_GameFeel.achievementBannerHeight;

            textParent.gameObject.SetActive(false);

            // Furling shrinks the mask to furledWidth by achievementBannerHeight and pulls the
            // caps in to ±furledEndOffset, mirroring the unfurl.
            mask.DOSizeDelta(new Vector2(m_GameFeel.furledWidth, achievementBannerHeight), m_GameFeel.furlDuration).SetEase(m_GameFeel.furlEase);
            mask.DOPunchScale(new Vector3(0f, m_GameFeel.bannerYScale, 0), m_GameFeel.furlDuration, m_GameFeel.bannerVibrato, m_GameFeel.bannerElasticity);
            bannerEndLeft.DOLocalMoveX(-m_GameFeel.furledEndOffset, m_GameFeel.furlDuration).SetEase(m_GameFeel.furlEase);
            bannerEndRight.DOLocalMoveX(m_GameFeel.furledEndOffset, m_GameFeel.furlDuration).SetEase(m_GameFeel.furlEase);

            m_BannerCloseSFX.Play();
            yield return new WaitForSeconds(m_GameFeel.unfurlDuration);

            // The scale is reset to one after the wait, which clears any punch still applied
            // before the next unfurl reads it.
            mask.localScale = Vector3.one;

            // Hide stops the coroutine held in m_BannerCoroutine, which here is this one, and
            // deactivates the banner.
            Hide();
            yield return null;
        }
    }
}
