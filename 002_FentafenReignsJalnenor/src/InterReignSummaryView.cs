/*
 * Runs the summary screen shown between reigns in three phases: run review, leveling and unlocks.
 * Each phase is shown and hidden by events from InterReignViewModel, which Init subscribes to. In
 * the leveling phase, LevelingUpdateCoroutine walks the gained XP through a cumulative XP curve
 * one level at a time. It animates two progress bars, counts the score text down and adds a
 * feather for each level gained. Update runs alongside it, repeating a fill sound while the bar
 * animates and turning on fast-forward when continue is pressed. ExitLeveling fades the leveling
 * panel out and then hands control back to the view model.
 */
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using Scaffold.Audio;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
    public class InterReignSummaryView : MonoBehaviour
    {
        #region components
        [Header("Text")]
        [SerializeField] private TextMeshProUGUI m_FlavourTMP;
        [SerializeField] private TextMeshProUGUI m_ScoreTMP;
        [SerializeField] private TextMeshProUGUI m_MultiplierTMP;
        [SerializeField] private TextMeshProUGUI m_LevelNameTMP;
        [SerializeField] private TextMeshProUGUI m_LevelTMP;

        [Header("Run Review")]
        [SerializeField] private Transform m_RunReviewParent;
        [SerializeField] private RunReview m_RunReview;

        [Header("Leveling")]
        [SerializeField] private Transform m_LevelingParent;
        [SerializeField] private CanvasGroup m_LevelingCanvasGroup;
        /// <summary>
        /// Its cumulativeXPForLevels array is read so that entry n is the total XP at which level n
        /// ends and entry n-1 is where it starts; level 0 starts at 0.
        /// </summary>
        [SerializeField] private ReputationProgressionData m_ProgressionData;
        /// <summary>
        /// Both bars are scaled on X from 0 to 1 as a fraction of the current level; this bar moves
        /// first and m_CurrentPointsBar catches up to it.
        /// </summary>
        [SerializeField] private Image m_NewPointsBar;
        [SerializeField] private Image m_CurrentPointsBar;
        [SerializeField] private Transform m_XBarParent;

        [Header("Unlocks")]
        [SerializeField] private Transform m_UnlocksParent;
        [SerializeField] private ObjectiveUnlocks m_ObjectiveUnlocks;

        [SerializeField] private Transform m_FeathersParent;
        [SerializeField] private Transform m_FeathersHolder;
        [SerializeField] private FeatherView m_FeatherPrefab;

        [Header("UI")]
        [SerializeField] private Transform m_ContinueNubbin;
        [SerializeField] private Transform m_SpeedUpMeter;
        [SerializeField] private Image m_SpeedUpFill;

        [Header("Sound Effects")]
        [SerializeField] private SoundEffect m_XPBarEmptied;
        [SerializeField] private SoundEffect m_PointsScoredSFX;
        [SerializeField] private SoundEffect m_XPBarIncreased;
        [SerializeField] private SoundEffect m_LevelUp;
        #endregion

        // model
        private ServiceRef<IGameModel> _gameModel;

        // view model 
        private ServiceRef<InterReignViewModel> m_InterReignsVM;
        
        // controller
        private ServiceRef<ObjectiveSelectionViewModel> _objectiveSelectionViewModel;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;
        private ServiceRef<IContinueInputs> m_ContinueInputs;

        private List<FeatherView> m_FeatherViews;
        private List<UnlockCardView> m_UnlockCardViews;
        
        /// <summary>
        /// True only while the leveling coroutine waits out a yellow bar fill; Update reads it to
        /// repeat the fill sound.
        /// </summary>
        private bool m_XPBarEmptying;
        private bool m_LevelingSequence;
        /// <summary>
        /// Seconds left until the next fill sound plays; UpdateRunReview resets it to 0 so the
        /// first tick of a fill plays at once.
        /// </summary>
        private float m_XPSFXInterval;
        /// <summary>
        /// Every leveling animation duration is multiplied by this; it holds the fast GameFeel
        /// value when fast-forward is active and the base value otherwise.
        /// </summary>
        private float m_SpeedMult;

        private GameFeel m_GameFeel => m_DesignerVars.Ref.GameFeel;
        /// <summary>
        /// A missing continue-input service counts as not pressed.
        /// </summary>
        private bool IsContinuePressed => m_ContinueInputs.Ref?.IsContinue ?? false;
        protected void Awake()
        {
            // Registering lets other code fetch this view through Services; OnDestroy removes it
            // again.
            Services.Register(this);
        }

        protected void OnDestroy()
        {
            Services.Unregister<InterReignSummaryView>(this);
        }

        void Update()
        {
            if (m_XPBarEmptying)
            {
                m_XPSFXInterval -= Time.deltaTime;
                // The interval is measured from the last play, so a fill lasting several intervals
                // plays the sound several times.
                if (m_XPSFXInterval <= 0)
                {
                    m_XPBarIncreased.Play();
                    m_XPSFXInterval = m_GameFeel.RunReview.XPFillIncrementInterval;
                }
            }

            if (m_LevelingSequence)
            {
                // The state check makes the switch happen once per press, not every frame the
                // input is held.
                if (IsContinuePressed && m_InterReignsVM.Ref.FFState != FastForwardState.Active)
                {
                    m_InterReignsVM.Ref.FFState = FastForwardState.Active;
                    // The new multiplier reaches the running coroutine only when it next
                    // multiplies its durations, at the end of a loop pass.
                    m_SpeedMult = m_InterReignsVM.Ref.FFState == FastForwardState.Active ? m_GameFeel.RunReview.LevelUpFastSpeedIncrease : m_GameFeel.RunReview.LevelUpBaseSpeedIncrease;
                }
            }

            // Runs every frame in every phase, so the meter also tracks the view model outside
            // leveling.
            UpdateFastForwardMeter();
        }

        public List<FeatherView> FeatherViews
        {
            get
            {
                return m_FeatherViews;
            }
        }

        /// <summary>
        /// Must run before any phase event fires, because it creates the feather and unlock-card
        /// lists. It ends by hiding the run review, so panels only turn off once RunReview.Hide
        /// calls back.
        /// </summary>
        public void Init()
        {
            InterReignViewModel vm = Services.Get<InterReignViewModel>();
            vm.RunReviewEnter += RunReviewShow;
            vm.RunReviewExit += RunReviewHide;
            vm.LevelingEnter += LevelingShow;
            vm.LevelingExit += LevelingHide;
            vm.UnlocksEnter += UnlocksShow;
            vm.UnlocksExit += UnlocksHide;
            vm.EndingEnter += EndingShow;
            vm.EndingExit += EndingHide;
            vm.OnRunReviewRefreshed += UpdateRunReview;
            vm.OnLevelingRefreshed += UpdateLeveling;
            vm.OnUnlocksRefreshed += UpdateUnlocks;

            m_FeatherViews = new();
            m_UnlockCardViews = new();

            RunReviewHide();
        }

        public void ExitLeveling()
        {
            // Unlock cards are destroyed and the list is cleared before the fade starts; the view
            // model's Continue is called only after LevelingHideCoroutine finishes.
            foreach (UnlockCardView unlockCardView in m_UnlockCardViews)
            {
                Destroy(unlockCardView.gameObject);
            }
            m_UnlockCardViews.Clear();
            StartCoroutine(LevelingHideCoroutine());
        }

        private void UpdateRunReview(Legacy legacy, int prevLevel, int nextLevel)
        {
            m_RunReview.UpdateObjectives(legacy, prevLevel, nextLevel);
            // Clears the sound timer and the emptying flag so a new review starts without a
            // leftover tick.
            m_XPSFXInterval = 0;
            m_XPBarEmptying = false;
        }

        private void UpdateLeveling(Legacy legacy, int prevLevel, int nextLevel)
        {
            StartCoroutine(LevelingUpdateCoroutine(legacy));
        }

        private void UpdateUnlocks()
        {
            m_ObjectiveUnlocks.UpdateUnlocks();
        }

        /// <summary>
        /// currentLevel is the level just reached: the label shows it and the title shows the name
        /// of the level after it, as the coroutine does when it opens.
        /// </summary>
        private void DoLevelUp(int currentLevel)
        {
            // NameFromKeyword returns one string per language, and the current language index
            // picks one.
            string levelString = NameUtil.NameFromKeyword("dandelion_level_abbreviation")[LocalisationUtil.CurrentLanguageIndex];
            m_LevelTMP.text = $"{levelString} {currentLevel}";
            m_XBarParent.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 0.2f, 10);
            AddFeather();
            SetLevelTitle(currentLevel + 1);
            m_LevelUp.Play();
            m_InterReignsVM.Ref.LevelUp(currentLevel);
        }

        private void AddFeather()
        {
            // One feather per call; LevelingShow destroys them all, so the count restarts with
            // each summary.
            FeatherView featherView = Instantiate(m_FeatherPrefab, m_FeathersHolder);
            m_FeatherViews.Add(featherView);
            featherView.transform.DOPunchScale(Vector3.one * 1.05f, 0.25f, 3, 0.5f);
        }

        private void UnlocksShow()
        {
            m_UnlocksParent.gameObject.SetActive(true);
            m_ContinueNubbin.gameObject.SetActive(false);

            m_ObjectiveUnlocks.Show();
        }

        private void UnlocksHide()
        {
            // The panel and the whole view are deactivated only after the unlocks hide has
            // finished.
            m_ObjectiveUnlocks.Hide(() => OnUnlocksHide());
        }

        private void OnUnlocksHide()
        {
            m_UnlocksParent.gameObject.SetActive(false);
            // This is the one place where the whole view is turned off; RunReviewShow turns it
            // back on.
            gameObject.SetActive(false);
        }

        private void EndingShow()
        {

        }

        private void EndingHide()
        {

        }

        #region run review
        private void RunReviewShow()
        {
            gameObject.SetActive(true);
            // Cleared here and filled later by the leveling coroutine's counter.
            m_ScoreTMP.text = "";
            
            Services.Get<BackgroundManager>().EnterInterReigns();

            m_RunReviewParent.gameObject.SetActive(true);
            m_LevelingParent.gameObject.SetActive(false);
            m_UnlocksParent.gameObject.SetActive(false);
            m_ContinueNubbin.gameObject.SetActive(false);
            m_SpeedUpMeter.gameObject.SetActive(false);

            m_RunReview.Show();
        }

        private void RunReviewHide()
        {
            m_FlavourTMP.text = "";
            m_RunReview.Hide(() =>
            {
                OnRunReviewHide();
            });
        }

        private void OnRunReviewHide()
        {
            m_RunReviewParent.gameObject.SetActive(false);
            m_LevelingParent.gameObject.SetActive(false);
            m_UnlocksParent.gameObject.SetActive(false);
            m_ContinueNubbin.gameObject.SetActive(false);
        }
        #endregion

        #region leveling
        private void LevelingShow()
        {
            m_LevelingParent.gameObject.SetActive(true);
            m_FeathersParent.gameObject.SetActive(true);

            // Feathers from the previous summary are removed before new ones are added.
            foreach (FeatherView featherView in m_FeatherViews)
            {
                Destroy(featherView.gameObject);
            }
            m_FeatherViews.Clear();

            // The panel and flavour text start invisible; LevelingUpdateCoroutine fades them in.
            m_LevelingCanvasGroup.alpha = 0;
            m_FlavourTMP.alpha = 0;
            m_ScoreTMP.transform.localScale = new Vector3(1.5f, 1.5f, 1);
        }

        private void LevelingHide()
        {
        }

        private void ShowNextButton()
        {
            m_ContinueNubbin.gameObject.SetActive(true);
        }

        private void SetLevelTitle(int level)
        {
            string levelName = _gameModel.Ref.GetLevelName(level);
            m_LevelNameTMP.text = levelName;
        }

        private void XPBarEmptying(bool emptying)
        {
            m_XPBarEmptying = emptying;
        }
        #endregion

        private IEnumerator LevelingUpdateCoroutine(Legacy legacy)
        {
            // The multiplier is taken once at the start; it changes later only through the
            // re-scaling at the end of each loop pass.
            m_SpeedMult = m_InterReignsVM.Ref.FFState == FastForwardState.Active ? m_GameFeel.RunReview.LevelUpFastSpeedIncrease : m_GameFeel.RunReview.LevelUpBaseSpeedIncrease;

            string levelText;
            NarrativeBalance narrativeBalance = m_DesignerVars.Ref.NarrativeBalance;
            // The first threshold that XpGained falls below picks the text. For example, with
            // thresholds 100, 300 and 600 and 250 XP gained, the medium text is chosen.
            if (legacy.XpGained < narrativeBalance.LevelGainThresholdMedium)
            {
                levelText = "level_gain_text_low";
            }
            else
            if (legacy.XpGained < narrativeBalance.LevelGainThresholdHigh)
            {
                levelText = "level_gain_text_medium";
            }
            else
            if (legacy.XpGained < narrativeBalance.LevelGainThresholdVeryHigh)
            {
                levelText = "level_gain_text_high";
            }
            else
            {
                levelText = "level_gain_text_veryhigh";
            }

            string[] flavourTexts = NameUtil.NameFromKeyword(levelText);
            m_FlavourTMP.text = flavourTexts[LocalisationUtil.CurrentLanguageIndex];

            float fadeTime = m_GameFeel.RunReview.TransitionFadeTime  * m_SpeedMult;

            m_LevelNameTMP.DOFade(1, fadeTime);
            // The title names the level being worked towards, one above the current level.
            SetLevelTitle(legacy.CurrentLevel + 1);

            int[] levelCurve = m_ProgressionData.cumulativeXPForLevels;
            int currentLevel = legacy.CurrentLevel;
            // Example: curve [100, 250, 450] and CurrentLevel 1 give start 100, end 250 and a span
            // of 150; XpBefore 160 puts the bar at 0.4.
            int XPLevelStart = currentLevel == 0 ? 0 : levelCurve[currentLevel - 1];
            int XPLevelEnd = levelCurve[currentLevel];
            int XPToNextLevel = XPLevelEnd - XPLevelStart;
            float percent = (legacy.XpBefore - XPLevelStart) / (float)XPToNextLevel;
            m_CurrentPointsBar.rectTransform.localScale = new Vector3(percent, 1, 1);

            string levelString = NameUtil.NameFromKeyword("dandelion_level_abbreviation")[LocalisationUtil.CurrentLanguageIndex];
            m_LevelTMP.text = $"{levelString} {legacy.CurrentLevel}";
            m_FlavourTMP.DOFade(1, fadeTime);
            yield return new WaitForSeconds(fadeTime);
            // From here on, Update may switch the sequence to fast-forward.
            m_LevelingSequence = true;
            m_ScoreTMP.DOFade(1, fadeTime);
            m_LevelingCanvasGroup.DOFade(1, fadeTime);
            yield return new WaitForSeconds(fadeTime);

            m_MultiplierTMP.text = "";

            // Init feathers
            RunRecord runRecord = _gameModel.Ref.CurrentRunRecord;
            // Feathers earned from deeds appear before any level-up feathers.
            for (int i = 0; i < runRecord.LightBulbsFromDeeds; ++i)
            {
                AddFeather();
            }

            int XPToCount = legacy.XpGained;
            // Progress inside the current level; at level 0 the level starts at 0, so XpBefore is
            // used as is.
            int startXP = currentLevel == 0 ? legacy.XpBefore : legacy.XpBefore - XPLevelStart;

            // Initial value pop before anything happens
            m_ScoreTMP.text = XPToCount.ToString();

            float preLevelUpPauseTime = m_GameFeel.RunReview.PreLevelUpPauseTime * m_SpeedMult;
            float postLevelUpPauseTime = m_GameFeel.RunReview.PostLevelUpPauseTime * m_SpeedMult;
            float redBarFillTime = m_GameFeel.RunReview.RedBarFillTime * m_SpeedMult;
            float yellowBarFillTime = m_GameFeel.RunReview.YellowBarFillTime * m_SpeedMult;
            float barEmptyTime = m_GameFeel.RunReview.BarEmptyTime * m_SpeedMult;

            // Each pass fills one level's bar. Example: span 150, startXP 60 and 200 XP to count
            // fill the bar and count 200 down to 110. The next level (span 200) then receives
            // those 110 and ends at 0.55 with nothing left.
            while (XPToCount > 0)
            {
                int newXP;
                if (startXP + XPToCount > XPToNextLevel)
                {
                    newXP = XPLevelEnd;
                }
                else
                {
                    newXP = startXP + XPToCount;
                }
                // When the gain reaches or passes the end of the level, the bar fills completely.
                bool levelUp = newXP >= XPToNextLevel;
                float newPointsPercent = levelUp ? 1 : newXP / (float)XPToNextLevel;

                m_NewPointsBar.rectTransform.DOScaleX(newPointsPercent, redBarFillTime);
                yield return new WaitForSeconds(redBarFillTime);
                m_CurrentPointsBar.rectTransform.DOScaleX(newPointsPercent, yellowBarFillTime);
                // Counts the score text down from the XP still to place to what remains after this
                // level, or to 0 when the XP runs out inside it.
                m_ScoreTMP.DOCounter(XPToCount, levelUp ? XPToCount - (XPToNextLevel - startXP) : 0, yellowBarFillTime);
                // Lets Update repeat the fill sound for exactly the length of the yellow fill.
                XPBarEmptying(true);
                yield return new WaitForSeconds(yellowBarFillTime);
                XPBarEmptying(false);

                if (levelUp)
                {
                    ++currentLevel;
                    // The bars empty and counting carries on only while the curve has an entry for
                    // the new level. Otherwise any remaining XP is dropped, the score shows 0 and
                    // the continue button appears.
                    if (currentLevel < levelCurve.Length)
                    {
                        yield return new WaitForSeconds(preLevelUpPauseTime);
                        m_NewPointsBar.rectTransform.DOScaleX(0, barEmptyTime);
                        m_CurrentPointsBar.rectTransform.DOScaleX(0, barEmptyTime);
                        yield return new WaitForSeconds(barEmptyTime);
                        yield return new WaitForSeconds(postLevelUpPauseTime);
                        DoLevelUp(currentLevel);
                        // Called once for each level gained inside the curve.
                        _gameModel.Ref.ProgressionUnlockTrigger();
                        // Subtracts only the XP that was needed to finish this level.
                        XPToCount -= (XPToNextLevel - startXP);
                        startXP = 0;
                    }
                    else
                    {
                        XPToCount = 0;
                        m_ScoreTMP.text = XPToCount.ToString();
                        DoLevelUp(currentLevel);
                        ShowNextButton();
                    }
                }
                else
                {
                    startXP = newXP;
                    XPToCount -= newXP;
                }

                if (XPToCount > 0)
                {
                    // After a level-up currentLevel is at least 1, so currentLevel - 1 is a valid
                    // index here.
                    XPLevelStart = levelCurve[currentLevel - 1];
                    XPLevelEnd = levelCurve[currentLevel];
                    XPToNextLevel = XPLevelEnd - XPLevelStart;

                    // Durations are multiplied again by the current m_SpeedMult, so a fast-forward
                    // set by Update mid-sequence changes the remaining segments.
                    preLevelUpPauseTime *= m_SpeedMult;
                    postLevelUpPauseTime *= m_SpeedMult;
                    redBarFillTime *= m_SpeedMult;
                    yellowBarFillTime *= m_SpeedMult;
                    barEmptyTime *= m_SpeedMult;
                }
            }
            // Ends the window in which Update can turn on fast-forward.
            m_LevelingSequence = false;
            // Stores the final level in the current context's custom variable.
            _gameModel.Ref.CurrentContext.SetCustomVarValue(CustomType.level, currentLevel);
            yield return new WaitForSeconds(0.5f * m_SpeedMult);
            ShowNextButton();
            yield return null;
        }

        private IEnumerator LevelingHideCoroutine()
        {
            m_ContinueNubbin.gameObject.SetActive(false);
            m_ScoreTMP.DOFade(0, m_GameFeel.RunReview.TextFadeOutTime);
            m_FlavourTMP.DOFade(0, m_GameFeel.RunReview.TextFadeOutTime);
            m_MultiplierTMP.DOFade(0, m_GameFeel.RunReview.TextFadeOutTime);
            m_LevelingCanvasGroup.DOFade(0, m_GameFeel.RunReview.TextFadeOutTime);
            // Waits twice the fade time before turning the panel off and telling the view model to
            // continue.
            yield return new WaitForSeconds(m_GameFeel.RunReview.TextFadeOutTime * 2);
            m_LevelingParent.gameObject.SetActive(false);
            m_InterReignsVM.Ref.Continue();
        }

        /// <summary>
        /// The meter is hidden while fast-forward is active. Otherwise its fill is SpeedUpTimer
        /// times 0.01, so a timer of 50 gives half fill. It appears while input is being read with
        /// a positive timer and is hidden once the timer reaches 0.
        /// </summary>
        private void UpdateFastForwardMeter()
        {
            if (m_InterReignsVM.Ref.FFState == FastForwardState.Active)
            {
                if (m_SpeedUpMeter.gameObject.activeSelf)
                {
                    m_SpeedUpMeter.gameObject.SetActive(false);
                }
            }
            else
            {
                if (m_SpeedUpMeter.gameObject.activeSelf)
                {
                    // The fill updates only while the meter is visible, so a newly shown meter
                    // takes its first fill on the next frame.
                    m_SpeedUpFill.fillAmount = m_InterReignsVM.Ref.SpeedUpTimer * 0.01f;
                }

                if (m_InterReignsVM.Ref.FFState == FastForwardState.ReadingInput && m_InterReignsVM.Ref.SpeedUpTimer > 0)
                {
                    if (!m_SpeedUpMeter.gameObject.activeSelf)
                    {
                        m_SpeedUpMeter.gameObject.SetActive(true);
                    }
                }
                else if (m_InterReignsVM.Ref.SpeedUpTimer <= 0 && m_SpeedUpMeter.gameObject.activeSelf)
                {
                    m_SpeedUpMeter.gameObject.SetActive(false);
                }
            }
        }
    }
}
