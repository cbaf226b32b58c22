/*
 * Drives the extra settings buttons. Start hooks the main-menu and credits buttons to
 * parameterless handlers. OnEnable shows the main-menu button only while the compendium view model
 * reports itself active. The main-menu handler opens a confirmation dialog whose single action
 * returns to the title. The credits handler routes to whichever of the compendium or title is
 * open, checking the compendium first.
 */
using Scaffold;
using Scaffold.UI;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor {
	public class SettingsExtraView : MonoBehaviour {
		[SerializeField]
		private UIComponent m_MainMenuButton = null;

		[SerializeField]
		private UIComponent m_CreditsButton = null;

		private ServiceRef<TitleViewModel> m_TitleVM;
		private ServiceRef<CompendiumViewModel> m_CompendiumVM;
		private ServiceRef<ConfirmationDialogViewModel> m_ConfirmationDialogVM;


		protected void Start() {
			HookButton(m_MainMenuButton, MainMenuButton_Clicked);
			HookButton(m_CreditsButton, CreditsButton_Clicked);
		}


		protected void OnEnable() {
			bool compendiumIsOpen = m_CompendiumVM.Ref?.IsActive.Value ?? false;
			m_MainMenuButton.Ref()?.gameObject.SetActive(compendiumIsOpen);
		}


		/// <summary>
		/// Adapts the Clicked event, whose listener receives an argument, to a parameterless
		/// handler by discarding that argument. An unassigned button is skipped.
		/// </summary>
		private void HookButton(UIComponent button, System.Action handler) {
			if (button == null) {
				return;
			}
			button.Ref()?.Clickable?.Clicked.AddListener(_ => handler?.Invoke());
		}


		private void MainMenuButton_Clicked() {
			System.Action onConfirm = () => Services.Get<IAppManager>()?.GoToTitle();
			var actions = new ConfirmationDialogViewModel.Action[] {
				new ConfirmationDialogViewModel.Action("mainmenu_quit", onConfirm)
			};
			m_ConfirmationDialogVM.Ref.Open("mainmenu_confirm_quit", actions);
		}


		private void CreditsButton_Clicked() {
			// If neither the compendium nor the title is open, clicking credits does nothing.
			if (m_CompendiumVM.Ref.IsOpen) {
				m_CompendiumVM.Ref.GoTo(CompendiumViewModel.CompendiumState.Credits);
			} else if (m_TitleVM.Ref.IsOpen) {
				m_TitleVM.Ref.GoTo(TitleViewModel.TitleState.Credits);
			}
		}
	}
}
