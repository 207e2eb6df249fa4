namespace CodeParsing {
    /// <summary>
    /// One property of an object literal: its key and its value.
    /// </summary>
    internal sealed class Span {
        public readonly Token3 Start;
        public readonly Token3 End;

        public Span(Token3 start, Token3 end) {
            Start = start;
            End = end;
        }
    }
}
