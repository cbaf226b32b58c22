namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Ids of the character meters that data elements of type CharMeter change.
    /// </summary>
    public enum CharacterMeter
    {
        Affiliation
    }
}
