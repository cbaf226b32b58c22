/*
 * Runs an end-of-run sequence that turns each objective unlock in the current run record into a
 * card, shows it, and drops it onto a pile. Show resets the page: it zeroes the text alphas,
 * returns the feathers to their start and destroys cards left from before. UpdateUnlocks then
 * starts a coroutine that may show a first-story tutorial popup, moves the feathers and fades in
 * the header. For each card it introduces the card, removes a feather, scales the card up, unlocks
 * it and waits for continue input before dropping it. At the end it fades everything out and asks
 * InterReignViewModel to continue. Two lists carry the cards through this: pending cards in
 * m_UnlockCards and shown cards in m_DroppedCards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Scaffold;
using Scaffold.Audio;
using ReignsCore.DoD;

namespace Fentafen.Reigns.Jalnenor
{
	// A component that provides and manages the objective unlocks summary page.

    public class ObjectiveUnlocks : MonoBehaviour
    {
        [SerializeField] private Transform m_ContinueNubbin;
        [SerializeField] private Transform m_FeathersParent;
        [SerializeField] private Transform m_FeathersHolder;
        [SerializeField] private Transform m_FeathersMoveTarget;
        [SerializeField] private InterReignSummaryView m_SummaryView;
        [SerializeField] private Transform m_ObjectivesParent;
        [SerializeField] private Transform m_SpawnPoint;
        [SerializeField] private UnlockCardView m_UnlockCardViewPrefab;
        [SerializeField] private TextMeshProUGUI m_ObjectiveUnlocksHeaderTMP;
        [SerializeField] private TextMeshProUGUI m_ObjectiveTitleTMP;
        [SerializeField] private TextMeshProUGUI m_ObjectiveDescriptionTMP;
        [SerializeField] private TextMeshProUGUI m_ObjectiveTextTMP;
        [SerializeField] private SoundEffect m_CardsAppearingSFX;
        [SerializeField] private SoundEffect m_CardsLeavingSFX;
        [SerializeField] private SoundEffect m_CardsRearrangingSFX;
        [SerializeField] private SoundEffect m_CardSelectionSFX;
        [SerializeField] private SoundEffect m_CardHighlightSFX;
        [SerializeField] private SoundEffect m_DeedUnlockedSFX;

        /// <summary>
        /// Cards still waiting to be shown. The coroutine always takes the last entry, and DropCard
        /// removes it from here, which is what ends the loop.
        /// </summary>
        private List<UnlockCardView> m_UnlockCards = new List<UnlockCardView>();
        /// <summary>
        /// Cards already shown and dropped onto the pile. They stay alive until Show or Hide
        /// destroys them; the end of the coroutine only fades them out.
        /// </summary>
        private List<UnlockCardView> m_DroppedCards = new List<UnlockCardView>();
        private ServiceRef<IGameModel> m_GameModel;
        private ServiceRef<DesignerVarsComponent> m_DesignerVars;
        /// <summary>
        /// Cached in Start. UpdateUnlocks and every tween helper read it, so Start must have run
        /// before the coroutine begins.
        /// </summary>
        private RunReviewParameters m_Feel;
        private ServiceRef<IContinueInputs> m_ContinueInputs;

        private GameFeel m_GameFeel => m_DesignerVars.Ref.GameFeel;
        /// <summary>
        /// Counts as not pressed when no IContinueInputs service is present, so every
        /// wait-for-continue loop keeps polling.
        /// </summary>
        private bool IsContinuePressed => m_ContinueInputs.Ref?.IsContinue ?? false;

        // Initializes component.

        void Start()
        {
            m_Feel = m_GameFeel.RunReview;
            m_UnlockCards = new List<UnlockCardView>();
            m_DroppedCards = new List<UnlockCardView>();
        }

        // Shows the objective unlocks page.

        public void Show()
        {
            m_ObjectiveTitleTMP.gameObject.SetActive(true);
            m_ObjectiveDescriptionTMP.gameObject.SetActive(true);
            m_ObjectiveTextTMP.gameObject.SetActive(true);

            // Only alpha is set to zero and the RGB is kept, so the later DOFade to 1 brings back
            // the designed colour.
            Color _Colour = m_ObjectiveUnlocksHeaderTMP.color;
            m_ObjectiveUnlocksHeaderTMP.SetColour(new Color(_Colour.r, _Colour.g, _Colour.b, 0));

            _Colour = m_ObjectiveTitleTMP.color;
            m_ObjectiveTitleTMP.SetColour(new Color(_Colour.r, _Colour.g, _Colour.b, 0));

            _Colour = m_ObjectiveDescriptionTMP.color;
            m_ObjectiveDescriptionTMP.SetColour(new Color(_Colour.r, _Colour.g, _Colour.b, 0));

            _Colour = m_ObjectiveTextTMP.color;
            m_ObjectiveTextTMP.SetColour(new Color(_Colour.r, _Colour.g, _Colour.b, 0));

            // Puts the feathers back at their start; the coroutine later tweens them to
            // m_FeathersMoveTarget.
            m_FeathersHolder.localPosition = Vector3.zero;

            // Destroys cards left over from a previous run in both lists, so CreateUnlocks starts
            // from empty lists.
            foreach (UnlockCardView _CardView in m_UnlockCards)
            {
                Destroy (_CardView.gameObject);
            }
            
            m_UnlockCards.Clear();

            foreach (UnlockCardView _CardView in m_DroppedCards)
            {
                Destroy (_CardView.gameObject);
            }

            m_DroppedCards.Clear();
        }

        // Hides the objective unlocks page.

        public void Hide (Action onComplete)
        {
			// Only dropped cards are destroyed here; anything still in m_UnlockCards is left
			// untouched. onComplete runs synchronously before returning and may be null.
			m_FeathersHolder.localPosition = Vector3.zero;

            foreach (UnlockCardView _CardView in m_DroppedCards)
            {
                Destroy (_CardView.gameObject);
            }

            m_DroppedCards.Clear();

            m_ObjectiveTitleTMP.gameObject.SetActive(false);
            m_ObjectiveDescriptionTMP.gameObject.SetActive(false);
            m_ObjectiveTextTMP.gameObject.SetActive(false);

            onComplete?.Invoke();
        }

        // Updates the objectives.

        public void UpdateUnlocks()
        {
            // Returns at once; the sequence runs over later frames.
            StartCoroutine (UnlocksCoroutine());
        }

        // Gives the duration to use for a tweened sequence.

        private float ApplySpeedUp (float value)
        {
            return value;
        }

        // Destroys the given card.

        private void DestroyCard (UnlockCardView card)
        {
            m_UnlockCards.Remove(card);
            Destroy (card.gameObject);
        }

        // Shows the title, description and objective texts of the objective display.

        private void ShowObjectiveText (UnlockCardView card)
        {
            // Builds a staggered timeline: title at one spacing, objective text at two and
            // description at three, each with the same fade-in time. With TextFadeSpacing 0.2 they
            // start at 0.2, 0.4 and 0.6 seconds. The unlock sound plays with the title.
            Sequence _Sequence = DOTween.Sequence();

            float _Time = 0.0f;

            m_ObjectiveTitleTMP.text = card.DeedTitle;
            m_ObjectiveDescriptionTMP.text = card.DeedEffect;
            m_ObjectiveTextTMP.text = card.DeedObjective;

            _Time += m_Feel.TextFadeSpacing;
            
            _Sequence.Insert (_Time, m_ObjectiveTitleTMP.DOFade (1.0f, m_Feel.TextFadeInTime));
            _Sequence.InsertCallback (_Time, () => { m_DeedUnlockedSFX.Play() ; });

            _Time += m_Feel.TextFadeSpacing;
            
            _Sequence.Insert (_Time, m_ObjectiveTextTMP.DOFade (1.0f, m_Feel.TextFadeInTime));

            _Time += m_Feel.TextFadeSpacing;

            _Sequence.Insert (_Time, m_ObjectiveDescriptionTMP.DOFade (1.0f, m_Feel.TextFadeInTime));

            return;
        }

        // Hides the title, description and objective texts of the objective display.

        private void HideObjectiveText()
        {
            // All three fade together. The caller does not wait for this; the following DropCard
            // wait covers it.
            m_ObjectiveTitleTMP.DOFade (0.0f, m_Feel.TextFadeOutTime);
            m_ObjectiveDescriptionTMP.DOFade (0.0f, m_Feel.TextFadeOutTime);
            m_ObjectiveTextTMP.DOFade (0.0f, m_Feel.TextFadeOutTime);
        }

        // Create the unlock objective cards.

        private void CreateUnlocks (RunRecord runRecord)
        {
            var _LocalisationManager = Services.Get<LocalisationManager>();

            // Only elements of type objective become cards, and other types are skipped. Cards are
            // added in record order, so the last objective unlock is the first one shown.
            for (int i = 0; i < runRecord.UnlocksReceived.Length; i++)
            {
                DataElement _UnlockReceived = runRecord.UnlocksReceived[i];
                if (_UnlockReceived.type != DataElementType.objective)
                    continue;

                var _UnlockCardView = Instantiate (m_UnlockCardViewPrefab, m_ObjectivesParent);
                // Each card starts at the spawn point's world position; IntroduceNextCard later
                // moves it to local zero under m_ObjectivesParent.
                _UnlockCardView.transform.position = m_SpawnPoint.position;
                _UnlockCardView.ObjectiveCard.ShowStarRating(false);

                Sprite _Icon = m_GameModel.Ref.ObjectiveData.deedIcon [_UnlockReceived.uid];
                ObjectiveLoc _Localised = _LocalisationManager.GetObjectiveLoc(_UnlockReceived.uid);

                string _Title = _Localised.GetTitle();
                string _Effect = _Localised.GetEffect();
                string _Objective = _Localised.GetObjective();

                _UnlockCardView.Setup (_Icon, _UnlockReceived.uid, _Title, _Effect, _Objective);
                m_UnlockCards.Add (_UnlockCardView);
            }
        }

        /// <summary>
		/// Transitions to the next card.
		/// </summary>

		private float IntroduceNextCard (UnlockCardView card, int cardIndex)
        {
            // cardIndex starts at 1 and rises by one per card, so each new card draws above the
            // earlier ones, including those on the pile.
            card.CardCanvas.sortingOrder = cardIndex;

            Sequence _Sequence = DOTween.Sequence();

            float _Time = 0.0f;
            
			// Move, fade and highlight sound all start at time zero. The returned wait is
			// SpacingPause, which does not depend on the intro durations.
			_Sequence.Insert (_Time, card.transform.DOLocalMove (Vector3.zero, ApplySpeedUp (m_Feel.CardIntroTime)).SetEase (m_Feel.CardIntroEase));
			_Sequence.Insert (_Time, card.CardCanvasGroup.DOFade (1.0f, ApplySpeedUp (m_Feel.CardIntroFadeTime)));
            _Sequence.InsertCallback (_Time, () => { m_CardHighlightSFX.Play() ; });

            return ApplySpeedUp (m_Feel.SpacingPause);
		}

        // Scales the card up to reading size.

        private float SelectTappedCard (UnlockCardView card)
        {
            // Scales the card to the unlock reading size and fades out the title and description.
            // The returned scale time is how long the coroutine waits before unlocking.
            card.transform.DOScale(m_GameFeel.DeedUnlocks.UnlockCardScale, m_Feel.SelectedCardScaleTime).SetEase(m_Feel.SelectedCardScaleEase);

            m_CardSelectionSFX.Play();

            m_ObjectiveTitleTMP.DOFade (0.0f, m_Feel.TextFadeOutTime);
            m_ObjectiveDescriptionTMP.DOFade (0.0f, m_Feel.TextFadeOutTime);
            return m_Feel.SelectedCardScaleTime;
        }

		// Moves the card onto the dropped cards pile.

		private float DropCard (UnlockCardView card)
		{
            // Moving the card between lists comes first so the coroutine's while condition
            // advances.
            m_UnlockCards.Remove (card);
            m_DroppedCards.Add(card);

            // Gives a random tilt between -12.5 and +12.5 degrees: a random value of 20 gives
            // -12.5 + 20 = 7.5.
            float _MaxAngle = 25.0f;
            float _Angle = _MaxAngle * -0.5f + UnityEngine.Random.Range (0.0f, _MaxAngle);

            Sequence _Sequence = DOTween.Sequence();

            float _Time = 0.0f;
            
			// The card returns to local zero while it scales down to CardFanScale and rotates to
			// the tilt, so dropped cards stack there at assorted angles. The leaving sound is
			// delayed by CardExitSFXDelay, and the caller waits CardExitTime.
			_Sequence.Insert (_Time, card.transform.DOLocalMove (Vector3.zero, ApplySpeedUp (m_Feel.CardExitTime)).SetEase (m_Feel.CardExitEase));
			_Sequence.Insert (_Time, card.transform.DOScale (new Vector3 (m_Feel.CardFanScale, m_Feel.CardFanScale, 1.0f), ApplySpeedUp (m_Feel.CardExitTime)).SetEase (m_Feel.CardExitScaleEase));
			_Sequence.Insert (_Time, card.transform.DORotate (new Vector3 (0.0f, 0.0f, _Angle), ApplySpeedUp (m_Feel.CardExitTime)).SetEase (m_Feel.CardExitScaleEase));
            _Sequence.InsertCallback (_Time + ApplySpeedUp (m_Feel.CardExitSFXDelay), () => { m_CardsLeavingSFX.Play() ; });

            _Time += ApplySpeedUp (m_Feel.CardExitTime);

            return _Time;
        }

		// Plays an ending animation on the last feather and removes it.

		private void RemoveFeather()
		{
			// With no feathers left, further cards remove nothing.
			if (m_SummaryView.FeatherViews.Count == 0)
				return;

			// Takes the last feather. It gets a 0.3 s punch rotation, grows to 1.5x and fades its
			// candle over 1 s. It is removed from FeatherViews and destroyed only when that second
			// ends.
			FeatherView _FeatherView = m_SummaryView.FeatherViews[m_SummaryView.FeatherViews.Count - 1];

            Sequence _Sequence = DOTween.Sequence();

            float _Time = 0.0f;
            float _Duration = 1.0f;

            _Sequence.Insert (_Time, _FeatherView.transform.DOPunchRotation (new Vector3 (0.0f, 0.0f, 15.0f), _Duration * 0.3f, 10, 1.0f));
            _Sequence.Insert (_Time, _FeatherView.transform.DOScale (Vector3.one * 1.5f, _Duration));
            _Sequence.Insert (_Time, _FeatherView.CandleCanvasGroup.DOFade (0.0f, _Duration));

            _Time += _Duration;

            _Sequence.InsertCallback (_Time, () =>
            {
				m_SummaryView.FeatherViews.Remove (_FeatherView);
				Destroy (_FeatherView.gameObject);
			});
		}

        // Coroutine to iterate through unlocks.

        private IEnumerator UnlocksCoroutine ()
        {
            // Hides the continue prompt and waits one frame before the first timed pause.
            m_ContinueNubbin.gameObject.SetActive(false);
            yield return null;

            yield return new WaitForSeconds(m_Feel.TextFadeOutTime);

            // The header text is fetched up front; on a first story the header stays blank until
            // the tutorial popup is dismissed.
            string _HeaderText = NameUtil.NameFromKeyword("deeds_reward_text")[LocalisationUtil.CurrentLanguageIndex];

            var _RunRecord = m_GameModel.Ref.CurrentRunRecord;

            // First-story tutorial: shows the popup, pauses, waits for continue input, then pauses
            // again before the feathers move.
            if (_RunRecord.firstStory)
            {
                m_ObjectiveUnlocksHeaderTMP.text = "";
                Services.Get<BannerManager>().ShowPopup("deed_unlock_tutorial");
                yield return new WaitForSeconds(m_GameFeel.DeedUnlocks.TutorialPopupPauseDuration);

                while (!IsContinuePressed)
                {
                    yield return null;
                }

                yield return new WaitForSeconds(m_GameFeel.DeedUnlocks.PostPopupPauseDuration);
            }

            // The feather move is not awaited as a whole. The header fades in at half the move
            // time, and cards are created after a further full move time. With FeathersMoveTime 1
            // s, the header appears at 0.5 s and the cards at 1.5 s.
            m_FeathersHolder.DOLocalMove (m_FeathersMoveTarget.localPosition, m_Feel.FeathersMoveTime).SetEase (m_Feel.FeathersMoveEase);

            yield return new WaitForSeconds(m_Feel.FeathersMoveTime * 0.5f);

            m_ObjectiveUnlocksHeaderTMP.text = _HeaderText;
            m_ObjectiveUnlocksHeaderTMP.DOFade (1.0f, m_Feel.TextFadeInTime);

            yield return new WaitForSeconds(m_Feel.FeathersMoveTime);

            CreateUnlocks (_RunRecord);

            int _CardIndex = 0;

            // Skipped entirely when the record has no objective unlocks, which leads straight to
            // the final continue prompt.
            while (m_UnlockCards.Count > 0)
            {
                var _TopCard = m_UnlockCards[m_UnlockCards.Count - 1];

                // The pre-increment makes the first card's index 1.
                yield return new WaitForSeconds(IntroduceNextCard (_TopCard, ++_CardIndex));

                RemoveFeather();

				yield return new WaitForSeconds (SelectTappedCard (_TopCard));

                // The text appears through the card's unlock callback. The continue prompt follows
                // after a fixed 1.5 s, whatever the callback's timing.
                _TopCard.Unlock (() => ShowObjectiveText(_TopCard));

                yield return new WaitForSeconds (1.5f);

                m_ContinueNubbin.gameObject.SetActive(true);

                // Polls once per frame until continue is pressed.
                while (!IsContinuePressed)
                {
                    yield return null;
                }

                m_ContinueNubbin.gameObject.SetActive(false);

                HideObjectiveText();

                // Waits for the drop tween; by then the card has moved to m_DroppedCards.
                yield return new WaitForSeconds (DropCard (_TopCard));
            }

            // One more continue press is needed after the last card before the page leaves.
            m_ContinueNubbin.gameObject.SetActive(true);

            while (!IsContinuePressed)
            {
                yield return null;
            }

            m_ContinueNubbin.gameObject.SetActive(false);

            // Fades every dropped card and the header over the same time and waits for it. The
            // cards are not destroyed here.
            foreach (UnlockCardView _CardView in m_DroppedCards)
            {
                _CardView.CardCanvasGroup.DOFade(0.0f, m_GameFeel.RunReview.TextFadeOutTime);
            }

            m_ObjectiveUnlocksHeaderTMP.DOFade (0.0f, m_GameFeel.RunReview.TextFadeOutTime);

            yield return new WaitForSeconds(m_GameFeel.RunReview.TextFadeOutTime);

            // Hands control back so the flow moves past this page.
            var _Continuer = Services.Get<InterReignViewModel>();
            _Continuer.Continue();

            yield return null;
        }
    }
}
