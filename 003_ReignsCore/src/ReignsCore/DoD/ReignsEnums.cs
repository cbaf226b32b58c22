namespace ReignsCore.DoD
{
    /// <summary>
    /// Used by Context.MatchValue, where "not" tests for zero.
    /// </summary>
    public enum CondOp { none, above, below, equal, not, notequal };
    public enum ElementOp { none, set, add };
}
