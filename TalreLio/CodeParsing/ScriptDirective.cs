namespace CodeParsing {
    /// <summary>
    /// One comment the lexer met, with the lines it runs over.
    /// </summary>
    internal sealed class ScriptDirective {
        public readonly string Text;
        public readonly Location ParserLocation;

        public ScriptDirective(string text, int beginLine, int endLine) {
            Text = text;
            ParserLocation = new Location(beginLine, endLine);
        }

        internal sealed class Location {
            public readonly int BeginLine;
            public readonly int EndLine;

            public Location(int beginLine, int endLine) {
                BeginLine = beginLine;
                EndLine = endLine;
            }
        }
    }
}
