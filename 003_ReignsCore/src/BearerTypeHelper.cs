/*
 * Extension methods that fold variant bearer types into one shared type, with one mapping for
 * portraits and another for victories. Any value that neither mapping lists is returned unchanged.
 */
using Scaffold;

public static class BearerTypeHelper
{
    /// <summary>
    /// The target is not always the plain base name. For example, BASTIEN and BASTIEN_RES both map
    /// to BASTIEN_DEAD, CRANKY maps to CRANKY_BOG, and ALVY maps to ALVY_BUSTY.
    /// </summary>
    public static BearerType CollapseForPortraits(this BearerType bearerID)
    {
        // Each listed group maps to one member of that group. BISHOP_CHIBI and ARCHIVIST_CHIBI are
        // not listed here, so this mapping returns them unchanged.
        return bearerID switch
        {
            BearerType.ALVY or BearerType.ALVY_BUSTY or BearerType.ALVY_DEAD => BearerType.ALVY_BUSTY,
            BearerType.BADREK or BearerType.BADREK_CLONE or BearerType.BADREK_GREY or BearerType.BADREK_SMALLER => BearerType.BADREK,
            BearerType.BASTIEN or BearerType.BASTIEN_DEAD or BearerType.BASTIEN_RES => BearerType.BASTIEN_DEAD,
            BearerType.BISHOP or BearerType.BISHOP_EQUAL or BearerType.BISHOP_GLITCHED => BearerType.BISHOP,
            BearerType.BOGNAR or BearerType.BOGNAR_BLUE or BearerType.BOGNAR_BROWN => BearerType.BOGNAR,
            BearerType.CARAIG or BearerType.CARAIG_MASK or BearerType.CARAIG_HOLO => BearerType.CARAIG,
            BearerType.COMTE or BearerType.COMTE_DEAD or BearerType.COMTE_ENORMOUS => BearerType.COMTE_DEAD,
            BearerType.CRANKY or BearerType.CRANKY_BOG or BearerType.CRANKY_BLUE => BearerType.CRANKY_BOG,
            BearerType.HATTYEL or BearerType.HATTYEL_BUSTY or BearerType.HATTYEL_EXCITED => BearerType.HATTYEL,
            BearerType.HELKEN or BearerType.HELKEN_FALCON or BearerType.HELKEN_REVEALED => BearerType.HELKEN,
            _ => bearerID,
        };
    }

    /// <summary>
    /// Only the CHIBI variants are folded here, so ARCHIVIST_CHIBI becomes ARCHIVIST and
    /// BISHOP_CHIBI becomes BISHOP. BISHOP_GLITCHED, which the portrait mapping folds, passes
    /// through unchanged.
    /// </summary>
    public static BearerType CollapseForVictories(this BearerType bearerID)
    {
        BearerType result;
        switch (bearerID)
        {
            case BearerType.ARCHIVIST:
            case BearerType.ARCHIVIST_CHIBI:
                result = BearerType.ARCHIVIST;
                break;
            case BearerType.BISHOP:
            case BearerType.BISHOP_CHIBI:
                result = BearerType.BISHOP;
                break;
            default:
                result = bearerID;
                break;
        }
        return result;
    }
}
