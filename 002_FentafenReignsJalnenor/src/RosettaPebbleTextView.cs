using TMPro;
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Text label fed with a localisation key: the key's text is shown in the current language
    /// through a RosettaPebble and follows language changes. A string that is not a key is shown
    /// as it is.
    /// </summary>
    public class RosettaPebbleTextView : Scaffold.Bindings.TextView
    {
        [SerializeField] private TextMeshProUGUI m_Label;

        private RosettaPebble m_RosettaPebble;

        public override void SetText(string text)
        {
            if (m_Label == null)
            {
                m_Label = GetComponent<TextMeshProUGUI>();
                if (m_Label == null)
                {
                    return;
                }
            }

            LocalisationManager localisationManager = LocalisationUtil.LocalisationManager;
            if (localisationManager != null && !string.IsNullOrEmpty(text) && localisationManager.GetGeneralLoc(text) != null)
            {
                // Created on the first key, so the label keeps its own font and alignment until
                // then.
                if (m_RosettaPebble == null)
                {
                    m_RosettaPebble = new RosettaPebble(m_Label);
                }

                m_RosettaPebble.SetTo(text);
                return;
            }

            // An empty key makes the pebble stop rewriting the text on language changes.
            m_RosettaPebble?.SetTo(string.Empty);
            m_Label.text = text ?? "";
        }
    }
}
