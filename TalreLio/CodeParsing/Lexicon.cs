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
            NumberLiteral,
            StringLiteral,
            RegExpLiteral,
            UnknownCharacter,
            Dot,
            Kind5,
            OpenBrace,
            CloseBrace,
            OpenParen,
            CloseParen,
            OpenBracket,
            CloseBracket,
            Semicolon,
            Colon,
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
            Comma,
            Assign,
            MultiplyAssign,
            DivideAssign,
            ModuloAssign,
            AddAssign,
            SubtractAssign,
            ShiftLeftAssign,
            ShiftRightAssign,
            UnsignedShiftRightAssign,
            BitwiseAndAssign,
            BitwiseXorAssign,
            BitwiseOrAssign,
            LogicalOr,
            LogicalAnd,
            BitwiseOr,
            BitwiseXor,
            BitwiseAnd,
            Equal,
            NotEqual,
            StrictEqual,
            StrictNotEqual,
            LessThan,
            GreaterThan,
            LessThanOrEqual,
            GreaterThanOrEqual,
            Kind55,
            Kind56,
            ShiftLeft,
            ShiftRight,
            UnsignedShiftRight,
            Plus,
            Minus,
            Multiply,
            Divide,
            Modulo,
            Question,
            EndOfInput,
            LineComment,
            BlockComment,
            Kind69,
            Not,
            BitwiseNot,
            Increment,
            Decrement,
            Arrow,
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
