/*
 * Runs the end-of-game screen sequence whenever the ending view model's active flag turns true.
 * Show resets every visual, then picks one of two chains by ending type: GeraltTrue and
 * GeraltHidden run GameOver then Cutscene, and every other ending runs ThemeEnding then
 * Congratulations. Each phase is a coroutine that fades its image and text with DOTween sequences,
 * shows the continue prompt, and polls the continue input each frame. It then either calls
 * NextPhase or lowers the curtain and calls CompleteTriggered on the view model. m_EndingPhase
 * records the running phase so NextPhase knows which one follows.
 */
using Scaffold;
using System.Collections;
using DG.Tweening;
using TMPro;
using Unity.VectorGraphics;
using UnityEngine;
using UnityEngine.UI;
using static Fentafen.Reigns.Jalnenor.EndingViewModel;

namespace Fentafen.Reigns.Jalnenor
{
	public class EndingView : MonoBehaviour
	{
		/// <summary>
		/// The values pair up into two chains, GameOver then Cutscene, and ThemeEnding then
		/// Congratulations; which chain runs depends on IsGeraltEnding.
		/// </summary>
		enum EndingPhase
		{
			GameOver,
			Cutscene,
			ThemeEnding,
			Congratulations
		}

		[SerializeField] private Canvas m_Canvas;
		[SerializeField] private Image m_Background;
		[SerializeField] private Transform m_GameOverParent;
		[SerializeField] private Transform m_CutsceneParent;
		[SerializeField] private Transform m_ThemeEndingParent;
		[SerializeField] private Transform m_CongratulationsParent;

		[SerializeField] private TextMeshProUGUI m_GameOverTMP;
		[SerializeField] private TextMeshProUGUI m_CutsceneTMP;
		[SerializeField] private TextMeshProUGUI m_ThemeEndingTMP;
		[SerializeField] private TextMeshProUGUI m_Congratulations1TMP;
		[SerializeField] private TextMeshProUGUI m_Congratulations2TMP;

		[SerializeField] private SVGImage m_GameOverImage;
		[SerializeField] private SVGImage m_CutsceneImage;
		[SerializeField] private SVGImage m_ThemeEndingImage;

		[SerializeField] private Sprite m_EndGeraltTrueSprite;
		[SerializeField] private Sprite m_EndGeraltHiddenSprite;
		[SerializeField] private Sprite m_EndDandelionRomanticSprite;
		[SerializeField] private Sprite m_EndDandelionTragicSprite;
		[SerializeField] private Sprite m_EndDandelionTrueSprite;
		[SerializeField] private Sprite m_Cutscene1Sprite;
		[SerializeField] private Sprite m_Cutscene2Sprite;

		[SerializeField] private Transform m_GeraltPopup;
		[SerializeField] private Transform m_ContinueNubbin;
		
		private EndingViewModel m_EndingVM;

		/// <summary>
		/// Set at the start of each phase coroutine and read by NextPhase to choose the follow-up
		/// phase.
		/// </summary>
		private EndingPhase m_EndingPhase;
		/// <summary>
		/// Counts the two cutscene pages, 0 then 1, inside CutsceneCoroutine.
		/// </summary>
		private int m_CutSceneIndex;
		
		private ServiceRef<CurtainManager> m_CurtainManager;

		/// <summary>
		/// Fade durations and pauses for every phase coroutine, taken from the designer variables
		/// in Start.
		/// </summary>
		private EndingParameters m_Feel;
		private bool m_ContinueAvailable;

		private ServiceRef<DesignerVarsComponent> m_DesignerVars;
		private ServiceRef<CheatsComponent> m_Cheats;
		private ServiceRef<IContinueInputs> m_ContinueInputs;

		private GameFeel m_GameFeel => m_DesignerVars.Ref.GameFeel;
		/// <summary>
		/// Reads false when no IContinueInputs service resolves, so the wait loops keep yielding
		/// until one does.
		/// </summary>
		private bool IsContinuePressed => m_ContinueInputs.Ref?.IsContinue ?? false;

