/*
 * Resets the accessibility settings: the reset button puts the combat speed slider back to 1.0 and
 * turns the combat skip toggle off.
 */
using Scaffold;
using Scaffold.UI;
using Scaffold.UI.CVarControls;
using UnityEngine;


namespace Fentafen.Reigns.Jalnenor
{
	public class SettingsAccessibilityView : MonoBehaviour
	{
		[SerializeField] UICVarSlider m_CombatSpeedSlider;
		[SerializeField] UICVarToggle m_CombatSkipToggle;
		[SerializeField] UIComponent m_ResetButton;

		protected void Start()
		{
			m_ResetButton.Ref()?.Clicked.AddListener(ResetButton_Clicked);
		}

		void ResetButton_Clicked(UIClickable clickable)
		{
			m_CombatSpeedSlider.Ref().Slider.SetValue(1.0f, true);
			m_CombatSkipToggle.Ref().UIComponent.Toggleable.SetIsToggled(false, true, false);
		}
	}
}
