/*
 * Configures the language dropdown. Each value is shown under a localised name, and each created
 * dropdown item gets the font data for its language. OnEnable hides the dropdown while the
 * compendium is active. The item-created handler is added in Start and removed in OnDestroy.
 */
using Scaffold;
using Scaffold.Bindings;
using Scaffold.UI;
using Scaffold.UI.CVarControls;
using TMPro;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor {
	public class SettingsGeneralView : MonoBehaviour {
		[SerializeField]
		private UICVarDropdown m_Language;



		private ServiceRef<LocalisationManager> m_LocalisationManager;
		private ServiceRef<CompendiumViewModel> m_CompendiumVM;


		protected void Start() {
			m_Language.ValueToStringCallback = Language_CVarToLocID;
			m_Language.UIDropdown.ItemCreated += Language_ItemCreated;
		}


		protected void OnEnable() {
			bool compendiumIsOpen = m_CompendiumVM.Ref?.IsActive.Value ?? false;
			m_Language.Ref()?.gameObject.SetActive(!compendiumIsOpen);
		}


		protected void OnDestroy() {
			m_Language.UIDropdown.ItemCreated -= Language_ItemCreated;
		}


		private string Language_CVarToLocID(string value) {
			string knownKey = "language_" + value.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			return LocalisationManager.GetGeneralLoc(knownKey).GetValue();
		}


		private void Language_ItemCreated(int index, TextView text, ImageView images) {
			// The item index is cast directly to SupportedLanguages, so the dropdown order must
			// match the enum order. For example, item 0 maps to the enum value 0.
			SupportedLanguages language = (SupportedLanguages)index;
			var tmpText = text.GetTMP();
			if (tmpText == null) {
				return;
			}
			// If no font data is returned, the item keeps the font it was created with.
			if (LocalisationManager.RequestFontData(language, out FontData fontData)) {
				tmpText.font = fontData.Font;
			}
		}


		private LocalisationManager LocalisationManager => m_LocalisationManager.Ref;
	}
}
