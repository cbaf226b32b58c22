/*
 * Wraps a card's SVG image and button: the image shows either the card-back sprite or a given
 * sprite, and the button carries one click handler at a time.
 */
using System;
using DG.Tweening;
using Fentafen.Reigns;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Unity.VectorGraphics;

namespace Fentafen.Reigns.Jalnenor
{
    public class BasicCardView : MonoBehaviour
    {
        /// <summary>
        /// Lets data saved under the field name m_Image still load into this field.
        /// </summary>
        [FormerlySerializedAs("m_Image")]
        [SerializeField] private SVGImage image;

        [SerializeField] private Sprite m_CardBack;

        [SerializeField] protected Button m_Button;

        public SVGImage CardImage => image;
        
        public Button CardButton => m_Button;
        
        public void SetupButton(Action onClick)
        {
            // Clearing first means repeated calls leave only the latest handler instead of
            // stacking them.
            m_Button.onClick.RemoveAllListeners();
            m_Button.onClick.AddListener(onClick.Invoke);
        }

        public void ShowCardback()
        {
            image.sprite = m_CardBack;
        }

        public void SetCardImage(Sprite sprite)
        {
            image.sprite = sprite;
        }
    }
}
