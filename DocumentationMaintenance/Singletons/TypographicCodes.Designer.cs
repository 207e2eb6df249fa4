namespace Singletons {
    internal static class TypographicCodes {
        public const int LetterLWithStroke = 321;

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

        public const int ReversedTriplePrime = 8247;

        public const int EnDash = 8211;

        public const int RightDoubleQuotationMark = 8221;

        public const int Bullet = 8226;

        public const int EmDash = 8212;

        public const int HorizontalBar = 8213;

        public const int DoubleVerticalLine = 8214;

        public const int DoubleLowLine = 8215;

        public const int LeftSingleQuotationMark = 8216;

        public const int RightSingleQuotationMark = 8217;

        public const int SingleLowQuotationMark = 8218;

        public const int SingleHighReversedQuotationMark = 8219;

        public const int LeftDoubleQuotationMark = 8220;

        public const int DoubleLowQuotationMark = 8222;

        public const int DoubleDagger = 8225;

        public const int OneDotLeader = 8228;

        public const int TwoDotLeader = 8229;

        public const int BrailleDot1 = 10241;

        public const int BrailleDot2 = 10242;

        public const int BrailleDot3 = 10243;

        public const int BrailleDot4 = 10244;

        public const int BrailleDot5 = 10245;

        public const int TriangularBullet = 8227;

        public const int Ellipsis = 8230;

        public const int HyphenationPoint = 8231;

        public const int LineSeparator = 8232;

        public const int ParagraphSeparator = 8233;

        public const int Prime = 8242;

        public const int ReversedDoublePrime = 8246;

        public const int DoublePrime = 8243;

        public const int TriplePrime = 8244;

        public const int ReversedPrime = 8245;

        public const int Caret = 8248;

        public const int SingleLeftAngleQuotationMark = 8249;

        public const int CharacterTie = 8256;

        public const int Asterism = 8258;

        public const int PerMille = 8240;

        public const int PerTenThousand = 8241;

        public const int DoubleHighReversedQuotationMark = 8223;

        public const int Dagger = 8224;

        public const int HyphenBullet = 8259;

        public const int FractionSlash = 8260;

        public const int LeftSquareBracketWithQuill = 8261;
    }
}
