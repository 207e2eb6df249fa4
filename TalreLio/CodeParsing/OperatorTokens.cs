/*
 * Maps the integer operator codes defined as constants here to their source text, so a parsed
 * operator token can be printed. The class holds only constants and one static lookup, and its
 * private constructor keeps it from being instantiated. Codes with no listed text get the string
 * "unknown", including Unassigned37, Unassigned38 and any value outside 0 to 38.
 */
namespace CodeParsing
{
    internal sealed class OperatorTokens
    {
        // Methods

        private OperatorTokens()
        {
        }
        // Static

        public static string GetOperatorText(int type)
        {
            // The switch covers codes 0 through 37 one by one. For example,
            // GetOperatorText(OperatorTokens.ShiftLeftAssign), which is 32, returns "<<=", while
            // 38 or -1 reach the final return.
            switch (type)
            {
                case OperatorTokens.Plus:
                    return "+";

                case OperatorTokens.Minus:
                    return "-";

                case OperatorTokens.Star:
                    return "*";

                case OperatorTokens.Slash:
                    return "/";

                case OperatorTokens.Percent:
                    return "%";

                case OperatorTokens.Ampersand:
                    return "&";

                case OperatorTokens.Pipe:
                    return "|";

                case OperatorTokens.Caret:
                    return "^";

                case OperatorTokens.Bang:
                    return "!";

                case OperatorTokens.Tilde:
                    return "~";

                case OperatorTokens.Assign:
                    return "=";

                case OperatorTokens.LessThan:
                    return "<";

                case OperatorTokens.GreaterThan:
                    return ">";

                case OperatorTokens.Question:
                    return "?";

                // Two-character operators start at 14, and their codes are not built from the
                // codes of their characters: "++" is 14 while "+" is 0.
                case OperatorTokens.Increment:
                    return "++";

                case OperatorTokens.Decrement:
                    return "--";

                case OperatorTokens.LogicalAnd:
                    return "&&";

                case OperatorTokens.LogicalOr:
                    return "||";

                case OperatorTokens.ShiftLeft:
                    return "<<";

                case OperatorTokens.ShiftRight:
                    return ">>";

                // Equal "==" is code 20 and is separate from Assign "=" at code 10.
                case OperatorTokens.Equal:
                    return "==";

                case OperatorTokens.NotEqual:
                    return "!=";

                case OperatorTokens.LessOrEqual:
                    return "<=";

                case OperatorTokens.GreaterOrEqual:
                    return ">=";

                // The lexer gives codes 24 and 25 to "+=" and "-=".
                case OperatorTokens.PlusGreater:
                    return "+=";

                case OperatorTokens.MinusLess:
                    return "-=";

                case OperatorTokens.StarAssign:
                    return "*=";

                case OperatorTokens.SlashAssign:
                    return "/=";

                case OperatorTokens.PercentAssign:
                    return "%=";

                case OperatorTokens.AmpersandAssign:
                    return "&=";

                case OperatorTokens.PipeAssign:
                    return "|=";

                case OperatorTokens.CaretAssign:
                    return "^=";

                case OperatorTokens.ShiftLeftAssign:
                    return "<<=";

                case OperatorTokens.ShiftRightAssign:
                    return ">>=";

                case OperatorTokens.Arrow:
                    return "->";

                case OperatorTokens.DoubleColon:
                    return "::";

                case OperatorTokens.NullCoalesce:
                    return "??";

                // Unassigned37 has its own case, but it gives the same result as the fallback
                // below.
                case OperatorTokens.Unassigned37:
                    return "unknown";
            }

            // Unassigned38 and every code without a case end up here, so a caller cannot tell an
            // unmapped code from Unassigned37.
            return "unknown";
        }

        // Fields

        public const int Plus = 0;
        /// <summary>
        /// Values must stay distinct, because each constant is a case label in GetOperatorText and
        /// duplicate case labels do not compile. The switch reads the codes directly, so
        /// renumbering one changes the text for every stored code of that value.
        /// </summary>
        public const int Minus = 1;
        public const int Star = 2;
        public const int Slash = 3;
        public const int Percent = 4;
        public const int Ampersand = 5;
        public const int Pipe = 6;
        public const int Caret = 7;
        public const int Bang = 8;
        public const int Tilde = 9;
        public const int Assign = 10;
        public const int LessThan = 11;
        public const int GreaterThan = 12;
        public const int Question = 13;
        public const int Increment = 14;
        public const int Decrement = 15;
        public const int LogicalAnd = 16;
        public const int LogicalOr = 17;
        public const int ShiftLeft = 18;
        public const int ShiftRight = 19;
        public const int Equal = 20;
        public const int NotEqual = 21;
        public const int LessOrEqual = 22;
        public const int GreaterOrEqual = 23;
        public const int PlusGreater = 24;
        public const int MinusLess = 25;
        public const int StarAssign = 26;
        public const int SlashAssign = 27;
        public const int PercentAssign = 28;
        public const int AmpersandAssign = 29;
        public const int PipeAssign = 30;
        public const int CaretAssign = 31;
        public const int ShiftLeftAssign = 32;
        public const int ShiftRightAssign = 33;
        public const int Arrow = 34;
        public const int DoubleColon = 35;
        public const int NullCoalesce = 36;
        /// <summary>
        /// Unassigned37 and Unassigned38 take the two codes after NullCoalesce.
        /// </summary>
        public const int Unassigned37 = 37;
        public const int Unassigned38 = 38;
    }
}
