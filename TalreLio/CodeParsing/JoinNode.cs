namespace CodeParsing {
    /// <summary>
    /// A with statement: the object and the body run against it.
    /// </summary>
    internal sealed class JoinNode : TypedNode {
        public readonly Token3 Source;

        public JoinNode(Token3 source, Node child, Bounds symbol, Handle startHandle, Handle endHandle) : base(NodeKind.Member, child, symbol, startHandle, endHandle) {
            Source = source;
        }
    }
}
