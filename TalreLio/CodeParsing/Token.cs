/*
 * Defines the token the lexer produces: a numeric kind and a value, plus a source region and
 * original text when built with position data. The shared static tokens made with the short
 * constructor act as patterns. Equals matches kind first and then compares values by a rule that
 * depends on the kind. ToString and GetTokenValueString turn keyword, operator and separator codes
 * into text through KeywordNames, OperatorKind and PunctuatorKind. IsLiteral and GetLiteralType
 * sort literal kinds and a few keyword codes into literal categories.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
    /// <summary>
    /// The constructors write the inherited fields tokenType, tokenValue, tokenRegion and
    /// originalText. Equals, IsLiteral, ToString and GetLiteralType read the token back through
    /// Type and Value. The value's boxed type must fit its kind, because every switch below unboxes
    /// it with a direct cast.
    /// </summary>
    internal sealed class Token : TokenBase
    {
        /// <summary>
        /// These are the kind codes stored in tokenType. The switches below also handle the bare
        /// codes 11, 14 and 15, which have no named constant here.
        /// </summary>
        private const int CommentType = 0;
        private const int IdentifierType = 1;
        private const int KeywordType = 2;
        private const int OperatorType = 3;
        private const int SeparatorType = 4;
        private const int StringType = 5;
        private const int CharType = 6;
        private const int IntegerType = 7;
        private const int LongType = 8;
        private const int DoubleType = 9;
        private const int DecimalType = 10;
        private const int EolType = 12;
        private const int EofType = 13;

        /// <summary>
        /// This short form sets no source region and no originalText. It is used for the shared
        /// static tokens, which serve as patterns for Equals comparisons, not as positioned tokens.
        /// </summary>
        public Token(int type, object value)
        {
            tokenType = type;
            tokenValue = value;
        }

        /// <summary>
        /// Full constructor for a token read from source. It takes the kind, the value, the start
        /// line and column, the end line and column, and the index and length of the span.
        /// </summary>
        public Token(int type, object value, int line, int column, int endLine, int endColumn, int index, int length)
        {
            tokenType = type;
            tokenValue = value;
            // SimpleRegion receives its arguments as column, line, endLine, index, endColumn,
            // length, which is not the order of this constructor's parameters. Keep that mapping
            // intact when changing either signature.
            tokenRegion = new SimpleRegion(column, line, endLine, index, endColumn, length);

            // originalText is filled only when there is a value, because GetTokenValueString
            // calls ToString on it in the default case and would throw on null.
            if (value != null)
                originalText = GetTokenValueString();
        }

        /// <summary>
        /// The chained constructor runs first and may set originalText from the value. The
        /// explicit valueMetadata then overwrites it, even when it is null.
        /// </summary>
        public Token(int type, object value, int line, int column, int endLine, int endColumn, int index, int length, string valueMetadata) :
             this(type, value, line, column, endLine, endColumn, index, length)
        {
            originalText = valueMetadata;
        }

        /// <summary>
        /// Operator patterns. Each holds a boxed int code, so Equals unboxes the other token's
        /// value as int when kinds match. Like every pattern here, they carry no region and no
        /// originalText.
        /// </summary>
        public static readonly Token OperatorCode0 = new Token(OperatorType, 0);
        public static readonly Token OperatorCode1 = new Token(OperatorType, 1);
        public static readonly Token OperatorCode2 = new Token(OperatorType, 2);
        public static readonly Token OperatorCode3 = new Token(OperatorType, 3);
        public static readonly Token OperatorCode5 = new Token(OperatorType, 5);
        public static readonly Token OperatorCode6 = new Token(OperatorType, 6);
        public static readonly Token OperatorCode7 = new Token(OperatorType, 7);
        public static readonly Token OperatorCode8 = new Token(OperatorType, 8);
        public static readonly Token OperatorCode9 = new Token(OperatorType, 9);
        public static readonly Token OperatorCode10 = new Token(OperatorType, 10);
        public static readonly Token OperatorCode11 = new Token(OperatorType, 11);
        public static readonly Token OperatorCode12 = new Token(OperatorType, 12);
        public static readonly Token OperatorCode13 = new Token(OperatorType, 13);
        public static readonly Token OperatorCode14 = new Token(OperatorType, 14);
        public static readonly Token OperatorCode16 = new Token(OperatorType, 16);
        public static readonly Token OperatorCode17 = new Token(OperatorType, 17);
        public static readonly Token OperatorCode18 = new Token(OperatorType, 18);
        public static readonly Token OperatorCode19 = new Token(OperatorType, 19);
        public static readonly Token OperatorCode20 = new Token(OperatorType, 20);
        public static readonly Token OperatorCode33 = new Token(OperatorType, 33);
        public static readonly Token OperatorCode31 = new Token(OperatorType, 31);
        public static readonly Token OperatorCode32 = new Token(OperatorType, 32);

        /// <summary>
        /// Separator patterns, compared by int code like the operator ones. A lexed SeparatorType
        /// token with value 3 equals SeparatorCode3 and no other separator pattern.
        /// </summary>
        public static readonly Token SeparatorCode0 = new Token(SeparatorType, 0);
        public static readonly Token SeparatorCode1 = new Token(SeparatorType, 1);
        public static readonly Token SeparatorCode2 = new Token(SeparatorType, 2);
        public static readonly Token SeparatorCode3 = new Token(SeparatorType, 3);
        public static readonly Token SeparatorCode4 = new Token(SeparatorType, 4);
        public static readonly Token SeparatorCode5 = new Token(SeparatorType, 5);
        public static readonly Token SeparatorCode6 = new Token(SeparatorType, 6);
        public static readonly Token SeparatorCode9 = new Token(SeparatorType, 9);

        /// <summary>
        /// Keyword patterns. Equals checks only the kind and the int code. For example, a lexed
        /// token with kind 2 and value 5 equals KeywordCode5 and not KeywordCode4, whatever its
        /// position or originalText.
        /// </summary>
        public static readonly Token KeywordCode0 = new Token(KeywordType, 0);
        public static readonly Token KeywordCode2 = new Token(KeywordType, 2);
        public static readonly Token KeywordCode3 = new Token(KeywordType, 3);
        public static readonly Token KeywordCode5 = new Token(KeywordType, 5);
        public static readonly Token KeywordCode10 = new Token(KeywordType, 10);
        public static readonly Token KeywordCode11 = new Token(KeywordType, 11);
        public static readonly Token KeywordCode12 = new Token(KeywordType, 12);
        public static readonly Token KeywordCode13 = new Token(KeywordType, 13);
        public static readonly Token KeywordCode14 = new Token(KeywordType, 14);
        public static readonly Token KeywordCode15 = new Token(KeywordType, 15);
        public static readonly Token KeywordCode16 = new Token(KeywordType, 16);
        public static readonly Token KeywordCode17 = new Token(KeywordType, 17);
        public static readonly Token KeywordCode18 = new Token(KeywordType, 18);
        public static readonly Token KeywordCode20 = new Token(KeywordType, 20);
        public static readonly Token KeywordCode21 = new Token(KeywordType, 21);
        public static readonly Token KeywordCode22 = new Token(KeywordType, 22);
        public static readonly Token KeywordCode23 = new Token(KeywordType, 23);
        public static readonly Token KeywordCode24 = new Token(KeywordType, 24);
        public static readonly Token KeywordCode25 = new Token(KeywordType, 25);
        public static readonly Token KeywordCode26 = new Token(KeywordType, 26);
        public static readonly Token KeywordCode27 = new Token(KeywordType, 27);
        public static readonly Token KeywordCode28 = new Token(KeywordType, 28);
        public static readonly Token KeywordCode31 = new Token(KeywordType, 31);
        public static readonly Token KeywordCode33 = new Token(KeywordType, 33);
        public static readonly Token KeywordCode34 = new Token(KeywordType, 34);
        public static readonly Token KeywordCode35 = new Token(KeywordType, 35);
        public static readonly Token KeywordCode36 = new Token(KeywordType, 36);
        public static readonly Token KeywordCode38 = new Token(KeywordType, 38);
        public static readonly Token KeywordCode39 = new Token(KeywordType, 39);
        public static readonly Token KeywordCode40 = new Token(KeywordType, 40);
        public static readonly Token KeywordCode41 = new Token(KeywordType, 41);
        public static readonly Token KeywordCode43 = new Token(KeywordType, 43);
        public static readonly Token KeywordCode44 = new Token(KeywordType, 44);
        public static readonly Token KeywordCode45 = new Token(KeywordType, 45);
        public static readonly Token KeywordCode46 = new Token(KeywordType, 46);
        public static readonly Token KeywordCode47 = new Token(KeywordType, 47);
        public static readonly Token KeywordCode48 = new Token(KeywordType, 48);
        public static readonly Token KeywordCode49 = new Token(KeywordType, 49);
        public static readonly Token KeywordCode50 = new Token(KeywordType, 50);
        public static readonly Token KeywordCode52 = new Token(KeywordType, 52);
        public static readonly Token KeywordCode53 = new Token(KeywordType, 53);
        public static readonly Token KeywordCode56 = new Token(KeywordType, 56);
        public static readonly Token KeywordCode57 = new Token(KeywordType, 57);
        public static readonly Token KeywordCode58 = new Token(KeywordType, 58);
        public static readonly Token KeywordCode59 = new Token(KeywordType, 59);
        public static readonly Token KeywordCode60 = new Token(KeywordType, 60);
        public static readonly Token KeywordCode61 = new Token(KeywordType, 61);
        public static readonly Token KeywordCode62 = new Token(KeywordType, 62);
        public static readonly Token KeywordCode64 = new Token(KeywordType, 64);
        public static readonly Token KeywordCode65 = new Token(KeywordType, 65);
        public static readonly Token KeywordCode66 = new Token(KeywordType, 66);
        public static readonly Token KeywordCode67 = new Token(KeywordType, 67);
        public static readonly Token KeywordCode68 = new Token(KeywordType, 68);
        public static readonly Token KeywordCode70 = new Token(KeywordType, 70);
        public static readonly Token KeywordCode71 = new Token(KeywordType, 71);
        public static readonly Token KeywordCode73 = new Token(KeywordType, 73);
        public static readonly Token KeywordCode76 = new Token(KeywordType, 76);
        public static readonly Token KeywordCode77 = new Token(KeywordType, 77);
        public static readonly Token KeywordCode78 = new Token(KeywordType, 78);
        public static readonly Token KeywordCode79 = new Token(KeywordType, 79);
        public static readonly Token KeywordCode80 = new Token(KeywordType, 80);
        public static readonly Token KeywordCode81 = new Token(KeywordType, 81);
        public static readonly Token KeywordCode86 = new Token(KeywordType, 86);
        public static readonly Token KeywordCode87 = new Token(KeywordType, 87);
        public static readonly Token KeywordCode89 = new Token(KeywordType, 89);
        public static readonly Token KeywordCode90 = new Token(KeywordType, 90);
        public static readonly Token KeywordCode96 = new Token(KeywordType, 96);
        public static readonly Token KeywordCode99 = new Token(KeywordType, 99);
        public static readonly Token KeywordCode101 = new Token(KeywordType, 101);
        public static readonly Token KeywordCode102 = new Token(KeywordType, 102);
        public static readonly Token KeywordCode103 = new Token(KeywordType, 103);
        public static readonly Token KeywordCode104 = new Token(KeywordType, 104);
        public static readonly Token KeywordCode105 = new Token(KeywordType, 105);
        public static readonly Token KeywordCode106 = new Token(KeywordType, 106);
        public static readonly Token KeywordCode111 = new Token(KeywordType, 111);
        public static readonly Token KeywordCode112 = new Token(KeywordType, 112);
        public static readonly Token KeywordCode115 = new Token(KeywordType, 115);
        public static readonly Token KeywordCode116 = new Token(KeywordType, 116);
        public static readonly Token KeywordCode117 = new Token(KeywordType, 117);
        public static readonly Token KeywordCode118 = new Token(KeywordType, 118);
        public static readonly Token KeywordCode119 = new Token(KeywordType, 119);
        public static readonly Token KeywordCode120 = new Token(KeywordType, 120);
        public static readonly Token KeywordCode121 = new Token(KeywordType, 121);
        public static readonly Token KeywordCode122 = new Token(KeywordType, 122);
        public static readonly Token KeywordCode123 = new Token(KeywordType, 123);
        public static readonly Token KeywordCode124 = new Token(KeywordType, 124);
        public static readonly Token KeywordCode127 = new Token(KeywordType, 127);
        public static readonly Token KeywordCode128 = new Token(KeywordType, 128);
        public static readonly Token KeywordCode129 = new Token(KeywordType, 129);
        public static readonly Token KeywordCode132 = new Token(KeywordType, 132);
        public static readonly Token KeywordCode4 = new Token(KeywordType, 4);
        public static readonly Token KeywordCode1 = new Token(KeywordType, 1);
        public static readonly Token KeywordCode54 = new Token(KeywordType, 54);
        public static readonly Token KeywordCode72 = new Token(KeywordType, 72);
        public static readonly Token KeywordCode133 = new Token(KeywordType, 133);
        public static readonly Token KeywordCode134 = new Token(KeywordType, 134);
        public static readonly Token KeywordCode135 = new Token(KeywordType, 135);
        public static readonly Token KeywordCode136 = new Token(KeywordType, 136);
        public static readonly Token KeywordCode137 = new Token(KeywordType, 137);
        public static readonly Token KeywordCode138 = new Token(KeywordType, 138);
        public static readonly Token KeywordCode139 = new Token(KeywordType, 139);
        public static readonly Token KeywordCode140 = new Token(KeywordType, 140);
        public static readonly Token KeywordCode141 = new Token(KeywordType, 141);
        public static readonly Token KeywordCode142 = new Token(KeywordType, 142);
        public static readonly Token KeywordCode143 = new Token(KeywordType, 143);
        public static readonly Token KeywordCode148 = new Token(KeywordType, 148);
        public static readonly Token KeywordCode149 = new Token(KeywordType, 149);

        /// <summary>
        /// Identifier patterns hold strings and are compared with ordinal ignore-case rules. A
        /// lexed identifier spelled "custom" or "CUSTOM" therefore equals CustomIdentifier.
        /// </summary>
        public static readonly Token CustomIdentifier = new Token(IdentifierType, "Custom");
        /// <summary>
        /// More separator patterns, matched by int code exactly like SeparatorCode0 to
        /// SeparatorCode9.
        /// </summary>
        public static readonly Token SeparatorCode12 = new Token(SeparatorType, 12);
        public static readonly Token SeparatorCode13 = new Token(SeparatorType, 13);
        public static readonly Token SeparatorCode14 = new Token(SeparatorType, 14);

        /// <summary>
        /// Identifier patterns matched case-insensitively, as with CustomIdentifier. A lexed
        /// identifier "await" equals AwaitIdentifier, but a keyword token never does, because the
        /// kinds differ.
        /// </summary>
        public static readonly Token AsyncIdentifier = new Token(IdentifierType, "Async");
        public static readonly Token AwaitIdentifier = new Token(IdentifierType, "Await");
        public static readonly Token YieldIdentifier = new Token(IdentifierType, "Yield");
        public static readonly Token GlobalIdentifier = new Token(IdentifierType, "Global");
        public static readonly Token PreserveIdentifier = new Token(IdentifierType, "Preserve");

        /// <summary>
        /// These tokens use kind 14, which has no named constant and no text in GetTypeName.
        /// ToString returns "unknown" for them.
        /// </summary>
        /// <summary>
        /// The end-of-file pattern; all EOF tokens are equal, so this matches the lexer's last token.
        /// </summary>
        public static readonly Token EndOfFile = new Token(EofType, null);

        /// <summary>
        /// Kind-14 patterns hold char values, and Equals compares them by char. A lexed kind-14
        /// token holding '$' equals DollarChar. A kind-14 token whose value is not a boxed char
        /// would throw InvalidCastException when unboxed.
        /// </summary>
        public static readonly Token DollarChar = new Token(14, '$');
        public static readonly Token OpenBraceChar = new Token(14, '{');
        public static readonly Token CloseBraceChar = new Token(14, '}');

        /// <summary>
        /// Returns false for null. Returns false for a kind mismatch before any cast, so the value
        /// casts only run when both tokens share a kind. Within a kind, both values must be boxed
        /// as the exact type the case expects. An IntegerType token holding a boxed long throws
        /// InvalidCastException instead of comparing. Region and originalText never take part, so a
        /// positioned token can equal an unpositioned pattern.
        /// </summary>
        public override bool Equals(IToken t)
        {
            if (t == null) return false;

            // This kind check is what lets the code switch on t.Type alone. Past this line, both
            // tokens have the same kind.
            if (t.Type != Type) return false;

            switch (t.Type)
            {
                case CommentType:
                case IdentifierType:
                case StringType:
                    // Comments, identifiers and strings compare as text, ordinal and ignoring
                    // case. Two null strings count as equal, and a null against a non-null string
                    // does not.
                    return string.Compare((string)t.Value, (string)Value, StringComparison.OrdinalIgnoreCase) == 0;
                case KeywordType:
                    // Keyword, operator and separator codes compare as unboxed ints. The three
                    // separate cases behave the same.
                    return (int)t.Value == (int)Value;
                case OperatorType:
                    return (int)t.Value == (int)Value;
                case SeparatorType:
                    return (int)t.Value == (int)Value;
                case CharType:
                    // Char literals compare by exact char, so case matters here, unlike the string
                    // kinds.
                    return (char)t.Value == (char)Value;
                case IntegerType:
                    return (int)t.Value == (int)Value;
                case LongType:
                    return (long)t.Value == (long)Value;
                case DoubleType:
                    // Double comparison uses ==. Two NaN literals are not equal, while 0.0 and
                    // -0.0 are.
                    return (double)t.Value == (double)Value;
                case DecimalType:
                    return (decimal)t.Value == (decimal)Value;
                case EofType:
                    // Any two end-of-file tokens are equal, whatever their values hold, so the
                    // null value of EndOfFile is never cast.
                    return true;
                case 14:
                    // Kind 14 compares by char, the same as CharType.
                    return (char)t.Value == (char)Value;
                case 15:
                    // Kind 15 never equals anything, not even another kind-15 token or the same
                    // instance.
                    return false;
                default:
                    // Kinds with no case here, such as EolType and 11, end in this
                    // ParserException. Equals does not return a value for them.
                    throw new ParserException("error: unknown type");
            }
        }

        /// <summary>
        /// Returns true for the six literal kinds and for kind 11. Keyword tokens count as literals
        /// only for the listed codes. No other kind is a literal.
        /// </summary>
        public override bool IsLiteral()
        {
            switch (Type)
            {
                case StringType:
                case CharType:
                case IntegerType:
                case LongType:
                case DoubleType:
                case DecimalType:
                case 11:
                    return true;
                case KeywordType:
                    // Keyword values are unboxed as int, so a keyword token must hold a boxed int
                    // code.
                    int val = (int)Value;
                    // This list is wider than the codes GetLiteralType recognises. Codes 109, 8
                    // and 144 to 147 pass here but get LiteralType.Unknown there, so callers
                    // relying on both should check each.
                    if (val == 121 || val == 48 || val == 109 ||
                        val == 8 || val == 144 || val == 145 ||
                        val == 146 || val == 147 || val == 82)
                        return true;
                    return false;
                default: return false;
            }
        }

        /// <summary>
        /// Value-bearing kinds print their value directly. Code kinds are translated to text, and
        /// EOF prints "EOF". EolType, kind 14 and any other kind fall to "unknown", even though
        /// GetTypeName names EolType "eol".
        /// </summary>
        public override string ToString()
        {
            switch (Type)
            {
                case CommentType:
                case IdentifierType:
                case StringType:
                case CharType:
                case IntegerType:
                case LongType:
                case DoubleType:
                case DecimalType:
                case 11:
                    // Value.ToString throws NullReferenceException if Value is null. Double and
                    // decimal values use the current culture, so 1.5 may print as "1,5".
                    return Value.ToString();
                case KeywordType:
                    // The code is unboxed as int and passed to the name table. What text comes
                    // back depends on KeywordNames.
                    return KeywordNames.GetKeywordText((int)Value);
                case OperatorType:
                    return OperatorKind.GetOperatorText((int)Value);
                case SeparatorType:
                    return PunctuatorKind.GetPunctuatorText((int)Value);
                case EofType:
                    return "EOF";
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// Maps the literal kinds one to one onto LiteralType. Kind 11 is a literal for IsLiteral
        /// but reaches the default branch here and returns Unknown.
        /// </summary>
        public override LiteralType GetLiteralType()
        {
            switch (Type)
            {
                case StringType:
                    return LiteralType.String;
                case CharType:
                    return LiteralType.Char;
                case IntegerType:
                    return LiteralType.Integer;
                case LongType:
                    return LiteralType.Long;
                case DoubleType:
                    return LiteralType.Double;
                case DecimalType:
                    return LiteralType.Decimal;
                case KeywordType:
                    // Keyword values are unboxed as int, as in IsLiteral.
                    int value = (int)Value;

                    // Keyword codes 121 and 48 are reported as Boolean and 82 as Null. Any other
                    // keyword code, including the rest of IsLiteral's list, returns Unknown.
                    if (value == 121 || value == 48)
                        return LiteralType.Boolean;
                    if (value == 82)
                        return LiteralType.Null;
                    return LiteralType.Unknown;
                default:
                    return LiteralType.Unknown;
            }
        }

        /// <summary>
        /// Static lookup from a kind code to a lower-case name; it reads no token state. Codes 11,
        /// 14, 15 and anything unnamed return "unknown".
        /// </summary>
        public static string GetTypeName(int type)
        {
            switch (type)
            {
                case CommentType:
                    return "comment";
                case IdentifierType:
                    return "identifier";
                case StringType:
                    return "string";
                case CharType:
                    return "char";
                case IntegerType:
                    return "integer";
                case LongType:
                    return "long";
                case DoubleType:
                    return "double";
                case DecimalType:
                    return "decimal";
                case KeywordType:
                    return "keyword";
                case OperatorType:
                    return "operator";
                case SeparatorType:
                    return "separator";
                case EolType:
                    return "eol";
                case EofType:
                    return "eof";
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// This builds the default originalText. Keyword, operator and separator codes are
        /// translated to their text, and any other value uses its own ToString. The caller must
        /// make sure the value is not null.
        /// </summary>
        private string GetTokenValueString()
        {
            // Called from the positioned constructor, after the null check there. The keyword,
            // operator and separator branches unbox the value as int. A value of another boxed
            // type throws InvalidCastException during construction.
            switch (tokenType)
            {
                case KeywordType:
                    return KeywordNames.GetKeywordText((int)tokenValue);
                case OperatorType:
                    return OperatorKind.GetOperatorText((int)tokenValue);
                case SeparatorType:
                    return PunctuatorKind.GetPunctuatorText((int)tokenValue);
                default:
                    // Every other kind uses the value's own text. For example, a CharType token
                    // holding 'a' gets originalText "a", and an IntegerType token holding 42 gets
                    // "42".
                    return tokenValue.ToString();
            }
        }
    }
}
