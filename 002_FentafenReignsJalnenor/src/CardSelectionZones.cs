/*
 * Names the card selection zones, with None as the default.
 */
namespace Fentafen.Reigns.Jalnenor
{
    public enum CardSelectionZones
    {
        None,
        Centre,
        Left,
        Right
    }
}
