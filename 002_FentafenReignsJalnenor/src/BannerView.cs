/*
 * Shows a timed banner with a title, a subtitle and a tick box, and registers itself as a service
 * so other code can call ShowBasicBanner. The public path hides the tick box, shows only the texts
 * that are non-empty, and runs a coroutine. That coroutine slides the banner in from its captured
 * start height, fades the inner colours and slides it back out. A private path fills both texts,
 * fades the colours, pops the tick and then hides the banner. Both paths share showRoutine, so
 * starting either display stops the coroutine of the previous one.
 */
using DG.Tweening;
using Scaffold;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
    public class BannerView : MonoBehaviour
    {
        [SerializeField] private RectTransform banner = default;
        [SerializeField] private TextMeshProUGUI titleTMP = default;
        [SerializeField] private TextMeshProUGUI subtitleTMP = default;
        [SerializeField] private SVGImage tick = default;
        [SerializeField] private Image tickBox = default;
        [SerializeField] private Image tickBoxInner = default;
        [SerializeField] private Image bannerInner = default;
        [SerializeField] private Color bannerStart;
        [SerializeField] private Color bannerEnd;
        /// <summary>
        /// Handle of the running display coroutine, kept so that a new display or Hide can stop it
        /// first.
        /// </summary>
        private Coroutine showRoutine;
        private float startY;

        private void Awake()
        {
            Services.Register(this);
            // Starts hidden; it appears once Show or ShowBasicBanner activates it.
            banner.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            Services.Unregister<BannerView>(this);
        }

        private void Start()
        {
            var model = Services.Get<IGameModel>(false);            
            // The banner's resting Y is read here and is used as the off-screen point that each
            // slide starts from and returns to.
            startY = banner.anchoredPosition.y;
        }

        private void PopulateBanner(string title, string description)
        {
            titleTMP.text = title;
            subtitleTMP.text = description;
            Show();
        }

        private void Show()
        {
            banner.gameObject.SetActive(true);
            showRoutine = StartCoroutine(DisplayWithTickRoutine());
        }

        private void Hide()
        {
            if (showRoutine != null)
            {
                StopCoroutine(showRoutine);
                showRoutine = null;
            }
            banner.gameObject.SetActive(false);
        }

        private IEnumerator DisplayWithTickRoutine()
        {
            tick.DOKill(true);
            tick.enabled = false;
            // Colours are reset to bannerStart before fading, so each show fades over one second
            // from the same starting colour.
            tickBoxInner.color = bannerStart;
            tickBoxInner.DOColor(bannerEnd, 1f);
            bannerInner.color = bannerStart;
            bannerInner.DOColor(bannerEnd, 1f);

            yield return new WaitForSeconds(1f);

            tick.enabled = true;
            // The tick appears one second in and punches its scale. Whenever the punch tween is
            // killed, its scale is set back to one.
            tick.rectTransform.DOPunchScale(Vector3.one * 1.3f, 0.3f, 2, 1f).OnKill(() => tick.rectTransform.localScale = Vector3.one);

            yield return new WaitForSeconds(1f);

            // Two seconds after the start, the banner deactivates and showRoutine is cleared.
            Hide();
        }

        public void ShowBasicBanner(string title, string description)
        {
            if (showRoutine != null)
            {
                StopCoroutine(showRoutine);
                showRoutine = null;
            }

            // The basic banner never shows the tick box.
            tickBoxInner.enabled = false;
            tickBox.enabled = false;

            // A null or empty title disables its text object, so TestBasicBannerWithoutTitle shows
            // only the subtitle.
            var hasTitle = !string.IsNullOrEmpty(title);
            titleTMP.enabled = hasTitle;
            if (hasTitle)
            {
                titleTMP.text = title;
            }
            var hasSubtitle = !string.IsNullOrEmpty(description);
            subtitleTMP.enabled = hasSubtitle;
            if (hasSubtitle)
            {
                subtitleTMP.text = description;
            }

            banner.gameObject.SetActive(true);
            showRoutine = StartCoroutine(DisplayBasicBannerRoutine());
        }

        private IEnumerator DisplayBasicBannerRoutine()
        {
            // Earlier banner tweens are completed and killed before the position is snapped to
            // startY, so a slide left over from a previous show cannot move the banner afterwards.
            banner.DOKill(true);
            banner.anchoredPosition = banner.anchoredPosition.SetY(startY);
            banner.DOAnchorPosY(0f, 1f).SetEase(Ease.OutSine);

            tick.DOKill(true);
            tick.enabled = false;

            // Timeline: the banner slides in from 0 to 1 s, the colours fade from 1 to 2 s, it
            // holds until 2.5 s, then it slides out over 0.6 s and ends at 3.1 s.
            yield return new WaitForSeconds(1f);

            tickBoxInner.color = bannerStart;
            tickBoxInner.DOColor(bannerEnd, 1f);
            bannerInner.color = bannerStart;
            bannerInner.DOColor(bannerEnd, 1f);

            yield return new WaitForSeconds(1.5f);

            // The banner stays active after sliding out; it is only moved back to startY.
            banner.DOAnchorPosY(startY, 0.6f).SetEase(Ease.InExpo);
        }

        [ContextMenu("TestBasicBannerWithTitle")]
        public void TestBasicBannerWithTitle()
        {
            ShowBasicBanner("TEST HEADER", "Here is a test description");
        }

        [ContextMenu("TestBasicBannerWithoutTitle")]
        public void TestBasicBannerWithoutTitle()
        {
            ShowBasicBanner(string.Empty, "Here is a test description");
        }
    }
}
