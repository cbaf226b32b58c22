using TMPro;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Text label fed with a localisation key: the key's text is shown in the current language
    /// through a RosettaPebble and follows language changes. A string that is not a key is shown
    /// as it is.
    /// </summary>
    public class RosettaPebbleTextView : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_Label;

        private RosettaPebble m_RosettaPebble;

        public void SetText(string text)
        {
            if (m_Label == null)
            {
                m_Label = GetComponent<TextMeshProUGUI>();
                if (m_Label == null)
                {
                    return;
                }
            }

            // Created on first use, so the label keeps its own font and alignment until then.
            if (m_RosettaPebble == null)
            {
                m_RosettaPebble = new RosettaPebble(m_Label);
            }

            if (!string.IsNullOrEmpty(text) && LocalisationUtil.LocalisationManager?.GetGeneralLoc(text) != null)
            {
                m_RosettaPebble.SetTo(text);
                return;
            }

            // An empty key makes the pebble stop rewriting the text on language changes.
            m_RosettaPebble.SetTo(string.Empty);
            m_Label.text = text ?? "";
        }
    }
}
