namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Ids of the tag counts that data elements of type tagCount set.
    /// </summary>
    public enum TagType
    {
        companion
    }
}
