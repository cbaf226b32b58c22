/*
 * Drives one card in the end-of-run review, which can show an objective with its star rating, the
 * run's length in days, counts of new unlocks, or the run's theme. Each kind of content has a Set
 * method that fills in the texts and leaves them hidden and transparent, and a matching Fade
 * method that later builds a DOTween sequence to reveal or hide them, so Set has to run before
 * Fade. Timings come from GameFeel.RunReview and thresholds from NarrativeBalance, both read
 * through the designer vars service. The stored run length is shared by the days fade, the
 * run-length effect and sound, and the punch-scale on the day count.
 */
using DG.Tweening;
using Scaffold;
using Scaffold.Audio;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
    public class RunReviewCard : MonoBehaviour
    {
        /// <summary>
        /// Kinds of content a review card can hold; the card stores one in CardType, which is set
        /// from outside, since nothing in this class reads it.
        /// </summary>
        public enum RunReviewCardType
        {
            Deed,
            RunLength,
            Unlocks,
            Theme
        }

        [SerializeField]
        private CanvasGroup m_CanvasGroup;

        [SerializeField]
        private Canvas m_Canvas;

        [SerializeField]
        private ObjectiveCardView m_ObjectiveCardView;

        [SerializeField]
        private Transform m_DaysParent;

        [SerializeField]
        private TextMeshProUGUI m_DaysLabelTMP;

        [SerializeField]
        private TextMeshProUGUI m_DaysCountTMP;

        [SerializeField]
        private Transform m_ThemeParent;

        [SerializeField]
        private TextMeshProUGUI m_ThemeLabelTMP;

        [SerializeField]
        private TextMeshProUGUI m_ThemeCountTMP;

        [SerializeField]
        private Transform m_UnlocksParent;

        /// <summary>
        /// Slots filled in order by SetUnlocks, one per nonzero count, so the list needs as many
        /// entries as there can be nonzero counts (up to three).
        /// </summary>
        [SerializeField]
        private List<TextMeshProUGUI> m_UnlocksTMP;

        /// <summary>
        /// One sprite per RunRecordTheme case; SetCardTheme picks one from the theme of the first
        /// run record.
        /// </summary>
        [SerializeField]
        private Sprite m_ComedyThemeSprite;

        [SerializeField]
        private Sprite m_CourageThemeSprite;

        [SerializeField]
        private Sprite m_DishonourThemeSprite;

        [SerializeField]
        private Sprite m_RomanceThemeSprite;

        [SerializeField]
        private Sprite m_TragedyThemeSprite;

        [SerializeField]
        private Sprite m_ViolenceThemeSprite;

        /// <summary>
        /// Played together with the run-length effect; it may be left unassigned, since it is only
        /// called through a null-conditional.
        /// </summary>
        [SerializeField]
        private SoundEffect m_ConfettiPaperSFX;

        private ServiceRef<IGameModel> m_GameModel;

        private ServiceRef<DeedEffectManager> m_DeedEffectManager;

        private SelectionData m_SelectionData;

        private ServiceRef<DesignerVarsComponent> m_DesignerVars;

        /// <summary>
        /// Refreshed from GameFeel.RunReview at the start of every Fade method, so each fade uses
        /// the values current at that moment.
        /// </summary>
        private RunReviewParameters m_Feel;

        /// <summary>
        /// Number of unlock slots that SetUnlocks filled; FadeUnlocksText animates only slots 0 up
        /// to this count.
        /// </summary>
        private int m_UnlockItems;

        /// <summary>
        /// Day count stored by SetDays and compared against the Short, Medium and Long thresholds
        /// in NarrativeBalance.
        /// </summary>
        private int m_RunLength;

        public ObjectiveCardView ObjectiveCard => m_ObjectiveCardView;

        public Canvas CardCanvas => m_Canvas;

        public CanvasGroup CardCanvasGroup => m_CanvasGroup;

        public RunReviewCardType CardType { get; set; }

        /// <summary>
        /// Both star values are set by GetStarRatings during SetupObjectiveCard: the before value
        /// is 0 and the after value is 1 to 3.
        /// </summary>
        public int StarsBeforeUnpack { get; private set; }

        public int StarsAfterUnpack { get; private set; }

        /// <summary>
        /// Meaningful only after SetupObjectiveCard has stored the selection data.
        /// </summary>
        public string ObjectiveTitle => m_SelectionData.title;

        public string ObjectiveDescription => m_SelectionData.objective;

        public List<RunRecordEntry> RunRecordEntries { get; set; }

        public int RunLength => m_RunLength;

        /// <summary>
        /// Hides the whole card by zeroing the canvas group alpha; the group is exposed through
        /// CardCanvasGroup for whatever reveals it.
        /// </summary>
        private void Start()
        {
            m_CanvasGroup.alpha = 0f;
        }

        /// <summary>
        /// Puts the data's image and index on the view, computes the stars, applies the deed's
        /// frame if a model exists, and then shows the before-unpack rating. The index has to be
        /// assigned first, because both GetStarRatings and the frame lookup read it from the view.
        /// </summary>
        public void SetupObjectiveCard(SelectionData data)
        {
            m_SelectionData = data;

            m_ObjectiveCardView.CardImage.sprite = m_SelectionData.image;
            m_ObjectiveCardView.ObjectiveIndex = m_SelectionData.index;

            GetStarRatings();

            // The index is cast to ObjectiveType, so objective indices and enum values must line
            // up; if no model is returned, the frame is left as it was.
            DeedEffectModel deedEffectModel = m_DeedEffectManager.Ref.Get((ObjectiveType)m_ObjectiveCardView.ObjectiveIndex);
            if (deedEffectModel != null)
            {
                ObjectiveFrame objectiveFrame = deedEffectModel.Parameters.frame;
                m_ObjectiveCardView.SetFrame(objectiveFrame);
            }

            // Displays StarsBeforeUnpack (0), not the earned rating that is held in
            // StarsAfterUnpack.
            m_ObjectiveCardView.OverrideStarRating(StarsBeforeUnpack);
        }

        /// <summary>
        /// Fills the day count and label while keeping the group inactive and the texts
        /// transparent. Only days &gt; 1 uses the plural key, so 0 and 1 both get the singular
        /// label, while 2 gets the plural.
        /// </summary>
        public void SetDays(int days)
        {
            m_DaysParent.gameObject.SetActive(false);

            LocalisationManager localisationManager = Services.Get<LocalisationManager>();

            GeneralLoc daysLoc = localisationManager.GetGeneralLoc(days > 1 ? "day_pl" : "day_sg");

            m_DaysLabelTMP.text = daysLoc.GetValue();
            m_DaysCountTMP.text = days.ToString();

            // White with alpha 0; DOFade changes only alpha, so a fade-in ends on opaque white
            // text.
            var col = new Color(1, 1, 1, 0);
            m_DaysLabelTMP.color = col;
            m_DaysCountTMP.color = col;
            m_RunLength = days;
        }

        /// <summary>
        /// The sequence runs a spacing pause, then on fade-in the run-length feedback, then fades
        /// the count and after it the label, then on fade-in punches the count or on fade-out
        /// deactivates the group. speedMult multiplies each duration: with TextFadeInTime 0.5 and
        /// speedMult 2, each text takes 1 s, so larger values are slower.
        /// </summary>
        public void FadeDaysText(bool fadeIn, float speedMult)
        {
            m_Feel = m_GameFeel.RunReview;

            if (fadeIn)
            {
                // The parent must be active before the tweens start, or the fade-in cannot be
                // seen; on fade-out it is switched off by the final callback, after both fades
                // finish.
                m_DaysParent.gameObject.SetActive(true);
            }

            var sequence = DOTween.Sequence();
            sequence.AppendInterval(m_Feel.SpacingPause);

            if (fadeIn)
            {
                // The callback fires when the sequence reaches it, after the spacing pause and
                // before the count starts fading in.
                sequence.AppendCallback(() => ShowRunLengthFeedback());
            }

            sequence.Append(m_DaysCountTMP.DOFade(fadeIn ? 1 : 0, m_Feel.TextFadeInTime * speedMult));
            sequence.Append(m_DaysLabelTMP.DOFade(fadeIn ? 1 : 0, m_Feel.TextFadeInTime * speedMult));

            if (fadeIn)
            {
                sequence.AppendCallback(() => DoRunLengthTextScale());
            }

            if (!fadeIn)
            {
                sequence.AppendCallback(() => m_DaysParent.gameObject.SetActive(false));
            }
        }

        /// <summary>
        /// Each positive count takes the next free slot, in the fixed order characters, victories,
        /// deaths. For example (2, 0, 1) puts the character text in slot 0 and the death text in
        /// slot 1, leaving m_UnlockItems at 2; zero or negative counts are skipped.
        /// </summary>
        public void SetUnlocks(int characters, int victories, int deaths)
        {
            m_UnlocksParent.gameObject.SetActive(false);

            var col = new Color(1, 1, 1, 0);

            foreach (var text in m_UnlocksTMP)
            {
                text.color = col;
            }

            // Reset so that a repeated call starts again at slot 0 instead of writing past the
            // earlier entries.
            m_UnlockItems = 0;

            if (characters > 0)
            {
                string value = TextUtil.GetTextForReward(characters, "new_character_sg", "new_character_pl");
                m_UnlocksTMP[m_UnlockItems].text = value;
                m_UnlockItems++;
            }

            if (victories > 0)
            {
                string value = TextUtil.GetTextForReward(victories, "new_victory_sg", "new_victory_pl");
                m_UnlocksTMP[m_UnlockItems].text = value;
                m_UnlockItems++;
            }

            if (deaths > 0)
            {
                string value = TextUtil.GetTextForReward(deaths, "new_death_sg", "new_death_pl");
                m_UnlocksTMP[m_UnlockItems].text = value;
                m_UnlockItems++;
            }
        }

        /// <summary>
        /// Fades the filled slots one after another; with m_UnlockItems at 0 only the pause runs,
        /// followed on fade-out by the deactivation.
        /// </summary>
        public void FadeUnlocksText(bool fadeIn, float speedMult)
        {
            m_Feel = m_GameFeel.RunReview;

            if (fadeIn)
            {
                m_UnlocksParent.gameObject.SetActive(true);
            }

            var sequence = DOTween.Sequence();
            sequence.AppendInterval(m_Feel.SpacingPause);

            for (int i = 0; i < m_UnlockItems; i++)
            {
                sequence.Append(m_UnlocksTMP[i].DOFade(fadeIn ? 1: 0, m_Feel.TextFadeInTime * speedMult));
            }

            if (!fadeIn)
            {
                sequence.AppendCallback(() => m_UnlocksParent.gameObject.SetActive(false));
            }
        }

        /// <summary>
        /// Requires RunRecordEntries to be set and non-empty, because the theme is read from the
        /// first entry. A null entry or a theme outside the six cases reaches default and returns
        /// early, leaving the card untouched.
        /// </summary>
        public void SetCardTheme()
        {
            Sprite themeSprite = null;
            string locKey = "";

            switch (RunRecordEntries[0]?.theme)
            {
                default:
                    return;

                case RunRecordTheme.Comedy:
                    themeSprite = m_ComedyThemeSprite;
                    locKey = "score_theme_header_comedy";
                    break;

                case RunRecordTheme.Courage:
                    themeSprite = m_CourageThemeSprite;
                    locKey = "score_theme_header_courage";
                    break;

                case RunRecordTheme.Dishonour:
                    themeSprite = m_DishonourThemeSprite;
                    locKey = "score_theme_header_dishonour";
                    break;

                case RunRecordTheme.Romance:
                    themeSprite = m_RomanceThemeSprite;
                    locKey = "score_theme_header_romance";
                    break;

                case RunRecordTheme.Tragedy:
                    themeSprite = m_TragedyThemeSprite;
                    locKey = "score_theme_header_tragedy";
                    break;

                case RunRecordTheme.Violence:
                    themeSprite = m_ViolenceThemeSprite;
                    locKey = "score_theme_header_violence";
                    break;
            }

            m_ThemeParent.gameObject.SetActive(false);

            var col = new Color(1, 1, 1, 0);
            m_ThemeLabelTMP.color = col;
            m_ThemeCountTMP.color = col;

            m_ObjectiveCardView.SetCardImage(themeSprite);
            // The lookup returns one string per language, and the current language index picks the
            // label.
            string[] theme = NameUtil.NameFromKeyword(locKey);
            m_ThemeLabelTMP.text = theme[LocalisationUtil.CurrentLanguageIndex];

            string text = "";

            m_ThemeCountTMP.text = text;
        }

        /// <summary>
        /// Follows the same pause, label, count and deactivation order as FadeDaysText, without the
        /// feedback or the punch-scale.
        /// </summary>
        public void FadeThemeText(bool fadeIn, float speedMult)
        {
            m_Feel = m_GameFeel.RunReview;

            if (fadeIn)
            {
                m_ThemeParent.gameObject.SetActive(true);
            }

            var sequence = DOTween.Sequence();
            sequence.AppendInterval(m_Feel.SpacingPause);

            sequence.Append(m_ThemeLabelTMP.DOFade(fadeIn ? 1 : 0, m_Feel.TextFadeInTime * speedMult));
            sequence.Append(m_ThemeCountTMP.DOFade(fadeIn ? 1 : 0, m_Feel.TextFadeInTime * speedMult));

            if (!fadeIn)
            {
                sequence.AppendCallback(() => m_ThemeParent.gameObject.SetActive(false));
            }
        }

        /// <summary>
        /// The three-star list is checked first, so an index found in both lists gets 3, and an
        /// index found in neither gets 1. For example, an index that appears only in the two-star
        /// list ends with StarsAfterUnpack 2.
        /// </summary>
        private void GetStarRatings()
        {
            var objectiveSelectionVM = Services.Get<ObjectiveSelectionViewModel>();
            var deedEffectManager = Services.Get<DeedEffectManager>();

            List<int> threeStarredThisRun = deedEffectManager.ObjectivesThreeStarredThisRun;
            List<int> twoStarredThisRun = deedEffectManager.ObjectivesTwoStarredThisRun;

            int stars = 1;

            if (threeStarredThisRun.Contains(m_ObjectiveCardView.ObjectiveIndex))
            {
                stars = 3;
            }
            else if (twoStarredThisRun.Contains(m_ObjectiveCardView.ObjectiveIndex))
            {
                stars = 2;
            }

            StarsBeforeUnpack = 0;
            StarsAfterUnpack = stars;
        }

        /// <summary>
        /// Runs below the Short threshold do nothing; otherwise the highest threshold reached picks
        /// the effect. With Short 5, Medium 10, Long 20, a 12-day run triggers RunLengthMedium, and
        /// the sound plays whenever any effect does.
        /// </summary>
        private void ShowRunLengthFeedback()
        {
            if (m_RunLength < m_DesignerVars.Ref.NarrativeBalance.RunLengthShort)
            {
                return;
            }

            var effectOverlayVM = Services.Get<EffectOverlayViewModel>();

            if (m_RunLength >= m_DesignerVars.Ref.NarrativeBalance.RunLengthLong)
            {
                effectOverlayVM.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.RunLengthLong);
            }
            else if (m_RunLength >= m_DesignerVars.Ref.NarrativeBalance.RunLengthMedium)
            {
                effectOverlayVM.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.RunLengthMedium);
            }
            else if (m_RunLength >= m_DesignerVars.Ref.NarrativeBalance.RunLengthShort)
            {
                effectOverlayVM.TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.RunLengthShort);
            }

            m_ConfettiPaperSFX?.Play();
        }

        /// <summary>
        /// Uses the same thresholds as ShowRunLengthFeedback to choose a punch fraction of 0.5, 0.3
        /// or 0.1; below Short the fraction stays 0 and no tween is made.
        /// </summary>
        private void DoRunLengthTextScale()
        {
            float scaleAmount = 0; 

            if (m_RunLength >= m_DesignerVars.Ref.NarrativeBalance.RunLengthLong)
            {
                scaleAmount = 0.5f;
            }
            else if (m_RunLength >= m_DesignerVars.Ref.NarrativeBalance.RunLengthMedium)
            {
                scaleAmount = 0.3f;
            }
            else if (m_RunLength >= m_DesignerVars.Ref.NarrativeBalance.RunLengthShort)
            {
                scaleAmount = 0.1f;
            }

            if (scaleAmount > 0)
            {
                // The punch is scaled by this card's own local scale, so at scale 1 a long run
                // punches each axis by 0.5 over 0.5 s, with 10 vibrations and elasticity 1.
                m_DaysCountTMP.transform.DOPunchScale(transform.localScale * scaleAmount, 0.5f, 10, 1f);
            }
        }

        /// <summary>
        /// Resolved through the service reference on every access, not cached.
        /// </summary>
        private GameFeel m_GameFeel => m_DesignerVars.Ref.GameFeel;
    }
}
