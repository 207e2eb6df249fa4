namespace CodeParsing {
    /// <summary>
    /// An assignment: the target and the value assigned.
    /// </summary>
    internal sealed class BinaryNode2 : Token3 {
        public readonly Token3 Left;
        public readonly Token3 Right;

        public BinaryNode2(Token3 left, Token3 right, TokenKind kind, Bounds span) : base(kind, span) {
            Left = left;
            Right = right;
        }
    }
}
