/*
 * Drives the screen shown between reigns: a death announcement and an onboarding cutscene, both
 * reacting to events and state from InterReignViewModel. Start binds visibility and subscribes the
 * death and onboarding enter and exit handlers. Becoming visible starts a one-frame countdown in
 * Update that launches the timed death reveal, and that reveal reads text that DeathShow must
 * already have split into parts. Update handles a continue press only while the continue nubbin is
 * visible, routing it by the view model's current state. Each coroutine or tween sequence shows
 * the nubbin again only once its animation has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using Scaffold.Audio;
using TMPro;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
    public class InterReignMainView : MonoBehaviour
    {
        /// <summary>
        /// Its active state gates input: Update ignores continue presses while it is hidden, so
        /// every animation hides it first and shows it at the end.
        /// </summary>
        [SerializeField] private Transform m_ContinueNubbin;
        [SerializeField] private Transform m_VFXParent;

        [Header("Death Sequence")]
        [SerializeField] private Transform m_DeathTransition;
        [SerializeField] private Transform m_Summary;
        [SerializeField] private TextMeshProUGUI m_DeathPrefixTMP;
        [SerializeField] private TextMeshProUGUI m_DeathMainTMP;
        [SerializeField] private TextMeshProUGUI m_DeathPostfixTMP;
        [SerializeField] private TextMeshProUGUI m_DeathDetailTMP;

        [Header("Onboarding")]
        [SerializeField] private Transform m_OnboardingParent;
        [SerializeField] private List<OnboardingStepInfo> m_OnboardingSteps;

        [Header("Crowd")]
        [SerializeField] private Transform m_CrowdParent;
        [SerializeField] private OnboardingCrowd m_OnboardingCrowd;

        [Header("Captions")]
        [SerializeField] private Transform m_CaptionParent;
        [SerializeField] private TextMeshProUGUI m_CaptionTMP;

        [Header("SFX")]
        [SerializeField] private SoundEffect m_DeathStingSfx;
        [SerializeField] private SoundEffect m_TextAppearingSFX;

        [SerializeField] private InterReignSummaryView m_InterReignSummaryView;

        /// <summary>
        /// Fetched in Start. It supplies the visibility binding, the enter and exit events,
        /// CurrentState and Continue.
        /// </summary>
        private InterReignViewModel m_ViewModel;
        /// <summary>
        /// Countdown set to 1 by Show. The next Update brings it to 0 and starts the death reveal.
        /// </summary>
        private int m_FrameCount;
        /// <summary>
        /// Index into m_OnboardingSteps of the character currently on screen. It is reset to 0 by
        /// OnboardingShow.
        /// </summary>
        private int m_OnboardingStep;
        /// <summary>
        /// Index into the current step's Captions. It is reset to 0 whenever a step is refreshed.
        /// </summary>
        private int m_CaptionIndex;
        /// <summary>
        /// Localised death headline split on '*'. DeathShow fills it and ShowDeathCoroutine reads
        /// its length, so DeathShow has to run before the reveal starts.
        /// </summary>
        private string[] m_ParsedDeathText;
        private ServiceRef<GameModel> m_GameModel;
        private ServiceRef<ISfxManager> m_SfxManager;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;
        private ServiceRef<IContinueInputs> m_ContinueInputs;
        /// <summary>
        /// Voice handle returned by the sfx manager, or -1 when there is none. It is kept so the
        /// typing sound can be stopped when the reveal ends.
        /// </summary>
        private int m_TextAppearingVoice;

        private DeathSequenceParameters m_DeathSequenceFeel => m_DesignerVars.Ref.GameFeel.DeathSequence;
        private OnboardingCutsceneParameters m_OnboardingFeel => m_DesignerVars.Ref.GameFeel.OnboardingCutscene;
        /// <summary>
        /// False when no IContinueInputs is available, so without one the screen never advances
        /// from input.
        /// </summary>
        private bool IsContinuePressed => m_ContinueInputs.Ref?.IsContinue ?? false;

        // MONO BEHAVIOUR ==================================================================================================

        protected void Awake()
        {
            // Paired with the Unregister call in OnDestroy so the service registry does not keep a
            // destroyed view.
            Services.Register<InterReignMainView>(this);
        }

        protected void Start()
        {
            m_ViewModel = Services.Get<InterReignViewModel>();
            // Visibility follows the view model's active value, and Show and Hide are only reached
            // through this binding.
            m_ViewModel.active.Bind(OnVisibleChanged);

            m_ViewModel.DeathEnter += DeathShow;
            m_ViewModel.DeathExit += DeathHide;
            m_ViewModel.OnboardingEnter += OnboardingShow;
            m_ViewModel.OnboardingExit += OnboardingHide;
            
            m_InterReignSummaryView?.Init();

            // Hands the view model this view's VFX parent transform.
            m_ViewModel.VFXParent = m_VFXParent;
        }

        protected void OnDestroy()
        {
            Services.Unregister<InterReignMainView>(this);
        }

        protected void Update()
        {
            // While the countdown runs, this frame does nothing else, so a continue press on the
            // frame the screen appears is not handled.
            if (m_FrameCount > 0)
            {
                m_FrameCount--;
                if (m_FrameCount == 0)
                {
                    StartCoroutine(ShowDeathCoroutine());
                }
                return;
            }

            // Both conditions must hold: the nubbin being visible means the current animation has
            // finished.
            if (m_ContinueNubbin.gameObject.activeSelf && IsContinuePressed)
            {
                switch (m_ViewModel.CurrentState)
                {
                    // A press in the Unlocks state is ignored here.
                    case InterReignState.Unlocks:
                        break;
                    case InterReignState.Death:
                        StartCoroutine(HideDeathCoroutine());
                        break;
                    case InterReignState.Onboarding:
                        AdvanceOnboarding();
                        break;
                    case InterReignState.Leveling:
                        m_InterReignSummaryView.ExitLeveling();
                        break;
                    default:
                        // Any state without its own case goes straight to the view model.
                        m_ViewModel.Continue();
                        break;
                }
            }
        }

        // CAPABILITIES ==================================================================================================

        private void Show()
        {
            gameObject.SetActive(true);
            // The death reveal starts on the next Update rather than now.
            m_FrameCount = 1;
        }

        private void Hide()
        {
            gameObject.SetActive(false);
        }

        private void OnVisibleChanged(bool isVisible)
        {
            if (isVisible)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        // DEATH SEQUENCE ==================================================================================================

        private void DeathShow()
        {
            m_CaptionParent.gameObject.SetActive(false);
            m_ContinueNubbin.gameObject.SetActive(false);
            m_Summary.gameObject.SetActive(false);
            m_OnboardingParent.gameObject.SetActive(false);
            m_DeathDetailTMP.gameObject.SetActive(true);
            m_DeathTransition.gameObject.SetActive(true);

            // The death type is the position of the current node within DeathData.nodeIndex. If
            // the node matches entry 2, the type is (DeathType)2. A node that is not in the array
            // gives -1, and any value that no case matches falls through to the default loc keys.
            var deathType = (DeathType)Array.IndexOf(m_GameModel.Ref.DeathData.nodeIndex, m_GameModel.Ref.CurrentNodeIndex);
            // NameFromKeyword returns one string per language, and CurrentLanguageIndex picks the
            // active one.
            string[] parsedDeathText = NameUtil.NameFromKeyword(GetJalnenorIsDeadLocKey(deathType));
            m_ParsedDeathText = ParseDeathText(parsedDeathText[LocalisationUtil.CurrentLanguageIndex]);
            // Three '*'-separated parts fill prefix, main and postfix. With any other count only
            // the first part is shown, as main: "A*B" shows just "A".
            if (m_ParsedDeathText.Length == 3)
            {
                m_DeathPrefixTMP.text = m_ParsedDeathText[0];
                m_DeathMainTMP.text = m_ParsedDeathText[1];
                m_DeathPostfixTMP.text = m_ParsedDeathText[2];
            }
            else
            {
                m_DeathPrefixTMP.text = "";
                m_DeathMainTMP.text = m_ParsedDeathText[0];
                m_DeathPostfixTMP.text = "";
            }
            // All death texts start fully transparent so the reveal and ShowDeathDetail can fade
            // them in to alpha 1.
            Color textColor = new Color(1f, 1f, 1f, 0f);
            m_DeathPrefixTMP.color = textColor;
            m_DeathMainTMP.color = textColor;
            m_DeathPostfixTMP.color = textColor;
            m_DeathDetailTMP.color = textColor;
        }

        private void DeathHide()
        {
            m_DeathTransition.gameObject.SetActive(false);
        }

        private void ShowDeathDetail()
        {
            // Fades the detail line in. Its text is set earlier, in ShowDeathCoroutine.
            m_DeathDetailTMP.DOFade(1, m_DeathSequenceFeel.TextFadeTime);
        }

        // ONBOARDING ==================================================================================================
        
        private void OnboardingShow()
        {
            m_CaptionParent.gameObject.SetActive(false);
            m_OnboardingParent.gameObject.SetActive(true);
            // The step and caption indices restart at 0 each time onboarding opens.
            m_OnboardingStep = 0;
            m_CaptionIndex = 0;
            // Every character image is made transparent, so only the step that
            // RefreshOnboardingCoroutine fades in becomes visible.
            foreach (OnboardingStepInfo step in m_OnboardingSteps)
            {
                step.CharacterImage.color = new Color(1f, 1f, 1f, 0f);
            }
            m_CrowdParent.gameObject.SetActive(true);
            m_OnboardingCrowd.InitCrowd();
            // The music manager reference may be null, in which case no onboarding music starts.
            var bgm = Services.Get<BackgroundMusicManager>().Ref();
            bgm?.PlayOnboarding();
            StartCoroutine(RefreshOnboardingCoroutine());
        }

        private void OnboardingHide()
        {
            m_CaptionParent.gameObject.SetActive(false);
            m_CrowdParent.gameObject.SetActive(false);
            m_OnboardingParent.gameObject.SetActive(false);
        }

        private void AdvanceOnboarding()
        {
            // For the current step, a press either reveals that step's next caption or moves on
            // once its last caption is showing. With 3 captions, presses at index 0 and 1 reveal
            // captions 1 and 2, and the press at index 2 moves to the next step. A step with no
            // captions passes the test at once, because 0 >= -1.
            int numCaptions = m_OnboardingSteps[m_OnboardingStep].NumCaptions;
            if (m_CaptionIndex >= numCaptions - 1)
            {
                m_OnboardingStep++;
                if (m_OnboardingStep < m_OnboardingSteps.Count)
                {
                    StartCoroutine(RefreshOnboardingCoroutine());
                }
                else
                {
                    // After the last step the press hands control back to the view model.
                    m_ViewModel.Continue();
                }
            }
            else
            {
                // Hidden until the new caption has finished revealing, so presses are ignored in
                // the meantime.
                m_ContinueNubbin.gameObject.SetActive(false);
                m_CaptionIndex++;
                m_CaptionTMP.text = "";
                m_CaptionParent.gameObject.SetActive(false);
                Sequence sequence = DOTween.Sequence();
                string[] parsedString = NameUtil.NameFromKeyword(m_OnboardingSteps[m_OnboardingStep].Captions[m_CaptionIndex]);
                string captionText = ParseOnboardingText(parsedString[LocalisationUtil.CurrentLanguageIndex]);
                int numChars = captionText.Length;
                float lastInterval = 0.5f;
                m_CaptionTMP.text = captionText;
                // The full text is set but nothing is rendered yet. Each reveal callback raises
                // maxVisibleCharacters by one.
                m_CaptionTMP.maxVisibleCharacters = 0;
                m_CaptionParent.gameObject.SetActive(true);

                // The typing sound starts together with the first reveal, 0.5s into the sequence.
                sequence.InsertCallback(lastInterval,
                    () =>
                    {
                        m_TextAppearingVoice = m_SfxManager.Ref?.Play(m_TextAppearingSFX) ?? -1;
                    });

                // This runs numChars+1 times, from 0 to numChars characters shown. With 10
                // characters and an interval of 0.05, reveals run from 0.5s to 1.0s and
                // lastInterval ends at 1.05.
                for (int i = 0; i <= numChars; i++)
                {
                    // A copy of the loop variable, so each callback keeps its own count instead of
                    // the loop's final value.
                    int index = i;
                    sequence.InsertCallback(lastInterval,
                        () =>
                        {
                            RevealText(m_CaptionTMP, captionText, index);
                        });
                    lastInterval += m_OnboardingFeel.TextRevealInterval;
                }

                // The nubbin appears 0.5s after lastInterval, which is 1.55s in the example above.
                sequence.InsertCallback(lastInterval + 0.5f, 
                    () =>
                    {
                        m_ContinueNubbin.gameObject.SetActive(true);
                    });
                
                // Appended at the sequence's end, the same time the nubbin appears, so the typing
                // sound stops when the caption is complete.
                sequence.AppendCallback(() =>
                {
                    m_SfxManager.Ref?.Stop(m_TextAppearingVoice);
                });
            }
        }

        private void RevealText(TextMeshProUGUI targetString, string text, int index)
        {
            // The text is reassigned before each count is set, so every callback still works after
            // the caption text has been changed.
            targetString.text = text;
            targetString.maxVisibleCharacters = index;
        }

        private string ParseOnboardingText(string text)
        {
            // Turns the caption markers into TextMeshPro rich-text tags. "((hi))" becomes
            // "<i>hi</i>" and "[[hi]]" becomes "<b>hi</b>".
            text = text.Replace("((", "<i>");
            text = text.Replace("))", "</i>");
            text = text.Replace("[[", "<b>");
            text = text.Replace("]]", "</b>");
            // Matches a literal backslash followed by n in the localised string, not a newline
            // character.
            text = text.Replace("\\n", "<br>");
            return text;
        }

        private string[] ParseDeathText(string deathText)
        {
            // '*' separates the prefix, main and postfix parts of the death headline.
            return deathText.Split('*');
        }

        private void ShowNextButton()
        {
            m_ContinueNubbin.gameObject.SetActive(true);
        }

        private void SetStepActive(int stepIndex, bool active)
        {
            m_OnboardingSteps[stepIndex].CharacterParent.gameObject.SetActive(active);
        }

        /// <summary>
        /// Maps a death type to the loc key of its headline. Types without their own key share the
        /// default one.
        /// </summary>
        private string GetJalnenorIsDeadLocKey(DeathType deathType)
        {
            switch (deathType)
            {
                case DeathType.end_bakery:
                    return "deathscreentext_bakery";
                case DeathType.end_handridiculous:
                    return "deathscreentext_handridiculous";
                case DeathType.end_nonhumansmonsterlow:
                    return "deathscreentext_nonhumansmonsterlow";
                case DeathType.end_unicorn:
                    return "deathscreentext_unicorn";
                case DeathType.end_tamed:
                    return "deathscreentext_tameddragon";
                case DeathType.end_forever:
                    return "deathscreentext_forever";
                default:
                    return "deathscreentext_default";
            }
        }

        /// <summary>
        /// Maps a death type to the loc key of the line under the headline. Only two types have
        /// their own line.
        /// </summary>
        private string GetDeathDetailLocKey(DeathType deathType)
        {
            switch (deathType)
            {
                case DeathType.end_handridiculous:
                    return "deathscreen_bottomtext_handridiculous";
                case DeathType.end_forever:
                    return "deathscreen_bottomtext_forever";
                default:
                    return "deathscreen_bottomtext_default";
            }
        }
        
        private IEnumerator ShowDeathCoroutine()
        {
            // The sting plays at once, and the text waits IntroPause seconds.
            m_DeathStingSfx?.Play();
            yield return new WaitForSeconds(m_DeathSequenceFeel.IntroPause);
            // Same lookup as in DeathShow, repeated here to pick the detail line.
            var deathType = (DeathType)Array.IndexOf(m_GameModel.Ref.DeathData.nodeIndex, m_GameModel.Ref.CurrentNodeIndex);
            string[] parsedDeathText = NameUtil.NameFromKeyword(GetDeathDetailLocKey(deathType));
            m_DeathDetailTMP.text = parsedDeathText[LocalisationUtil.CurrentLanguageIndex];
            if (m_ParsedDeathText.Length == 3)
            {
                m_DeathPrefixTMP.DOFade(1, m_DeathSequenceFeel.TextFadeTime);
                // Prefix and postfix start DeathTextIntroOffset to the right and main starts the
                // same distance to the left, and all three slide to x = 0. Each part starts
                // DeathTextSpacingInterval after the one before.
                m_DeathPrefixTMP.transform.localPosition = m_DeathPrefixTMP.transform.localPosition.SetX(0f + m_DeathSequenceFeel.DeathTextIntroOffset);
                m_DeathPrefixTMP.transform.DOLocalMoveX(0f, m_DeathSequenceFeel.DeathTextMoveDuration).SetEase(m_DeathSequenceFeel.DeathTextEase);
                yield return new WaitForSeconds(m_DeathSequenceFeel.DeathTextSpacingInterval);
                m_DeathMainTMP.DOFade(1, m_DeathSequenceFeel.TextFadeTime);
                m_DeathMainTMP.transform.localPosition = m_DeathMainTMP.transform.localPosition.SetX(0f - m_DeathSequenceFeel.DeathTextIntroOffset);
                m_DeathMainTMP.transform.DOLocalMoveX(0f, m_DeathSequenceFeel.DeathTextMoveDuration).SetEase(m_DeathSequenceFeel.DeathTextEase);
                yield return new WaitForSeconds(m_DeathSequenceFeel.DeathTextSpacingInterval);
                m_DeathPostfixTMP.DOFade(1, m_DeathSequenceFeel.TextFadeTime);
                m_DeathPostfixTMP.transform.localPosition = m_DeathPostfixTMP.transform.localPosition.SetX(0f + m_DeathSequenceFeel.DeathTextIntroOffset);
                m_DeathPostfixTMP.transform.DOLocalMoveX(0f, m_DeathSequenceFeel.DeathTextMoveDuration).SetEase(m_DeathSequenceFeel.DeathTextEase);
                yield return new WaitForSeconds(m_DeathSequenceFeel.DeathTextSpacingInterval);
            }
            else
            {
                // A single-part headline is centred immediately and only fades in, with no slide.
                m_DeathMainTMP.transform.localPosition = m_DeathMainTMP.transform.localPosition.SetX(0f);
                m_DeathMainTMP.DOFade(1, m_DeathSequenceFeel.TextFadeTime);
                yield return new WaitForSeconds(m_DeathSequenceFeel.DeathTextSpacingInterval);
            }
            // After the headline, the detail line fades in after SequencePause, and the nubbin
            // appears after a second SequencePause, which allows continue input again.
            yield return new WaitForSeconds(m_DeathSequenceFeel.SequencePause);
            ShowDeathDetail();
            yield return new WaitForSeconds(m_DeathSequenceFeel.SequencePause);
            ShowNextButton();
            yield return null;
        }

        private IEnumerator HideDeathCoroutine()
        {
            // Hidden first, so no second press can start this coroutine again during the exit.
            m_ContinueNubbin.gameObject.SetActive(false);
            // Exit fades last half as long as the intro fades.
            float fadeMod = 0.5f;
            m_DeathDetailTMP.DOFade(0, m_DeathSequenceFeel.TextFadeTime * fadeMod);
            m_DeathPrefixTMP.DOFade(0, m_DeathSequenceFeel.TextFadeTime * fadeMod);
            // Prefix and postfix leave to the right by DeathTextExitOffset and main leaves to the
            // left, mirroring the entry.
            m_DeathPrefixTMP.transform.DOLocalMoveX(m_DeathSequenceFeel.DeathTextExitOffset, m_DeathSequenceFeel.DeathTextMoveDuration).SetEase(m_DeathSequenceFeel.DeathTextEase);
            m_DeathMainTMP.DOFade(0, m_DeathSequenceFeel.TextFadeTime * fadeMod);
            m_DeathMainTMP.transform.DOLocalMoveX(-m_DeathSequenceFeel.DeathTextExitOffset, m_DeathSequenceFeel.DeathTextMoveDuration).SetEase(m_DeathSequenceFeel.DeathTextEase);
            m_DeathPostfixTMP.DOFade(0, m_DeathSequenceFeel.TextFadeTime * fadeMod);
            m_DeathPostfixTMP.transform.DOLocalMoveX(m_DeathSequenceFeel.DeathTextExitOffset, m_DeathSequenceFeel.DeathTextMoveDuration).SetEase(m_DeathSequenceFeel.DeathTextEase);
            // The wait covers the full TextFadeTime plus a pause, longer than the halved fades,
            // before the view model moves on.
            yield return new WaitForSeconds(m_DeathSequenceFeel.SequencePause + m_DeathSequenceFeel.TextFadeTime);
            m_ViewModel.Continue();
            yield return null;
        }

        private IEnumerator RefreshOnboardingCoroutine()
        {
            m_ContinueNubbin.gameObject.SetActive(false);
            Sequence sequence = DOTween.Sequence();
            float fadeInTime = m_OnboardingFeel.ImageFadeDuration;
            SetStepActive(m_OnboardingStep, true);
            // The new step's image is reset to transparent before it fades in, even if it was left
            // partly faded.
            m_OnboardingSteps[m_OnboardingStep].CharacterImage.color = new Color(1f, 1f, 1f, 0f);
            sequence.Insert(0f,
                m_OnboardingSteps[m_OnboardingStep].CharacterImage.DOFade(1, fadeInTime));
            // Minimum wait before the nubbin shows: the image fade plus 0.5s.
            var delay = fadeInTime + 0.5f;
            if (m_OnboardingStep > 0)
            {
                // The previous character fades out while the new one fades in, and it is
                // deactivated once the fade ends.
                sequence.Insert(0f,
                    m_OnboardingSteps[m_OnboardingStep - 1].CharacterImage.DOFade(0, fadeInTime));
                sequence.InsertCallback(fadeInTime,
                    () =>
                    {
                        // The callback reads m_OnboardingStep when it fires, not when it is
                        // scheduled.
                        SetStepActive(m_OnboardingStep - 1, false);
                    });
            }
            m_CaptionIndex = 0;
            m_CaptionTMP.text = "";
            m_CaptionParent.gameObject.SetActive(false);
            // Only the step's first caption is revealed here. AdvanceOnboarding reveals the rest.
            if (m_OnboardingSteps[m_OnboardingStep].Captions.Any())
            {
                Sequence captionSequence = DOTween.Sequence();
                string[] parsedString = NameUtil.NameFromKeyword(m_OnboardingSteps[m_OnboardingStep].Captions[m_CaptionIndex]);
                string captionText = ParseOnboardingText(parsedString[LocalisationUtil.CurrentLanguageIndex]);
                int numChars = captionText.Length;
                float lastInterval = 0.5f;
                m_CaptionTMP.text = captionText;
                m_CaptionTMP.maxVisibleCharacters = 0;
                m_CaptionParent.gameObject.SetActive(true);

                captionSequence.InsertCallback(lastInterval,
                    () =>
                    {
                        m_TextAppearingVoice = m_SfxManager.Ref?.Play(m_TextAppearingSFX) ?? -1;
                    });
                
                for (int j = 0; j <= numChars; j++)
                {
                    int index = j;
                    captionSequence.InsertCallback(lastInterval,
                        () =>
                        {
                            RevealText(m_CaptionTMP, captionText, index);
                        });
                    lastInterval += m_OnboardingFeel.TextRevealInterval;
                }

                // Appended after the last reveal callback, at 0.5 + numChars × interval, so the
                // typing sound stops as the last character shows.
                captionSequence.AppendCallback(() =>
                {
                    m_SfxManager.Ref?.Stop(m_TextAppearingVoice);
                });
                
                // The nubbin waits for whichever ends later, the image fade or the caption. With a
                // fade of 1.0 the delay is 1.5. A 20-character caption at 0.05 gives lastInterval
                // 1.55, so the delay becomes 2.05.
                if (lastInterval > delay)
                {
                    delay = lastInterval + 0.5f;
                }
            }
            // The crowd fades fully in or out over a fifth of the image fade time, depending on
            // the step's ShowCrowd.
            float crowdFade = m_OnboardingSteps[m_OnboardingStep].ShowCrowd ? 1f : 0f;
            m_OnboardingCrowd.Fade(crowdFade, fadeInTime * 0.2f);
            yield return new WaitForSeconds(delay);
            m_ContinueNubbin.gameObject.SetActive(true);
        }
        
        // INNER TYPES ==================================================================================================

        [System.Serializable]
        public class OnboardingStepInfo
        {
            /// <summary>
            /// Enabled only while this step or the fade-out to the next step is on screen.
            /// </summary>
            public Transform CharacterParent;
            public SVGImage CharacterImage;
            /// <summary>
            /// Loc keywords for NameFromKeyword, shown in list order, one per continue press.
            /// </summary>
            public List<String> Captions;
            public bool ShowCrowd;
            public int NumCaptions => Captions.Count;
        }
    }
}
