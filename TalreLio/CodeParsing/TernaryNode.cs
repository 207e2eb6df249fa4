namespace CodeParsing {
    /// <summary>
    /// A conditional expression: test, then-value, else-value.
    /// </summary>
    internal sealed class TernaryNode : Token3 {
        public readonly Token3 First;
        public readonly Token3 Second;
        public readonly Token3 Third;

        public TernaryNode(Token3 first, Token3 second, Token3 third, Bounds span) : base(TokenKind.Kind13, span) {
            First = first;
            Second = second;
            Third = third;
        }
    }
}
