namespace Fentafen.Reigns.Jalnenor
{
    /// <summary>
    /// Ids of the day and run counters. They take the values of the matching TimeType members, the
    /// counters the context keeps.
    /// </summary>
    public enum IntVarType
    {
        run_days = (int)TimeType.days,
        total_runs = (int)TimeType.runs,
        total_days = (int)TimeType.totaldays
    }
}
