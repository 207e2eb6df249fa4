using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// Splits a script's text into a chain of lexemes: names and keywords (through the keyword
    /// table), numbers, strings, regular expressions, punctuators and comments. The chain ends
    /// with one end lexeme (EndOfInput).
    /// </summary>
    internal static class ScriptStreamFactory
    {
        // Longest punctuators first, so "===" is not read as "==" and "=".
        private static readonly string[] Punctuators = { ">>>=", "===", "!==", ">>>", "<<=", ">>=", "=>", "==", "!=", "<=", ">=", "&&", "||", "++", "--", "<<", ">>", "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=", "{", "}", "(", ")", "[", "]", ";", ",", ".", "<", ">", "+", "-", "*", "/", "%", "&", "|", "^", "!", "~", "?", ":", "=" };

        private static readonly Dictionary<string, Lexicon.Kind> PunctuatorKinds = new Dictionary<string, Lexicon.Kind>
        {
            { ",", Lexicon.Kind.Comma }, { "=", Lexicon.Kind.Assign }, { "*=", Lexicon.Kind.MultiplyAssign }, { "/=", Lexicon.Kind.DivideAssign },
            { "%=", Lexicon.Kind.ModuloAssign }, { "+=", Lexicon.Kind.AddAssign }, { "-=", Lexicon.Kind.SubtractAssign }, { "<<=", Lexicon.Kind.ShiftLeftAssign },
            { ">>=", Lexicon.Kind.ShiftRightAssign }, { ">>>=", Lexicon.Kind.UnsignedShiftRightAssign }, { "&=", Lexicon.Kind.BitwiseAndAssign }, { "^=", Lexicon.Kind.BitwiseXorAssign },
            { "|=", Lexicon.Kind.BitwiseOrAssign }, { "||", Lexicon.Kind.LogicalOr }, { "&&", Lexicon.Kind.LogicalAnd }, { "|", Lexicon.Kind.BitwiseOr },
            { "^", Lexicon.Kind.BitwiseXor }, { "&", Lexicon.Kind.BitwiseAnd }, { "==", Lexicon.Kind.Equal }, { "!=", Lexicon.Kind.NotEqual },
            { "===", Lexicon.Kind.StrictEqual }, { "!==", Lexicon.Kind.StrictNotEqual }, { "<", Lexicon.Kind.LessThan }, { ">", Lexicon.Kind.GreaterThan },
            { "<=", Lexicon.Kind.LessThanOrEqual }, { ">=", Lexicon.Kind.GreaterThanOrEqual }, { "<<", Lexicon.Kind.ShiftLeft }, { ">>", Lexicon.Kind.ShiftRight },
            { ">>>", Lexicon.Kind.UnsignedShiftRight }, { "+", Lexicon.Kind.Plus }, { "-", Lexicon.Kind.Minus }, { "*", Lexicon.Kind.Multiply },
            { "/", Lexicon.Kind.Divide }, { "%", Lexicon.Kind.Modulo }, { "?", Lexicon.Kind.Question }, { ".", Lexicon.Kind.Dot },
            { "{", Lexicon.Kind.OpenBrace }, { "}", Lexicon.Kind.CloseBrace }, { "(", Lexicon.Kind.OpenParen }, { ")", Lexicon.Kind.CloseParen },
            { "[", Lexicon.Kind.OpenBracket }, { "]", Lexicon.Kind.CloseBracket }, { ";", Lexicon.Kind.Semicolon }, { ":", Lexicon.Kind.Colon },
            { "!", Lexicon.Kind.Not }, { "~", Lexicon.Kind.BitwiseNot }, { "++", Lexicon.Kind.Increment }, { "--", Lexicon.Kind.Decrement },
            { "=>", Lexicon.Kind.Arrow },
        };

        public static Lexicon Create(string text)
        {
            KeywordTable table = new KeywordTable(false);
            Lexicon first = null, last = null;
            int pos = 0, line = 1, lineStart = 0;
            bool operandBefore = false;
            while (true)
            {
                // Blanks and line ends between lexemes.
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                {
                    if (text[pos] == '\n') { line++; lineStart = pos + 1; }
                    pos++;
                }
                Lexicon lexeme;
                int start = pos, startLine = line, column = pos - lineStart;
                if (pos >= text.Length)
                {
                    lexeme = new Lexicon(Lexicon.Kind.EndOfInput, string.Empty, line, column, pos);
                }
                else
                {
                    char c = text[pos];
                    Lexicon.Kind kind;
                    Variable name = null;
                    if (c == '/' && pos + 1 < text.Length && (text[pos + 1] == '/' || text[pos + 1] == '*'))
                    {
                        bool block = text[pos + 1] == '*';
                        int end = block ? text.IndexOf("*/", pos + 2) : text.IndexOfAny(new[] { '\r', '\n' }, pos);
                        pos = end < 0 ? text.Length : (block ? end + 2 : end);
                        for (int i = start; i < pos; i++)
                            if (text[i] == '\n') { line++; lineStart = i + 1; }
                        kind = block ? Lexicon.Kind.BlockComment : Lexicon.Kind.LineComment;
                    }
                    else if (char.IsLetter(c) || c == '_' || c == '$')
                    {
                        while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '$'))
                            pos++;
                        name = table.Intern(text.Substring(start, pos - start));
                        kind = name.Kind;
                    }
                    else if (char.IsDigit(c) || (c == '.' && pos + 1 < text.Length && char.IsDigit(text[pos + 1])))
                    {
                        while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '.'))
                            pos++;
                        kind = Lexicon.Kind.NumberLiteral;
                    }
                    else if (c == '"' || c == '\'' || c == '`' || (c == '/' && !operandBefore))
                    {
                        // Strings, template strings and regular expressions run to the same quote
                        // that opened them; a backslash escapes the next character.
                        pos++;
                        while (pos < text.Length && text[pos] != c && (c == '`' || text[pos] != '\n'))
                        {
                            if (text[pos] == '\\') pos++;
                            else if (text[pos] == '\n') { line++; lineStart = pos + 1; }
                            pos++;
                        }
                        pos = System.Math.Min(pos + 1, text.Length);
                        if (c == '/')
                            while (pos < text.Length && char.IsLetter(text[pos])) pos++;
                        kind = c == '/' ? Lexicon.Kind.RegExpLiteral : Lexicon.Kind.StringLiteral;
                    }
                    else
                    {
                        string punctuator = null;
                        foreach (string candidate in Punctuators)
                            if (string.CompareOrdinal(text, pos, candidate, 0, candidate.Length) == 0) { punctuator = candidate; break; }
                        // An unknown character stands alone as UnknownCharacter, which no rule accepts.
                        pos += punctuator == null ? 1 : punctuator.Length;
                        kind = punctuator == null ? Lexicon.Kind.UnknownCharacter : PunctuatorKinds[punctuator];
                    }
                    lexeme = new Lexicon(kind, text.Substring(start, pos - start), startLine, column, start, name);
                    if (kind != Lexicon.Kind.LineComment && kind != Lexicon.Kind.BlockComment)
                        operandBefore = kind == Lexicon.Kind.Identifier || kind == Lexicon.Kind.NumberLiteral || kind == Lexicon.Kind.StringLiteral || kind == Lexicon.Kind.RegExpLiteral
                            || kind == Lexicon.Kind.CloseParen || kind == Lexicon.Kind.CloseBracket || kind == Lexicon.Kind.CloseBrace || kind == Lexicon.Kind.This;
                }
                if (first == null) first = lexeme; else last.SetNext(lexeme);
                last = lexeme;
                if (lexeme.Type == Lexicon.Kind.EndOfInput)
                    return first;
            }
        }
    }
}
