/*
 * Repairs one spacing violation around an operator symbol on the line that a violation rule points
 * to. Correct gets the file and region through MapperHelper and reads that line. It takes the
 * symbol from the first quoted text in the rule name and asks FindSymbol for the first candidate
 * column. It then walks the symbol's occurrences, and at the first one needing a change it makes
 * one add or remove edit through ElementDeclarationHelper and returns true. A return of false
 * means no edit was made.
 */
namespace TalreLio.CodeItRight.Plugins.StyleCop.Correct.SpacingRules
{
    using System;
    using App.Support;
    using System.Text.RegularExpressions;
    using TalreLio.CodeItRight.Plugins.StyleCop.Mapper;
    using TalreLio.CodeItRight.Sdk;
    using TalreLio.CodeItRight.Sdk.Core.Exceptions;
    using TalreLio.CodeItRight.Sdk.Core.Reflection;

    [Serializable]
    public sealed class SA1003SymbolsMustBeSpacedCorrectly : SpacingRulesCorrectBase
    {
        /// <summary>
        /// Symbols that need a space on both sides. They are tested before SingleOperators, so +
        /// and - never reach the single-operator rules, which act only on *, &amp; and !.
        /// </summary>
        private static readonly string[] DoubleOperators = new string[] { "+", "-" };
        private static readonly string[] SingleOperators = new string[] { "+", "-", "*", "&", "!" };
        /// <summary>
        /// A symbol is treated as unary when one of these characters sits just before it, or just
        /// before the space in front of it.
        /// </summary>
        private static readonly char[] SurroundingChars = new char[] { '(', '[', '{', ',', '=' };
        private static readonly char[] AfterSingleOpChars = new char[] { '(', '[', '{', ',', '=', ';' };
        /// <summary>
        /// FindSymbol skips an occurrence followed directly by one of these, so in "x += 1" the '+'
        /// followed by '=' is passed over.
        /// </summary>
        private static readonly char[] AfterAndOpChars = new char[] { '(', '[', '{', ',', '=', '&' };
        /// <summary>
        /// Captures the shortest text between the first pair of double quotes in the rule name,
        /// which Correct uses as the symbol.
        /// </summary>
        private static readonly Regex SymbolMessageRegex = new Regex("\"(?<symbol>.*?)\"");
        private const string CorrectAutoOption = "Add/remove space after the operator symbol";
        private const string CorrectDescriptionText = "Add or remove a space after the operator symbol.";

        public SA1003SymbolsMustBeSpacedCorrectly(ViolationRule parentRule)
             : base(parentRule)
        {
        }

        public override string[] AutoCorrectionOptions
        {
            get
            {
                return new string[] { CorrectAutoOption };
            }
        }

        public override string CorrectDescription
        {
            get
            {
                return CorrectDescriptionText;
            }
        }

