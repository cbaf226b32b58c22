// Stand-in for the vector graphics package's UI image (Unity.VectorGraphics.SVGImage), written from this project's callers.
using UnityEngine;
using UnityEngine.UI;

namespace Unity.VectorGraphics
{
    /// <summary>A UI graphic showing a vector sprite: keeps its sprite and colour; draws nothing.</summary>
    public class SVGImage : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }
    }
}
