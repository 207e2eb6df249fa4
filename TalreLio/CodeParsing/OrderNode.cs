namespace CodeParsing {
    /// <summary>
    /// A do-while loop: the body first, then the condition.
    /// </summary>
    internal sealed class OrderNode : Node {
        public readonly Token3 Key;
        public readonly Node Inner;

        public OrderNode(Token3 key, Node inner, Bounds symbol) : base(NodeKind.Loop, symbol) {
            Key = key;
            Inner = inner;
        }
    }
}
