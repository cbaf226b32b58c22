/*
 * Gives indexed access to a serialized array of SVGImage components, reading and writing their
 * sprite and colour. Every accessor uses ElementAtOrDefault, so an index out of range yields null.
 * In that case the setters do nothing and the getters return null or Color.clear. Overloads
 * without an index act on element 0, and so does Icon.
 */
using System.Linq;
using UnityEngine;
using Scaffold;
using Unity.VectorGraphics;
using UnityEngine.UI;

namespace Scaffold.Bindings
{
    [AddComponentMenu("Scaffold/Bindings/SVG Image View")]
    public class SVGImageView : MonoBehaviour
    {
        [SerializeField] private SVGImage[] m_Images;

        //
        // Set by first image component.
        //
        public Sprite Icon
	    {       
		    get => GetSprite();
            set => SetSprite(value);
        }

        public SVGImage GetImage(int index = 0)
        {
            return m_Images.ElementAtOrDefault(index);
        }

        public void SetSprite(Sprite icon)
        {
            SetSprite(0, icon);
        }
        
        public void SetSprite(int index, Sprite icon)
        {
            SVGImage svgImage = m_Images.ElementAtOrDefault(index);
            if (svgImage != null)
            {
                svgImage.sprite = icon;
            }
        }

        public Sprite GetSprite(int index = 0)
        {
            return m_Images.ElementAtOrDefault(index).Ref()?.sprite;
        }

        public void SetColour(Color colour)
        {
            SetColour(0, colour);
        }

        public void SetColour(int index, Color colour)
        {
            var image = m_Images.ElementAtOrDefault(index).Ref();
            // Casting to object makes this a plain reference check rather than a call to Unity's
            // overloaded equality.
            if ((object)image == null)
                return;
            image.SetColour(colour);
        }

        public Color GetColour(int index = 0)
        {
            return m_Images.ElementAtOrDefault(index).Ref()?.color ?? Color.clear;
        }
    }
}