		protected void Awake()
		{
			Services.Register(this);
		}

		protected void Start()
		{
			m_EndingVM = Services.Get<EndingViewModel>();
			m_EndingVM.active.Bind(OnVisibleChanged);

			m_Feel = m_GameFeel.Ending;

			m_ContinueAvailable = false;
		}

		protected void OnDestroy()
		{
			Services.Unregister(this);
		}

		/// <summary>
		/// Turns the localisation markup into TextMeshPro rich text, so "a((b))\\nc" becomes
		/// "a&lt;i&gt;b&lt;/i&gt;&lt;br&gt;c". A literal backslash followed by n is matched, not a
		/// newline character. Only cutscene text is passed through here.
		/// </summary>
		string ParseText(string text)
		{
			text = text.Replace("((", "<i>");
			text = text.Replace("))", "</i>");
			text = text.Replace("\\n", "<br>");

			return text;
		}

		private bool IsGeraltEnding()
		{
			return m_EndingVM.CurrentEnding == EndingType.GeraltHidden || m_EndingVM.CurrentEnding == EndingType.GeraltTrue;
		}

		private void SetContinueAvailable(bool available)
		{
			m_ContinueAvailable = available;
			m_ContinueNubbin.gameObject.SetActive(available);
		}

		/// <summary>
		/// Returns the view to its starting state on every Show. The phases fade in from alpha 0,
		/// and ThemeEnding leaves the background transparent with sorting order 3, so both are
		/// undone here.
		/// </summary>
		private void Init()
		{
			m_Canvas.sortingOrder = 0;

			// White at zero alpha, so a later DOFade to 1 ends at full white.
			var transparentWhite = new Color(1, 1, 1, 0);
			m_GameOverImage.SetColour(transparentWhite);
			m_CutsceneImage.SetColour(transparentWhite);
			m_ThemeEndingImage.SetColour(transparentWhite);
			m_GameOverTMP.SetColour(transparentWhite);
			m_CutsceneTMP.SetColour(transparentWhite);
			m_ThemeEndingTMP.SetColour(transparentWhite);
			m_Congratulations1TMP.SetColour(transparentWhite);
			m_Congratulations2TMP.SetColour(transparentWhite);

			var backgroundColour = m_Background.color;
			backgroundColour.a = 1;
			m_Background.SetColour(backgroundColour);

			m_GeraltPopup.localPosition = Vector3.zero;
			m_GeraltPopup.gameObject.SetActive(false);
			
			SetContinueAvailable(false);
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
			// The object is activated first because Unity cannot start coroutines on an inactive
			// GameObject.
			gameObject.SetActive(true);
			m_GameOverParent.gameObject.SetActive(false);
			m_CutsceneParent.gameObject.SetActive(false);
			m_ThemeEndingParent.gameObject.SetActive(false);
			
			Init();

			// When the cheat's TriggerEnding flag is set, its ending replaces CurrentEnding before
			// the chain is chosen. A missing cheats service makes the test false.
			if (m_Cheats.Ref?.GameFlow.TriggerEnding == true)
			{
				m_EndingVM.CurrentEnding = m_Cheats.Ref?.GameFlow.Ending ?? EndingType.None;
			}

			if (IsGeraltEnding())
			{
				GoToPhase(EndingPhase.GameOver);
			}
			else
			{
				GoToPhase(EndingPhase.ThemeEnding);
			}
		}

