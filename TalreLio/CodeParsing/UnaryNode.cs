namespace CodeParsing {
    /// <summary>
    /// A prefix or postfix operator and its operand.
    /// </summary>
    internal sealed class UnaryNode : Token3 {
        public readonly Token3 Operand;

        public UnaryNode(Token3 operand, TokenKind kind, Bounds span) : base(kind, span) {
            Operand = operand;
        }
    }
}
