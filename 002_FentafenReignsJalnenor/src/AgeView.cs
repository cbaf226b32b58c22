/*
 * Shows the narrative view model's current day count as a number, with a localised day word on a
 * smaller second line, and clears the text when the count is zero or negative. Start subscribes
 * the handler to CurrentDays, so later changes rewrite the text.
 */
using UnityEngine;
using Scaffold;
using TMPro;

namespace Fentafen.Reigns.Jalnenor
{
    public class AgeView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_YearInPowerText;

        private ServiceRef<INarrativeViewModel> m_NarrativeVM;
        
        private void Start()
        {
            // If the service reference does not resolve, nothing is bound and the text keeps its
            // editor value.
            NarrativeVM?.CurrentDays.Bind(NarrativeVM_CurrentDaysChanged);
        }
        
        private void NarrativeVM_CurrentDaysChanged(int value)
        {
            if (value > 0)
            {
                // Only exactly 1 takes the singular key; 2 or more take the plural key.
                string day = value == 1 ? "day_sg" : "day_pl";
                string daySuffix = Scaffold.Extensions.Ref<LocalisationManager>(LocalisationUtil.LocalisationManager)
                    ?.GetGeneralLoc(day)?.GetValue();
                
                // For 3 this gives "3", a line break, then the plural word at 80% size; a failed
                // lookup leaves only the number.
                m_YearInPowerText.text = $"{value}\n<size=80%>{daySuffix}";
            }
            else
            {
                m_YearInPowerText.text = "";
            }
        }

        private INarrativeViewModel NarrativeVM => m_NarrativeVM.Ref;
    }
}