        public override bool Correct(int correctionOptionIndex)
        {
            if (ParentRule != null)
            {
                IProjectFileInfo file;
                IRegionInfo r;
                MapperHelper.ExtractFileAndRegion(ParentRule, out file, out r);
                if (file != null)
                {
                    IRegionInfo region = r.ToRegionInfo();
                    string text = file.GetLineText(region);
                    Match m = SymbolMessageRegex.Match(ParentRule.Name);
                    if (text != null && m != null)
                    {
                        string symbol = m.Groups["symbol"].Value;
                        if (symbol != null)
                        {
                            // ind is a 1-based column, because FindSymbol adds one to the 0-based
                            // index, so 0 means there is no candidate and the loop does not run.
                            int start = 0, ind = FindSymbol(text, symbol);
                            while (ind > 0)
                            {
                                // end is the 1-based column just after the symbol. For '-' at
                                // column 7 it is 8, and the region is narrowed to these columns
                                // before any edit.
                                int end = ind + symbol.Length;
                                region.StartColumn = ind;
                                region.EndColumn = end;
                                if (end > ind)
                                {
                                    // Binary case: a missing space after the symbol is added
                                    // first, then a missing space before it. When both spaces are
                                    // present, the next occurrence is tried.
                                    if (Array.IndexOf(DoubleOperators, symbol) >= 0)
                                    {
                                        if (ElementDeclarationHelper.IsFollowedBy(text, end, " ") == false)
                                        {
                                            ElementDeclarationHelper.AddSpaceAfter(file, region);
                                            return true;
                                        }
                                        else if (ElementDeclarationHelper.IsPrecededBy(text, ind, " ") == false)
                                        {
                                            ElementDeclarationHelper.AddSpaceBefore(file, region);
                                            return true;
                                        }
                                    }
                                    else if (Array.IndexOf(SingleOperators, symbol) >= 0)
                                    {
                                        if (ElementDeclarationHelper.IsPrecededBy(text, ind, " "))
                                        {
                                            if (SurroundedBySpace(text, ind, 1))
                                            {
                                                ElementDeclarationHelper.RemoveSpaceBefore(file, text, region);
                                                return true;
                                            }
                                        }

                                        // A space after the symbol is dropped unless the character
                                        // after that space is in AfterSingleOpChars.
                                        if (ElementDeclarationHelper.IsFollowedBy(text, end, " "))
                                        {
                                            if (IsAfterSpecialChar(text, end - 1, 1) == false)
                                            {
                                                ElementDeclarationHelper.RemoveRegionOnly(file, region);
                                                return true;
                                            }
                                        }

                                        // With nothing to remove, a space is added before the
                                        // symbol unless the character right before it is an
                                        // opening bracket, comma or '='.
                                        if (SurroundedBySpace(text, ind, 0) == false)
                                        {
                                            ElementDeclarationHelper.AddSpaceBefore(file, region);
                                            return true;
                                        }
                                    }
                                }
                                else
                                {
                                    throw new CirCorrectException("Internal error - The keyword not found.");
                                }
                                // Later occurrences come from a plain IndexOf starting one column
                                // past the symbol's end, without FindSymbol's filter. A result of
                                // -1 becomes 0 and ends the loop.
                                start = end + 1;
                                ind = text.IndexOf(symbol, start) + 1;
                            }
                        }
                    }
                }
                else
                {
                    throw new CirCorrectException("Internal error - The element location not found.");
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the 1-based column of the first occurrence not directly followed by a character
        /// in AfterAndOpChars, or 0 when there is none. In "a = b - c" the '-' is at index 6 and
        /// followed by a space, so it returns 7.
        /// </summary>
        private int FindSymbol(string text, string symbol)
        {
            int begin = 0;
            begin = text.IndexOf(symbol, begin);
            // A symbol at the end of the line has no following character, so a space is assumed,
            // which stops the skip loop.
            char c = begin >= 0 && begin + symbol.Length < text.Length ? text[begin + symbol.Length] : ' ';
            while (begin >= 0 && begin + 1 < text.Length && Array.IndexOf(AfterAndOpChars, c) >= 0)
            {
                if (begin + symbol.Length + 1 >= text.Length)
                {
                    break;
                }
                begin = text.IndexOf(symbol, begin + symbol.Length + 1);
                c = begin >= 0 && begin + symbol.Length < text.Length ? text[begin + symbol.Length] : ' ';
            }

            return begin + 1;
        }

        /// <summary>
        /// Checks the character (2 + space) places before the 1-based index, which is the one right
        /// before the symbol for space 0 or before a single space for space 1. For "x = -y", ind 5
        /// and space 1 read text[2], which is '=', so the result is true.
        /// </summary>
        private bool SurroundedBySpace(string text, int index, int space)
        {
            if (index > 1 + space)
            {
                char firstChar = text[index - (2 + space)];
                if (Array.IndexOf(SurroundingChars, firstChar) >= 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads text[index + space]; called with end - 1 and 1, this is the character after the
        /// space that follows the symbol. The result is false when that position is the last
        /// character or beyond.
        /// </summary>
        private bool IsAfterSpecialChar(string text, int index, int space)
        {
            if (index + space < text.Length-1)
            {
                char firstChar = text[index + space];
                if (Array.IndexOf(AfterSingleOpChars, firstChar) >= 0)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
