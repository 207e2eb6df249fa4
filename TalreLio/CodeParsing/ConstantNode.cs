namespace CodeParsing {
    /// <summary>
    /// A break or continue statement, with its optional label.
    /// </summary>
    internal sealed class ConstantNode : Node {
        public readonly Variable Label;

        public ConstantNode(Variable label, Bounds symbol) : base(NodeKind.Constant, symbol) {
            Label = label;
        }
    }
}
