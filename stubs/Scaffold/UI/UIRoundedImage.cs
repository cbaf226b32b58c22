// Stand-in for the studio framework's rounded-rectangle image (Scaffold.UI.UIRoundedImage), written from this project's callers.
using UnityEngine;

namespace Scaffold.UI
{
    /// <summary>A rounded rectangle graphic; headless it only keeps its fill colour.</summary>
    public class UIRoundedImage : MonoBehaviour
    {
        [SerializeField] private Color m_FillColour = Color.white;

        public Color FillColour
        {
            get => m_FillColour;
            set => m_FillColour = value;
        }
    }
}
