using System.Collections.Generic;

namespace CodeParsing {
    /// <summary>
    /// An object literal: one key/value pair per property.
    /// </summary>
    internal sealed class SpanListNode : Token3 {
        public readonly List<Span> Spans;

        public SpanListNode(List<Span> spans, Bounds span) : base(TokenKind.ObjectLiteral, span) {
            Spans = spans;
        }
    }
}
