/*
 * Wires the display settings panel. Start gives the screen-mode dropdown localised labels, hooks
 * the reset button and hides the target-FPS dropdown. Language changes, subscribed in Start and
 * unsubscribed in OnDestroy, refresh the screen-mode and target-FPS dropdowns so their labels are
 * re-localised. Reset returns screen mode to its first entry and sets the VSync toggle to true.
 */
using Scaffold;
using Scaffold.UI;
using Scaffold.UI.CVarControls;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor {
	public class SettingsDisplayView : MonoBehaviour {
		[SerializeField]
		private UICVarDropdown m_ScreenResolution = null;

		[SerializeField]
		private UICVarDropdown m_ScreenMode = null;

		[SerializeField]
		private UICVarDropdown m_TargetFPS = null;

		[SerializeField]
		private UICVarToggle m_VSyncToggle = null;

		[SerializeField]
		private UIComponent m_ResetButton = null;

		private ServiceRef<LocalisationManager> m_LocalisationManager;


		protected void Start() {
			LocalisationUtil.LanguageChanged += LocalisationUtil_LanguageChanged;
			// Unlike the other references here, m_ScreenMode is used without a null check, so it
			// must be assigned in the inspector.
			m_ScreenMode.ValueToStringCallback = ScreenMode_CVarToLocID;
			m_ResetButton.Ref()?.Clicked.AddListener(ResetButton_Clicked);
			m_TargetFPS.Ref()?.gameObject.SetActive(false);
		}


		protected void OnDestroy() {
			LocalisationUtil.LanguageChanged -= LocalisationUtil_LanguageChanged;
		}


		private void LocalisationUtil_LanguageChanged(int languageID) {
			m_ScreenMode.Ref()?.Refresh();
			m_TargetFPS.Ref()?.Refresh();
		}


		private string ScreenMode_CVarToLocID(string value) {
			// For example, a value of Fullscreen becomes the key
			// settings_display_screenmode_fullscreen before lookup.
			string knownKey = "settings_display_screenmode_" + value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			return LocalisationManager.GetGeneralLoc(knownKey).GetValue();
		}


		private void ResetButton_Clicked(UIClickable clickable) {
			if (m_ScreenMode != null) {
				m_ScreenMode.UIDropdown.Value = 0;
			}
			m_VSyncToggle.Ref()?.UIComponent.Toggleable.SetIsToggled(true, true, false);
		}


		private LocalisationManager LocalisationManager => m_LocalisationManager.Ref;
	}
}
