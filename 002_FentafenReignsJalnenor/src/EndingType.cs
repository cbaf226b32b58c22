/*
 * Lists the ending types, with None first so that default(EndingType) is None.
 */
namespace Fentafen.Reigns.Jalnenor
{
    public enum EndingType
    {
        None,
        GeraltTrue,
        GeraltHidden,
        DandelionTrue,
        DandelionRomantic,
        DandelionTragic,
        NeutralReconciliation,
        NeutralBattle,
        BelGurneyActive,
        BelKashyaActive,
        BelBattle
    }
}
