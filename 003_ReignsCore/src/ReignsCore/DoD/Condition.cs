namespace ReignsCore.DoD
{
    /// <summary>
    /// One test of a node, objective or audience: the context slot named by conditionElement
    /// compared with its value by condOp (see Context.MatchValue).
    /// </summary>
    [System.Serializable]
    public struct Condition
    {
        public DataElement conditionElement;
        public CondOp condOp;

        public override string ToString() => Stringify();

        public string Stringify()
        {
            var (value, cellID, type) = conditionElement.StringifyForCondition();
            return $"[{type}] {cellID} {condOp} {value}";
        }
    }
}
