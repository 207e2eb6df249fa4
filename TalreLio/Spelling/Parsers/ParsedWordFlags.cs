/*
 * Bit flags marking where a parsed word occurred and what traits it has.
 */
using System;

namespace TalreLio.Spelling.Parsers
{
    [Flags]
    public enum ParsedWordFlags
    {
        /// <summary>
        /// Zero, meaning no flag is set.
        /// </summary>
        Default = 0,
        InComment = 1,
        InStringLiteral = 2,
        InXmlComment = 4,
        InXmlTag = 8,
        InXmlContent = 16,
        InSourceSymbol = 32,
        EmailAddress = 64,
        Url = 128,
        DoNotBreak = 256,
        HasApostrophe = 512
    }
}
