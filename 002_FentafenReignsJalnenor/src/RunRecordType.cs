/*
 * Kinds of run record entry: run length, content categories and star tiers.
 */
namespace Fentafen.Reigns.Jalnenor
{
    public enum RunRecordType
    {
        LongestRun,
        RunLength,
        
        MusingResponse,
        Character,
        Fight,
        Death,
        Deed,
        Theme,

        OneStar,
        TwoStar,
        ThreeStar,
    }
}
