namespace ReignsCore.DoD
{
    /// <summary>
    /// Used by Context.MatchValue, where "not" tests for zero.
    /// </summary>
    public enum CondOp { none, above, below, equal, not, notequal };
    /// <summary>
    /// Soft (appended last): the value is a signed index into NarrativeBalance.BalanceValues, read
    /// by GameModel, DeedEffectManager and the header preview; other code treats it like add.
    /// </summary>
    public enum ElementOp { none, set, add, Soft };
}
