/*
 * Runs the deed-choice screen, where objective cards are thrown onto the table, one is highlighted
 * and its text shown, and the player can redraw it or accept. The view model's active flag drives
 * Show and Hide, and its selected index and Selection array are shared by the keyboard,
 * button-navigation and card-toggle handlers. Show runs Reset, then Refresh, then ShowCoroutine,
 * which pauses and sets the texts before ThrowObjectiveCards. CardsThrown then wires the highlight
 * handlers and turns on the buttons. Accept fades everything out and then reports the choice to
 * the view model.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Fentafen.Reigns;
using Scaffold;
using Scaffold.Audio;
using Scaffold.UI;
using TMPro;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	public class ObjectiveSelectionView : MonoBehaviour
	{
		#region Private fields

		[SerializeField] private TextMeshProUGUI m_FlavourTMP;
		[SerializeField] private TextMeshProUGUI m_DeedTitleTMP;
		[SerializeField] private TextMeshProUGUI m_DeedDescriptionTMP;
		[SerializeField] private TextMeshProUGUI m_DeedEffectTMP;

		[SerializeField] private TextMeshProUGUI m_AcceptButtonTMP;
		[SerializeField] private TextMeshProUGUI m_RerollButtonTMP;
		[SerializeField] private UIComponent m_AcceptButton;
		[SerializeField] private UIComponent m_RerollButton;

		[SerializeField] private Transform m_ObjectivesParent;
		[SerializeField] private Transform m_ObjectivesStartPos;
		[SerializeField] private List<Transform> m_OneDeedTargets;
		[SerializeField] private List<Transform> m_TwoDeedTargets;
		[SerializeField] private List<Transform> m_ThreeDeedTargets;

		/// <summary>
		/// Card views are indexed in parallel with the view model's Selection array, so element i
		/// shows Selection[i].
		/// </summary>
		[SerializeField] private List<RerollableObjectiveView> m_ObjectiveViews;

		[SerializeField] private SoundEffect m_CardAppearingSFX;
		[SerializeField] private SoundEffect m_CardHighlightSFX;
		[SerializeField] private SoundEffect m_RealityToBalladSFX;

		ObjectiveSelectionViewModel m_ViewModel;

		ServiceRef<DesignerVarsComponent> m_DesignerVars;
		ServiceRef<IUIEventManager> m_UIEventManager;
		#endregion Private fields

		#region Unity lifecycle

		/// <summary>
		/// Registers in Awake so other components can find this view through Services.
		/// </summary>
		void Awake()
		{
			Services.Register(this);
		}

		void Start()
		{
			m_ViewModel = Services.Get<ObjectiveSelectionViewModel>();
			// From here on, every change of the active flag calls Show or Hide.
			m_ViewModel.active.Bind(OnVisibleChanged);

			HookButtonClick(m_AcceptButton, OnAcceptClicked);
			HookButtonNavigation(m_AcceptButton);
			HookButtonClick(m_RerollButton, OnRerollClicked);
			HookButtonNavigation(m_RerollButton);
		}


		void OnDestroy()
		{
			Services.Unregister(this);
		}

		protected void OnEnable()
		{
			// The event manager may be unresolved, in which case no Previous/Next handlers are
			// attached or removed.
			if (m_UIEventManager.Ref != null)
			{
				m_UIEventManager.Ref.Previous += UIEventManager_Previous;
				m_UIEventManager.Ref.Next += UIEventManager_Next;
			}
		}

		protected void OnDisable()
		{
			if (m_UIEventManager.Ref != null)
			{
				m_UIEventManager.Ref.Previous -= UIEventManager_Previous;
				m_UIEventManager.Ref.Next -= UIEventManager_Next;
			}
		}

		#endregion Unity lifecycle

		#region Public methods

		/// <summary>
		/// Puts the screen back to its pre-animation state: buttons hidden, all cards stacked at
		/// the start point, flavour text at zero alpha, and deed text cleared and fading out.
		/// </summary>
		public void Reset()
		{
			m_AcceptButton.Ref()?.gameObject.SetActive(false);
			m_RerollButton.Ref()?.gameObject.SetActive(false);

			foreach (var objectiveView in m_ObjectiveViews)
			{
				objectiveView.transform.position = m_ObjectivesStartPos.position;
			}

			Color desiredColor = m_FlavourTMP.color;
			desiredColor.a = 0.0f;
			m_FlavourTMP.color = desiredColor;

			m_DeedTitleTMP.text = "";
			m_DeedDescriptionTMP.text = "";
			m_DeedEffectTMP.text = "";
			FadeDeedText(0.0f, 0.5f);
		}
		#endregion Public methods

		#region Private methods

		void OnVisibleChanged(bool isVisible)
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

		/// <summary>
		/// The game object must be active before StartCoroutine, because Unity will not run a
		/// coroutine on an inactive object.
		/// </summary>
		void Show()
		{
			Reset();
			Refresh(m_ViewModel.Selection);
			gameObject.SetActive(true);
			StartCoroutine(ShowCoroutine());
		}

		void Hide()
		{
			gameObject.SetActive(false);
			Services.Get<BackgroundManager>().ExitInterReigns();
		}

		/// <summary>
		/// Toggles only the first card on; the remaining cards are set off.
		/// </summary>
		private void Refresh(SelectionData[] selectionData)
		{
			for (var i = 0; i < selectionData.Length; i++)
			{
				m_ObjectiveViews[i].SetupCard(selectionData[i]);
				m_ObjectiveViews[i].SetToggled(i == 0 ? true : false);
			}
		}

		/// <summary>
		/// Flies the cards from the start point to the layout chosen by card count. Counts of 1 and
		/// 2 have their own target lists, and any other count uses the three-card targets. With
		/// three cards the loop runs i = 2, 1, 0, inserting moves at 1.0, 1.1 and 1.2 and giving
		/// sibling indices 1, 2 and 3, so card 0 is drawn on top.
		/// </summary>
		private void ThrowObjectiveCards()
		{
			var seq = DOTween.Sequence();
			seq.PrependInterval(1.0f);
			float interval = 1.0f;

			var cardSortIndex = 1;
			var numCards = m_ViewModel.Selection.Length;

			List<Transform> transformTargets;
			switch(numCards)
			{
				case 1:
					transformTargets = m_OneDeedTargets;
					break;
				case 2:
					transformTargets = m_TwoDeedTargets;
					break;
				default:
					transformTargets = m_ThreeDeedTargets;
					break;
			}

			// The loop runs backwards so the first card gets the highest sibling index and sits
			// above the others.
			for (int i = numCards - 1; i >= 0; --i)
			{
				var objectiveView = m_ObjectiveViews[i];
				objectiveView.transform.SetSiblingIndex(cardSortIndex);
				objectiveView.CardCanvasGroup.DOFade(1.0f, 1.0f);
				cardSortIndex++;

				seq.Insert(interval, objectiveView.transform.DOMove(transformTargets[i].position, 0.5f).SetEase(Ease.OutCirc));
				seq.Insert(interval, objectiveView.transform.DORotate(new Vector3(0.0f, 0.0f, transformTargets[i].localRotation.eulerAngles.z), 0.5f));
				seq.InsertCallback(interval, () =>
				{
					m_CardAppearingSFX.Play();
				});
				interval += 0.1f;
			}
			// After the loop, interval is 1.0 + 0.1 × card count, so the follow-up starts one
			// second after the last card's move begins.
			seq.InsertCallback(interval + 1.0f, () =>
			{
				StartCoroutine(CardsThrown());
			});
		}

		/// <summary>
		/// Handlers are assigned only once the cards have landed, so toggles before this point do
		/// not update the deed text.
		/// </summary>
		IEnumerator CardsThrown()
		{
			var count = m_ViewModel.Selection.Length;
			for (int i = 0; i < count; i++)
			{
				// Copies i into a fresh local so each lambda captures its own index rather than
				// the shared loop variable.
				int index = i;
				m_ObjectiveViews[i].DeedHighlightedHandler = () => OnDeedHighlighted(index);
			}

			// Highlights the first card by default so the deed text is filled in as soon as the
			// buttons appear.
			OnDeedHighlighted(0);

			m_AcceptButton.Ref()?.gameObject.SetActive(true);
			m_RerollButton.Ref()?.gameObject.SetActive(true);

			// Selection of the accept button is left until a frame after the buttons are
			// activated.
			yield return null;

			SelectionHelper.SetSelected(m_AcceptButton.Ref()?.gameObject);
		}

		private void HookButtonClick(UIComponent button, Action handler)
		{
			// The clicked argument is dropped, so the handler needs no knowledge of which
			// clickable fired.
			button.Ref()?.Clickable?.Clicked.AddListener((clickable) => handler?.Invoke());
		}

		private void HookButtonNavigation(UIComponent button)
		{
			button.Navigable.LeftNavigated += Button_LeftNavigated;
			button.Navigable.RightNavigated += Button_RightNavigated;
		}

		/// <summary>
		/// Keyboard or controller step to the previous card, ignored while the screen is inactive
		/// and clamped at index 0. SetToggled then toggles the newly selected card on.
		/// </summary>
		private void UIEventManager_Previous()
		{
			if (gameObject.activeInHierarchy == false)
			{
				return;
			}

			if (m_ViewModel.selected.Value == 0)
			{
				return;
			}

			m_ViewModel.selected.Value--;
			m_ObjectiveViews[m_ViewModel.selected.Value].SetToggled();
		}

		private void UIEventManager_Next()
		{
			if (gameObject.activeInHierarchy == false)
			{
				return;
			}

			// Clamps at the last card, so with three cards the index never goes past 2.
			if (m_ViewModel.selected.Value == m_ViewModel.Selection.Length - 1)
			{
				return;
			}

			m_ViewModel.selected.Value++;
			m_ObjectiveViews[m_ViewModel.selected.Value].SetToggled();
		}

		/// <summary>
		/// Same stepping as the Previous/Next handlers, but driven by left/right navigation off the
		/// accept or reroll button, with no activity check.
		/// </summary>
		private void Button_LeftNavigated(UINavigable.NavigationResult result)
		{
			if (m_ViewModel.selected.Value == 0)
			{
				return;
			}

			m_ViewModel.selected.Value--;
			m_ObjectiveViews[m_ViewModel.selected.Value].SetToggled();
		}

		private void Button_RightNavigated(UINavigable.NavigationResult result)
		{
			if (m_ViewModel.selected.Value == m_ViewModel.Selection.Length - 1)
			{
				return;
			}

			m_ViewModel.selected.Value++;
			m_ObjectiveViews[m_ViewModel.selected.Value].SetToggled();
		}

		/// <summary>
		/// Records the selection in the view model, shows its text and brings the highlighted card
		/// to the front. The sibling-index table is written for three cards: for index 1, card 1
		/// gets 3 (top), card 2 gets 2 and card 0 gets 1.
		/// </summary>
		void OnDeedHighlighted(int index)
		{
			m_ViewModel.SelectIndex(index);
			var selectionData = m_ViewModel.GetSelectedData();
			SetDeedText(selectionData);

			m_CardHighlightSFX.Play();

			switch (index)
			{
				case 0:
					m_ObjectiveViews[0].transform.SetSiblingIndex(3);
					m_ObjectiveViews[1].transform.SetSiblingIndex(2);
					m_ObjectiveViews[2].transform.SetSiblingIndex(1);
					break;
				case 1:
					m_ObjectiveViews[0].transform.SetSiblingIndex(1);
					m_ObjectiveViews[1].transform.SetSiblingIndex(3);
					m_ObjectiveViews[2].transform.SetSiblingIndex(2);
					break;
				case 2:
					m_ObjectiveViews[0].transform.SetSiblingIndex(1);
					m_ObjectiveViews[1].transform.SetSiblingIndex(2);
					m_ObjectiveViews[2].transform.SetSiblingIndex(3);
					break;
			}
		}

		private void OnDeedRerollClicked(int deedIndex)
		{
			// Ignores clicks while a redraw animation is still playing, and does nothing if the
			// view model refuses the reroll.
			if (m_ViewModel.rerollInProgress)
			{
				return;
			}

			if (m_ViewModel.RerollSelection() == false)
			{
				return;
			}

			var selectionData = m_ViewModel.GetSelectedData();
			// The new data is read before the animation starts and handed to the completion
			// callback, which shows it once the card has flipped back.
			m_ObjectiveViews[deedIndex].Reroll(selectionData, () => OnRerollComplete(deedIndex, selectionData));
			FadeDeedText(0.0f, 0.5f);
		}

		/// <summary>
		/// Called by the card view at the end of its flip sequence. It shows the new deed text and
		/// updates the redraw label with the remaining count, for example "(2)". When the count is
		/// -1 no number is added.
		/// </summary>
		void OnRerollComplete(int deedIndex, SelectionData selectionData)
		{
			m_ViewModel.OnRerollComplete();
			SetDeedText(selectionData);

			string buttonText = NameUtil.NameFromKeyword("redraw_text")[LocalisationUtil.CurrentLanguageIndex];
			if (m_ViewModel.numRerollsLeft > -1)
			{
				buttonText += " (" + m_ViewModel.numRerollsLeft.ToString() + ")";
			}
			m_RerollButtonTMP.text = buttonText;

			// With no redraws left, the reroll button is disabled and focus moves silently to
			// accept, so the selection does not stay on a dead button.
			if (m_ViewModel.numRerollsLeft == 0)
			{
				m_RerollButton.Ref().Disableable.IsInteractable = false;
				SelectionHelper.SetSelected(m_AcceptButton.Ref()?.gameObject, UISelectable.SelectionTypes.Silent);
			}
		}

		void OnAcceptClicked()
		{
			StartCoroutine(HideCoroutine());
		}

		void OnRerollClicked()
		{
			OnDeedRerollClicked(m_ViewModel.selected.Value);
		}

		/// <summary>
		/// Fades title, description and effect together. Text values are left untouched, so callers
		/// set text before fading in.
		/// </summary>
		void FadeDeedText(float fadeTarget, float fadeTime)
		{
			m_DeedTitleTMP.DOFade(fadeTarget, fadeTime);
			m_DeedDescriptionTMP.DOFade(fadeTarget, fadeTime);
			m_DeedEffectTMP.DOFade(fadeTarget, fadeTime);
		}

		void SetDeedText(SelectionData selectionData)
		{
			m_DeedTitleTMP.text = selectionData.title;
			m_DeedDescriptionTMP.text = selectionData.objective;
			m_DeedEffectTMP.text = selectionData.effect;
			FadeDeedText(1.0f, 0.5f);
		}

		IEnumerator ShowCoroutine()
		{
			m_DeedTitleTMP.text = "";
			m_DeedDescriptionTMP.text = "";
			m_DeedEffectTMP.text = "";

			// Pause lengths come from the designer game-feel parameters through m_GameFeel.
			yield return new WaitForSeconds(m_GameFeel.InitialPause);

			Services.Get<BackgroundManager>().EnterInterReigns();

			yield return new WaitForSeconds(m_GameFeel.BackgroundRevealPause);

			string flavourKey, buttonKey;
			// A single card uses the onboarding wording for both the flavour text and the accept
			// button.
			if (m_ViewModel.Selection.Length == 1)
			{
				flavourKey = "deed_choice_screen_text_onboarding";
				buttonKey = "deed_choice_screen_button_onboarding";
			}
			else
			{
				flavourKey = "deed_choice_screen_text";
				buttonKey = "deed_choice_screen_button";
			}

			var flavourTexts = NameUtil.NameFromKeyword(flavourKey);
			m_FlavourTMP.text = flavourTexts[LocalisationUtil.CurrentLanguageIndex];
			m_FlavourTMP.DOFade(1.0f, 1.0f);

			var buttonTexts = NameUtil.NameFromKeyword(buttonKey);
			m_AcceptButtonTMP.text = buttonTexts[LocalisationUtil.CurrentLanguageIndex];

			string rerollText = NameUtil.NameFromKeyword("redraw_text")[LocalisationUtil.CurrentLanguageIndex];
			if (m_ViewModel.numRerollsLeft > -1)
			{
				rerollText += " (" + m_ViewModel.numRerollsLeft.ToString() + ")";
			}

			m_RerollButtonTMP.text = rerollText;

			// Sets interactability both ways, because a previous showing may have left the button
			// disabled.
			if (m_ViewModel.numRerollsLeft == 0)
			{
				m_RerollButton.Ref().Disableable.IsInteractable = false;
			}
			else
			{
				m_RerollButton.Ref().Disableable.IsInteractable = true;
			}

			yield return new WaitForSeconds(m_GameFeel.PreCardThrowPause);

			ThrowObjectiveCards();
			yield return null;
		}

		/// <summary>
		/// Hides the buttons at once and fades texts and cards over 1 second. It then waits 1.5
		/// seconds so the fades finish before ObjectivesSelected moves the game on.
		/// </summary>
		IEnumerator HideCoroutine()
		{
			m_RealityToBalladSFX.Play();

			m_AcceptButton.gameObject.SetActive(false);
			m_RerollButton.gameObject.SetActive(false);

			m_FlavourTMP.DOFade(0.0f, 1.0f);
			m_DeedTitleTMP.DOFade(0.0f, 1.0f);
			m_DeedDescriptionTMP.DOFade(0.0f, 1.0f);
			m_DeedEffectTMP.DOFade(0.0f, 1.0f);
			foreach(var view in m_ObjectiveViews)
			{
				view.CardCanvasGroup.DOFade(0.0f, 1.0f);
			}

			yield return new WaitForSeconds(1.5f);

			m_ViewModel.ObjectivesSelected();
		}

		/// <summary>
		/// Read through the service reference on every access rather than cached.
		/// </summary>
		private DeedSelectionParameters m_GameFeel => m_DesignerVars.Ref.GameFeel.DeedSelection;
		#endregion Private methods
	}
}
