// Stand-in for the studio framework's text binding view (Scaffold.Bindings.TextView), written from this project's callers.
using TMPro;
using UnityEngine;

namespace Scaffold.Bindings
{
    /// <summary>Shows a string in the text component on its GameObject (one is added if there is none).</summary>
    public class TextView : MonoBehaviour
    {
        public virtual void SetText(string text)
        {
            var tmp = GetTMP();
            if (tmp != null) tmp.text = text;
        }

        public TMP_Text GetTMP()
        {
            if (this == null) return null;
            var tmp = GetComponent<TMP_Text>();
            return tmp != null ? tmp : gameObject.AddComponent<TextMeshProUGUI>();
        }
    }
}
