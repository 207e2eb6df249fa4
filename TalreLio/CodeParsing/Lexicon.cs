namespace CodeParsing
{
    /// <summary>
    /// One lexeme of a script: its kind, where it starts and how far it runs, and the lexeme after it.
    /// </summary>
    internal sealed class Lexicon
    {
        public readonly Kind Type;
        public readonly int Line;
        public readonly int Column;
        public readonly int Offset;
        public readonly string Text;
        public readonly Variable Name;
        private Lexicon next;

        public Lexicon(Kind type, string text, int line, int column, int offset)
            : this(type, text, line, column, offset, null)
        {
        }

        public Lexicon(Kind type, string text, int line, int column, int offset, Variable name)
        {
            Name = name;
            Type = type;
            Text = text;
            Line = line;
            Column = column;
            Offset = offset;
        }

        public int Span()
        {
            return Text == null ? 0 : Text.Length;
        }

        public bool HasNext()
        {
            return next != null;
        }

        public Lexicon Next()
        {
            return next;
        }

        public void SetNext(Lexicon lexeme)
        {
            next = lexeme;
        }

        public enum Kind
        {
            Kind0,
            Kind1,
            Kind2,
            Kind3,
            Kind4,
            Kind5,
            Kind6,
            Kind7,
            Kind8,
            Kind9,
            Kind10,
            Kind11,
            Kind12,
            Kind13,
            Kind14,
            Kind15,
            Kind16,
            Kind17,
            Kind18,
            Kind19,
            Kind20,
            Kind21,
            Kind22,
            Kind23,
            Kind24,
            Kind25,
            Kind26,
            Kind27,
            Kind28,
            Kind29,
            Kind30,
            Kind31,
            Kind32,
            Kind33,
            Kind34,
            Kind35,
            Kind36,
            Kind37,
            Kind38,
            Kind39,
            Kind40,
            Kind41,
            Kind42,
            Kind43,
            Kind44,
            Kind45,
            Kind46,
            Kind47,
            Kind48,
            Kind49,
            Kind50,
            Kind51,
            Kind52,
            Kind53,
            Kind54,
            Kind55,
            Kind56,
            Kind57,
            Kind58,
            Kind59,
            Kind60,
            Kind61,
            Kind62,
            Kind63,
            Kind64,
            Kind65,
            Kind66,
            Kind67,
            Kind68,
            Kind69,
            Kind70,
            Kind71,
            Kind72,
            Kind73,
            Kind74,
            Kind75,
            Kind76,
            Kind77,
            Kind78,
            Kind79,
            Kind80,
            Kind81,
            Kind82,
            Kind83,
            Kind84,
            Kind85,
            Abstract,
            Boolean,
            Break,
            Byte,
            Case,
            Catch,
            Char,
            Class,
            Const,
            Continue,
            Debugger,
            Default,
            Delete,
            Do,
            Double,
            Else,
            Enum,
            Export,
            Extends,
            False,
            Final,
            Finally,
            Float,
            For,
            Function,
            GoTo,
            Identifier,
            If,
            Implements,
            Import,
            In,
            InstanceOf,
            Int,
            Interface,
            Long,
            Native,
            New,
            Null,
            Package,
            Private,
            Protected,
            Public,
            Return,
            Short,
            Static,
            Super,
            Switch,
            Synchronized,
            This,
            Throw,
            Throws,
            Transient,
            True,
            Try,
            TypeOf,
            Var,
            Void,
            Volatile,
            While,
            With
        }
    }
}
