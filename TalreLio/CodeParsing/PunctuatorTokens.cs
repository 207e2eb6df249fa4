/*
 * Maps punctuator codes 0 to 9 and 12 to their source text. Every other value gets "unknown",
 * including 10 and 11, which have no constant here.
 */
namespace CodeParsing
{
    internal sealed class PunctuatorTokens
    {
        // Methods

        private PunctuatorTokens()
        {
        }
        // Static

        public static string GetPunctuatorText(int type)
        {
            // For example, code 9 (Semicolon) returns ";" and code 2 (LeftParen) returns "(".
            switch (type)
            {
                case PunctuatorTokens.LeftBrace:
                    return "{";

                case PunctuatorTokens.RightBrace:
                    return "}";

                case PunctuatorTokens.LeftParen:
                    return "(";

                case PunctuatorTokens.RightParen:
                    return ")";

                case PunctuatorTokens.LeftBracket:
                    return "[";

                case PunctuatorTokens.RightBracket:
                    return "]";

                case PunctuatorTokens.Dot:
                    return ".";

                case PunctuatorTokens.Comma:
                    return ",";

                case PunctuatorTokens.Colon:
                    return ":";

                case PunctuatorTokens.Semicolon:
                    return ";";

                case PunctuatorTokens.Unassigned12:
                    return "unknown";
            }

            return "unknown";
        }

        // Fields

        public const int LeftBrace = 0;
        public const int RightBrace = 1;
        public const int LeftParen = 2;
        public const int RightParen = 3;
        public const int LeftBracket = 4;
        public const int RightBracket = 5;
        public const int Dot = 6;
        public const int Comma = 7;
        public const int Colon = 8;
        public const int Semicolon = 9;
        /// <summary>
        /// Unassigned12 skips 10 and 11, and its case returns the same "unknown" as the fallback.
        /// As with every constant here, its value must differ from the others, since each one is a
        /// case label.
        /// </summary>
        public const int Unassigned12 = 12;
    }
}
