/*
 * Shows the orientation screen between reigns, with a button to start a new reign and one to open
 * the song map. The view model's IsActive flag drives Show and Hide. Show refreshes the texts,
 * switches the background and raises the curtain after a designer-set delay. While the object is
 * active, Update keeps focus on one of the two buttons.
 */
using System;
using DG.Tweening;
using MonsterLove.StateMachine;
using Scaffold;
using Scaffold.UI;
using TMPro;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
	public class OrientationView : MonoBehaviour
	{
		[SerializeField] UIComponent m_InnButton;
		[SerializeField] UIComponent m_SongMapButton;
		[SerializeField] TextMeshProUGUI m_FlavourText;

		[SerializeField] TextMeshProUGUI m_SongPuzzleButtonText;
		[SerializeField] TextMeshProUGUI m_PerformancesText;

		OrientationViewModel m_OrientationVM;

		ServiceRef<IGameModel> m_GameModel;

		protected void Awake()
		{
			Services.Register(this);
		}

		protected void Start()
		{
			m_OrientationVM = Services.Get<OrientationViewModel>();
			m_OrientationVM.IsActive.Bind(OnVisibleChanged);

			HookButton(m_InnButton, m_OrientationVM.NewReignTriggered);
			HookButton(m_SongMapButton, m_OrientationVM.MapTriggered);
		}

		protected void OnDestroy()
		{
			Services.Unregister(this);
		}

		/// <summary>
		/// Each frame, if focus has moved anywhere other than the two buttons, it is put back on
		/// the inn button.
		/// </summary>
		protected void Update()
		{
			GameObject selected = SelectionHelper.GetSelected();
			if (selected != m_InnButton.gameObject && selected != m_SongMapButton.gameObject)
			{
				SelectionHelper.SetSelected(m_InnButton.Ref()?.gameObject, UISelectable.SelectionTypes.Default, false, true);
			}
		}

		void HookButton(UIComponent button, Action handler)
		{
			button.Ref()?.Clickable?.Clicked.AddListener((clickable) => handler?.Invoke());
		}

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

		void Show()
		{
			gameObject.SetActive(true);
			Refresh();
			Services.Get<BackgroundManager>().EnterOrientation();
			RaiseCurtain();
		}

		void Hide()
		{
			gameObject.SetActive(false);
			Services.Get<BackgroundManager>().ExitOrientation();
		}

		void Refresh()
		{
			RefreshHeaderText();
			RefreshMapButton();

			// The first time any song puzzle is available, the flag on the current game is set
			// before the popup is shown. Because of this, the popup appears only once per game.
			var numPuzzles = Services.Get<SongPuzzleViewModel>().GetNumAvailablePuzzles();
			if (numPuzzles > 0 && !m_GameModel.Ref.CurrentGame.OnboardingSongPuzzlesAvailable)
			{
				m_GameModel.Ref.CurrentGame.OnboardingSongPuzzlesAvailable = true;
				Services.Get<BannerManager>().ShowPopup("orientation_screen_firstsong_onboarding");
			}
		}

		void RefreshHeaderText()
		{
			var text = NameUtil.NameFromKeyword("orientation_screen_text");
			m_FlavourText.text = text[LocalisationUtil.CurrentLanguageIndex];
		}

		void RefreshMapButton()
		{
			var numPuzzles = Services.Get<SongPuzzleViewModel>().GetNumAvailablePuzzles();
			// Chooses the singular or plural label key from the number of available puzzles.
			string buttonText = TextUtil.GetTextForReward(numPuzzles, "orientation_screen_button_job_performances_sg", "orientation_screen_button_job_performances_pl");

			m_PerformancesText.text = buttonText;
		}

		/// <summary>
		/// The sequence holds only a delayed callback, which raises the curtain after the
		/// designer-set main-menu delay.
		/// </summary>
		void RaiseCurtain()
		{
			CurtainManager curtainManager = Services.Get<CurtainManager>();
			var seq = DOTween.Sequence();
			CurtainParameters curtainParams = Services.Get<DesignerVarsComponent>().GameFeel.Curtain;
			seq.InsertCallback(curtainParams.MainMenuDelay, () => curtainManager.Raise(false));
		}

	}
}
