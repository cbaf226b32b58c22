// RunReview.cs
using System;
using UnityEngine;
using TMPro;
using DG.Tweening;
using Scaffold;
using Scaffold.UI;
using System.Collections;
using System.Collections.Generic;
using Scaffold.Audio;
using System.Linq;
using UnityEngine.UI;


namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Runs the review screen shown after a run. UpdateObjectives starts a coroutine that builds
    /// one card for run length, one for unlocks, one for the theme and one per selected deed. Each
    /// card is stepped through in turn: intro, select, star unpack for deeds, score and multiplier
    /// unpack, wait for continue, then drop into a fan. After the last card the multiplier is
    /// applied to the total, the score counts up, and InterReignViewModel.Continue is called.
    /// Update handles tap-and-hold fast forward, which shortens or skips each step.
    /// </summary>
    public class RunReview : MonoBehaviour
    {
        #region Inspector

        /// <summary>
        /// Prompt object shown only at the very end of the review, while waiting for the final
        /// continue press.
        /// </summary>
        [SerializeField]
        private Transform m_ContinueNubbin;

        /// <summary>
        /// Prompt object shown between cards, while the coroutine waits for a press to drop the
        /// current card.
        /// </summary>
        [SerializeField]
        private Transform m_CardAdvanceNubbin;

        [SerializeField]
        private Transform m_ObjectivesParent;

        /// <summary>
        /// World position where every new card is placed before IntroduceNextCard tweens it to the
        /// parent's local origin.
        /// </summary>
        [SerializeField]
        private Transform m_SpawnPoint;

        /// <summary>
        /// Local position the dropped cards scatter around. DropCard adds up to 50 units of random
        /// offset in x and y.
        /// </summary>
        [SerializeField]
        private Transform m_FanHomePos;

        [SerializeField]
        private TextMeshProUGUI m_RunReviewHeaderTMP;

        [SerializeField]
        private TextMeshProUGUI m_ScoreTMP;

        [SerializeField]
        private TextMeshProUGUI m_MultiplierTMP;

        [SerializeField]
        private TextMeshProUGUI m_CardTitleTMP;

        [SerializeField]
        private TextMeshProUGUI m_CardDescriptionTMP;

        [SerializeField]
        private RunReviewCard m_RunReviewCardPrefab;

        [SerializeField]
        private Sprite m_UnlocksSprite;

        [SerializeField]
        private Sprite m_RunLengthSprite;

        [SerializeField]
        private UnpackStar m_UnpackStar;

        [SerializeField]
        private SoundEffect m_CardsAppearingSFX;

        [SerializeField]
        private SoundEffect m_CardsLeavingSFX;

        [SerializeField]
        private SoundEffect m_CardsRearrangingSFX;

        [SerializeField]
        private SoundEffect m_CardSelectionSFX;

        [SerializeField]
        private SoundEffect m_CardHighlightSFX;

        [SerializeField]
        private SoundEffect m_CardPromptSFX;

        /// <summary>
        /// Indexed by star number in UnpackStars, so it needs at least as many entries as the most
        /// stars a deed can show.
        /// </summary>
        [SerializeField]
        private List<SoundEffect> m_StarsSFX;

        [SerializeField]
        private SoundEffect m_ThreeStarFanfareSFX;

        [SerializeField]
        private SoundEffect m_PointsScoredSFX;       

        [SerializeField]
        private SoundEffect m_MultiplierSFX;

        [SerializeField]
        private SoundEffect m_FinalScoreSFX;

        [SerializeField]
        private SoundEffect m_ConfettiStarsSFX;


        #endregion

        #region Initialisation
        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<IContinueInputs> m_ContinueInputs;
        private ServiceRef<InterReignViewModel> m_InterReignVM;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;
        /// <summary>
        /// Cached in Start from the designer vars, so later changes to GameFeel.RunReview reach
        /// this class only through the m_GameFeel reads that bypass this cache.
        /// </summary>
        private RunReviewParameters m_Feel;
        protected void Awake()
        {
            // Registered so other code can fetch this component through Services. OnDestroy
            // removes the same registration.
            Services.Register<RunReview>(this);
        }

        protected void Start()
        {
            // Lists are rebuilt here as well as at declaration, so every Show or Hide starts from
            // the lists created at Start.
            m_Feel = m_GameFeel.RunReview;
            m_RunReviewCards = new List<RunReviewCard>();
            m_UnpackedRunReviewCards = new List<RunReviewCard>();
            // Popups raised in OnUnpackStarsComplete set m_TutorialActive. This handler clears it
            // once every banner is dismissed, which releases the coroutine's waiting loops.
            m_BannerManager.Ref.OnAllTutorialBannersDismissed += TutorialDismissed;
        }

        protected void OnDestroy()
        {
            Services.Unregister<RunReview>(this);
        }

        protected void Update()
        {
            // While the score ticks up, a points sound plays every XPFillIncrementInterval
            // seconds. Show sets the countdown to zero, so the first tick sounds on the first
            // frame.
            if (m_ScoreUpdating)
            {
                m_PointsScoredSFXInterval -= Time.deltaTime;
                if (m_PointsScoredSFXInterval <= 0.0f)
                {
                    m_PointsScoredSFX.Play();
                    m_PointsScoredSFXInterval = m_GameFeel.RunReview.XPFillIncrementInterval;
                }                
            }
            // Fast-forward input is read only when no card is waiting for a continue press and
            // fast forward is neither Unavailable nor already Active. This class never moves the
            // state out of Active, so once reached it lasts for the rest of the review.
            if (!m_WaitingForInput && m_InterReignVM.Ref.FFState != FastForwardState.Unavailable && m_InterReignVM.Ref.FFState != FastForwardState.Active)
            {
                // A tap is a press and release within FastForwardTapTime. Each tap adds
                // FastForwardTapIncrement to SpeedUpTimer, so quick repeated taps build toward the
                // threshold of 100 checked below.
                if (IsContinueJustPressed)
                    m_TapStartTime = Time.time;

                if(IsContinueReleased && !m_TutorialActive && Time.time - m_TapStartTime < m_Feel.FastForwardTapTime)
                    m_InterReignVM.Ref.SpeedUpTimer += m_Feel.FastForwardTapIncrement;

                // Holding continue marks the state ReadingInput and promotes it to Active once
                // SpeedUpTimer reaches 100. Letting go, or an open tutorial, drops it back to
                // Available.
                if(IsContinueHeld && !m_TutorialActive)
                {
                    m_InterReignVM.Ref.FFState = FastForwardState.ReadingInput;

                    if(m_InterReignVM.Ref.SpeedUpTimer >= 100)
                    {
                        m_InterReignVM.Ref.FFState = FastForwardState.Active;
                    }
                }
                else
                {
                    m_InterReignVM.Ref.FFState = FastForwardState.Available;
                }
            }
        }

        /// <summary>
        /// Resets the screen before a new review. All text is made fully transparent, the score
        /// scale is restored, and cards left from an earlier review are destroyed. The score is
        /// zeroed with a multiplier of 1.
        /// </summary>
        public void Show()
        {            
            m_RunReviewHeaderTMP.SetColour(new Color(m_RunReviewHeaderTMP.color.r, m_RunReviewHeaderTMP.color.g, m_RunReviewHeaderTMP.color.b, 0.0f));
            m_ScoreTMP.SetColour(new Color(m_ScoreTMP.color.r, m_ScoreTMP.color.g, m_ScoreTMP.color.b, 0.0f));
            m_MultiplierTMP.SetColour(new Color(m_MultiplierTMP.color.r, m_MultiplierTMP.color.g, m_MultiplierTMP.color.b, 0.0f));
            m_CardDescriptionTMP.SetColour(new Color(m_CardDescriptionTMP.color.r, m_CardDescriptionTMP.color.g, m_CardDescriptionTMP.color.b, 0.0f));
            m_CardTitleTMP.SetColour(new Color(m_CardTitleTMP.color.r, m_CardTitleTMP.color.g, m_CardTitleTMP.color.b, 0.0f));

            m_ScoreTMP.transform.localScale = Vector3.one;

            foreach (RunReviewCard card in m_RunReviewCards)
            {
                GameObject.Destroy(card.gameObject);
            }
            m_RunReviewCards.Clear();

            foreach (RunReviewCard card in m_UnpackedRunReviewCards)
            {
                GameObject.Destroy(card.gameObject);
            }
            m_UnpackedRunReviewCards.Clear();

            m_TotalScore = 0;
            m_DisplayedScore = 0;
            m_ScoreMultiplier = 1.0f;
            m_ScoreTMP.text = "";
            m_MultiplierTMP.text = "";
            // Zero makes Update play the points sound on the first frame that the score starts
            // updating.
            m_PointsScoredSFXInterval = 0.0f;
        }

        /// <summary>
        /// Destroys only the fanned-out cards. Cards still pending are left for Show to clear.
        /// onComplete runs at once, with no animation in between, and may be null.
        /// </summary>
        public void Hide(Action onComplete)
        {
            foreach (RunReviewCard card in m_UnpackedRunReviewCards)
            {
                GameObject.Destroy(card.gameObject);
            }
            m_UnpackedRunReviewCards.Clear();

            onComplete?.Invoke();
        }

        public void UpdateObjectives(Legacy legacy, int prevLevel, int nextLevel)
        {            
            // prevLevel and nextLevel are passed on to the coroutine. Calling this again before a
            // review ends starts a second coroutine over the same shared lists and score fields.
            StartCoroutine(RunReviewCoroutine(legacy, prevLevel, nextLevel));
        }
        private float ApplySpeedUp(float duration)
        {            
            // Scales a duration by SpeedMultiplier only while fast forward is Active, so a value
            // below 1 shortens waits. For example, 0.5 seconds with a multiplier of 0.25 becomes
            // 0.125 seconds.
            return duration * ((m_InterReignVM.Ref.FFState == FastForwardState.Active) ? m_GameFeel.RunReview.SpeedMultiplier : 1.0f);
        }

        private void IncrementScore(int amount)
        {
            m_TotalScore += amount;
        }

        private void IncrementMultiplier(float amount)
        {
            // Raises the multiplier, refreshes its text, and punches the text's scale by a quarter
            // of this object's own scale over a speed-adjusted half second.
            m_ScoreMultiplier += amount;
            SetMultiplierText();
            m_MultiplierTMP.transform.DOPunchScale(transform.localScale * 0.25f, ApplySpeedUp(0.5f), 10, 1.0f);
        }

        private void SetScoreText()
        {
            m_ScoreTMP.text = m_DisplayedScore.ToString();
        }

        private void SetMultiplierText()
        {
            // A multiplier of 1 leaves the text as it was, so after Show it stays empty until some
            // card adds a multiplier.
            if(Mathf.Approximately(m_ScoreMultiplier, 1.0f))
            {
                return;
            }

            // Shows two decimals, so 1.5 reads "x 1.50".
            m_MultiplierTMP.text = "x " + m_ScoreMultiplier.ToString("0.00");
        }

        private void SetDeedSummaryText(RunReviewCard card)
        {
            RunRecord record = m_GameModel.Ref.CurrentRunRecord;
            // Takes the first record entry of each star tier whose id matches this deed's
            // objective index. Any of the three may be null when no entry exists.
            RunRecordEntry oneStarRecord = record.RunRecordEntries.Where(e => e.type == RunRecordType.OneStar).Where(e => e.id == card.ObjectiveCard.ObjectiveIndex).FirstOrDefault();
            RunRecordEntry twoStarRecord = record.RunRecordEntries.Where(e => e.type == RunRecordType.TwoStar).Where(e => e.id == card.ObjectiveCard.ObjectiveIndex).FirstOrDefault();
            RunRecordEntry threeStarRecord = record.RunRecordEntries.Where(e => e.type == RunRecordType.ThreeStar).Where(e => e.id == card.ObjectiveCard.ObjectiveIndex).FirstOrDefault();

            string summaryText = card.ObjectiveDescription;

            // The tier is chosen by the stars the card will have after unpacking. Any other count,
            // such as 0, keeps the plain objective description.
            switch (card.StarsAfterUnpack)
            {
                case 1:
                    //find one star entry
                    summaryText = ParseSummaryText(oneStarRecord, card);
                    break;
                case 2:
                    //find two star entry
                    summaryText = ParseSummaryText(twoStarRecord, card);
                    break;
                case 3:
                    //find three star entry
                    summaryText = ParseSummaryText(threeStarRecord, card);
                    break;
            }

            m_CardDescriptionTMP.text = summaryText;
        }

        private string ParseSummaryText(RunRecordEntry record, RunReviewCard card)
        {            
            // Falls back to the card's objective description when there is no entry or its text is
            // null. The literal text "objective" also falls back to the description.
            string outputString = record?.text ?? card.ObjectiveDescription;            
            if (outputString == "objective")            
                outputString = card.ObjectiveDescription;
            return outputString;
        }

        /// <summary>
        /// Cards are appended in a fixed order: run length, unlocks, theme, then deeds in selection
        /// order. Each non-deed card is made only when it has record entries. The coroutine always
        /// takes the last card in the list, so deeds are reviewed first, in reverse selection
        /// order, and the run length card comes last.
        /// </summary>
        private void CreateCards(Legacy legacy)
        {
            //Days
            List<RunRecordEntry> days = m_InterReignVM.Ref.GetRunRecordEntries(RunReviewCard.RunReviewCardType.RunLength);
            if(days.Count > 0)
            {
                RunReviewCard daysCard = GameObject.Instantiate(m_RunReviewCardPrefab, m_ObjectivesParent);
                daysCard.transform.position = m_SpawnPoint.position;
                // Every card starts at the spawn point at CardIntroScale, with z kept at 1, and
                // IntroduceNextCard later moves it into place.
                daysCard.transform.localScale =  new Vector3(m_Feel.CardIntroScale, m_Feel.CardIntroScale, 1.0f);
                daysCard.ObjectiveCard.ShowStarRating(false);
                daysCard.ObjectiveCard.SetFrame(ObjectiveFrame.Bronze);
                daysCard.ObjectiveCard.SetCardImage(m_RunLengthSprite);
                daysCard.CardType = RunReviewCard.RunReviewCardType.RunLength;
                daysCard.SetDays(legacy.ReignLength);
                daysCard.RunRecordEntries = days;
                m_RunReviewCards.Add(daysCard);
            }
            

            //Unlocks
            List<RunRecordEntry> unlocks = m_InterReignVM.Ref.GetRunRecordEntries(RunReviewCard.RunReviewCardType.Unlocks);
            if(unlocks.Count > 0)
            {
                RunReviewCard unlocksCard = GameObject.Instantiate(m_RunReviewCardPrefab, m_ObjectivesParent);
                unlocksCard.transform.position = m_SpawnPoint.position;
                unlocksCard.transform.localScale = new Vector3(m_Feel.CardIntroScale, m_Feel.CardIntroScale, 1.0f);
                unlocksCard.ObjectiveCard.ShowStarRating(false);
                unlocksCard.ObjectiveCard.SetFrame(ObjectiveFrame.Bronze);
                unlocksCard.ObjectiveCard.SetCardImage(m_UnlocksSprite);
                unlocksCard.CardType = RunReviewCard.RunReviewCardType.Unlocks;

                int epic = m_GameModel.Ref.CurrentContext.GetCustomVarValue(CustomType.NEW_POINTS_EPIC);
                int great = m_GameModel.Ref.CurrentContext.GetCustomVarValue(CustomType.NEW_POINTS_GREAT);
                // Counts only Death entries that carry a positive new bonus. The epic and great
                // counts come from custom vars on the current context.
                int bonusCount = unlocks.Where(e => e.type == RunRecordType.Death && e.newBonus > 0).Count();

                unlocksCard.SetUnlocks(epic, great, bonusCount);
                unlocksCard.RunRecordEntries = unlocks;
                m_RunReviewCards.Add(unlocksCard);                
            }
            

            //Agenda
            List<RunRecordEntry> agendas = m_InterReignVM.Ref.GetRunRecordEntries(RunReviewCard.RunReviewCardType.Theme);
            if(agendas.Count > 0)
            {
                RunReviewCard agendaCard = GameObject.Instantiate(m_RunReviewCardPrefab, m_ObjectivesParent);
                agendaCard.transform.position = m_SpawnPoint.position;
                agendaCard.transform.localScale = new Vector3(m_Feel.CardIntroScale, m_Feel.CardIntroScale, 1.0f);
                agendaCard.ObjectiveCard.ShowStarRating(false);
                agendaCard.ObjectiveCard.SetFrame(ObjectiveFrame.Bronze);
                agendaCard.CardType = RunReviewCard.RunReviewCardType.Theme;
                agendaCard.RunRecordEntries = agendas;
                agendaCard.SetCardTheme();                
                m_RunReviewCards.Add(agendaCard);
            }

            //objectives
            var objectiveSelection = Scaffold.Services.Get<ObjectiveSelectionViewModel>();
            SelectionData[] selection = objectiveSelection.Selection;
            // Returning here keeps any run length, unlocks and theme cards already made, so the
            // review still runs without deeds.
            if (selection == null)
                return; // no selection when coming in from script

            int i = 0;
            foreach(SelectionData deed in selection)
            {
                RunReviewCard deedCard = GameObject.Instantiate(m_RunReviewCardPrefab, m_ObjectivesParent);
                // Setup happens before the record lookup below, because that lookup reads the
                // objective index the setup assigns.
                deedCard.SetupObjectiveCard(deed);             
                deedCard.transform.position = m_SpawnPoint.position;
                deedCard.transform.localScale = new Vector3(m_Feel.CardIntroScale, m_Feel.CardIntroScale, 1.0f);
                deedCard.CardType = RunReviewCard.RunReviewCardType.Deed;                                
                //Each card per deed score, so pull out the run records of the card from the deed.
                deedCard.RunRecordEntries = m_InterReignVM.Ref.GetRunRecordEntries(RunReviewCard.RunReviewCardType.Deed, deedCard.ObjectiveCard.ObjectiveIndex);
                m_RunReviewCards.Add(deedCard);
                i++;
            }
        }

        private float IntroduceNextCard(RunReviewCard card, int cardIndex)
        {
            // cardIndex starts at 1 and grows per card, so each new card sorts above those before
            // it, including the fanned-out ones.
            card.CardCanvas.sortingOrder = cardIndex;

            Sequence cardSeq = DOTween.Sequence();
            float delay = 0.0f;

            // Move and fade start together at time zero. The highlight sound plays at the same
            // moment.
            cardSeq.Insert(delay, card.transform.DOLocalMove(Vector3.zero, ApplySpeedUp(m_Feel.CardIntroTime)).SetEase(m_Feel.CardIntroEase));
            cardSeq.Insert(delay, card.CardCanvasGroup.DOFade(1.0f, ApplySpeedUp(m_Feel.CardIntroFadeTime)));

            cardSeq.InsertCallback(delay, () => 
            {
                m_CardHighlightSFX.Play();
            });

            // Only deed cards use the shared title and description text. The title fades in after
            // CardIntroSpacing plus SpacingPause, and the description follows TextFadeSpacing
            // later.
            if (card.CardType == RunReviewCard.RunReviewCardType.Deed)
            {
                m_CardTitleTMP.text = card.ObjectiveTitle;
                SetDeedSummaryText(card);
                delay += ApplySpeedUp(m_Feel.CardIntroSpacing);
                delay += ApplySpeedUp(m_Feel.SpacingPause);
                cardSeq.Insert(delay, m_CardTitleTMP.DOFade(1.0f, ApplySpeedUp(m_Feel.TextFadeInTime)));
                delay += ApplySpeedUp(m_Feel.TextFadeSpacing);
                cardSeq.Insert(delay, m_CardDescriptionTMP.DOFade(1.0f, ApplySpeedUp(m_Feel.TextFadeInTime)));
            }            

            // The caller waits only this pause, not the whole sequence, so selection can begin
            // while the card is still moving and its text is fading in.
            return ApplySpeedUp(m_Feel.SpacingPause);
        }

        private float SelectTappedCard(RunReviewCard card)
        {
            // Scales the card up. Non-deed cards also fade in their own text, using the same
            // fast-forward factor that ApplySpeedUp uses. The returned wait equals the scale
            // tween's length.
            card.transform.DOScale(m_Feel.SelectedCardScale, ApplySpeedUp(m_Feel.SelectedCardScaleTime)).SetEase(m_Feel.SelectedCardScaleEase);

            if (card.CardType == RunReviewCard.RunReviewCardType.Theme)
            {
                card.FadeThemeText(true, m_InterReignVM.Ref.FFState == FastForwardState.Active ? m_GameFeel.RunReview.SpeedMultiplier : 1.0f);
            }
            else if(card.CardType == RunReviewCard.RunReviewCardType.RunLength)
            {
                card.FadeDaysText(true, m_InterReignVM.Ref.FFState == FastForwardState.Active ? m_GameFeel.RunReview.SpeedMultiplier : 1.0f);
            }
            else if(card.CardType == RunReviewCard.RunReviewCardType.Unlocks)
            {
                card.FadeUnlocksText(true, m_InterReignVM.Ref.FFState == FastForwardState.Active ? m_GameFeel.RunReview.SpeedMultiplier : 1.0f);
            }

            return ApplySpeedUp(m_Feel.SelectedCardScaleTime);
        }

        /// <summary>
        /// Computes the card's target score and multiplier first, then applies the same increments
        /// to the live values. For example, a total of 100 plus entries with xp 20 and newBonus 5
        /// gives 125, and a multiplier of 1.0 plus an entry with mult 0.5 gives 1.5. Only positive
        /// values count.
        /// </summary>
        private Sequence UnpackCardScore(RunReviewCard card)
        {
            Sequence unpackSeq = DOTween.Sequence();

            //Update Score
            m_UnpackedCardScore = m_TotalScore;
            foreach(RunRecordEntry entry in card.RunRecordEntries)
            {
                if (entry.xp > 0)
                {
                    m_UnpackedCardScore += entry.xp;
                }

                if (entry.newBonus > 0)
                {
                    m_UnpackedCardScore += entry.newBonus;
                }
            }

            //Update multiplier
            m_UnpackedMultiplier = m_ScoreMultiplier;
            foreach (RunRecordEntry entry in card.RunRecordEntries)
            {
                if (entry.mult > 0.0f)
                {
                    m_UnpackedMultiplier += entry.mult;
                }
            }

            //Set real values
            foreach (RunRecordEntry entry in card.RunRecordEntries)
            {
                if(entry.xp > 0)
                {
                    IncrementScore(entry.xp);
                }

                if(entry.newBonus > 0)
                {
                    IncrementScore(entry.newBonus);
                }
            }

            // The multiplier sound plays once per card, however many entries add a multiplier.
            bool anyMultiplier = false;
            foreach(RunRecordEntry entry in card.RunRecordEntries)
            {
                if(entry.mult > 0.0f)
                {
                    IncrementMultiplier(entry.mult);
                    anyMultiplier = true;
                }
            }

            if (anyMultiplier)
                m_MultiplierSFX.Play();
            
            // Nothing is inserted into this sequence, so the coroutine's wait loop ends through
            // OnUnpackScoreComplete once the count-up stops or fast forward becomes Active.
            return unpackSeq;
        }

        /// <summary>
        /// Forces the live and displayed values to the targets from UnpackCardScore, so a skipped
        /// count-up jumps straight to the card's final score. Setting m_ScoreUnpacked lets both the
        /// coroutine loop and ScoreUpdateCoroutine finish.
        /// </summary>
        private void OnUnpackScoreComplete(RunReviewCard card)
        {
            //set score and multiplier so coroutine is right
            m_TotalScore = m_UnpackedCardScore;
            m_DisplayedScore = m_UnpackedCardScore;
            m_ScoreMultiplier = m_UnpackedMultiplier;
            m_PointsScoredSFX.Play();
            SetScoreText();
            SetMultiplierText();
            m_ScoreUnpacked = true;
        }

        private Sequence UnpackStars(RunReviewCard card)
        {
            float delay = 0.0f;
            Sequence unpackStar = DOTween.Sequence();

            // Stars are spaced StarUnpackInterval apart after an initial pause. With a pause of
            // 0.5 and an interval of 0.3, three stars light at 0.5, 0.8 and 1.1, and completion
            // fires at 1.4.
            delay += ApplySpeedUp(m_Feel.StarUnpackInitialPause);
            for(int i = 0; i < card.StarsAfterUnpack; i++)
            {
                // The loop variable is copied so each callback keeps its own star index instead of
                // sharing the final value of i.
                int starIndex = i;
                unpackStar.InsertCallback(delay, () =>
                {
                    card.ObjectiveCard.HighlightStar(starIndex);
                });

                unpackStar.InsertCallback(delay + ApplySpeedUp(m_Feel.StarUnpackSFXOffset), () =>
                {
                    m_StarsSFX[starIndex].Play();
                }); 
                
                // The third star also triggers the fanfare, at the same offset as its star sound.
                if(i == 2)
                {                    
                    unpackStar.InsertCallback(delay + ApplySpeedUp(m_Feel.StarUnpackSFXOffset), () =>
                    {
                        m_ThreeStarFanfareSFX.Play();
                    });
                }

                delay += ApplySpeedUp(m_Feel.StarUnpackInterval);
            }

            unpackStar.InsertCallback(delay, () =>
            {
                OnUnpackStarsComplete(card);
            });

            return unpackStar;
        }

        /// <summary>
        /// Runs either from the sequence's last callback or directly when the player skips. The
        /// coroutine checks m_StarsUnpacked before its skip test, so only one of the two paths runs
        /// per card.
        /// </summary>
        private void OnUnpackStarsComplete(RunReviewCard card)
        {
            card.ObjectiveCard.RefreshStarRating(card.StarsAfterUnpack);
            m_StarsUnpacked = true;

            if (card.StarsAfterUnpack == 3)
            {
                Services.Get<EffectOverlayViewModel>().TriggerOneShotDeedEffectVFX(EffectOverlayViewModel.DeedEffectVFX.ThreeStarsEarned);
                m_ConfettiStarsSFX?.Play();
                // The first three-star deed in a game raises two popups and sets m_TutorialActive.
                // This pauses the coroutine at its next tutorial wait until TutorialDismissed
                // clears the flag.
                if (m_GameModel.Ref.CurrentGame.OnboardingFirstThreeStarDeed == false)
                {
                    m_GameModel.Ref.CurrentGame.OnboardingFirstThreeStarDeed = true;
                    m_BannerManager.Ref.ShowPopup("first_three_stars_popup1");
                    m_BannerManager.Ref.ShowPopup("first_three_stars_popup2");
                    m_TutorialActive = true;
                }
            }
        }

        private float DropCard(RunReviewCard card)
        {            
            m_CardTitleTMP.DOFade(0.0f, ApplySpeedUp(m_Feel.TextFadeOutTime));
            m_CardDescriptionTMP.DOFade(0.0f, ApplySpeedUp(m_Feel.TextFadeOutTime));

            if (card.CardType == RunReviewCard.RunReviewCardType.Theme)
            {
                card.FadeThemeText(false, m_InterReignVM.Ref.FFState == FastForwardState.Active ? m_GameFeel.RunReview.SpeedMultiplier : 1.0f);
            }
            else if (card.CardType == RunReviewCard.RunReviewCardType.RunLength)
            {
                card.FadeDaysText(false, m_InterReignVM.Ref.FFState == FastForwardState.Active ? m_GameFeel.RunReview.SpeedMultiplier : 1.0f);
            }
            else if (card.CardType == RunReviewCard.RunReviewCardType.Unlocks)
            {
                card.FadeUnlocksText(false, m_InterReignVM.Ref.FFState == FastForwardState.Active ? m_GameFeel.RunReview.SpeedMultiplier : 1.0f);
            }

            // Moving the card to the unpacked list is what lets the coroutine's card loop end once
            // every card has been dropped.
            m_RunReviewCards.Remove(card);
            m_UnpackedRunReviewCards.Add(card);

            float cardDispersionMagnitude = 50.0f;
            float cardFanAngle = 25.0f;
            Vector3 cardDestination = m_FanHomePos.localPosition;
            // Only x and y of the random unit-sphere point are used, so the landing spot falls
            // within 50 units of the fan home position in the plane.
            Vector3 cardOffset = UnityEngine.Random.onUnitSphere * cardDispersionMagnitude;
            cardDestination.x += cardOffset.x;
            cardDestination.y += cardOffset.y;

            // The tilt is drawn evenly from -12.5 to 12.5 degrees around z.
            float cardAngle = (cardFanAngle * -0.5f) + UnityEngine.Random.Range(0.0f, cardFanAngle);

            Sequence cardDrop = DOTween.Sequence();
            float delay = 0.0f;

            cardDrop.Insert(delay, card.transform.DOLocalMove(cardDestination, ApplySpeedUp(m_Feel.CardExitTime)).SetEase(m_Feel.CardExitEase));
            cardDrop.Insert(delay, card.transform.DOScale(new Vector3(m_Feel.CardFanScale, m_Feel.CardFanScale, 1.0f), ApplySpeedUp(m_Feel.CardExitTime)).SetEase(m_Feel.CardExitScaleEase));
            cardDrop.Insert(delay, card.transform.DORotate(new Vector3(0.0f, 0.0f, cardAngle), ApplySpeedUp(m_Feel.CardExitTime), RotateMode.Fast).SetEase(m_Feel.CardExitScaleEase));
            cardDrop.InsertCallback(delay + ApplySpeedUp(m_Feel.CardExitSFXDelay), () =>
            {
                m_CardsLeavingSFX.Play();
            });

            delay += ApplySpeedUp(m_Feel.CardExitTime);

            // The returned wait is the exit tween's speed-adjusted length, so the next card is
            // introduced only after this one has landed.
            return delay;
        }

        private void TutorialDismissed()
        {
            m_TutorialActive = false;
        }

        //This function handles the timing of each element of the run review screen.
        private IEnumerator RunReviewCoroutine(Legacy legacy, int prevLevel, int nextLevel)
        {
            m_ContinueNubbin.gameObject.SetActive(false);
            m_CardAdvanceNubbin.gameObject.SetActive(false);

            // Waits one frame before setting the header. The header is looked up by keyword and
            // indexed by the current language.
            yield return null;
            var titleTexts = global::NameUtil.NameFromKeyword("reputation_score_text");
            string runReviewTitle = titleTexts[LocalisationUtil.CurrentLanguageIndex];
            m_RunReviewHeaderTMP.text = runReviewTitle;
            m_RunReviewHeaderTMP.DOFade(1.0f, ApplySpeedUp(m_Feel.TextFadeInTime));

            yield return new WaitForSeconds(ApplySpeedUp(m_Feel.InitialPause));

            //create cards before any audio/visuals as cards need to pull legacy data now.
            //if players select continue super quickly it screws with the data pathway.
            CreateCards(legacy);

            //Fade in the score
            m_ScoreTMP.DOFade(1.0f, ApplySpeedUp(m_Feel.TextFadeInTime));
            m_MultiplierTMP.DOFade(1.0f, ApplySpeedUp(m_Feel.TextFadeInTime));

            int cardIndex = 0;
            // Each pass handles the last card in the list. DropCard removes it, so the loop runs
            // once per created card.
            while (m_RunReviewCards.Count > 0)
            {
                RunReviewCard topCard = m_RunReviewCards[m_RunReviewCards.Count - 1];

                //handle the timing of showing each element of the card
                //first, show the card on the page with its primary information
                while (m_TutorialActive)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(IntroduceNextCard(topCard, ++cardIndex));
                while (m_TutorialActive)
                {
                    yield return null;
                }
                yield return new WaitForSeconds(SelectTappedCard(topCard));

                while (m_TutorialActive)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(ApplySpeedUp(m_Feel.SpacingPause));

                if (topCard.CardType == RunReviewCard.RunReviewCardType.Deed)
                {

                    // The sequence is built before the flag is cleared, but its callbacks run only
                    // on later tween updates, so the false here cannot overwrite an early
                    // completion.
                    Sequence unpackStarsSeq = UnpackStars(topCard);
                    m_StarsUnpacked = false;
                    while (!m_StarsUnpacked)
                    {
                        // A continue press or Active fast forward kills the star sequence and
                        // applies the final star state at once.
                        if (IsContinueReleased || m_InterReignVM.Ref.FFState == FastForwardState.Active)
                        {
                            unpackStarsSeq.Kill();
                            OnUnpackStarsComplete(topCard);
                        }
                        yield return null;
                    }
                }

                //unpack the card scores                
                yield return new WaitForSeconds(ApplySpeedUp(m_Feel.PreUnpackPause));
                while (m_TutorialActive)
                {
                    yield return null;
                }
                // StartCoroutine runs ScoreUpdateCoroutine up to its first wait, setting
                // m_ScoreUpdating to true, before m_ScoreUnpacked is cleared and the new target is
                // computed below.
                m_ScoreUpdateCoroutine = StartCoroutine(ScoreUpdateCoroutine());
                m_ScoreUnpacked = false;                
                Sequence unpackScoreSeq = UnpackCardScore(topCard);
                while (!m_ScoreUnpacked)
                {
                    // The count-up stops by itself once the displayed score reaches the target.
                    // That, or Active fast forward, finalises the card's values here.
                    if (m_InterReignVM.Ref.FFState == FastForwardState.Active || !m_ScoreUpdating)
                    {
                        unpackScoreSeq.Kill();
                        OnUnpackScoreComplete(topCard);
                    }
                    yield return null;
                }

                while (m_ScoreUpdating)
                {
                    yield return null;
                }
                StopCoroutine(m_ScoreUpdateCoroutine);
                yield return new WaitForSeconds(ApplySpeedUp(m_Feel.PostUnpackPause));
                // Holds while SpeedUpTimer is above FastForwardInitialDelay and fast forward is
                // not Active.
                while (m_InterReignVM.Ref.SpeedUpTimer > m_Feel.FastForwardInitialDelay && m_InterReignVM.Ref.FFState != FastForwardState.Active)
                {
                    yield return null;
                }
                // While waiting for this press, Update ignores fast-forward input, so the press
                // that advances the card is not also counted as a tap.
                if (m_InterReignVM.Ref.FFState != FastForwardState.Active)
                {
                    m_WaitingForInput = true;
                }
                
                m_CardAdvanceNubbin.gameObject.SetActive(true);
                while (IsContinueReleased == false && m_InterReignVM.Ref.FFState != FastForwardState.Active)
                {
                    yield return null;
                }
                m_CardAdvanceNubbin.gameObject.SetActive(false);
                m_WaitingForInput = false;

                yield return new WaitForSeconds(DropCard(topCard));
            }

            yield return new WaitForSeconds(ApplySpeedUp(m_Feel.SpacingPause));

            //Final Total
            if (m_ScoreMultiplier > 1.0f)
            {
                m_MultiplierTMP.transform.DOPunchScale(transform.localScale * 0.25f, ApplySpeedUp(0.5f), 10, 1.0f);
                m_MultiplierSFX.Play();
            }
            m_TotalScore = Mathf.RoundToInt(m_TotalScore * m_ScoreMultiplier);

            yield return new WaitForSeconds(ApplySpeedUp(0.5f));
            
            // m_ScoreUnpacked is normally still true from the last card, so this count-up ends as
            // soon as the displayed score reaches the new total.
            m_ScoreUpdateCoroutine = StartCoroutine(ScoreUpdateCoroutine());

            while (m_ScoreUpdating)
            {
                //User continues - stop the coroutine and blat the value in
                if(IsContinueReleased || m_InterReignVM.Ref.FFState == FastForwardState.Active)
                {
                    m_DisplayedScore = m_TotalScore;
                    SetScoreText();
                    m_ScoreUpdating = false;
                }
                yield return null;
            }
            // Fast forward is switched off for the final prompt unless it is already Active, in
            // which case the prompt below is skipped too.
            if(m_InterReignVM.Ref.FFState != FastForwardState.Active)
            {
                m_InterReignVM.Ref.FFState = FastForwardState.Unavailable;
            }

            StopCoroutine(m_ScoreUpdateCoroutine);
            m_ScoreUpdateCoroutine = null;
            m_MultiplierTMP.text = "";
            var interReignVM = Services.Get<InterReignViewModel>();
            
            yield return new WaitForSeconds(ApplySpeedUp(0.5f));

            // Grows the score to 1.5 times this object's own scale, not its current scale.
            m_ScoreTMP.transform.DOScale(transform.localScale * 1.5f, ApplySpeedUp(1.0f));

            yield return new WaitForSeconds(ApplySpeedUp(0.25f));

            m_FinalScoreSFX.Play();

            //Set buttons visible & Prompt for continue
            m_ContinueNubbin.gameObject.SetActive(true);

            // Active fast forward passes this prompt as well, so a fast-forwarded review runs to
            // Continue without input.
            while(IsContinueReleased == false && m_InterReignVM.Ref.FFState != FastForwardState.Active)
            {
                yield return null;
            }            
            m_ContinueNubbin.gameObject.SetActive(false);

            //Fade elements out, then continue.
            if (!(m_GameModel.Ref.CurrentRunRecord.firstStory))
            {
                // These fades and the wait below use the plain TextFadeOutTime, so fast forward
                // does not shorten them.
                m_ScoreTMP.DOFade(0.0f, m_GameFeel.RunReview.TextFadeOutTime);
            }
            m_RunReviewHeaderTMP.DOFade(0.0f, m_GameFeel.RunReview.TextFadeOutTime);
            m_MultiplierTMP.DOFade(0.0f, m_GameFeel.RunReview.TextFadeOutTime);

            foreach (RunReviewCard card in m_UnpackedRunReviewCards)
            {
                card.CardCanvasGroup.DOFade(0.0f, m_GameFeel.RunReview.TextFadeOutTime);
            }

            yield return new WaitForSeconds(m_GameFeel.RunReview.TextFadeOutTime);

            // Hands control back to the inter-reign view model once the fade has finished.
            interReignVM.Continue();
            yield return null;
        }

        /// <summary>
        /// Counts m_DisplayedScore up by ScoreIncrementStep every ScoreIncrementInterval, capped at
        /// m_TotalScore. From 100 toward 125 in steps of 10, it shows 110, 120, 125 and then clears
        /// m_ScoreUpdating on the next tick. The loop also keeps running while m_ScoreUnpacked is
        /// false, so the coroutine must stop it in either case.
        /// </summary>
        private IEnumerator ScoreUpdateCoroutine()
        {
            m_ScoreTMP.text = m_DisplayedScore.ToString();
            m_ScoreUpdating = true;

            foreach (UnpackStar star in m_UnpackStars)
            {
                GameObject.Destroy(star.gameObject);
            }
            m_UnpackStars.Clear();

            while (m_ScoreUpdating || !m_ScoreUnpacked)
            {
                yield return new WaitForSeconds(ApplySpeedUp(m_Feel.ScoreIncrementInterval));
                if (m_DisplayedScore < m_TotalScore)
                {
                    m_DisplayedScore = Mathf.Min(m_DisplayedScore + m_Feel.ScoreIncrementStep, m_TotalScore);
                    SetScoreText();
                }
                else
                {
                    m_ScoreUpdating = false;
                }
            }
        }

        #endregion

        #region Inputs
        /// <summary>
        /// Each input reads false when no continue-input service is available.
        /// </summary>
        private bool IsContinueJustPressed => m_ContinueInputs.Ref?.IsContinueJustPressed ?? false;

        /// <summary>
        /// Reads IsContinue from the input service, and every continue check in this class goes
        /// through it.
        /// </summary>
        private bool IsContinueReleased => m_ContinueInputs.Ref?.IsContinue ?? false;

        private bool IsContinueHeld => m_ContinueInputs.Ref?.IsContinueHeld ?? false;
        #endregion


        #region Properties
        /// <summary>
        /// Read through the designer vars on every access, unlike m_Feel, which is cached in Start.
        /// </summary>
        private GameFeel m_GameFeel => m_DesignerVars.Ref.GameFeel;
        #endregion

        #region Vars
        /// <summary>
        /// Cards still to be reviewed. The last entry is the one being shown.
        /// </summary>
        private List<RunReviewCard> m_RunReviewCards = new List<RunReviewCard>();
        /// <summary>
        /// Cards already dropped into the fan. Show and Hide destroy these, and the final fade-out
        /// fades them.
        /// </summary>
        private List<RunReviewCard> m_UnpackedRunReviewCards = new List<RunReviewCard>();
        private ServiceRef<BannerManager> m_BannerManager;

        private List<UnpackStar> m_UnpackStars = new List<UnpackStar>();

        /// <summary>
        /// Target score. Cards add to it, and the final step multiplies it. m_DisplayedScore trails
        /// it during the count-up.
        /// </summary>
        private int m_TotalScore;
        private int m_DisplayedScore;
        private float m_ScoreMultiplier;
        private Coroutine m_ScoreUpdateCoroutine;
        private bool m_ScoreUpdating;
        private bool m_StarsUnpacked = false;
        private bool m_ScoreUnpacked = false;

        /// <summary>
        /// Targets computed in UnpackCardScore before the increments are applied.
        /// OnUnpackScoreComplete copies them back into the live values.
        /// </summary>
        private int m_UnpackedCardScore;
        private float m_UnpackedMultiplier;
        /// <summary>
        /// Set when the first-three-stars popups open and cleared by TutorialDismissed. While set,
        /// the coroutine waits and Update ignores taps and holds.
        /// </summary>
        private bool m_TutorialActive = false;

        /// <summary>
        /// True only while a card waits for its advance press. Update skips fast-forward handling
        /// during that time.
        /// </summary>
        private bool m_WaitingForInput;

        /// <summary>
        /// Time of the last continue press, used to tell a tap from a hold.
        /// </summary>
        private float m_TapStartTime;
        private float m_PointsScoredSFXInterval;
        #endregion
    }
}
