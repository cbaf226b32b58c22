/*
 * Shows an item sprite in one slot, enabling the graphic only for a non-null sprite; HasIcon
 * reports that enabled state.
 */
using UnityEngine;

namespace Fentafen.Reigns.Jalnenor
{
    public class InventorySlotView : MonoBehaviour
    {
        public GraphicHolder slotImage;

        public bool HasIcon => slotImage.GetEnabled();

        public void SetSprite(Sprite sprite)
        {
            var valid = sprite != null;
            slotImage.SetEnabled(valid);
            slotImage.SetSprite(sprite);
        }
    }
}
