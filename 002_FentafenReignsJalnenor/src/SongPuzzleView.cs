/*
 * Drives the song puzzle screen: the text stages, the card carousels for deeds and deaths, and the
 * results reveal. Each stage is driven by SongPuzzleViewModel events such as DandelionEnter,
 * IntroEnter, DeedsEnter, DeathEnter, ResultEnter and OnNextDeed. The view answers them with
 * coroutines, and each stage ends by calling the view model's Continue. Coroutines coordinate
 * through shared flags: m_PagedTextInProgress is raised by PagedTextCoroutine and cleared by its
 * completion callback, m_TutorialActive is cleared when a tutorial banner is dismissed, and
 * m_CarouselReady gates selection. Update polls the continue input for the Dandelion, Intro and
 * Results stages, while the deed and death stages advance through the confirm button.
 */
using TMPro;
using DG.Tweening;
using Scaffold;
using Scaffold.Audio;
using Scaffold.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Fentafen.Reigns.Jalnenor
{
	/// <summary>
	/// Registers itself as a service in Awake and unregisters in OnDestroy, so other code can look
	/// it up only while it exists.
	/// </summary>
	public class SongPuzzleView : MonoBehaviour
	{
		/// <summary>
		/// Selects which prefab, parent, data arrays and availability rules the carousel code uses.
		/// </summary>
		private enum CarouselType
		{
			Deeds,
			Deaths
		}
		
		/// <summary>
		/// Tracks which stage Update should watch for a continue press; only Dandelion, Intro and
		/// Results react there.
		/// </summary>
		private enum PuzzleStage
		{
			Dandelion,
			Intro,
			Deeds,
			Deaths,
			Results
		}
		
		/// <summary>
		/// Offset below the final slot where the reward card starts its slide up to y = 0 on
		/// success.
		/// </summary>
		private const float CARD_INTRO_ANIM_DISTANCE = 1500.0f;
		
		/// <summary>
		/// Gates SelectCarouselItem; it is set only through EnableCarouselInteraction, so input is
		/// ignored while cards are fading, rebuilding or destroyed.
		/// </summary>
		private bool m_CarouselReady;
		
		[SerializeField] private SongPuzzleLuteHeader m_LuteHeader;
		[SerializeField] private TMP_Text m_Label;
		[SerializeField] private TextMeshProUGUI m_DeedNameTMP;
		
		[SerializeField] private TextMeshProUGUI m_RewardNameTMP;
		[SerializeField] private TextMeshProUGUI m_RewardDescriptionTMP;
		
		[SerializeField] private GameObject m_CarouselPanel;
		[SerializeField] private UIToggleGroup m_UIToggleGroup;
		[SerializeField] private UISnapScroll m_DeedsCarousel;
		[SerializeField] private Transform m_DeedsParent;
		[SerializeField] private SongPuzzleCarouselItemView m_DeedsCarouselItemPrefab;
		[SerializeField] private UISnapScroll m_DeathsCarousel;
		[SerializeField] private Transform m_DeathsParent;
		[SerializeField] private SongPuzzleCarouselItemView m_DeathsCarouselItemPrefab;
		
		[SerializeField] private GameObject m_RewardPanel;
		[SerializeField] private ObjectiveCardView m_RewardDeed;
		
		[SerializeField] private UIComponent m_ConfirmButton;
		[SerializeField] private Transform m_ContinueNubbin;
		
		[SerializeField] private SoundEffect m_NubbinClicked;
		[SerializeField] private SoundEffect m_CarouselItemChanged;
		[SerializeField] private SoundEffect m_SongPuzzleFail;
		[SerializeField] private SoundEffect m_SongPuzzleSuccess;
		[SerializeField] private SoundEffect m_DeedUnlocked;
		
		private ServiceRef<SongPuzzleViewModel> m_SongPuzzleVM;
		private ServiceRef<IGameModel> m_GameModel;
		private ServiceRef<DesignerVarsComponent> m_DesignerVars;
		private ServiceRef<IContinueInputs> m_ContinueInputs;
		private ServiceRef<BannerManager> m_BannerManager;
		private ServiceRef<SpeechManager> m_SpeechManager;
		private ServiceRef<IUIEventManager> m_UIEventManager;
		
		/// <summary>
		/// Position within m_CarouselItems, not the deed or death id; the id is read from the
		/// item's Index.
		/// </summary>
		private int m_SelectedItemIndex;
		private CarouselType m_CarouselType;
		private PuzzleStage m_PuzzleStage;
		/// <summary>
		/// Raised whenever a banner is requested and cleared by TutorialDismissed; coroutines spin
		/// on it to wait for the player to dismiss the banner.
		/// </summary>
		private bool m_TutorialActive;
		/// <summary>
		/// Owned by this view: ResetCarousel destroys every entry's GameObject before clearing the
		/// list.
		/// </summary>
		private readonly List<SongPuzzleCarouselItemView> m_CarouselItems = new List<SongPuzzleCarouselItemView>();
		/// <summary>
		/// Shared by every PagedTextCoroutine run; the polling in Update and the waiting coroutines
		/// treat true as "text still paging".
		/// </summary>
		private bool m_PagedTextInProgress;
		
		protected void Awake()
		{
			Services.Register(this);
		}
		
		protected void Start()
		{
			// Visibility from the view model toggles the GameObject; showing also calls Refresh,
			// which resets all stage state.
			m_SongPuzzleVM.Ref.active.Bind(OnVisibleChanged);
			
			m_SongPuzzleVM.Ref.DandelionEnter += DandelionShow;
			m_SongPuzzleVM.Ref.DandelionExit += DandelionHide;
			
			m_SongPuzzleVM.Ref.IntroEnter += IntroShow;
			m_SongPuzzleVM.Ref.IntroExit += IntroHide;

			m_SongPuzzleVM.Ref.DeedsEnter += DeedsShow;
			m_SongPuzzleVM.Ref.DeedsExit += DeedsHide;

			m_SongPuzzleVM.Ref.DeathEnter += DeathsShow;
			m_SongPuzzleVM.Ref.DeathExit += DeathsHide;

			m_SongPuzzleVM.Ref.ResultEnter += ResultsShow;
			m_SongPuzzleVM.Ref.ResultExit += ResultsHide;

			// The view model can request another carousel round directly; the bool chooses whether
			// a lyrics banner is shown before repopulating.
			m_SongPuzzleVM.Ref.OnNextDeed += ShowNextCarousel;

			m_BannerManager.Ref.OnTutorialBannerDismissed += TutorialDismissed;
			m_ContinueNubbin.gameObject.SetActive(false);

			m_SelectedItemIndex = 0;
			m_CarouselType = CarouselType.Deeds;
			m_PuzzleStage = PuzzleStage.Dandelion;

			m_DeedsCarousel.ValueChanged += DeedsCarousel_ValueChanged;
			m_DeathsCarousel.ValueChanged += DeathsCarousel_ValueChanged;

			// Clicking confirm locks the carousel and advances the view model, which in turn
			// raises the next stage or deed event.
			HookActionButton(m_ConfirmButton, OnContinueButtonPressed);

			// Left and right navigation while the confirm button is focused steps the carousel
			// selection instead of moving focus.
			m_ConfirmButton.Navigable.LeftNavigated += Navigable_LeftNavigated;
			m_ConfirmButton.Navigable.RightNavigated += Navigable_RightNavigated;
		}
		
		protected void OnDestroy()
		{
			Services.Unregister(this);
		}
		
		protected void OnEnable()
		{
			// Subscriptions are paired with OnDisable, so previous/next events reach this view
			// only while it is enabled.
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
		
		protected void Update()
		{
			// Keeps the confirm button focused every frame while it is active, so directional
			// navigation always arrives through its Navigable events.
			if (SelectionHelper.GetSelected() != m_ConfirmButton.Ref()?.gameObject)
			{
				if (m_ConfirmButton.Ref()?.gameObject.activeSelf == true)
				{
					SelectionHelper.SetSelected(m_ConfirmButton.Ref()?.gameObject);
				}
			}
			
			if (m_PuzzleStage == PuzzleStage.Dandelion)
			{
				// Requiring the nubbin to be visible stops repeat starts, because the exit
				// coroutine hides the nubbin on its first line.
				if (m_ContinueNubbin.gameObject.activeSelf == true && !m_PagedTextInProgress && IsContinuePressed)
				{
					StartCoroutine(DandelionExitCoroutine());
					m_NubbinClicked?.Play();
				}
			}
			
			if (m_PuzzleStage == PuzzleStage.Intro)
			{
				if (m_ContinueNubbin.gameObject.activeSelf == true && !m_PagedTextInProgress && IsContinuePressed)
				{
					StartCoroutine(IntroExitCoroutine());
					m_NubbinClicked?.Play();
				}
			}

			if (m_PuzzleStage == PuzzleStage.Results)
			{
				if (m_ContinueNubbin.gameObject.activeSelf == true && !m_PagedTextInProgress && IsContinuePressed)
				{
					// Quit out
					m_SongPuzzleVM.Ref.Continue();
					m_NubbinClicked?.Play();
				}
			}
		}
		
		/// <summary>
		/// Steps the selection back, clamped at zero; e.g. at index 0, Max(0, -1) keeps 0. Sound is
		/// suppressed.
		/// </summary>
		private void UIEventManager_Previous()
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}
			
			if (m_CarouselItems.Any())
			{
				var index = Mathf.Max(0, m_SelectedItemIndex - 1);
				SelectCarouselItem(index, true);
			}
		}
		
		/// <summary>
		/// Steps the selection forward, clamped to the last item; e.g. with 4 items at index 3,
		/// Min(4, 3) stays 3.
		/// </summary>
		private void UIEventManager_Next()
		{
			if (!gameObject.activeInHierarchy)
			{
				return;
			}
			
			if (m_CarouselItems.Any())
			{
				var index = Mathf.Min(m_SelectedItemIndex + 1, m_CarouselItems.Count - 1);
				SelectCarouselItem(index, true);
			}
		}
		
		/// <summary>
		/// Swipes or snaps on either carousel pass suppressSFX as false, so the change sound plays
		/// when the index actually moves.
		/// </summary>
		private void DeedsCarousel_ValueChanged(UISnapScroll snapScroll, int value)
		{
			SelectCarouselItem(value);
		}
		
		private void DeathsCarousel_ValueChanged(UISnapScroll snapScroll, int value)
		{
			SelectCarouselItem(value);
		}
		
		private void Navigable_LeftNavigated(UINavigable.NavigationResult result)
		{
			var index = Mathf.Max(0, m_SelectedItemIndex - 1);
			SelectCarouselItem(index, true);
		}

		private void Navigable_RightNavigated(UINavigable.NavigationResult result)
		{
			var index = Mathf.Min(m_SelectedItemIndex + 1, m_CarouselItems.Count - 1);
			SelectCarouselItem(index, true);
		}
		
		private void TutorialDismissed()
		{
			m_TutorialActive = false;
		}
		
		private void OnContinueButtonPressed()
		{
			EnableCarouselInteraction(false);
			m_SongPuzzleVM.Ref.Continue();
		}
		
		/// <summary>
		/// Wraps the parameterless handler in the Clicked listener; a missing component or
		/// Clickable leaves the button unhooked.
		/// </summary>
		private void HookActionButton(UIComponent button, System.Action handler)
		{
			button.Ref()?.Clickable?.Clicked.AddListener((clickable) => handler?.Invoke());
		}
		
		/// <summary>
		/// Picks the banner lyrics after an answer is confirmed, keyed on the view model's current
		/// step, and reads the selected carousel item; callers must run it before ResetCarousel
		/// empties m_CarouselItems.
		/// </summary>
		private string GetPuzzleStepLyrics()
		{
			var step = (SongPuzzleStepType)m_SongPuzzleVM.Ref.SongPuzzleStep;
			switch (step)
			{
				// These two steps use death lyrics, treating the selected item's Index as a
				// DeathType.
				case SongPuzzleStepType.Step5D:
				case SongPuzzleStepType.Step6D:
					// Lyrics for the two secret deaths needed
					return m_GameModel.Ref.DeathData.GetDeathLyrics((DeathType)m_CarouselItems[m_SelectedItemIndex].Index);

				case SongPuzzleStepType.tourney_question2_good:
					// Major 1 true
					return "lyrics_true_1".NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex];
				case SongPuzzleStepType.tourney_question3_good:
					// Major 2 true
					return "lyrics_true_2".NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex];
				case SongPuzzleStepType.tourney_question4_good:
					// Major 3 true
					return "lyrics_true_3".NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex];
				case SongPuzzleStepType.tourney_question2_hidden:
					// Major 1 secret
					return "lyrics_secret_1".NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex];
				case SongPuzzleStepType.tourney_question3_hidden:
					// Major 2 secret
					return "lyrics_secret_2".NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex];
				case SongPuzzleStepType.tourney_question4_hidden:
					// Major 3 secret
					return "lyrics_secret_3".NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex];

				// All other steps use the lyrics that CreateCarouselItem stored on the selected
				// deed card.
				default:
					// Lyrics for the deed needed
					return m_CarouselItems[m_SelectedItemIndex].DeedLyrics;
			}
		}

		/// <summary>
		/// Chooses the lyrics shown on a successful result; outside the two tourney steps it reads
		/// the selected death card, so it must also run before the carousel is reset.
		/// </summary>
		private string GetPuzzleDeathLyrics()
		{
			var step = (SongPuzzleStepType)m_SongPuzzleVM.Ref.SongPuzzleStep;
			switch (step)
			{
				case SongPuzzleStepType.tourney_success_good:
					// Minor 1 true
					return "lyrics_true_4".NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex];
				case SongPuzzleStepType.tourney_success_hidden:
					// Minor 1 secret
					return "lyrics_secret_4".NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex];
				default:
					// Lyrics for the death needed
					return m_GameModel.Ref.DeathData.GetDeathLyrics((DeathType)m_CarouselItems[m_SelectedItemIndex].Index);
			}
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
		
		private void Show()
		{
			gameObject.SetActive(true);
			
			Refresh();
		}
		
		private void Hide()
		{
			gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Returns every panel, text and button to hidden and restarts state at the Dandelion stage
		/// with the first item selected, so a reopened screen never shows leftovers from an earlier
		/// run.
		/// </summary>
		private void Refresh()
		{
			m_RewardPanel.gameObject.SetActive(false);
			m_Label.gameObject.SetActive(false);
			m_DeedNameTMP.gameObject.SetActive(false);
			m_RewardNameTMP.gameObject.SetActive(false);
			m_RewardDescriptionTMP.gameObject.SetActive(false);
			m_CarouselPanel.SetActive(false);
			m_DeedsCarousel.gameObject.SetActive(false);
			m_DeathsCarousel.gameObject.SetActive(false);
			m_ConfirmButton.Ref()?.gameObject.SetActive(false);
			m_ContinueNubbin.gameObject.SetActive(false);

			m_SelectedItemIndex = 0;
			m_CarouselType = CarouselType.Deeds;
			m_PuzzleStage = PuzzleStage.Dandelion;
			m_PagedTextInProgress = false;
		}
		
		/// <summary>
		/// Converts the markup in authored text to TMP rich text; e.g. "a ((b)) c\\nd" becomes "a
		/// &lt;i&gt;b&lt;/i&gt; c&lt;br&gt;d". The third replace targets a literal backslash
		/// followed by n, not a newline character.
		/// </summary>
		private string ParseText(string text)
		{
			text = text.Replace("((", "<i>");
			text = text.Replace("))", "</i>");
			text = text.Replace("\\n", "<br>");
			
			return text;
		}
		
		/// <summary>
		/// Resets the lute header before the stage coroutine shows it again.
		/// </summary>
		private void DandelionShow()
		{
			m_LuteHeader.Reset();
			m_PuzzleStage = PuzzleStage.Dandelion;
			StartCoroutine(DandelionShowCoroutine());
		}

		private void DandelionHide()
		{
			m_ContinueNubbin.gameObject.SetActive(false);
		}

		private void OnDandelionTextComplete()
		{
			m_ContinueNubbin.gameObject.SetActive(true);
		}

		/// <summary>
		/// Advancing here lets the view model raise the next stage event, normally IntroEnter.
		/// </summary>
		private void OnDandelionExitComplete()
		{
			m_SongPuzzleVM.Ref.Continue();
		}

		/// <summary>
		/// Sets the label immediately, but IntroShowCoroutine fades it out and pages it in again
		/// through PagedTextCoroutine.
		/// </summary>
		private void IntroShow()
		{
			m_Label.text = ParseText(m_SongPuzzleVM.Ref.CurrentText);
			m_Label.gameObject.SetActive(true);
			m_CarouselPanel.SetActive(false);
			StartCoroutine(IntroShowCoroutine());
		}
		
		private void OnIntroComplete()
		{
			m_ContinueNubbin.gameObject.SetActive(true);
		}

		private void IntroHide()
		{
			m_Label.gameObject.SetActive(false);
			m_CarouselPanel.SetActive(false);
		}

		private void OnIntroExitComplete()
		{
			m_SongPuzzleVM.Ref.Continue();
		}

		/// <summary>
		/// The stage itself is set inside DeedsShowCoroutine, which may first run the onboarding
		/// banner.
		/// </summary>
		private void DeedsShow()
		{
			m_CarouselType = CarouselType.Deeds;
			StartCoroutine(DeedsShowCoroutine());
		}

		private void DeedsHide()
		{
		}
		
		/// <summary>
		/// Opens the first deed round without a lyrics banner, since no answer has been chosen yet.
		/// </summary>
		private void ShowFirstDeed()
		{
			m_LuteHeader.Show();
			ShowNextCarousel(false);
		}

		/// <summary>
		/// Entering deaths goes straight into a lyrics round, so the banner for the last chosen
		/// deed plays before the death cards appear.
		/// </summary>
		private void DeathsShow()
		{
			m_PuzzleStage = PuzzleStage.Deaths;
			m_CarouselType = CarouselType.Deaths;
			ShowNextCarousel(true);
		}

		private void DeathsHide()
		{
		}

		private void OnDeathsExitComplete()
		{
			m_SongPuzzleVM.Ref.Continue();
		}

		private void ResultsShow()
		{
			StartCoroutine(ResultsShowCoroutine());
		}

		private void ResultsHide()
		{
		}
		
		/// <summary>
		/// Destroys every spawned card and empties the list; called before each repopulation and
		/// when leaving the carousel.
		/// </summary>
		private void ResetCarousel()
		{
			m_CarouselPanel.SetActive(false);
			
			foreach (var carouselItem in m_CarouselItems)
			{
				Destroy(carouselItem.gameObject);
			}
			m_CarouselItems.Clear();
		}
		
		/// <summary>
		/// Locks input and fades the label and current cards out, then either plays the lyrics
		/// banner (which repopulates afterwards) or repopulates at once.
		/// </summary>
		private void ShowNextCarousel(bool showLyrics)
		{
			EnableCarouselInteraction(false);
			m_DeedNameTMP.gameObject.SetActive(false);

			m_Label.DOFade(0.0f, m_Feel.textFadeDuration);
			FadeCarouselItems(0.0f);

			if (showLyrics)
			{
				StartCoroutine(LyricsCoroutine());
			}
			else
			{
				StartCoroutine(PopulateCarouselCoroutine());
			}
		}

		/// <summary>
		/// Tweens each card's CanvasGroup alpha over the designer card fade time; cards start at
		/// alpha 0 from CreateCarouselItem.
		/// </summary>
		private void FadeCarouselItems(float fadeTarget)
		{
			var carouselFeel = m_DesignerVars.Ref.GameFeel.Carousel;
			foreach (var view in m_CarouselItems)
			{
				view.CardCanvasGroup.DOFade(fadeTarget, carouselFeel.cardFadeTime);
			}
		}

		/// <summary>
		/// Central selection path for swipes, navigation and item callbacks. It writes the same
		/// index to both carousels, toggles the chosen card, and publishes that card's data id to
		/// the view model as the answer.
		/// </summary>
		private void SelectCarouselItem(int index, bool suppressSFX = false)
		{
			if (!m_CarouselReady)
			{
				return;
			}
			
			// Sound plays only for a real change, and navigation callers suppress it.
			if (!suppressSFX && index != m_SelectedItemIndex)
			{
				m_CarouselItemChanged?.Play();
			}
			
			m_DeedsCarousel.Value = index;
			m_DeathsCarousel.Value = index;
			
			m_SelectedItemIndex = index;

			m_CarouselItems[m_SelectedItemIndex].UIComponent.Toggleable.SetIsToggled(true);
			m_SongPuzzleVM.Ref.SelectedCarouselItemIndex = m_CarouselItems[m_SelectedItemIndex].Index;

			m_DeedNameTMP.text = m_CarouselItems[m_SelectedItemIndex].DeedName;
			m_DeedNameTMP.gameObject.SetActive(true);
		}

		/// <summary>
		/// Interaction and the confirm button's visibility always change together, so the button is
		/// hidden whenever selection is locked.
		/// </summary>
		private void EnableCarouselInteraction(bool interactionEnabled)
		{
			m_CarouselReady = interactionEnabled;
			m_ConfirmButton.Ref()?.gameObject.SetActive(interactionEnabled);
		}

		/// <summary>
		/// True only when all three listed deeds pass IsDeedAvailable and the death entry at index
		/// 3 is valid in both the game model and the view model.
		/// </summary>
		private bool CanAccessGeraltHiddenPath()
		{
			if (!IsDeedAvailable(ObjectiveType.FoundRoche) ||
				!IsDeedAvailable(ObjectiveType.SavedAlZirr) ||
				!IsDeedAvailable(ObjectiveType.SavedSyanna))
			{
				return false;
			}
			
			if (!m_GameModel.Ref.DeathData.valid[3] || !m_SongPuzzleVM.Ref.Deaths[3])
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Reads three parallel arrays indexed by the deed id; a rating of exactly 3 is required.
		/// </summary>
		private bool IsDeedAvailable(ObjectiveType deed)
		{
			// Deed was valid (unlocked) during the Dandelion, was discharged by the Duchess, and was 3 starred at the time of the Vision
			if (!m_SongPuzzleVM.Ref.DeedData.valid[(int)deed] ||
				m_SongPuzzleVM.Ref.Deeds[(int)deed] == 0 ||
				m_GameModel.Ref.CurrentGame.ObjectiveRatings[(int)deed] != 3)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// only return the indices to be added to the carousel if:
		///   - we are in the deeds puzzle and it's an unlocked deed
		///   - we are in the deaths puzzle and it's an unlocked death
		/// </summary>
		private List<int> GetAnswerIndices(List<int> answers)
		{
			// Uses the same availability test as GetAvailableChoiceIDs, so every returned answer
			// is also in the full choice list and keeps its order.
			var answerIndices = new List<int>();
			foreach(var answer in answers)
			{
				switch(m_CarouselType)
				{
					case CarouselType.Deeds:
						{
							if (m_SongPuzzleVM.Ref.DeedData.valid[answer] && m_SongPuzzleVM.Ref.Deeds[answer] != 0)
							{
								answerIndices.Add(answer);
							}
							break;
						}
					case CarouselType.Deaths:
						{
							if (m_SongPuzzleVM.Ref.Deaths[answer] && m_GameModel.Ref.DeathData.valid[answer])
							{
								answerIndices.Add(answer);
							}
							break;
						}
				}
			}

			return answerIndices;
		}

		/// <summary>
		/// Determine which items to add to the carousel
		/// </summary>
		private void GetAvailableChoiceIDs(List<int> availableChoiceIDs)
		{
			switch (m_CarouselType)
			{
				case CarouselType.Deeds:
					for (int i = 0; i < m_SongPuzzleVM.Ref.Deeds.Length; i++)
					{
						// Deed was valid (unlocked) during the Dandelion and was discharged by the Duchess
						if (m_SongPuzzleVM.Ref.DeedData.valid[i] && m_SongPuzzleVM.Ref.Deeds[i] != 0)
						{
							availableChoiceIDs.Add(i);
						}
					}
					break;
				case CarouselType.Deaths:
					for (int i = 0; i < m_SongPuzzleVM.Ref.Deaths.Length; i++)
					{
						// Deaths was valid (Geralt's current game data had this as a death type)
						if (m_SongPuzzleVM.Ref.Deaths[i] && m_GameModel.Ref.DeathData.valid[i])
						{
							availableChoiceIDs.Add(i);
						}
					}
					break;
			}
		}
		
		/// <summary>
		/// Instantiate a UI element to represent the available choice
		/// </summary>
		private void CreateCarouselItem(List<int> availableChoiceIDs, int i, int maxAnswerIndex)
		{
			// Deed Carousel Item
			if (m_CarouselType == CarouselType.Deeds)
			{
				// Looks up the DeedEffectManager service for each deed card to get the frame
				// matching the deed type.
				var deedEffectManager = Services.Get<DeedEffectManager>();
				var view = Instantiate(m_DeedsCarouselItemPrefab, m_DeedsParent);
				
				view.ObjectiveCard.SetCardImage(m_SongPuzzleVM.Ref.DeedData.deedIcon[availableChoiceIDs[i]]);
				
				var frame = deedEffectManager.Get((ObjectiveType)availableChoiceIDs[i]).Parameters.frame;
				view.ObjectiveCard.SetFrame(frame);
				
				var objectiveLoc = Services.Get<LocalisationManager>().GetObjectiveLoc(availableChoiceIDs[i]);
				view.DeedName = objectiveLoc.GetTitle();
				view.DeedLyrics = objectiveLoc.GetLyrics();
				
				view.Index = availableChoiceIDs[i];
				view.CarouselIndex = i;
				
				// Deeds don't have a star rating.
				view.ObjectiveCard.ShowStarRating(false);
				
				view.UIComponent.Toggleable.Group = m_UIToggleGroup;
				view.OnCarouselItemChanged += SelectCarouselItem;
				
				view.CardCanvasGroup.alpha = 0.0f;
			
				// The name records list position and enum value, which only helps identify
				// instances in the hierarchy.
				view.name = string.Format("Deed #{0}: {1}", m_CarouselItems.Count, (ObjectiveType)availableChoiceIDs[i]);
				m_CarouselItems.Add(view);
			}

			// Death Carousel Item
			if (m_CarouselType == CarouselType.Deaths)
			{
				var view = Instantiate(m_DeathsCarouselItemPrefab, m_DeathsParent);
				
				var deathSprite = m_GameModel.Ref.GetDeathSprite(availableChoiceIDs[i]);
				view.ObjectiveCard.SetCardImage(deathSprite);
				
				var deathLoc = Services.Get<LocalisationManager>().GetDeathLoc(availableChoiceIDs[i]);
				view.DeedName = deathLoc.GetTitle();
				
				view.Index = availableChoiceIDs[i];
				view.CarouselIndex = i;

				// Deaths don't have a frame or star rating.
				view.ObjectiveCard.ShowFrame(false);
				view.ObjectiveCard.ShowStarRating(false);
				
				view.UIComponent.Toggleable.Group = m_UIToggleGroup;
				view.OnCarouselItemChanged += SelectCarouselItem;
				
				view.CardCanvasGroup.alpha = 0.0f;
				
				view.name = string.Format("Death #{0}: {1}", m_CarouselItems.Count, (DeathType)availableChoiceIDs[i]);
				m_CarouselItems.Add(view);
			}

		}
		
		/// <summary>
		/// Marks the first-puzzle tutorial as seen only after the banner is dismissed, then
		/// restores the hidden texts and opens the first deed.
		/// </summary>
		private IEnumerator CloseTutorialCoroutine()
		{
			m_GameModel.Ref.CurrentGame.OnboardingFirstSongPuzzleTutorial = true;
			yield return new WaitForSeconds(m_Feel.postTutorialPause);
			
			m_Label.gameObject.SetActive(true);
			m_DeedNameTMP.gameObject.SetActive(true);
			
			ShowFirstDeed();
		}
		
		/// <summary>
		/// Waits out the background fade and header intro, then pages the current text. The label
		/// icons refresh on the first page, and the nubbin appears once paging ends.
		/// </summary>
		private IEnumerator DandelionShowCoroutine()
		{
			yield return new WaitForSeconds(m_Feel.backgroundFadeDuration);
			
			m_LuteHeader.Show();
			m_Label.gameObject.SetActive(false);
			m_DeedNameTMP.gameObject.SetActive(false);
			m_CarouselPanel.gameObject.SetActive(false);
			
			yield return new WaitForSeconds(m_Feel.introDuration);
			
			ResetCarousel();
			// StartCoroutine runs PagedTextCoroutine up to its first yield, which sets
			// m_PagedTextInProgress to true before the wait loop below first checks it.
			StartCoroutine(PagedTextCoroutine(m_Label, m_SongPuzzleVM.Ref.CurrentText, null, null,
				() =>
				{
					m_LuteHeader.SetIcons(m_SongPuzzleVM.Ref.CurrentText);
				},
				() =>
				{
					m_PagedTextInProgress = false;
				}));
			
			while (m_PagedTextInProgress)
			{
				yield return null;
			}
			
			OnDandelionTextComplete();
		}
		
		/// <summary>
		/// Hides the nubbin first so Update cannot start a second exit, then waits twice the fade
		/// time before advancing the view model.
		/// </summary>
		private IEnumerator DandelionExitCoroutine()
		{
			m_ContinueNubbin.gameObject.SetActive(false);
			yield return new WaitForSeconds(m_Feel.textFadePauseTime);
			
			m_Label.DOFade(0.0f, m_Feel.textFadeDuration);
			
			yield return new WaitForSeconds(m_Feel.textFadeDuration * 2.0f);
			OnDandelionExitComplete();
		}
		
		private IEnumerator IntroShowCoroutine()
		{
			m_PuzzleStage = PuzzleStage.Intro;
			yield return new WaitForSeconds(m_Feel.UIElementSpacingPause);
			
			StartCoroutine(PagedTextCoroutine(m_Label, m_SongPuzzleVM.Ref.CurrentText, null, null,
				() =>
				{
					m_LuteHeader.SetIcons(m_SongPuzzleVM.Ref.CurrentText);
				},
				() =>
				{
					m_PagedTextInProgress = false;
				}));
			
			while (m_PagedTextInProgress)
			{
				yield return null;
			}
			
			OnIntroComplete();
		}
		
		private IEnumerator IntroExitCoroutine()
		{
			m_ContinueNubbin.gameObject.SetActive(false);
			m_Label.DOFade(0.0f, m_Feel.textFadeDuration);
			
			yield return new WaitForSeconds(m_Feel.textFadeDuration * 2.0f);
			OnIntroExitComplete();
		}

		/// <summary>
		/// First-time players get a tutorial banner and two designer pauses around its dismissal
		/// before the first deed. Otherwise the first deed opens at once.
		/// </summary>
		private IEnumerator DeedsShowCoroutine()
		{
			m_PuzzleStage = PuzzleStage.Deeds;
			
			// Convey onboarding for first time players
			if (!m_GameModel.Ref.CurrentGame.OnboardingFirstSongPuzzleTutorial)
			{
				m_Label.gameObject.SetActive(false);
				m_DeedNameTMP.gameObject.SetActive(false);
				
				var onboardingString = Services.Get<LocalisationManager>().GetGeneralLoc("song_puzzle_tutorial").GetValue();
				Services.Get<BannerManager>().RequestTutorialBanner(onboardingString);
				m_TutorialActive = true;
				yield return new WaitForSeconds(m_Feel.tutorialBannerPause);
				
				while(m_TutorialActive)
				{
					yield return null;
				}
				yield return new WaitForSeconds(m_Feel.tutorialBannerPause);
				StartCoroutine(CloseTutorialCoroutine());
			}
			else
			{
				ShowFirstDeed();
			}
			
			yield return null;
		}

		/// <summary>
		/// Builds a DOTween sequence that fades the label after the pause, waits half a second
		/// more, then advances the view model.
		/// </summary>
		private IEnumerator DeathsExitCoroutine()
		{
			var feel = m_Feel;
			var sequence = DOTween.Sequence();
			sequence.Insert(feel.textFadePauseTime, m_Label.DOFade(0.0f, feel.textFadeDuration));
			sequence.AppendInterval(0.5f);
			sequence.AppendCallback(OnDeathsExitComplete);
			
			yield return null;
		}

		/// <summary>
		/// Gets the lyrics before ResetCarousel destroys the selected card they depend on. The view
		/// then waits for the banner to be dismissed and repopulates.
		/// </summary>
		private IEnumerator LyricsCoroutine()
		{
			yield return new WaitForSeconds(m_Feel.answerChosenPauseDuration);

			var lyrics = GetPuzzleStepLyrics();
			m_BannerManager.Ref.RequestTutorialBanner(lyrics);
			m_TutorialActive = true;

			yield return new WaitForSeconds(m_Feel.rewardSFXPause);
			m_LuteHeader.DoPuzzleResultSFX(m_SongPuzzleSuccess);

			ResetCarousel();

			while (m_TutorialActive)
			{
				yield return null;
			}
			yield return new WaitForSeconds(m_Feel.tutorialBannerPause);

			StartCoroutine(PopulateCarouselCoroutine());
		}

		/// <summary>
		/// Fades out the carousel and label and checks the puzzle outcome. On success it shows the
		/// lyrics banner and waits for dismissal. It then pages the result text, runs the reward
		/// card reveal on success, and finally shows the nubbin that Update uses to quit.
		/// </summary>
		private IEnumerator ResultsShowCoroutine()
		{
			m_PuzzleStage = PuzzleStage.Results;
			m_ContinueNubbin.gameObject.SetActive(false);
			m_ConfirmButton.Ref()?.gameObject.SetActive(false);

			FadeCarouselItems(0.0f);
			m_Label.DOFade(0.0f, m_Feel.textFadeDuration);
			yield return new WaitForSeconds(m_Feel.textFadeDuration);
			
			// The outcome is read once and reused for every later branch, so the screen stays
			// consistent even if the view model's state moves on.
			var puzzleSuccess = m_SongPuzzleVM.Ref.PuzzleSuccess();
			if (puzzleSuccess)
			{
				var lyrics = GetPuzzleDeathLyrics();
				m_BannerManager.Ref.RequestTutorialBanner(lyrics);
				m_TutorialActive = true;
			}
			
			// The reward panel is shown only on success, but the card inside stays hidden until
			// the paged text finishes.
			m_RewardPanel.gameObject.SetActive(puzzleSuccess);
			m_RewardDeed.gameObject.SetActive(false);
			
			m_CarouselPanel.SetActive(false);
			ResetCarousel();

			if (puzzleSuccess)
			{
				yield return new WaitForSeconds(m_Feel.rewardSFXPause);
				m_LuteHeader.DoPuzzleResultSFX(m_SongPuzzleSuccess);

				while (m_TutorialActive)
				{
					yield return null;
				}
				yield return new WaitForSeconds(m_Feel.tutorialBannerPause);
			}
			
			StartCoroutine(PagedTextCoroutine(m_Label, m_SongPuzzleVM.Ref.CurrentText, 
				null, null, 
				() =>
				{
					m_LuteHeader.SetIcons(m_SongPuzzleVM.Ref.CurrentText);
				},
				() =>
				{
					m_PagedTextInProgress = false;
				}));

			if (!puzzleSuccess)
			{
				m_LuteHeader.DoPuzzleResultSFX(m_SongPuzzleFail);
			}
			else
			{
				m_LuteHeader.DoPuzzleResultSFX(m_SongPuzzleSuccess);
			}

			while (m_PagedTextInProgress)
			{
				yield return null;
			}
			
			if (puzzleSuccess)
			{
				// New"CARD" intro
				m_RewardDeed.gameObject.SetActive(true);
				// The card slides from y = -1500 up to y = 0 over rewardCardIntroDuration.
				m_RewardDeed.GetRT().anchoredPosition = new Vector2(0, -CARD_INTRO_ANIM_DISTANCE);

				// Item1 is the reward title, Item2 its description, Item3 the card sprite and
				// Item4 a deed id used to look up the frame.
				var rewardInfo = m_SongPuzzleVM.Ref.GetRewardDeedInfo();

				// Both texts start at alpha 0 so the staged fades below reveal them.
				var newColor = m_RewardNameTMP.color;
				newColor.a = 0.0f;
				m_RewardNameTMP.SetColour(newColor);
				m_RewardDescriptionTMP.SetColour(new Color(1, 1, 1, 0));

				// The name text first shows a localised heading, fades out, and is then replaced
				// by the reward's own title.
				m_RewardNameTMP.text = "puzzle_success_new_inspiration".NameFromKeyword()[LocalisationUtil.CurrentLanguageIndex];
				m_RewardNameTMP.gameObject.SetActive(true);

				m_RewardDescriptionTMP.text = rewardInfo.Item2;
				m_RewardDescriptionTMP.gameObject.SetActive(true);

				m_RewardDeed.CardImage.sprite = rewardInfo.Item3;

				var frame = Services.Get<DeedEffectManager>().Get((ObjectiveType)rewardInfo.Item4).Parameters.frame;
				m_RewardDeed.SetFrame(frame);

				m_RewardDeed.ShowStarRating(false);
				m_RewardDeed.GetRT().DOAnchorPosY(0.0f, m_Feel.rewardCardIntroDuration);

				yield return new WaitForSeconds(m_Feel.rewardCardIntroDuration);

				m_DeedUnlocked.Play();

				m_RewardNameTMP.DOFade(1.0f, m_Feel.textFadeDuration);

				yield return new WaitForSeconds(m_Feel.textFadeDuration + m_Feel.rewardRevealPause);
				m_RewardNameTMP.DOFade(0.0f, m_Feel.textFadeDuration);
				yield return new WaitForSeconds(m_Feel.textFadeDuration);
				m_RewardNameTMP.text = rewardInfo.Item1;

				m_RewardNameTMP.gameObject.SetActive(true);
				m_RewardNameTMP.DOFade(1.0f, m_Feel.textFadeDuration);
				yield return new WaitForSeconds(m_Feel.textFadeDuration * 2.0f + m_Feel.rewardRevealPause);
				
				m_RewardDescriptionTMP.DOFade(1.0f, m_Feel.textFadeDuration);

				// Convey onboarding after the first successful Puzzle
				if (!m_GameModel.Ref.CurrentGame.OnboardingFirstSongPuzzleCompletion)
				{
					m_GameModel.Ref.CurrentGame.OnboardingFirstSongPuzzleCompletion = true;
					
					yield return new WaitForSeconds(m_Feel.rewardRevealPause);
					m_BannerManager.Ref.ShowPopup("puzzle_first_success_onboarding");
					m_TutorialActive = true;
				}
			}

			while (m_TutorialActive)
			{
				yield return null;
			}

			yield return new WaitForSeconds(m_Feel.postResultsScreenPause);
			m_ContinueNubbin.gameObject.SetActive(true);
			
			yield return null;
		}

		/// <summary>
		/// Rebuilds the carousel for the current round. It waits, clears old cards, shows only the
		/// carousel matching m_CarouselType, and pages the question text. It then chooses which ids
		/// become cards, fades them in, and unlocks selection on the first card.
		/// </summary>
		private IEnumerator PopulateCarouselCoroutine()
		{
			yield return new WaitForSeconds(m_Feel.answerChosenPauseDuration);

			ResetCarousel();
			m_CarouselPanel.SetActive(true);

			switch (m_CarouselType)
			{
				case CarouselType.Deeds:
					m_DeedsCarousel.gameObject.SetActive(true);
					m_DeathsCarousel.gameObject.SetActive(false);
					break;
				case CarouselType.Deaths:
					m_DeedsCarousel.gameObject.SetActive(false);
					m_DeathsCarousel.gameObject.SetActive(true);
					break;
			}
			
			StartCoroutine(PagedTextCoroutine(m_Label, m_SongPuzzleVM.Ref.CurrentText, null, null,
				() =>
				{
					m_LuteHeader.SetIcons(m_SongPuzzleVM.Ref.CurrentText);
				},
				() =>
				{
					m_PagedTextInProgress = false;
				}));
			
			while (m_PagedTextInProgress)
			{
				yield return null;
			}


			var answerPrecedenceList = new List<int>();

			// Evaluated for every round, though only the tourney first-question branch below uses
			// it.
			var geraltHiddenPathAccessible = CanAccessGeraltHiddenPath();

			//Special case for Geralt and Let the Museum Decide, if the player can access the golden ending
			if (m_CarouselType == CarouselType.Deeds && m_SongPuzzleVM.Ref.CurrentSongPuzzle == SongPuzzleType.tourney
				&& m_SongPuzzleVM.Ref.SongPuzzleStep == (int)SongPuzzleStepType.tourney_question1
				&& !geraltHiddenPathAccessible)
			{
				// the first precedence answer is Eskel's
				answerPrecedenceList.Add(m_SongPuzzleVM.Ref.GetValidAnswerIndices()[0]);
			}
			else
			{
				// Outside that special case, every valid answer from the view model is a
				// candidate.
				answerPrecedenceList = m_SongPuzzleVM.Ref.GetValidAnswerIndices().ToList();
			}

			// immediately shuffle the valid indices so that we have no bias
			answerPrecedenceList.Shuffle();

			var answerIndices = GetAnswerIndices(answerPrecedenceList);
			
			var availableChoiceIDs = new List<int>();
			GetAvailableChoiceIDs(availableChoiceIDs);
			availableChoiceIDs.Shuffle();

			var narrativeBalance = m_DesignerVars.Ref.NarrativeBalance;
			var maxAnswers = m_CarouselType == CarouselType.Deeds ? narrativeBalance.MaxSongPuzzleDeeds : narrativeBalance.MaxSongPuzzleDeaths;
			// Number of cards for this round, capped by the designer maximum for deeds or deaths;
			// e.g. 8 available with a cap of 5 gives 5.
			var answersCount = System.Math.Min(availableChoiceIDs.Count, maxAnswers);
			availableChoiceIDs.RemoveRange(answersCount, availableChoiceIDs.Count - answersCount);

			// Fixup - Some deeds can't be unlocked if they're past the threshold
			foreach (var answerIndex in answerIndices)
			{
				// Answers dropped by the random cut are put back at the front; Contains prevents
				// duplicates.
				if (!availableChoiceIDs.Contains(answerIndex))
				{
					availableChoiceIDs.Insert(0, answerIndex);
				}
			}
			// Stable ordering puts answers first before the second cut. Example: cap 5, answers
			// {2,7}, kept [4,1,6,0,3] become [7,2,4,1,6,0,3], cut to [7,2,4,1,6], then shuffled so
			// answers carry no position bias. Answers survive only while their count does not
			// exceed the cap.
			availableChoiceIDs = availableChoiceIDs.OrderBy(id => answerIndices.Contains(id) ? 0 : 1).ToList();
			availableChoiceIDs.RemoveRange(answersCount, availableChoiceIDs.Count - answersCount);
			availableChoiceIDs.Shuffle();
			

			for (int i = 0; i < answersCount; i++)
			{
				CreateCarouselItem(availableChoiceIDs, i, answersCount);
			}

			// Refresh the carousel
			var carouselFeel = m_DesignerVars.Ref.GameFeel.Carousel;
			yield return new WaitForSeconds(carouselFeel.resetPrePause);
			FadeCarouselItems(1.0f);
			yield return new WaitForSeconds(carouselFeel.resetPostPause);

			// The selection is reset before interaction is enabled so the first SelectCarouselItem
			// call starts from card 0 without a change sound.
			m_SelectedItemIndex = 0;
			
			EnableCarouselInteraction(true);
			SelectCarouselItem(0, true);
			
			yield return null;
		}
		
		/// <summary>
		/// Fades the target out, sets the parsed text, and reads the TMP page count. It fades page
		/// 1 in, then waits for a continue press before each later page. onStart receives true when
		/// the text fits on one page. onFirstPage runs just before page 1 fades in, and onComplete
		/// runs after a final pause.
		/// </summary>
		private IEnumerator PagedTextCoroutine(TMP_Text TMP, string text, MoreTextNubbin moreTextNubbin, System.Action<bool> onStart, System.Action onFirstPage, System.Action onComplete)
		{
			m_PagedTextInProgress = true;

			TMP.DOFade(0.0f, m_Feel.textFadeDuration);
			yield return new WaitForSeconds(m_Feel.textFadeDuration);
			
			TMP.text = ParseText(text);
			TMP.gameObject.SetActive(true);
			// Waits one frame before reading textInfo.pageCount so it reflects the newly assigned
			// text.
			yield return null;
			
			var info = TMP.textInfo;
			var hasMultiplePages = info.pageCount > 1;
			onStart?.Invoke(!hasMultiplePages);
			
			TMP.pageToDisplay = 1;
			
			yield return new WaitForSeconds(m_Feel.UIElementIntroDuration);
			
			onFirstPage?.Invoke();
			TMP.DOFade(1.0f, m_Feel.textFadeDuration);
			yield return new WaitForSeconds(m_Feel.textFadeDuration);
			
			// TMP pages are 1-based; with 3 pages the loop runs for page 1 and 2 and displays
			// pages 2 and 3, each after a continue press.
			for (int page = 1; page < info.pageCount; page++)
			{
				while (!IsContinuePressed)
				{
					yield return null;
				}

				TMP.DOFade(0.0f, m_Feel.textFadeDuration);
				yield return new WaitForSeconds(m_Feel.textFadeDuration);
			
				TMP.pageToDisplay = (page + 1);
				TMP.DOFade(1.0f, m_Feel.textFadeDuration);
				yield return new WaitForSeconds(m_Feel.textFadeDuration);
			}

			yield return new WaitForSeconds(m_Feel.postQuestionTextPause);
			onComplete?.Invoke();
		}

		private bool IsContinuePressed
		{
			// Returns false whenever no continue-input service is available, so nothing advances
			// without it.
			get { return m_ContinueInputs.Ref?.IsContinue ?? false; }
		}

		/// <summary>
		/// Designer-tuned timings are read from the live designer vars on every access rather than
		/// cached.
		/// </summary>
		private SongPuzzleParameters m_Feel
		{
			get { return m_DesignerVars.Ref.GameFeel.SongPuzzle; }
		}
	}
}
