namespace CodeParsing {
    /// <summary>
    /// A return statement and the value it returns, if any.
    /// </summary>
    internal sealed class ValueNode : Node {
        public readonly Token3 Value;

        public ValueNode(Token3 value, Bounds symbol) : base(NodeKind.Return, symbol) {
            Value = value;
        }
    }
}
