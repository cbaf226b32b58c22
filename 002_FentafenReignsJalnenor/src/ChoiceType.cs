/*
 * Kinds of choice, with None first as the default value.
 */
namespace Fentafen.Reigns.Jalnenor
{
    public enum ChoiceType
    {
        None,
        Yes,
        No,
        Debug,
        Battle,
        Chance
    }
}
