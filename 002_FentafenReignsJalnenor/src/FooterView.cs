/*
 * Drives the footer that appears while the narrative view model is active. Turning on shows the
 * footer, deals the selected deed cards in with a staggered tween, and subscribes the card
 * highlights to the matching deed effect models; turning off hides it and removes those
 * subscriptions. After the deal, each card gets a button that opens the compendium on that deed,
 * and each card is flipped from its back to its face. Cards, highlights and selection entries are
 * matched by position, so selection slot 0 drives selectedDeeds[0] and m_DeedHighlights[0].
 */
using System.Collections.Generic;
using DG.Tweening;
using Fentafen.Reigns.Jalnenor;
using Scaffold;
using Scaffold.UI;
using TMPro;
using Unity.VectorGraphics;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class FooterView : MonoBehaviour
    {
        public UIComponent m_CompendiumButton;
        public UIComponent m_DeedsButton;

        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<CheatsComponent> m_Cheats;
        private ServiceRef<ObjectiveSelectionViewModel> m_ObjectiveSelectionVM;
        private ServiceRef<DeedEffectManager> m_DeedEffectManager;
        private ServiceRef<INarrativeViewModel> m_NarrativeVM;
        
        
        [SerializeField] private SVGImage toastBG;
        [SerializeField] private TextMeshProUGUI toastTMP;

        [SerializeField] private RectTransform musingsFeedbackToast;
        [SerializeField] private RectTransform musingsFeedbackArrow;
        [SerializeField] private SVGImage musingsSprite;

        /// <summary>
        /// Filled in Start with the DeedHighlight of each card in selectedDeeds, in the same order,
        /// so a selection slot index also indexes this list.
        /// </summary>
        private readonly List<DeedHighlight> m_DeedHighlights = new(3);

        [Header("Deeds")] [SerializeField] private List<ObjectiveCardView> selectedDeeds;
        [SerializeField] private Transform startPos;
        [SerializeField] private List<Transform> ThreeDeedsTargets;
        [SerializeField] private List<Transform> TwoDeedsTargets;
        /// <summary>
        /// SetupSelectedDeeds picks one of these three lists by selection count; entry i is where
        /// card i ends its intro move and rotation.
        /// </summary>
        [SerializeField] private List<Transform> OneDeedTarget;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;

        // Start is called before the first frame update
        protected void Start()
        {
            // Show and Hide run only from this binding, so the footer's visibility and the
            // deed-effect subscriptions follow the narrative view model's active flag.
            m_NarrativeVM.Ref.IsActive.Bind(NarrativeVM_IsActiveChanged);
            
            m_CompendiumButton.Ref()?.Clicked.AddListener(CompendiumButton_Clicked);
            m_DeedsButton.Ref()?.Clicked.AddListener(DeedsButton_Clicked);

            foreach (var card in selectedDeeds)
            {
                m_DeedHighlights.Add(card.GetComponent<DeedHighlight>());
            }
        }
        
        private void Show()
        {
            gameObject.SetActive(true);
            SetupSelectedDeeds();

            // The cards are still laid out above when the deed manager or the selection is
            // missing; only the effect subscriptions are skipped.
            if (m_DeedEffectManager.Ref == null || m_ObjectiveSelectionVM.Ref?.Selection == null)
                return;

            int selectionLength = m_ObjectiveSelectionVM.Ref.Selection.Length;

            // Only the first three selection slots are wired, each to its own named handler pair,
            // so Hide can remove exactly the delegates added here.
            if (selectionLength > 0)
            {
                DeedEffectModel deedEffectModel1 =
                    m_DeedEffectManager.Ref.Get((ObjectiveType)m_ObjectiveSelectionVM.Ref.Selection[0].index);
                if (deedEffectModel1 != null)
                {
                    deedEffectModel1.OnEffectTriggered += TriggerDeedHighlightOne;
                    deedEffectModel1.DeedTiltFeedback += UpdateDeedTiltFeedbackOne;
                }
            }

            if (selectionLength > 1)
            {
                DeedEffectModel deedEffectModel2 =
                    m_DeedEffectManager.Ref.Get((ObjectiveType)m_ObjectiveSelectionVM.Ref.Selection[1].index);
                if (deedEffectModel2 != null)
                {
                    deedEffectModel2.OnEffectTriggered += TriggerDeedHighlightTwo;
                    deedEffectModel2.DeedTiltFeedback += UpdateDeedTiltFeedbackTwo;
                }
            }

            if (selectionLength > 2)
            {
                DeedEffectModel deedEffectModel3 =
                    m_DeedEffectManager.Ref.Get((ObjectiveType)m_ObjectiveSelectionVM.Ref.Selection[2].index);
                if (deedEffectModel3 != null)
                {
                    deedEffectModel3.OnEffectTriggered += TriggerDeedHighlightThree;
                    deedEffectModel3.DeedTiltFeedback += UpdateDeedTiltFeedbackThree;
                }
            }
        }

        private void Hide()
        {
            gameObject.SetActive(false);

            // Models are looked up again from the current selection, so this removes the handlers
            // added by Show only if the selection has not changed since then.
            if (m_DeedEffectManager.Ref == null || m_ObjectiveSelectionVM.Ref?.Selection == null)
                return;

            int selectionLength = m_ObjectiveSelectionVM.Ref.Selection.Length;

            if (selectionLength > 0)
            {
                DeedEffectModel deedEffectModel1 =
                    m_DeedEffectManager.Ref.Get((ObjectiveType)m_ObjectiveSelectionVM.Ref.Selection[0].index);

                if (deedEffectModel1 != null)
                {
                    deedEffectModel1.OnEffectTriggered -= TriggerDeedHighlightOne;
                    deedEffectModel1.DeedTiltFeedback -= UpdateDeedTiltFeedbackOne;
                }
            }

            if (selectionLength > 1)
            {
                DeedEffectModel deedEffectModel2 =
                    m_DeedEffectManager.Ref.Get((ObjectiveType)m_ObjectiveSelectionVM.Ref.Selection[1].index);
                if (deedEffectModel2 != null)
                {
                    deedEffectModel2.OnEffectTriggered -= TriggerDeedHighlightTwo;
                    deedEffectModel2.DeedTiltFeedback -= UpdateDeedTiltFeedbackTwo;
                }
            }

            if (selectionLength > 2)
            {
                DeedEffectModel deedEffectModel3 =
                    m_DeedEffectManager.Ref.Get((ObjectiveType)m_ObjectiveSelectionVM.Ref.Selection[2].index);
                if (deedEffectModel3 != null)
                {
                    deedEffectModel3.OnEffectTriggered -= TriggerDeedHighlightThree;
                    deedEffectModel3.DeedTiltFeedback -= UpdateDeedTiltFeedbackThree;
                }
            }
        }

        private void NarrativeVM_IsActiveChanged(bool isActive)
        {
            if (isActive)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        private void CompendiumButton_Clicked(UIClickable button)
        {
            CompendiumViewModel compendiumVM = Services.Get<CompendiumViewModel>();
            if (compendiumVM == null)
                return;

            // Opening is skipped when the compendium is already open, so this button does not
            // switch an open compendium to its stats page.
            if (!compendiumVM.IsOpen)
                compendiumVM.Open(CompendiumViewModel.CompendiumState.Stats);
        }

        private void DeedsButton_Clicked(UIClickable button)
        {
            ShowDeedInfo();
        }

        /// <summary>
        /// Tuning values for the footer intro, the flip and the card scale are read from the
        /// designer vars service on each access.
        /// </summary>
        private GameFeel GameFeel => m_DesignerVars.Ref.GameFeel;
        
        #region Musings Changed Feedback

        private void ShowMusingsFeedback(int audienceID, int amount, int delta)
        {
            musingsFeedbackToast.anchoredPosition = new Vector2(-170, -250);
            // The arrow points up for a positive delta and down for zero or a negative delta; for
            // example, delta 3 gives 90 degrees and delta -2 gives -90.
            musingsFeedbackArrow.localRotation = Quaternion.Euler(0, 0, delta > 0 ? 90 : -90);

            // The toast slides from y -250 to 0 over 0.25s, stays until 2s into the sequence, then
            // slides back down over 0.25s.
            Sequence sequence = DOTween.Sequence();
            sequence.Insert(0, musingsFeedbackToast.DOAnchorPosY(0, 0.25f, false));
            sequence.Insert(2, musingsFeedbackToast.DOAnchorPosY(-250, 0.25f));
        }
        
        #endregion

        #region Deed Selection
        
        private void SetupSelectedDeeds()
        {
            int selectionLength = m_ObjectiveSelectionVM.Ref?.Selection != null ?  m_ObjectiveSelectionVM.Ref.Selection.Length : 0;
            
            // Every card is reset to startPos on each show, but only the first selectionLength
            // cards are activated; for example, two selected deeds leave the third card hidden.
            for(int i = 0; i < selectedDeeds.Count; i++)
            {
                selectedDeeds[i].transform.localPosition = startPos.localPosition;
                selectedDeeds[i].gameObject.SetActive(i < selectionLength);
            }
            
            if(selectionLength == 0)
                return;
            
            var footerIntro = this.GameFeel.FooterIntro;
                
            Sequence sequence = DOTween.Sequence();
            float introTimer = footerIntro.introInitialDelay;
            var targets = ThreeDeedsTargets;
                    
            // Counts outside 1 to 3 keep the three-deed targets.
            switch(selectionLength)
            {
                case 1:
                    targets = OneDeedTarget;
                    break;
                case 2:
                    targets = TwoDeedsTargets;
                    break;
                case 3:
                    targets = ThreeDeedsTargets;
                    break;
                default:
                    break;
            }
                    
            // Each card starts its move and rotation introInterval after the previous one; with
            // introInitialDelay 0.5, introInterval 0.2 and introDuration 0.4, the cards start at
            // 0.5, 0.7 and 0.9, and the last one settles at 1.3.
            for (int i = 0; i < selectionLength; i++)
            {
                ObjectiveCardView card = selectedDeeds[i];
                // Cards show their backs with no frame during the deal; the face and frame are set
                // only when FlipDeedCards reaches the middle of each flip.
                card.ShowCardback();

                card.ShowFrame(false);
                        
                sequence.Insert(introTimer, card.transform.DOLocalMove(targets[i].localPosition, footerIntro.introDuration).SetEase(footerIntro.introEase));
                sequence.Insert(introTimer, card.transform.DORotate(targets[i].rotation.eulerAngles, footerIntro.introDuration).SetEase(footerIntro.introEase));

                introTimer += footerIntro.introInterval;
            }
            // The completion time ignores introInterval and card count: with the numbers above it
            // is 0.4 * 2 + 0.5 = 1.3, which in that case is when the third card lands.
            sequence.InsertCallback(footerIntro.introDuration * 2 + footerIntro.introInitialDelay , DeedIntroComplete);
        }

        private void DeedIntroComplete()
        {
            SetupDeedButtons();
            FlipDeedCards();
        }
        
        /// <summary>
        /// Buttons are set on every card, including inactive ones; deedID is copied on each
        /// iteration so each click handler keeps its own slot index rather than the final value of
        /// i.
        /// </summary>
        private void SetupDeedButtons()
        {
            int i = 0;
            foreach (var card in selectedDeeds)
            {
                int deedID = i;
                card.SetupButton(() => ShowDeedInfo(deedID));
                i++;
            }
        }

        private void FlipDeedCards()
        {
            Sequence sequence = DOTween.Sequence();
            var footerFlipParameters = this.GameFeel.FooterFlip;
            float flipTimer = footerFlipParameters.flipInitialDelay;
            float scale = this.GameFeel.FooterDeeds.baseScale;
            Ease shrinkEase = Ease.InCubic;
            Ease growEase = Ease.OutCubic;
            
            // This expects a selection to exist here, since the intro only schedules this callback
            // after finding at least one selected deed.
            int deedCount = m_ObjectiveSelectionVM.Ref.Selection.Length;
            for(int i = 0; i < deedCount; i++)
            {
                ObjectiveCardView card = selectedDeeds[i];

                // Each flip squashes the card's X scale to 0, swaps its appearance while it is
                // edge-on, then grows it back to baseScale. With flipDuration 0.15 and
                // flipInterval 0.1, card 0 swaps at 0.15 and finishes at 0.3, while card 1 starts
                // shrinking at 0.1. The index copy gives each callback its own slot.
                int index = i;
                float timer = flipTimer;
                sequence.Insert(timer, card.transform.DOScaleX(0f, footerFlipParameters.flipDuration).SetEase(shrinkEase));
                timer += footerFlipParameters.flipDuration;

                sequence.InsertCallback(timer, () =>
                {
                    SetCardAppearance(index);
                });
                
                sequence.Insert(timer, card.transform.DOScaleX(scale, footerFlipParameters.flipDuration).SetEase(growEase));
                flipTimer += footerFlipParameters.flipInterval;
            }
        }
        /// <summary>
        /// The frame comes from the deed effect model's parameters for the slot's objective type,
        /// and the star rating is kept hidden on the footer card.
        /// </summary>
        private void SetCardAppearance(int index)
        {
            if (m_ObjectiveSelectionVM.Ref == null)
                return;

            ObjectiveCardView card = selectedDeeds[index];
            var selectionData = m_ObjectiveSelectionVM.Ref.Selection[index];

            // Update Card Image
            card.SetCardImage(selectionData.image);

            // Update Card Frame
            ObjectiveFrame frame =
                m_DeedEffectManager.Ref.Get((ObjectiveType)selectionData.index).Parameters.frame;
            card.SetFrame(frame);
            card.ShowFrame(true);

            // Update star display
            card.ShowStarRating(false);
        }

        /// <summary>
        /// A value of -1 opens the active-deeds page without changing the selected deed; any other
        /// value selects that slot first so the compendium opens on it. Unlike the compendium
        /// button, this opens even when the compendium is already open.
        /// </summary>
        private void ShowDeedInfo(int activeDeedID = -1)
        {
            var compendiumVM = Services.Get<CompendiumViewModel>();

            if (activeDeedID != -1)
                compendiumVM.SelectedActiveDeedID.Value = activeDeedID;
            
            compendiumVM.Open(CompendiumViewModel.CompendiumState.ActiveDeeds);
        }
        
        #endregion

        #region Deeds Effects

        public void TriggerDeedHighlight(int index)
        {
            // index is a selection slot from 0 to 2, matching the card order in selectedDeeds.
            m_DeedHighlights[index]?.TriggerShake();
        }

        public void UpdateDeedTiltFeedback(int index, float tilt, Vector3 feedbackOffset)
        {
            // Only feedbackOffset is passed on to the card's highlight.
            m_DeedHighlights[index]?.ApplyTiltFeedback(feedbackOffset);
        }

        // Events so that we can unsubscribe later
        public void TriggerDeedHighlightOne()
        {
            // Show subscribes these named methods and Hide unsubscribes them, one per slot, so
            // that each removal matches the delegate that was added.
            TriggerDeedHighlight(0);
        }
        public void TriggerDeedHighlightTwo()
        {
            TriggerDeedHighlight(1);
        }
        public void TriggerDeedHighlightThree()
        {
            TriggerDeedHighlight(2);
        }

        public void UpdateDeedTiltFeedbackOne(float tilt, Vector3 feedbackOffset)
        {
            UpdateDeedTiltFeedback(0, tilt, feedbackOffset);
        }
        public void UpdateDeedTiltFeedbackTwo(float tilt, Vector3 feedbackOffset)
        {
            UpdateDeedTiltFeedback(1, tilt, feedbackOffset);
        }
        public void UpdateDeedTiltFeedbackThree(float tilt, Vector3 feedbackOffset)
        {
            UpdateDeedTiltFeedback(2, tilt, feedbackOffset);
        }

        #endregion
    }
}
