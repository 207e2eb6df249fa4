namespace CodeParsing {
    /// <summary>
    /// A string literal and its text.
    /// </summary>
    internal sealed class KeyValueNode : Token3 {
        public readonly string Key;

        public KeyValueNode(string key, Bounds span) : base(TokenKind.StringLiteral, span) {
            Key = key;
        }
    }
}
