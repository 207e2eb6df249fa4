using System;

namespace TalreLio.CodeObjectModel.Reflection
{
    /// <summary>
    /// Languages a parser, a rule or a profile applies to; a set may name several.
    /// </summary>
    [Flags]
    public enum Languages
    {
        None = 0,
        CSharp = 1 << 0,
        VisualBasic = 1 << 1,
        Cpp = 1 << 2,
        FSharp = 1 << 3,
        JavaScript = 1 << 4,
        TypeScript = 1 << 5,
        Xaml = 1 << 6,
        Xml = 1 << 7,
        Html = 1 << 8,
        AspNet = 1 << 9,
        Unity = 1 << 10,
        /// <summary>C# inside web pages.</summary>
        CSharpWeb = 1 << 11,
        C = 1 << 12,
        Other = 1 << 13,
        Independent = 1 << 14,
        Enhanced = 1 << 15,
        Ambience = 1 << 16,
        /// <summary>The .NET languages.</summary>
        DotNet = CSharp | VisualBasic,
        /// <summary>Every language.</summary>
        All = CSharp | VisualBasic | Cpp | FSharp | JavaScript | TypeScript | Xaml | Xml | Html | AspNet | Unity | CSharpWeb | C | Other | Independent,
        /// <summary>The rule designer's language list names these so: its "Any" box and Visual Basic.</summary>
        Any = All,
        VBNET = VisualBasic
    }
}
