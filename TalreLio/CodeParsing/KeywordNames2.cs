using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// The C# keyword table: a keyword token's value is its index here. The codes are the ones the
    /// parser's shared keyword tokens (Token2.KeywordN), its modifier switch and its literal checks
    /// (true 7, false 8, null 75) use. Contextual words (get, set, add, remove, partial, where,
    /// yield, async, await, global, alias) are not in it: the lexer hands them on as identifiers.
    /// </summary>
    internal sealed class KeywordNames2 : IKeyWord
    {
        private static readonly string[] words =
        {
            "this", "base", "as", "is", "new", "typeof", "sizeof", "true", "false", "stackalloc",
            "else", "if", "switch", "case", "do", "for", "foreach", "in", "while", "break",
            "continue", "default", "goto", "return", "try", "throw", "catch", "finally", "checked", "unchecked",
            "fixed", "unsafe", "bool", "byte", "char", "decimal", "double", "enum", "float", "int",
            "long", "sbyte", "short", "struct", "uint", "ulong", "ushort", "class", "interface", "delegate",
            "object", "void", "string", "implicit", "explicit", "operator", "params", "ref", "out", "abstract",
            "const", "event", "extern", "sealed", "virtual", "override", "static", "readonly", "private", "protected",
            "internal", "public", "namespace", "using", "lock", "null", "volatile"
        };

        // The built-in type keywords a declaration may start with (string, 52, among them: an
        // expression such as string.Format(...) starts with it as with int.Parse(...)).
        private static readonly int[] typeKeywords = { 32, 33, 34, 35, 36, 38, 39, 40, 41, 42, 44, 45, 46, 50, 51, 52 };

        private static readonly Dictionary<string, int> codes = CreateCodes();

        private static Dictionary<string, int> CreateCodes()
        {
            Dictionary<string, int> result = new Dictionary<string, int>(StringComparer.Ordinal);
            for (int i = 0; i < words.Length; i++)
            {
                result[words[i]] = i;
            }
            return result;
        }

        /// <summary>
        /// The text of a keyword code; an unknown code gives an empty string.
        /// </summary>
        public static string GetKeywordText(int code)
        {
            return code >= 0 && code < words.Length ? words[code] : string.Empty;
        }

        /// <summary>
        /// The name a built-in type keyword's type is written with in C#: the keyword itself (int
        /// stays int, which the parser's GetFullTypeName makes System.Int32 and the code generator
        /// writes back as int); any other word is given back unchanged.
        /// </summary>
        public static string GetTypeName(string keyword)
        {
            return keyword;
        }

        /// <summary>
        /// C# keywords are case-sensitive.
        /// </summary>
        public bool IsKeyWord(string word)
        {
            return word != null && codes.ContainsKey(word);
        }

        public int GetKeyWord(string word)
        {
            int code;
            return word != null && codes.TryGetValue(word, out code) ? code : -1;
        }

        public bool IsType(int word)
        {
            return Array.IndexOf(typeKeywords, word) >= 0;
        }

        public void Clear()
        {
        }
    }
}
