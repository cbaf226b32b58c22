/*
 * Defines an empty base type for settings screens and the concrete screen. On mobile, the concrete
 * screen hides the display settings once in Start. Each time it is enabled, it shows the title
 * header and general settings only when the compendium is not open. A missing compendium view
 * model counts as closed.
 */
using Scaffold;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor {
	public class SettingsScreenBaseView : MonoBehaviour {

	}

	//Concrete class
	public class SettingsScreenView : SettingsScreenBaseView {
		[SerializeField]
		[Tooltip("Only visible in the title menu, not the compendium")]
		private GameObject m_TitleHeader = null;

		[SerializeField]
		private GameObject m_GeneralSettings = null; // like language and extra settings

		[SerializeField]
		private GameObject m_DisplaySettings = null; // visual settings

		private ServiceRef<TitleViewModel> m_TitleVM;
		private ServiceRef<CompendiumViewModel> m_CompendiumVM;

		protected void Start() {
			if (Application.isMobilePlatform) {
				m_DisplaySettings.Ref()?.SetActive(false);
			}
		}


		protected void OnEnable() {
			bool compendiumIsOpen = m_CompendiumVM.Ref?.IsOpen ?? false;
			m_TitleHeader.Ref()?.SetActive(!compendiumIsOpen);
			m_GeneralSettings.Ref()?.gameObject.SetActive(!compendiumIsOpen);
		}
	}
}