		private void Hide()
		{
			// Deactivating the GameObject also stops any phase coroutine still running on it.
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Only GameOver and ThemeEnding have successors; Cutscene and Congratulations finish the
		/// flow themselves through CompleteTriggered.
		/// </summary>
		private void NextPhase()
		{
			SetContinueAvailable(false);

			switch (m_EndingPhase)
			{
				case EndingPhase.GameOver:
					{
						GoToPhase(EndingPhase.Cutscene);
						break;
					}
				case EndingPhase.ThemeEnding:
					{
						GoToPhase(EndingPhase.Congratulations);
						break;
					}
			}
		}

		/// <summary>
		/// The ending type is checked again, so a phase from the other chain starts nothing. For
		/// example, GoToPhase(Cutscene) on a DandelionTrue ending does nothing.
		/// </summary>
		private void GoToPhase(EndingPhase phase)
		{
			if (IsGeraltEnding())
			{
				switch (phase)
				{
					case EndingPhase.GameOver:
						{
							StartCoroutine(GameOverCoroutine());
							break;
						}
					case EndingPhase.Cutscene:
						{
							StartCoroutine(CutsceneCoroutine());
							break;
						}
				}
			}
			else
			{
				switch (phase)
				{
					case EndingPhase.ThemeEnding:
						{
							StartCoroutine(ThemeEndingCoroutine());
							break;
						}
					case EndingPhase.Congratulations:
						{
							StartCoroutine(CongratulationsCoroutine());
							break;
						}
				}
			}
		}

		/// <summary>
		/// Index 0 selects the first sprite and key; any other index selects the second.
		/// </summary>
		private void SetCutscene(int index)
		{
			var locKey = index == 0 ? "endgame_cutscene_1" : "endgame_cutscene_2";

			m_CutsceneImage.sprite = index == 0 ? m_Cutscene1Sprite : m_Cutscene2Sprite;

			var loc = Services.Get<LocalisationManager>().GetGeneralLoc(locKey);
			m_CutsceneTMP.text = ParseText(loc.GetValue());
		}

		private IEnumerator GameOverCoroutine()
		{
			m_EndingPhase = EndingPhase.GameOver;
			m_GameOverImage.sprite = m_EndingVM.CurrentEnding == EndingType.GeraltTrue ? m_EndGeraltTrueSprite : m_EndGeraltHiddenSprite;

			var loc = Services.Get<LocalisationManager>().GetGeneralLoc("ending_text_puzzle");
			m_GameOverTMP.text = loc.GetValue();
			m_GameOverParent.gameObject.SetActive(true);

			// With SpacingPause 0.5, ImageFadeInTime 1 and TextFadeInTime 1, the image fades over
			// 0.5–1.5, the text over 2.0–3.0, and the prompt appears at 3.5.
			var sequence = DOTween.Sequence();
			float timer = m_Feel.SpacingPause;
			sequence.Insert(timer, m_GameOverImage.DOFade(1, m_Feel.ImageFadeInTime));
			timer += m_Feel.ImageFadeInTime + m_Feel.SpacingPause;
			sequence.Insert(timer, m_GameOverTMP.DOFade(1, m_Feel.TextFadeInTime));
			timer += m_Feel.TextFadeInTime + m_Feel.SpacingPause;
			sequence.InsertCallback(timer, () =>
			{
				SetContinueAvailable(true);
			});

			// The wait equals the sequence's last insert time, so input polling begins when the
			// prompt appears.
			yield return new WaitForSeconds(timer);

			// Await input to continue.
			while (!IsContinuePressed)
			{
				yield return null;
			}
			SetContinueAvailable(false);

			sequence = DOTween.Sequence();
			timer = m_Feel.SpacingPause;
			// Image and text fade out together, but the wait only covers ImageFadeOutTime plus two
			// pauses.
			sequence.Insert(timer, m_GameOverImage.DOFade(0, m_Feel.ImageFadeOutTime));
			sequence.Insert(timer, m_GameOverTMP.DOFade(0, m_Feel.TextFadeOutTime));
			timer += m_Feel.ImageFadeOutTime + m_Feel.SpacingPause;

			yield return new WaitForSeconds(timer);

			NextPhase();
			yield return null;
		}

		private IEnumerator CutsceneCoroutine()
		{
			m_EndingPhase = EndingPhase.Cutscene;
			m_CutsceneParent.gameObject.SetActive(true);

			m_CutSceneIndex = 0;

			SetContinueAvailable(false);
			// Two pages are shown, and each one waits for its own continue press.
			while (m_CutSceneIndex < 2)
			{
				SetCutscene(m_CutSceneIndex);

				var sequence = DOTween.Sequence();
				float timer = 0;

				// The image appears instantly, but timer still advances by ImageFadeInTime,
				// keeping the same gap before the text as in the other phases.
				sequence.Insert(timer, m_CutsceneImage.DOFade(1, 0));
				timer += m_Feel.ImageFadeInTime + m_Feel.SpacingPause;
				sequence.Insert(timer, m_CutsceneTMP.DOFade(1, m_Feel.TextFadeInTime));
				timer += m_Feel.TextFadeInTime + m_Feel.SpacingPause;
				sequence.InsertCallback(timer, () =>
				{
					SetContinueAvailable(true);
				});

				yield return new WaitForSeconds(timer);

				// Await input to continue.
				while (!IsContinuePressed)
				{
					yield return null;
				}
				SetContinueAvailable(false);

				// If it's the first cutscene, need to fade out the text.
				if (m_CutSceneIndex == 0)
				{
					sequence = DOTween.Sequence();
					timer = m_Feel.SpacingPause;
					sequence.Insert(timer, m_CutsceneTMP.DOFade(0, m_Feel.TextFadeOutTime));
					timer += m_Feel.TextFadeOutTime + m_Feel.SpacingPause;

					yield return new WaitForSeconds(timer);

					sequence.Insert(timer, m_CutsceneImage.DOFade(0, 0));
				}

				m_CutSceneIndex++;
			}

			// After the second page, the curtain lowers only after one more pause.
			yield return new WaitForSeconds(m_Feel.SpacingPause);

			// Drop the curtain and wait for it to come down.
			m_CurtainManager.Ref.Lower(false);
			// Waits for the curtain's configured drop time so it is fully down before completion
			// is signalled.
			yield return new WaitForSeconds(m_GameFeel.Curtain.DropTime);

			// Keep the curtain shut, tell the GameFlowManager to do its thing now.
			m_EndingVM.CompleteTriggered();
			yield return null;
		}

		private IEnumerator ThemeEndingCoroutine()
		{
			m_EndingPhase = EndingPhase.ThemeEnding;

			var locKey = "";
			var localisationManager = Services.Get<LocalisationManager>();
			// Each Dandelion ending picks its own sprite and text key.
			switch (m_EndingVM.CurrentEnding)
			{
				case EndingType.DandelionRomantic:
					{
						m_ThemeEndingImage.sprite = m_EndDandelionRomanticSprite;
						locKey = "ending_text_romantic";
						break;
					}
				case EndingType.DandelionTragic:
					{
						m_ThemeEndingImage.sprite = m_EndDandelionTragicSprite;
						locKey = "ending_text_tragic";
						break;
					}
				case EndingType.DandelionTrue:
					{
						m_ThemeEndingImage.sprite = m_EndDandelionTrueSprite;
						locKey = "ending_text_true";
						break;
					}
			}

			var locVal = localisationManager.GetGeneralLoc(locKey);
			m_ThemeEndingTMP.text = locVal.GetValue();
			m_ThemeEndingParent.gameObject.SetActive(true);

			var sequence = DOTween.Sequence();
			float timer = m_Feel.SpacingPause;
			sequence.Insert(timer, m_ThemeEndingImage.DOFade(1, m_Feel.ImageFadeInTime));
			timer += m_Feel.ImageFadeInTime + m_Feel.SpacingPause;
			sequence.Insert(timer, m_ThemeEndingTMP.DOFade(1, m_Feel.TextFadeInTime));
			timer += m_Feel.TextFadeInTime + m_Feel.SpacingPause;
			sequence.InsertCallback(timer, () =>
			{
				SetContinueAvailable(true);
			});

			yield return new WaitForSeconds(timer);

			// Await input to continue.
			while (!IsContinuePressed)
			{
				yield return null;
			}
			SetContinueAvailable(false);

			// Drop the curtain and wait for it to come down.
			m_CurtainManager.Ref.Lower(false);
			yield return new WaitForSeconds(m_GameFeel.Curtain.DropTime);

			// Hide the theme ending and raise the background (set background to transparent)
			// Set the canvas sort order to 3.
			m_ThemeEndingParent.gameObject.SetActive(false);
			
			var backgroundColour = m_Background.color;
			backgroundColour.a = 0;
			m_Background.SetColour(backgroundColour);
			// Init restores alpha 1 and sorting order 0 the next time the view is shown.
			m_Canvas.sortingOrder = 3;
			NextPhase();
			yield return null;
		}

		private IEnumerator CongratulationsCoroutine()
		{
			m_EndingPhase = EndingPhase.Congratulations;
			
			var localisationManager = Services.Get<LocalisationManager>();
			var loc1 = localisationManager.GetGeneralLoc("gameover_screen_text1");
			var loc2 = localisationManager.GetGeneralLoc("gameover_screen_text2");
			m_Congratulations1TMP.text = loc1.GetValue();
			m_Congratulations2TMP.text = loc2.GetValue();
			m_CongratulationsParent.gameObject.SetActive(true);

			var sequence = DOTween.Sequence();
			float timer = m_Feel.SpacingPause;
			
			// The popup starts at the local origin (set in Init). It slides up to local Y 422 over
			// 0.5 s after the second text, and the prompt appears 1 s after the slide begins. With
			// pause 0.5 and text fade 1, the texts start at 0.5 and 3.0, the slide at 5.5, and the
			// prompt at 6.5.
			m_GeraltPopup.gameObject.SetActive(true);
			sequence.Insert(timer, m_Congratulations1TMP.DOFade(1, m_Feel.TextFadeInTime));
			timer += m_Feel.TextFadeInTime + (m_Feel.SpacingPause * 3);
			sequence.Insert(timer, m_Congratulations2TMP.DOFade(1, m_Feel.TextFadeInTime));
			timer += m_Feel.TextFadeInTime + (m_Feel.SpacingPause * 3);
			sequence.Insert(timer, m_GeraltPopup.DOLocalMoveY(422f, 0.5f).SetEase(Ease.OutSine));
			timer += 1f;
			sequence.InsertCallback(timer, () =>
			{
				SetContinueAvailable(true);
			});

			yield return new WaitForSeconds(timer);

			// Await input to continue.
			while (!IsContinuePressed)
			{
				yield return null;
			}
			SetContinueAvailable(false);

			// Both texts fade out while the popup eases back to Y 0. The wait is pause + 1 +
			// ImageFadeOutTime + pause, although no image fades in this phase.
			sequence = DOTween.Sequence();
			timer = m_Feel.SpacingPause;
			sequence.Insert(timer, m_Congratulations1TMP.DOFade(0, m_Feel.TextFadeOutTime));
			sequence.Insert(timer, m_Congratulations2TMP.DOFade(0, m_Feel.TextFadeOutTime));
			sequence.Insert(timer, m_GeraltPopup.DOLocalMoveY(0f, m_Feel.TextFadeOutTime).SetEase(Ease.InSine));
			timer += 1f;
			timer += m_Feel.ImageFadeOutTime + m_Feel.SpacingPause;

			yield return new WaitForSeconds(timer);

			// The canvas returns to sorting order 0 before completion is signalled.
			m_Canvas.sortingOrder = 0;
			
			// End of the game flow!
			m_EndingVM.CompleteTriggered();
			yield return null;
		}
	}
}
