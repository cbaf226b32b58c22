/*
 * Declares the fast-forward states; default(FastForwardState) is Unavailable.
 */
namespace Fentafen.Reigns.Jalnenor
{
    public enum FastForwardState
    {
        Unavailable,
        Available,
        Requested,
        ReadingInput,
        Active
    }
}
