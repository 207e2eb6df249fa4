/*
 * Holds decimal Unicode code points as int constants so other code can name typographic characters
 * instead of repeating bare numbers. The class has no methods or state. Because the members are
 * const, their values are compiled into each place that uses them. Every value is below 65536, so
 * each fits in a single UTF-16 char after a cast.
 */
namespace DocumentationMaintenance
{
    /// <summary>
    /// Character codes of typographic punctuation and spacing characters.
    /// </summary>
    internal static class PunctuationCodes
    {
        /// <summary>
        /// 321 is U+0141, the only entry outside the General Punctuation and Braille ranges used
        /// below.
        /// </summary>
        public const int CapitalLWithStroke = 321;
        /// <summary>
        /// The space constants from 8193 to 8201 are U+2001 through U+2009, in code order.
        /// </summary>
        public const int EmQuad = 8193;
        public const int EnSpace = 8194;
        public const int EmSpace = 8195;
        public const int ThreePerEmSpace = 8196;
        public const int FourPerEmSpace = 8197;
        public const int SixPerEmSpace = 8198;
        public const int FigureSpace = 8199;
        public const int PunctuationSpace = 8200;
        public const int ThinSpace = 8201;
        public const int Hyphen = 8208;
        public const int NonBreakingHyphen = 8209;
        public const int FigureDash = 8210;
        /// <summary>
        /// Declaration order does not follow code order, so find entries by name. For example, this
        /// one (U+2037) sits among the dashes.
        /// </summary>
        public const int ReversedTriplePrime = 8247;
        public const int EnDash = 8211;
        public const int RightDoubleQuote = 8221;
        public const int Bullet = 8226;
        public const int EmDash = 8212;
        public const int HorizontalBar = 8213;
        public const int DoubleVerticalLine = 8214;
        public const int DoubleLowLine = 8215;
        public const int LeftSingleQuote = 8216;
        public const int RightSingleQuote = 8217;
        public const int SingleLowQuote = 8218;
        public const int SingleHighReversedQuote = 8219;
        public const int LeftDoubleQuote = 8220;
        public const int DoubleLowQuote = 8222;
        public const int DoubleDagger = 8225;
        public const int OneDotLeader = 8228;
        public const int TwoDotLeader = 8229;
        /// <summary>
        /// Braille patterns start at 10240 (U+2800), and each raised dot adds one bit: dot1=1,
        /// dot2=2, dot3=4. So 10243 = 10240+1+2 gives dots 1 and 2, and 10245 = 10240+1+4 gives
        /// dots 1 and 3.
        /// </summary>
        public const int BrailleDot1 = 10241;
        public const int BrailleDot2 = 10242;
        public const int BrailleDot12 = 10243;
        public const int BrailleDot3 = 10244;
        public const int BrailleDot13 = 10245;
        public const int TriangularBullet = 8227;
        public const int Ellipsis = 8230;
        public const int HyphenationPoint = 8231;
        /// <summary>
        /// U+2028 and U+2029 count as whitespace to char.IsWhiteSpace.
        /// </summary>
        public const int LineSeparator = 8232;
        public const int ParagraphSeparator = 8233;
        public const int Prime = 8242;
        public const int ReversedDoublePrime = 8246;
        public const int DoublePrime = 8243;
        public const int TriplePrime = 8244;
        public const int ReversedPrime = 8245;
        public const int Caret = 8248;
        public const int SingleLeftAngleQuote = 8249;
        public const int CharacterTie = 8256;
        public const int Asterism = 8258;
        public const int PerMille = 8240;
        public const int PerTenThousand = 8241;
        public const int DoubleHighReversedQuote = 8223;
        public const int Dagger = 8224;
        public const int HyphenBullet = 8259;
        public const int FractionSlash = 8260;
        /// <summary>
        /// 8261 is U+2045, the highest General Punctuation code here.
        /// </summary>
        public const int LeftBracketWithQuill = 8261;
    }
}
