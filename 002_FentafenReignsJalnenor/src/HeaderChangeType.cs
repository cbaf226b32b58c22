/*
 * Names the kinds of header change, declared from FromCard through Final.
 */
namespace Fentafen.Reigns.Jalnenor
{
    public enum HeaderChangeType
    {
        FromCard,
        UniqueEffects,
        Normalisers,
        Multipliers,
        SecondLife,
        Immunity,
        Cap,
        SafetyNet,
        Final
    }
}
