/*
 * Hooks the reset button to return six volume sliders (master, music, sound effects, ambient,
 * voice and UI) to one shared default. Sliders left unassigned are skipped.
 */
using Scaffold;
using Scaffold.UI;
using Scaffold.UI.CVarControls;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor {
	public class SettingsSoundView : MonoBehaviour {
		[SerializeField]
		private UICVarSlider m_MasterVolumeSlider = null;

		[SerializeField]
		private UICVarSlider m_MusicVolumeSlider = null;

		[SerializeField]
		private UICVarSlider m_SfxVolumeSlider = null;

		[SerializeField]
		private UICVarSlider m_AmbientVolumeSlider = null;

		[SerializeField]
		private UICVarSlider m_VoiceVolumeSlider = null;

		[SerializeField]
		private UICVarSlider m_UIVolumeSlider = null;

		[SerializeField]
		private UIComponent m_ResetButton = null;

		protected void Start() {
			m_ResetButton.Ref()?.Clicked.AddListener(ResetButton_Clicked);
		}


		private void ResetButton_Clicked(UIClickable clickable) {
			// The value goes through each slider's SetValue, not straight into the stored setting,
			// and the same constant is used for every slider.
			const float defaultValue = 0.7079458f;
			m_MasterVolumeSlider.Ref()?.Slider.SetValue(defaultValue);
			m_MusicVolumeSlider.Ref()?.Slider.SetValue(defaultValue);
			m_SfxVolumeSlider.Ref()?.Slider.SetValue(defaultValue);
			m_AmbientVolumeSlider.Ref()?.Slider.SetValue(defaultValue);
			m_VoiceVolumeSlider.Ref()?.Slider.SetValue(defaultValue);
			m_UIVolumeSlider.Ref()?.Slider.SetValue(defaultValue);
		}
	}
}
