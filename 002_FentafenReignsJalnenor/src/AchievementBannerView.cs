/*
 * Shows an animated banner whenever the banner manager raises a banner request. Tutorial and big
 * banners use a larger layout, and every other type uses a compact achievement layout.
 * ShowAchievementBanner fills in the chosen layout. DisplayBannerCoroutine then unrolls it,
 * reveals its text and, after a designer-set delay, chains into HideBannerCoroutine, which rolls
 * it back up and deactivates the root. The running coroutine is kept in m_BannerCoroutine so that
 * a new request or Hide can stop it first.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Scaffold;
using Scaffold.Audio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
    public class AchievementBannerView : MonoBehaviour
    {
        /// <summary>
        /// True while the banner root is active, from the moment a request arrives until Hide runs
        /// at the end of the close animation.
        /// </summary>
        public bool BannerActive => m_Banner.gameObject.activeSelf;

        ServiceRef<BannerManager> m_BannerManager = new ServiceRef<BannerManager>();
        ServiceRef<DesignerVarsComponent> m_DesignerVars = new ServiceRef<DesignerVarsComponent>();

        [SerializeField] private RectTransform m_Banner;

        [SerializeField] private Transform m_AchievementBannerParent;
        [SerializeField] private Transform m_AchievementTextParent;
        [SerializeField] private TextMeshProUGUI m_AchievementNameTMP;
        [SerializeField] private TextMeshProUGUI m_AchievementTypeTMP;
        [SerializeField] private TextMeshProUGUI m_AchievementCountTMP;
        [SerializeField] private Unity.VectorGraphics.SVGImage m_AchievementBannerBodyImage;
        [SerializeField] private RectTransform m_AchievementBannerBodyMask;
        [SerializeField] private Transform m_AchievementBannerEndLeft;
        [SerializeField] private Transform m_AchievementBannerEndRight;
        /// <summary>
        /// Indexed by the integer value of the request's banner type, so the list order must follow
        /// the enum's values for every achievement-style type.
        /// </summary>
        [SerializeField] private List<Sprite> m_BannerImages;

        [SerializeField] private Transform m_BigBannerParent;
        [SerializeField] private Transform m_BigTextParent;
        [SerializeField] private Unity.VectorGraphics.SVGImage m_BigBannerIcon;
        [SerializeField] private RectTransform m_BigBannerBodyMask;
        [SerializeField] private Transform m_BigBannerEndLeft;
        [SerializeField] private Transform m_BigBannerEndRight;
        [SerializeField] private RosettaPebbleComponent m_PebbleName;
        [SerializeField] private RosettaPebbleComponent m_PebbleDescription;

        [SerializeField] private SoundEffect m_BannerOpenSFX;
        [SerializeField] private SoundEffect m_BannerCloseSFX;

        /// <summary>
        /// Handle of whichever of the two coroutines is running; null when the banner is idle.
        /// </summary>
        private Coroutine m_BannerCoroutine;

        /// <summary>
        /// Hiding the root here means the banner only becomes visible through a request from the
        /// subscribed event.
        /// </summary>
        private void Awake() {
            Services.Register(this);
            m_Banner.gameObject.SetActive(false);
            m_BannerManager.Ref.AchievementBannerRequested += ShowAchievementBanner;
        }

        private void OnDestroy() {
            Services.Unregister(this);
            // Guarded because the manager service may already be gone during teardown.
            if (m_BannerManager.HasRef) {
                m_BannerManager.Ref.AchievementBannerRequested -= ShowAchievementBanner;
            }
        }

        /// <summary>
        /// Stops any pending animation step before deactivating, so no later step of the sequence
        /// runs after the banner is hidden.
        /// </summary>
        void Hide() {
            if (m_BannerCoroutine != null) {
                StopCoroutine(m_BannerCoroutine);
                m_BannerCoroutine = null;
            }
            m_Banner.gameObject.SetActive(false);
        }

        void ShowAchievementBanner(BannerManager.BannerRequest request) {
            // The root is activated before StartCoroutine at the end, since Unity cannot start a
            // coroutine on an inactive GameObject.
            m_Banner.gameObject.SetActive(true);
            // A request that arrives while a banner is showing restarts the sequence with the new
            // content rather than queuing behind it.
            if (m_BannerCoroutine != null) {
                StopCoroutine(m_BannerCoroutine);
                m_BannerCoroutine = null;
            }

            // Tutorial and Big use the large layout; every other type is treated as an achievement
            // banner.
            bool isAchievementBanner = request.BannerType != BannerManager.BannerType.Tutorial && request.BannerType != BannerManager.BannerType.Big;

            m_AchievementBannerParent.gameObject.SetActive(isAchievementBanner);
            m_BigBannerParent.gameObject.SetActive(!isAchievementBanner);

            if (isAchievementBanner) {
                m_AchievementBannerBodyImage.sprite = m_BannerImages[(int)request.BannerType];
                m_AchievementNameTMP.text = request.BannerName;
                // Shows progress as before/after, for example CountBefore 3 and CountAfter 4 give
                // "3/4"; NewAdHoc banners hide this label.
                m_AchievementCountTMP.text = request.CountBefore.ToString()+"/"+request.CountAfter.ToString();
                m_AchievementCountTMP.enabled = request.BannerType != BannerManager.BannerType.NewAdHoc;
                m_AchievementTypeTMP.enabled = true;

                string bannerTranslation = "";
                // Only these three types get a localised type label; any other achievement type
                // leaves the label blank.
                switch (request.BannerType) {
                    case BannerManager.BannerType.NewCharacter:
                        // The keyword lookup returns one string per language, indexed by the
                        // current language.
                        bannerTranslation = NameUtil.NameFromKeyword("banner_new_character")[LocalisationUtil.CurrentLanguageIndex];
                        break;
                    case BannerManager.BannerType.NewDeath:
                        bannerTranslation = NameUtil.NameFromKeyword("banner_new_death")[LocalisationUtil.CurrentLanguageIndex];
                        break;
                    case BannerManager.BannerType.NewVictory:
                        bannerTranslation = NameUtil.NameFromKeyword("banner_new_victory")[LocalisationUtil.CurrentLanguageIndex];
                        break;
                }

                m_AchievementTypeTMP.text = bannerTranslation;
            }
            else {
                // The large layout passes the request's name and description as localisation keys
                // to the pebble components instead of setting text directly; the null-conditional
                // calls skip a missing component.
                m_PebbleName?.SetKey(request.BannerName);
                m_PebbleDescription?.SetKey(request.BannerDescription);
                m_BigBannerIcon.sprite = request.Icon;
            }


            m_BannerCoroutine = StartCoroutine(DisplayBannerCoroutine(isAchievementBanner));
        }

        /// <summary>
        /// Picks the parts of the active layout, runs the unfurl tweens in parallel and waits out
        /// their duration before showing text.
        /// </summary>
        IEnumerator DisplayBannerCoroutine(bool isAchievementBanner) {
            RectTransform bannerBodyMask;
            Transform bannerEndLeft;
            Transform bannerEndRight;
            Transform textParent;
            float bannerHeight;

            if (isAchievementBanner) {
                bannerBodyMask = m_AchievementBannerBodyMask;
                bannerEndLeft = m_AchievementBannerEndLeft;
                bannerEndRight = m_AchievementBannerEndRight;
                textParent = m_AchievementTextParent;
                bannerHeight = m_GameFeel.achievementBannerHeight;
            } else {
                bannerBodyMask = m_BigBannerBodyMask;
                bannerEndLeft = m_BigBannerEndLeft;
                bannerEndRight = m_BigBannerEndRight;
                textParent = m_BigTextParent;
                bannerHeight = m_GameFeel.bigBannerHeight;
            }

            // The unrolling banner
            bannerBodyMask.DOSizeDelta(new Vector2(m_GameFeel.unfurledWidth,bannerHeight), m_GameFeel.unfurlDuration).SetEase(m_GameFeel.unfurlEase);
            bannerBodyMask.DOPunchScale(new Vector3(0f, m_GameFeel.bannerYScale, 0f), m_GameFeel.unfurlDuration, m_GameFeel.bannerVibrato, m_GameFeel.bannerElasticity);
            bannerEndLeft.DOLocalMoveX(-m_GameFeel.unfurledEndOffset, m_GameFeel.unfurlDuration).SetEase(m_GameFeel.unfurlEase);
            bannerEndRight.DOLocalMoveX(m_GameFeel.unfurledEndOffset, m_GameFeel.unfurlDuration).SetEase(m_GameFeel.unfurlEase);
            m_BannerOpenSFX.Play();

            // Waits 20% longer than the unfurl tweens, for example 0.6 s for a 0.5 s unfurl, so
            // the text appears only once the banner has opened.
            yield return new WaitForSeconds(m_GameFeel.unfurlDuration*1.2f);

            textParent.gameObject.SetActive(true);
            
            yield return new WaitForSeconds(m_GameFeel.autoDismissTime); // Wait until banner should auto close

            // Replaces the stored handle with the closing coroutine, so a later request or Hide
            // stops that one instead.
            m_BannerCoroutine = StartCoroutine(HideBannerCoroutine(isAchievementBanner));
        }

        /// <summary>
        /// Mirrors DisplayBannerCoroutine with the furled sizes and offsets: it hides the text
        /// first so the text does not show during the fold, then folds and closes.
        /// </summary>
        IEnumerator HideBannerCoroutine(bool isAchievementBanner) {
            RectTransform bannerBodyMask;
            Transform bannerEndLeft;
            Transform bannerEndRight;
            Transform textParent;
            float bannerHeight;

            if (isAchievementBanner) {
                bannerBodyMask = m_AchievementBannerBodyMask;
                bannerEndLeft = m_AchievementBannerEndLeft;
                bannerEndRight = m_AchievementBannerEndRight;
                textParent = m_AchievementTextParent;
                bannerHeight = m_GameFeel.achievementBannerHeight;
            } else {
                bannerBodyMask = m_BigBannerBodyMask;
                bannerEndLeft = m_BigBannerEndLeft;
                bannerEndRight = m_BigBannerEndRight;
                textParent = m_BigTextParent;
                bannerHeight = m_GameFeel.bigBannerHeight;
            }

            textParent.gameObject.SetActive(false);

            // The banner re-folds itself and closes
            bannerBodyMask.DOSizeDelta(new Vector2(m_GameFeel.furledWidth,bannerHeight), m_GameFeel.furlDuration).SetEase(m_GameFeel.furlEase);
            bannerBodyMask.DOPunchScale(new Vector3(0f, m_GameFeel.bannerYScale, 0f), m_GameFeel.furlDuration, m_GameFeel.bannerVibrato, m_GameFeel.bannerElasticity);
            bannerEndLeft.DOLocalMoveX(-m_GameFeel.furledEndOffset, m_GameFeel.furlDuration).SetEase(m_GameFeel.furlEase);
            bannerEndRight.DOLocalMoveX(m_GameFeel.furledEndOffset, m_GameFeel.furlDuration).SetEase(m_GameFeel.furlEase);
            m_BannerCloseSFX.Play();

            yield return new WaitForSeconds(m_GameFeel.unfurlDuration);

            // Deactivates the root and clears the handle, ending the sequence.
            Hide();

            yield return null;
        }

        /// <summary>
        /// Read on every access rather than cached, so it always reflects the current designer
        /// variables service.
        /// </summary>
        private AchievementBannerParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.AchievementBanner;
    }
}
