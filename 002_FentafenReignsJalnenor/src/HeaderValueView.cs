/*
 * Shows one header's value as a vertical fill bar with a counter, and adds preview markers (dots,
 * signed numbers, a question mark), a death marker and an immunity effect. Start subscribes to the
 * game model, the narrative view model and the deed effect manager, registers with the manager,
 * then hides every indicator and empties the fill. Value changes arrive through
 * DeedEffectManager_HeaderChanged, which tweens fill scale and colour and plays sounds. Preview
 * arrays arrive through PreviewHeaderOutcomesChanged, whose output depends on flags set by the
 * show/hide handlers. m_IsDisabled starts true and is cleared by the intro trigger or a refresh,
 * and while it is set the fill is held at zero height.
 */
using System;
using System.Linq;
using DG.Tweening;
using Scaffold;
using Scaffold.Audio;
using Scaffold.UI;
using TMPro;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
    public class HeaderValueView : MonoBehaviour
    {
        /// <summary>
        /// Selects the header this view reacts to: it is compared with incoming uids and headers,
        /// and it indexes the preview array.
        /// </summary>
        [FormerlySerializedAs("headerType")]
        [SerializeField] private HeaderType m_HeaderType;
        [FormerlySerializedAs("visual")]
        [SerializeField] private RectTransform m_Visual;
        [FormerlySerializedAs("m_TooLow")]
        [FormerlySerializedAs("tooLow")]
        [SerializeField] private Color m_TooLowColour = Color.black;
        [FormerlySerializedAs("m_TooHigh")]
        [FormerlySerializedAs("tooHigh")]
        [SerializeField] private Color m_TooHighColour = Color.white;
        [SerializeField] private Color m_DisabledColour = Color.grey;
        [FormerlySerializedAs("effectArrowDown")]
        [SerializeField] private Color m_EffectArrowDown = Color.white;
        [FormerlySerializedAs("effectArrowUp")]
        [SerializeField] private Color m_EffectArrowUp = Color.black;
        [FormerlySerializedAs("dotRect")]
        [SerializeField] private RectTransform m_DotRect;
        [FormerlySerializedAs("fillRect")]
        [SerializeField] private RectTransform m_FillRect;
        [FormerlySerializedAs("questionMarkRect")]
        [SerializeField] private RectTransform m_QuestionMarkRect;
        [FormerlySerializedAs("numericalRect")]
        [SerializeField] private RectTransform m_NumericalRect;
        [FormerlySerializedAs("fill")]
        [SerializeField] private Image m_Fill;
        [SerializeField] private RectTransform m_Shine;
        [SerializeField] private Transform m_ImmunityIcon;
        [FormerlySerializedAs("effectArrow")]
        [SerializeField] private RectTransform m_EffectArrow;
        [FormerlySerializedAs("deathVisual")]
        [SerializeField] SVGImage m_DeathVisual;
        [SerializeField] private SVGImage m_ImmunityPreviewVisual;
        [FormerlySerializedAs("headerValue")]
        [SerializeField] private TextMeshProUGUI m_HeaderValue;
        [FormerlySerializedAs("decisionValue")]
        [SerializeField] private TextMeshProUGUI m_DecisionValue;
        [SerializeField] private SoundEffect m_ValueUpSfx;
        [SerializeField] private SoundEffect m_ValueDownSfx;
        [SerializeField] private SoundEffect m_IntroSfx;
        [FormerlySerializedAs("m_TooltipClick")]
        [SerializeField] private SoundEffect m_TooltipClickSfx;

        [SerializeField] private UIComponent m_Button;

        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<INarrativeViewModel> m_NarrativeViewModel;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;
        private ServiceRef<NodeManager> m_NodeManager;
        private ServiceRef<DeedEffectManager> m_DeedEffectManager;
        private NarrativeHeaderView m_NarrativeHeaderView;

        /// <summary>
        /// Dot scale for previews whose magnitude exceeds 15; smaller previews use ms_DotSmall.
        /// </summary>
        private const float ms_DotLarge = 1f;
        private const float ms_DotSmall = 0.5f;

        // Cache the default colors in case we lose them from DOKill
        private Color m_DefaultColour;

        /// <summary>
        /// While true the fill is held at zero height and value sounds are skipped; set in Start,
        /// then cleared by the intro trigger or recomputed on refresh.
        /// </summary>
        private bool m_IsDisabled;
        /// <summary>
        /// Set when header change icons are hidden; the preview then shows the question mark
        /// instead of dots or numbers.
        /// </summary>
        private bool m_DisplayQuestionMark;
        /// <summary>
        /// Set only when ShowHeaderValues names this header, but cleared for every header by
        /// HideHeaderValues; switches previews from dots to signed numbers.
        /// </summary>
        private bool m_DisplayHeaderValues;

        /// <summary>
        /// Both events are raised only when their rect goes from hidden to shown during a preview.
        /// </summary>
        public event Action OnQuestionMarkShown;
        public event Action OnNumericalValueShown;

        protected void Start()
        {
            // Read before any tween has run, so the cached colour is the prefab's fill colour.
            m_DefaultColour = m_Fill.color;
            
            m_NarrativeViewModel.Ref.PreviewHeaderOutcomes.Bind(NarrativeViewModel_PreviewHeaderOutcomesChanged);
            m_NarrativeViewModel.Ref.NarrativeResumed += NarrativeViewModel_NarrativeResumed;
            m_GameModel.Ref.OnHeaderIntroTrigger += GameModel_HeaderIntroTrigger;
            m_GameModel.Ref.OnHeaderRefresh += GameModel_HeaderRefresh;
            m_GameModel.Ref.OnNodeIndexChanged += GameModel_NodeIndexChanged;
            m_GameModel.Ref.OnDeath += GameModel_Death;
            m_DeedEffectManager.Ref.OnHeaderChanged += DeedEffectManager_HeaderChanged;
            m_DeedEffectManager.Ref.OnImmunityTriggered += DeedEffectManager_ImmunityTriggered;
            m_DeedEffectManager.Ref.OnHideHeaderChangeIcons += DeedEffectManager_HideHeaderChangeIcons;
            m_DeedEffectManager.Ref.OnShowHeaderChangeIcons += DeedEffectManager_ShowHeaderChangeIcons;
            m_DeedEffectManager.Ref.OnHideHeaderValues += DeedEffectManager_HideHeaderValues;
            m_DeedEffectManager.Ref.OnShowHeaderValues += DeedEffectManager_ShowHeaderValues;
            m_DeedEffectManager.Ref.RegisterHeaderValueView(this);
            m_NarrativeHeaderView = GetComponentInParent<NarrativeHeaderView>();

            m_HeaderValue.enabled = false;
            m_DotRect.gameObject.SetActive(false);
            m_QuestionMarkRect.gameObject.SetActive(false);
            m_NumericalRect.gameObject.SetActive(false);

            m_IsDisabled = true;
            // The fill starts empty; only DeedEffectManager_HeaderChanged grows it, and only once
            // the view is enabled.
            m_FillRect.localScale = m_FillRect.localScale.SetY(0f);
            m_Shine.gameObject.SetActive(false);
            m_Shine.localPosition = m_Shine.localPosition.SetY(m_Feel.ImmunityShineYStart);
            m_ImmunityIcon.gameObject.SetActive(false);
            m_ImmunityPreviewVisual.gameObject.SetActive(false);
            m_DeathVisual.gameObject.SetActive(false);

            // The click listener is attached only when Ref() yields a component.
            m_Button.Ref()?.Clicked.AddListener(Button_Clicked);
        }

        /// <summary>
        /// Resolved through the designer vars service on every access rather than cached.
        /// </summary>
        private VFXParameters m_Feel => m_DesignerVars.Ref.GameFeel.VFX;

        private void NarrativeViewModel_PreviewHeaderOutcomesChanged(int[] values)
        {
            // A null array leaves every preview indicator as it was.
            if (values == null) return;

            // The array is indexed from HeaderType.human, so it expects the four headers to be
            // consecutive enum values starting there.
            int previewValue = values[(int)m_HeaderType - (int)HeaderType.human];
            
            // We want to replace the numerical values with the green/red dots when the game is running.
            bool immunityActive = m_DeedEffectManager.Ref.ImmunityActive(m_HeaderType, previewValue); 
            // previewValue 0 hides the dot, as do question mark mode, numerical mode, active
            // narration or an active immunity for this value.
            m_DotRect.gameObject.SetActive(previewValue != 0 && !m_DisplayQuestionMark && !m_DisplayHeaderValues && !m_GameModel.Ref.ProcessingNarration && !immunityActive);
            
            // A preview counts as running if any of the four headers changes, so for {0,0,-5,0}
            // the question mark can show on all four views, including those with no change of
            // their own.
            var isPreviewRunning = false;
            for (int i = 0; i < 4; i++)
            {
                if (values[i] != 0)
                {
                    isPreviewRunning = true;
                }
            }

            // Events fire only on the transition to visible, checked before the rects are activated
            // below, so they fire once per preview rather than on every update.
            if (m_DisplayQuestionMark && !m_DisplayHeaderValues && isPreviewRunning &&
                !m_QuestionMarkRect.gameObject.activeSelf)
            {
                OnQuestionMarkShown?.Invoke();
            }

            if (m_DisplayHeaderValues && isPreviewRunning && !m_NumericalRect.gameObject.activeSelf)
            {
                OnNumericalValueShown?.Invoke();
            }

            m_NumericalRect.gameObject.SetActive(previewValue != 0 && m_DisplayHeaderValues && !m_DisplayQuestionMark);
            m_QuestionMarkRect.gameObject.SetActive(isPreviewRunning && m_DisplayQuestionMark);
            // For example, -20 gives scale 1 and 10 gives 0.5.
            float scaleMagnitude = Mathf.Abs(previewValue) > 15 ? ms_DotLarge : ms_DotSmall;
            m_DotRect.localScale = Vector3.one * scaleMagnitude;

            // In numerical mode the dot scale is reset to one, the number is written, and positive
            // values use m_EffectArrowUp while negative values use m_EffectArrowDown.
            if (m_DisplayHeaderValues && previewValue != 0)
            {
                m_DotRect.localScale = Vector3.one;
                m_DecisionValue.text = previewValue.ToString();
                m_DecisionValue.color = (previewValue > 0) ? m_EffectArrowUp : m_EffectArrowDown;
            }

            // Shown or hidden independently of the question mark and numerical flags.
            m_ImmunityPreviewVisual.gameObject.SetActive(immunityActive);
        }

        private void NarrativeViewModel_NarrativeResumed(Action onComplete)
        {
            // Returning from combat leaves the bar as it is; any other resume resets it.
            if (Services.Get<IAppManager>().LastState == AppStates.Combat)
            {
                return;
            }

            // The reset jumps to 50 instantly and silently; because the duration is zero, a
            // visible counter goes straight from 0 to 50.
            DeedEffectManager_HeaderChanged((int)m_HeaderType, 0, 50, true, true);
        }

        private void DeedEffectManager_HeaderChanged(int uid, int before, int after, bool silentUpdate,
            bool instantUpdate = false)
        {
            if (uid != (int)m_HeaderType)
            {
                return;
            }

            // Values are read as 0–100, so after = 75 gives a fill scale of 0.75.
            float sizeY = after / 100f;
            // The duration is 0.1 s per point with a 0.2 s minimum: 40→55 takes 1.5 s and 50→51
            // takes 0.2 s.
            float duration = instantUpdate ? 0f : Mathf.Max(0.2f, Mathf.Abs(after - before) * 0.1f);

            // Stops any running scale tween so the new target doesn't compete with an older one.
            m_FillRect.DOKill();
            if (m_IsDisabled)
            {
                m_FillRect.localScale = m_FillRect.localScale.SetY(0f);
            }
            else
            {
                m_FillRect.DOScaleY(sizeY, duration).SetEase(Ease.InOutQuad);
            }
            // The colour is updated even while the view is disabled, so threshold pulsing reflects
            // the latest value.
            ColourIndicatorTween(after);

            // The counter animates only while the text component is enabled; otherwise the final
            // value is written directly.
            if (m_HeaderValue.enabled)
            {
                m_HeaderValue.DOCounter(before, after, duration);
            }
            else 
            {
                m_HeaderValue.text = after.ToString();
            }

            // The visuals are already updated above; the checks below only gate the sound.
            if (silentUpdate) return;
            if (!gameObject.activeInHierarchy) return;
            if (m_IsDisabled)
            {
                return;
            }

            if (Services.Get<IAppManager>().CurrentState != AppStates.Narrative)
            {
                return;
            }

            // Equal before and after values play no sound.
            if (after > before)
            {
                m_ValueUpSfx?.Play();
            }
            else if (after < before)
            {
                m_ValueDownSfx?.Play();
            }
        }

        private void GameModel_HeaderIntroTrigger(int triggeredHeaderType)
        {
            if ((int)m_HeaderType == triggeredHeaderType)
            {
                // The custom var is set to 1 so that a later GameModel_HeaderRefresh keeps this
                // header enabled.
                m_IsDisabled = false;

                var customVar = GetCustomType();
                if (customVar != CustomType.none)
                {
                    m_GameModel.Ref.CurrentContext.SetCustomVarValue(customVar, 1);
                }
            }
        }

        private void GameModel_HeaderRefresh()
        {
            // A header without a custom var is always enabled on refresh; one with a var is
            // disabled while the var is 0. The fill itself is not touched here; the next value
            // change applies the new state.
            var isDisabled = false;
            
            var customVar = GetCustomType();
            if (customVar != CustomType.none)
            {
                if (m_GameModel.Ref.CurrentContext.GetCustomVarValue(customVar) == 0)
                {
                    isDisabled = true;
                }
            }

            m_IsDisabled = isDisabled;
        }

        private void GameModel_NodeIndexChanged(int nodeIndex)
        {
            var currentNodeIndex = m_GameModel.Ref.CurrentNodeIndex;
            // -1 means there is no current node, so there is nothing to check.
            if (currentNodeIndex == -1)
            {
                return;
            }

            // Only nodes whose bearer type is end can show a death marker.
            if (m_NodeManager.Ref.nodeData.bearerType[currentNodeIndex] != BearerType.end)
            {
                return;
            }
            
            // The death type is the position of the current node in DeathData.nodeIndex; a node
            // that is not listed gives -1.
            var chosenDeath = (DeathType)Array.IndexOf(m_GameModel.Ref.DeathData.nodeIndex,
                currentNodeIndex);
            var validDeath = false;
            // Each header matches only its own group of deaths; for example, Gold, Gold2 and Gold3
            // light the nonhuman header.
            switch (m_HeaderType)
            {
                case HeaderType.human:
                    if (chosenDeath is DeathType.Health or DeathType.Health2 or DeathType.Health3
                        or DeathType.Health4)
                    {
                        validDeath = true;
                    }

                    break;
                case HeaderType.nonhuman:
                    if (chosenDeath == DeathType.Gold || chosenDeath == DeathType.Gold2 ||
                        chosenDeath == DeathType.Gold3)
                    {
                        validDeath = true;
                    }

                    break;
                case HeaderType.sorcerer:
                    if (chosenDeath is DeathType.External or DeathType.External2 or DeathType.External3)
                    {
                        validDeath = true;
                    }

                    break;
                case HeaderType.monster:
                    if (chosenDeath is DeathType.Internal)
                    {
                        validDeath = true;
                    }

                    break;
            }

            if (!validDeath)
            {
                return;
            }

            // Starts fully transparent while keeping the RGB values, then fades to opaque over one
            // second.
            m_DeathVisual.gameObject.SetActive(true);
            var currentColor = m_DeathVisual.color;
            m_DeathVisual.color = new Color(currentColor.r, currentColor.g, currentColor.b, 0f);
            m_DeathVisual.DOFade(1f, 1f);
        }

        private void GameModel_Death()
        {
            // Hidden on the death event; only the end node check above shows it again.
            m_DeathVisual.gameObject.SetActive(false);
        }

        private void DeedEffectManager_HideHeaderChangeIcons()
        {
            m_DisplayQuestionMark = true;
        }

        private void DeedEffectManager_ShowHeaderChangeIcons()
        {
            m_DisplayQuestionMark = false;
        }

        private void DeedEffectManager_HideHeaderValues()
        {
            m_DisplayHeaderValues = false;
        }

        private void DeedEffectManager_ShowHeaderValues(HeaderType header)
        {
            if (header == m_HeaderType)
            {
                m_DisplayHeaderValues = true;
            }
        }

        private void DeedEffectManager_ImmunityTriggered()
        {
            // The first multiplier change supplies this header's value, which decides whether
            // immunity applies here.
            var headerStateChange = m_DeedEffectManager.Ref.HeaderStateChanges.FirstOrDefault(c =>
                c.ChangeType == HeaderChangeType.Multipliers);

            if (headerStateChange == null)
            {
                return;
            }

            if (!m_DeedEffectManager.Ref.ImmunityActive(m_HeaderType, headerStateChange.Header.Values[m_HeaderType]))
            {
                return;
            }

            // The shine is reset to its start height and any earlier tween is killed before a new
            // run, so repeated triggers restart cleanly; it is hidden again when the sequence
            // completes.
            m_Shine.gameObject.SetActive(true);
            m_Shine.localPosition = m_Shine.localPosition.SetY(m_Feel.ImmunityShineYStart);
            m_Shine.DOKill();
            var immunitySeq = DOTween.Sequence();
            immunitySeq.Append(m_Shine.DOLocalMoveY(m_Feel.ImmunityShineYEnd, m_Feel.ImmunityEffectDuration)
                .SetEase(m_Feel.ImmunityShineEase));
            immunitySeq.OnComplete(() => { m_Shine.gameObject.SetActive(false); });

            m_ImmunityIcon.gameObject.SetActive(true);
            m_ImmunityIcon.localScale = Vector3.one;
            m_ImmunityIcon.DOKill();
            var iconSeq = DOTween.Sequence();
            // Icon timeline: scale up during the first 15% of the duration, hold, then scale back
            // down during the last 15%. With a duration of 2 s, that is up over 0–0.3 s and down
            // over 1.7–2.0 s.
            float start = 0f;
            iconSeq.Insert(start, m_ImmunityIcon.DOScale(m_Feel.ImmunityIconScale, m_Feel.ImmunityEffectDuration * 0.15f)
                .SetEase(m_Feel.ImmunityIconEaseIn));
            start += m_Feel.ImmunityEffectDuration * 0.85f;
            iconSeq.Insert(start, m_ImmunityIcon.DOScale(1f, m_Feel.ImmunityEffectDuration * 0.15f)
                .SetEase(m_Feel.ImmunityIconEaseOut));
            iconSeq.OnComplete(() => { m_ImmunityIcon.gameObject.SetActive(false); });
        }

        private void Button_Clicked(UIClickable clickable)
        {
            m_TooltipClickSfx?.Play();
            // Uses the parent header view found in Start.
            m_NarrativeHeaderView.DisplayTooltip(m_HeaderType);
        }

        private void ColourIndicatorTween(int value)
        {
            // Also kills the infinite yo-yo loops started below, which would otherwise keep
            // running.
            m_Fill.DOKill();
            var narrativeBalance = m_DesignerVars.Ref.NarrativeBalance;
            // The high threshold is checked first, so it wins if the thresholds overlap. The
            // colour is reset to default, then ping-pongs to the warning colour forever (-1
            // loops).
            if (value >= narrativeBalance.HeaderValueHighThreshold)
            {
                m_Fill.color = m_DefaultColour;
                m_Fill.DOColor(m_TooHighColour, 0.75f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
                return;
            }

            if (value <= narrativeBalance.HeaderValueLowThreshold)
            {
                m_Fill.color = m_DefaultColour;
                m_Fill.DOColor(m_TooLowColour, 0.75f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuad);
                return;
            }

            // Between the thresholds the colour fades back to default over 0.5 s; OnKill snaps it
            // to default if the tween is killed early.
            m_Fill.DOColor(m_DefaultColour, 0.5f).OnKill(() => { m_Fill.color = m_DefaultColour; });
        }

        /// <summary>
        /// Maps this header to the custom var that records whether it has been introduced; any
        /// other header type gives none.
        /// </summary>
        private CustomType GetCustomType()
        {
            var custom = CustomType.none;

            switch (m_HeaderType)
            {
                case HeaderType.human:
                    custom = CustomType.show_header_human;
                    break;
                case HeaderType.nonhuman:
                    custom = CustomType.show_header_nonhuman;
                    break;
                case HeaderType.sorcerer:
                    custom = CustomType.show_header_sorceror;
                    break;
                case HeaderType.monster:
                    custom = CustomType.show_header_monster;
                    break;
            }

            return custom;
        }
    }
}
