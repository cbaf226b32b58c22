/*
 * Builds an end-of-run summary card that reveals its contents in a timed sequence. Init fills in
 * the level, level name, score and day count as transparent text, blacks out the death image, and
 * hides the objectives and theme image. Show then plays one DOTween sequence that fades these in
 * one after another and reveals each selected objective with its star count. The sequence then
 * pops the theme image, starts a looping shine sweep and calls onComplete. Init must run before
 * Show, because it caches the ending parameters the sequence reads.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Scaffold;
using Scaffold.Audio;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor {

    public class ShareCard : MonoBehaviour {

        [SerializeField] private TMPro.TextMeshProUGUI m_LevelText;
        [SerializeField] private TMPro.TextMeshProUGUI m_TitleText;
        [SerializeField] private TMPro.TextMeshProUGUI m_ScoreText;
        [SerializeField] private TMPro.TextMeshProUGUI m_DaysText;
        [SerializeField] private List<ShareCardObjective> m_Objectives;
        [SerializeField] private Transform m_Shine;
        [SerializeField] private Unity.VectorGraphics.SVGImage m_DeathImage;
        [SerializeField] private Unity.VectorGraphics.SVGImage m_ThemeImage;
        [SerializeField] private Sprite m_ComedySprite;
        [SerializeField] private Sprite m_CourageSprite;
        [SerializeField] private Sprite m_DishonourSprite;
        [SerializeField] private Sprite m_RomanceSprite;
        [SerializeField] private Sprite m_TragedySprite;
        [SerializeField] private Sprite m_ViolenceSprite;
        [SerializeField] private SoundEffect m_ShareCardIntroSFX;
        [SerializeField] private SoundEffect m_ShareCardExitSFX;
        [SerializeField] private SoundEffect m_ShareCardUnpackSFX;
        [SerializeField] private SoundEffect m_ShareCardCompleteSFX;

        /// <summary>
        /// Neither of these two sounds is played in this class; the card itself plays only the
        /// unpack and complete sounds.
        /// </summary>
        public SoundEffect ShareCardIntroSFX => m_ShareCardIntroSFX;
        public SoundEffect ShareCardExitSFX => m_ShareCardExitSFX;

        private EndingParameters m_Feel;
        private Vector3 m_ShineHomePos;
        private bool m_ShowShine;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars = new ServiceRef<DesignerVarsComponent>();
        private GameFeel m_GameFeel => m_DesignerVars.Ref.GameFeel;

        public void Init(int level, int days, int score, Sprite deathSprite) {
            // The shine starts 1000 units left of centre; ShineCoroutine sweeps it to 1000 units
            // right, then snaps it back to this position.
            m_ShineHomePos = new Vector3(-1000, 0, 0);
            m_Shine.transform.localPosition = m_ShineHomePos;
            // White with zero alpha, so each text stays invisible until the sequence fades its
            // alpha to 1.
            Color color = new Color(1,1,1,0);

            IGameModel model = Services.Get<IGameModel>(false);
            string levelString = NameUtil.NameFromKeyword("dandelion_level")[LocalisationUtil.CurrentLanguageIndex];
            levelString += " " + level.ToString();
            ResetText(levelString, m_LevelText, color);
            // The title shows the name looked up for level + 1, one above the number in the level
            // label.
            ResetText(model.GetLevelName(level + 1), m_TitleText, color);
            ResetText(score.ToString(), m_ScoreText, color);
            string daysText = days.ToString() + " " + TextUtil.GetTextForReward(days, "day_sg", "day_pl");
            ResetText(daysText, m_DaysText, color);
            m_DeathImage.sprite = deathSprite;
            // Opaque black; the sequence later tweens it to white, which reveals the sprite's own
            // colours.
            m_DeathImage.SetColour(new Color(0,0,0,1));
            foreach (ShareCardObjective objective in m_Objectives) {
                objective.Hide();
            }
            m_ThemeImage.gameObject.SetActive(false);
            m_Feel = m_GameFeel.Ending;
        }

        public void Show(RunRecordTheme theme, System.Action onComplete) {
            ShowCard(theme, onComplete);
        }

        private void ResetText(string text, TMPro.TextMeshProUGUI TMP, Color color) {
            TMP.text = text;
            TMP.SetColour(color);
        }

        /// <summary>
        /// Returns one localised title per selected objective, in selection order, so titles[i]
        /// lines up with Selection[i] and with m_Objectives[i]; the list is empty when nothing is
        /// selected.
        /// </summary>
        private List<string> GetObjectiveTitles() {
            List<string> titles = new List<string>();

            var viewModel = Services.Get<ObjectiveSelectionViewModel>(false);
            if (viewModel.Selection == null) {
                return titles;
            }

            var localisationManager = Services.Get<LocalisationManager>(false);
            for (int i = 0; i < viewModel.Selection.Length; ++i) {
                int objectiveIndex = viewModel.Selection[i].index;
                ObjectiveLoc objective = localisationManager.GetObjectiveLoc(objectiveIndex);
                titles.Add(objective.GetTitle());
            }

            return titles;
        }

        private void StartShine() {
            m_ShowShine = true;
            StartCoroutine(ShineCoroutine());
        }

        private void ShowCard(RunRecordTheme theme, System.Action onComplete) {

            switch (theme) {
                case RunRecordTheme.Comedy:
                    m_ThemeImage.sprite = m_ComedySprite;
                    break;
                case RunRecordTheme.Courage:
                    m_ThemeImage.sprite = m_CourageSprite;
                    break;
                case RunRecordTheme.Dishonour:
                    m_ThemeImage.sprite = m_DishonourSprite;
                    break;
                case RunRecordTheme.Romance:
                    m_ThemeImage.sprite = m_RomanceSprite;
                    break;
                case RunRecordTheme.Tragedy:
                    m_ThemeImage.sprite = m_TragedySprite;
                    break;
                case RunRecordTheme.Violence:
                    m_ThemeImage.sprite = m_ViolenceSprite;
                    break;
                case RunRecordTheme.None:
                default:
                    m_ThemeImage.sprite = null;
                    break;
            }

            // Running start time on the sequence's timeline: each item is inserted at this time,
            // which then advances. With ShareCareSpacingPause 0.2, the level fades at 0, the title
            // at 0.2, the death image at 0.4, the score at 0.6, the days at 0.8 and the first
            // objective at 1.0; fades overlap when TextFadeInTime exceeds the pause.
            float playback = 0;

            Sequence fadeSequence = DOTween.Sequence();

            fadeSequence
                .InsertCallback(playback, ()=>{
                    m_ShareCardUnpackSFX.Play();
                });

            fadeSequence
                .Insert(playback, m_LevelText.DOFade(1, m_Feel.TextFadeInTime));
            playback += m_Feel.ShareCareSpacingPause;
            fadeSequence
                .Insert(playback, m_TitleText.DOFade(1, m_Feel.TextFadeInTime));
            playback += m_Feel.ShareCareSpacingPause;
            fadeSequence
                .Insert(playback, m_DeathImage.DOColor(new Color(1f,1f,1f,1f), m_Feel.TextFadeInTime));
            playback += m_Feel.ShareCareSpacingPause;
            fadeSequence
                .Insert(playback, m_ScoreText.DOFade(1, m_Feel.TextFadeInTime));
            playback += m_Feel.ShareCareSpacingPause;
            fadeSequence
                .Insert(playback, m_DaysText.DOFade(1, m_Feel.TextFadeInTime));
            playback += m_Feel.ShareCareSpacingPause;

            List<string> titles = GetObjectiveTitles();

            // With no objectives selected, onComplete fires when the days text starts fading, and
            // the theme image and shine are skipped.
            if (titles.Count == 0) {
                fadeSequence
                    .InsertCallback(
                        playback,
                        ()=>{
                            onComplete?.Invoke();
                        }
                    );
                return;
            }

            var deedEffectManager = Services.Get<DeedEffectManager>(false);

            var threeStarredThisRun = deedEffectManager.ObjectivesThreeStarredThisRun;
            var twoStarredThisRun = deedEffectManager.ObjectivesTwoStarredThisRun;

            var viewModel = Services.Get<ObjectiveSelectionViewModel>(false);
            var numObjectiveSlots = viewModel.Selection.Length;

            // Requires m_Objectives to hold at least as many entries as there are selection slots.
            for (int i = 0; i < numObjectiveSlots; ++i) {

                // Copied per iteration because the lambda below runs later, and capturing the
                // shared loop variable i would make every callback see its final value.
                int titleIndex = i;

                // One star by default, raised to three or two if the deed effect manager recorded
                // that objective as three- or two-starred this run; three is checked first.
                int stars = 1;

                if (threeStarredThisRun.Contains(viewModel.Selection[i].index)) {
                    stars = 3;
                } else if (twoStarredThisRun.Contains(viewModel.Selection[i].index)) {
                    stars = 2;
                }

                fadeSequence
                    .InsertCallback(
                        playback,
                        ()=>{
                            m_Objectives[titleIndex].Show(titles[titleIndex], stars);
                        }
                    );

                playback += m_Feel.ShareCareSpacingPause;
            }

            playback += m_Feel.SpacingPause;

            // Only themed runs get this step; RunRecordTheme.None leaves the sprite null, so no
            // time is added for it.
            if (m_ThemeImage.sprite != null) {
                fadeSequence
                    .InsertCallback(playback, ()=>{
                        m_ThemeImage.gameObject.SetActive(true);
                    });
                // The punch lasts twice SpacingPause, so it overlaps the shine start that comes
                // one SpacingPause later.
                fadeSequence
                    .Insert(playback, m_ThemeImage.transform.DOPunchScale(
                        new Vector3(0.6f, 0.6f, 0f),
                        m_Feel.SpacingPause * 2,
                        5,
                        1
                    ));
                playback += m_Feel.SpacingPause;
            }

            fadeSequence
                .InsertCallback(playback,StartShine);

            playback += m_Feel.SpacingPause;

            fadeSequence
                .InsertCallback(
                    playback,
                    ()=>{
                        // onComplete fires one SpacingPause after the shine starts; the shine
                        // keeps running afterwards.
                        onComplete?.Invoke();
                    }
                );
        }

        /// <summary>
        /// After one SpacingPause this plays the completion sound. It then repeatedly sweeps the
        /// shine across, pauses, resets it to the home position and waits ShareCardShineInterval,
        /// for as long as m_ShowShine stays true.
        /// </summary>
        private IEnumerator ShineCoroutine() {

            yield return new WaitForSeconds(m_Feel.SpacingPause);

            m_ShareCardCompleteSFX.Play();

            while (m_ShowShine) {
                // ShareCardShineSpeed is used as the tween duration in seconds, so a larger value
                // gives a slower sweep.
                m_Shine.DOLocalMoveX(1_000f, m_Feel.ShareCardShineSpeed);

                yield return new WaitForSeconds(m_Feel.ShareCardShineSpeed + m_Feel.SpacingPause);

                m_Shine.transform.localPosition = m_ShineHomePos;
                yield return new WaitForSeconds(m_Feel.ShareCardShineInterval);
            }

            yield break;
        }
    }
}
