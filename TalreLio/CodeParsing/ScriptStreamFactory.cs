using System.Collections.Generic;

namespace CodeParsing
{
    /// <summary>
    /// Splits a script's text into a chain of lexemes: names and keywords (through the keyword
    /// table), numbers, strings, regular expressions, punctuators and comments. The chain ends
    /// with one end lexeme (Kind66).
    /// </summary>
    internal static class ScriptStreamFactory
    {
        // Longest punctuators first, so "===" is not read as "==" and "=".
        private static readonly string[] Punctuators = { ">>>=", "===", "!==", ">>>", "<<=", ">>=", "=>", "==", "!=", "<=", ">=", "&&", "||", "++", "--", "<<", ">>", "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=", "{", "}", "(", ")", "[", "]", ";", ",", ".", "<", ">", "+", "-", "*", "/", "%", "&", "|", "^", "!", "~", "?", ":", "=" };

        private static readonly Dictionary<string, Lexicon.Kind> PunctuatorKinds = new Dictionary<string, Lexicon.Kind>
        {
            { ",", Lexicon.Kind.Kind29 }, { "=", Lexicon.Kind.Kind30 }, { "*=", Lexicon.Kind.Kind31 }, { "/=", Lexicon.Kind.Kind32 },
            { "%=", Lexicon.Kind.Kind33 }, { "+=", Lexicon.Kind.Kind34 }, { "-=", Lexicon.Kind.Kind35 }, { "<<=", Lexicon.Kind.Kind36 },
            { ">>=", Lexicon.Kind.Kind37 }, { ">>>=", Lexicon.Kind.Kind38 }, { "&=", Lexicon.Kind.Kind39 }, { "^=", Lexicon.Kind.Kind40 },
            { "|=", Lexicon.Kind.Kind41 }, { "||", Lexicon.Kind.Kind42 }, { "&&", Lexicon.Kind.Kind43 }, { "|", Lexicon.Kind.Kind44 },
            { "^", Lexicon.Kind.Kind45 }, { "&", Lexicon.Kind.Kind46 }, { "==", Lexicon.Kind.Kind47 }, { "!=", Lexicon.Kind.Kind48 },
            { "===", Lexicon.Kind.Kind49 }, { "!==", Lexicon.Kind.Kind50 }, { "<", Lexicon.Kind.Kind51 }, { ">", Lexicon.Kind.Kind52 },
            { "<=", Lexicon.Kind.Kind53 }, { ">=", Lexicon.Kind.Kind54 }, { "<<", Lexicon.Kind.Kind57 }, { ">>", Lexicon.Kind.Kind58 },
            { ">>>", Lexicon.Kind.Kind59 }, { "+", Lexicon.Kind.Kind60 }, { "-", Lexicon.Kind.Kind61 }, { "*", Lexicon.Kind.Kind62 },
            { "/", Lexicon.Kind.Kind63 }, { "%", Lexicon.Kind.Kind64 }, { "?", Lexicon.Kind.Kind65 }, { ".", Lexicon.Kind.Kind4 },
            { "{", Lexicon.Kind.Kind6 }, { "}", Lexicon.Kind.Kind7 }, { "(", Lexicon.Kind.Kind8 }, { ")", Lexicon.Kind.Kind9 },
            { "[", Lexicon.Kind.Kind10 }, { "]", Lexicon.Kind.Kind11 }, { ";", Lexicon.Kind.Kind12 }, { ":", Lexicon.Kind.Kind13 },
            { "!", Lexicon.Kind.Kind70 }, { "~", Lexicon.Kind.Kind71 }, { "++", Lexicon.Kind.Kind72 }, { "--", Lexicon.Kind.Kind73 },
            { "=>", Lexicon.Kind.Kind74 },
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
                    lexeme = new Lexicon(Lexicon.Kind.Kind66, string.Empty, line, column, pos);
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
                        kind = block ? Lexicon.Kind.Kind68 : Lexicon.Kind.Kind67;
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
                        kind = Lexicon.Kind.Kind0;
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
                        kind = c == '/' ? Lexicon.Kind.Kind2 : Lexicon.Kind.Kind1;
                    }
                    else
                    {
                        string punctuator = null;
                        foreach (string candidate in Punctuators)
                            if (string.CompareOrdinal(text, pos, candidate, 0, candidate.Length) == 0) { punctuator = candidate; break; }
                        // An unknown character stands alone as Kind3, which no rule accepts.
                        pos += punctuator == null ? 1 : punctuator.Length;
                        kind = punctuator == null ? Lexicon.Kind.Kind3 : PunctuatorKinds[punctuator];
                    }
                    lexeme = new Lexicon(kind, text.Substring(start, pos - start), startLine, column, start, name);
                    if (kind != Lexicon.Kind.Kind67 && kind != Lexicon.Kind.Kind68)
                        operandBefore = kind == Lexicon.Kind.Identifier || kind == Lexicon.Kind.Kind0 || kind == Lexicon.Kind.Kind1 || kind == Lexicon.Kind.Kind2
                            || kind == Lexicon.Kind.Kind9 || kind == Lexicon.Kind.Kind11 || kind == Lexicon.Kind.Kind7 || kind == Lexicon.Kind.This;
                }
                if (first == null) first = lexeme; else last.SetNext(lexeme);
                last = lexeme;
                if (lexeme.Type == Lexicon.Kind.Kind66)
                    return first;
            }
        }
    }
}
