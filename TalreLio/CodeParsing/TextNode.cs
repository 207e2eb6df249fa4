namespace CodeParsing {
    /// <summary>
    /// A numeric literal as written.
    /// </summary>
    internal sealed class TextNode : Token3 {
        public readonly string Text;

        public TextNode(string text, Bounds span) : base(TokenKind.NumberLiteral, span) {
            Text = text;
        }
    }
}
