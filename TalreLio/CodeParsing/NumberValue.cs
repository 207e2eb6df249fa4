namespace CodeParsing {
    internal sealed class NumberValue : Token3 {
        public readonly double Number;

        /// <summary>
        /// Stores the number as a double; the token kind is always NumberLiteral.
        /// </summary>
        public NumberValue(double number, Bounds span) : base(TokenKind.NumberLiteral, span) {
            Number = number;
        }
    }
}
