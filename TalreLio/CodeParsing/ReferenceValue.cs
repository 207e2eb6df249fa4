namespace CodeParsing {
    internal sealed class ReferenceValue : Token3 {
        public readonly Variable Variable;

        /// <summary>
        /// The token kind is always Identifier.
        /// </summary>
        public ReferenceValue(Variable variable, Bounds span) : base(TokenKind.Identifier, span) {
            Variable = variable;
        }
    }
}
