namespace CodeParsing {
    internal sealed class ReferenceValue : Token3 {
        public readonly Variable Variable;

        /// <summary>
        /// The token kind is always Kind4.
        /// </summary>
        public ReferenceValue(Variable variable, Bounds span) : base(TokenKind.Kind4, span) {
            Variable = variable;
        }
    }
}
