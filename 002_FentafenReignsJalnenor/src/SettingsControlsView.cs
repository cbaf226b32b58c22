/*
 * Wires the controls settings panel. Start gives the button-prompts dropdown localised labels,
 * shows the haptics toggle only when the haptics service reports support, and hooks the reset
 * button. A language-change subscription made in Start is removed in OnDestroy, and while it is
 * active it refreshes the dropdown so the labels follow the new language.
 */
using Scaffold;
using Scaffold.Haptics;
using Scaffold.UI;
using Scaffold.UI.CVarControls;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor {
	public class SettingsControlsView : MonoBehaviour {
		[SerializeField]
		private UICVarDropdown m_ButtonPromptsDropdown = null;

		[SerializeField]
		private UICVarToggle m_HapticsToggle = null;

		[SerializeField]
		private UIComponent m_ResetButton = null;

		private ServiceRef<LocalisationManager> m_LocalisationManager;

		private ServiceRef<IHapticsManager> m_HapticsManager;


		protected void Start() {
			LocalisationUtil.LanguageChanged += LocalisationUtil_LanguageChanged;
			if (m_ButtonPromptsDropdown != null) {
				m_ButtonPromptsDropdown.ValueToStringCallback = ScreenMode_CVarToLocID;
			}
			// A missing haptics service counts as unsupported, so the toggle is hidden.
			bool shouldEnable = HapticsManager?.IsSupported ?? false;
			m_HapticsToggle.Ref()?.gameObject.SetActive(shouldEnable);
			m_ResetButton.Ref()?.Clicked.AddListener(ResetButton_Clicked);
		}


		protected void OnDestroy() {
			LocalisationUtil.LanguageChanged -= LocalisationUtil_LanguageChanged;
		}


		private void LocalisationUtil_LanguageChanged(int languageID) {
			m_ButtonPromptsDropdown.Ref()?.Refresh();
		}


		private string ScreenMode_CVarToLocID(string value) {
			// Builds a key such as settings_controls_prompts_ followed by the lowercased value.
			// Invariant culture keeps the lowercasing independent of the player's locale, so the
			// same value always gives the same key.
			string knownKey = "settings_controls_prompts_" + value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			return LocalisationManager.GetGeneralLoc(knownKey).GetValue();
		}


		private void ResetButton_Clicked(UIClickable clickable) {
			// Reset drives the UI controls rather than the values behind them: the dropdown goes
			// back to index 0 and the haptics toggle is set to true.
			if (m_ButtonPromptsDropdown != null) {
				m_ButtonPromptsDropdown.UIDropdown.Value = 0;
			}
			m_HapticsToggle.Ref()?.UIComponent.Toggleable.SetIsToggled(true, true, false);
		}


		private LocalisationManager LocalisationManager => m_LocalisationManager.Ref;

		private IHapticsManager HapticsManager => m_HapticsManager.Ref;
	}
}
