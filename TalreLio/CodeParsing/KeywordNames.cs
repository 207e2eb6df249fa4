using System;
using System.Collections.Generic;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// The Visual Basic keyword table: a keyword token's value is its index here. The first 133
    /// entries are the reserved words in alphabetical order (EndIf included, REM and Preserve not,
    /// since the lexer reads those as a comment and an identifier); the words later versions of the
    /// language added follow.
    /// </summary>
    internal sealed class KeywordNames : IKeyWord
    {
        private static readonly string[] words =
        {
            "AddHandler", "AddressOf", "Alias", "And", "AndAlso", "As", "Boolean", "ByRef", "Byte", "ByVal",
            "Call", "Case", "Catch", "CBool", "CByte", "CChar", "CDate", "CDbl", "CDec", "Char",
            "CInt", "Class", "CLng", "CObj", "Const", "CShort", "CSng", "CStr", "CType", "Date",
            "Decimal", "Declare", "Default", "Delegate", "Dim", "DirectCast", "Do", "Double", "Each", "Else",
            "ElseIf", "End", "EndIf", "Enum", "Erase", "Error", "Event", "Exit", "False", "Finally",
            "For", "Friend", "Function", "Get", "GetType", "GoSub", "GoTo", "Handles", "If", "Implements",
            "Imports", "In", "Inherits", "Integer", "Interface", "Is", "Let", "Lib", "Like", "Long",
            "Loop", "Me", "Mod", "Module", "MustInherit", "MustOverride", "MyBase", "MyClass", "Namespace", "New",
            "Next", "Not", "Nothing", "NotInheritable", "NotOverridable", "Object", "On", "Option", "Optional", "Or",
            "OrElse", "Overloads", "Overridable", "Overrides", "ParamArray", "Private", "Property", "Protected", "Public", "RaiseEvent",
            "ReadOnly", "ReDim", "RemoveHandler", "Resume", "Return", "Select", "Set", "Shadows", "Shared", "Short",
            "Single", "Static", "Step", "Stop", "String", "Structure", "Sub", "SyncLock", "Then", "Throw",
            "To", "True", "Try", "TypeOf", "Unicode", "Until", "Variant", "When", "While", "With",
            "WithEvents", "WriteOnly", "Xor", "Using", "Partial", "IsNot", "Of", "Operator", "Continue", "CSByte",
            "CUInt", "CULng", "CUShort", "Narrowing", "SByte", "UInteger", "ULong", "UShort", "Widening", "TryCast"
        };

        // Boolean, Byte, Char, Date, Decimal, Double, Integer, Long, Object, Short, Single, String,
        // SByte, UInteger, ULong, UShort.
        private static readonly int[] typeKeywords = { 6, 8, 19, 29, 30, 37, 63, 69, 85, 109, 110, 114, 144, 145, 146, 147 };

        private static readonly Dictionary<string, int> codes = CreateCodes();

        private static Dictionary<string, int> CreateCodes()
        {
            Dictionary<string, int> result = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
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
        /// Visual Basic keywords are not case-sensitive.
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
