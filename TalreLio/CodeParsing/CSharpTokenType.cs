/*
 * Defines the integer token kinds and the token class used by a C# lexer and parser. Token2 pairs
 * a kind from TokenKind with a value whose runtime type depends on that kind: an int table index
 * for keywords, operators and punctuation, a string for identifiers, comments and string literals,
 * a boxed number or char for other literals, and null for end of file. The positional constructors
 * also record a source region and the token's text, taken from the keyword, operator or punctuator
 * text lookups or from the value's ToString unless given explicitly. Shared static tokens let
 * callers test lexed tokens against fixed ones with Equals, which matches kind and value but not
 * position. IsLiteral and GetLiteralType classify tokens for the object model's LiteralType.
 */
using System;
using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// Holds the kind codes as int constants; they are the tokenType values every switch in Token2
	/// dispatches on, and the private constructor keeps the class from being instantiated.
	/// </summary>
	internal sealed class TokenKind
	{
		// Comment

		public const int Comment =      0;

		// Tokens

		public const int Identifier =   1;
		public const int Keyword =      2;
		public const int Operator =     3;
		public const int Punctuation =  4;

		// Literals

		public const int String =       5;
		public const int Char =         6;
		public const int Int =          7;
		public const int UInt =         8;
		public const int Long =         9;
		public const int ULong =       10;
		public const int Float =       11;
		public const int Double =      12;
		public const int Decimal =     13;

		// Other

		public const int Other =       14;
		public const int EndOfFile =   15;
		public const int SingleChar =  16;
		public const int Empty =       17;


		private TokenKind()
		{
		}
	}


	#region Token2

	/// <summary>
	/// A token whose meaning is split between a kind code and a value object; every cast in the
	/// methods below assumes the value's boxed type matches the kind, for example an int for
	/// Keyword, Operator, Punctuation and Int, or a string for Identifier, Comment and String.
	/// </summary>
	internal sealed class Token2 : TokenBase
	{
		public Token2(int type, object val)
		{
			// Only kind and value are set here, so tokens built with this constructor, such as the
			// shared static ones, carry no region and no original text.
			tokenType  = type;
			tokenValue = val;
		}


		public Token2(int type, object val, int lin, int col, int len, int nl, int nc, int sl) : this(type, val)
		{
			// SimpleRegion takes column before line, so col and lin are passed in the reverse of
			// this constructor's parameter order, as are nc and nl, with sl last.
			tokenRegion = new SimpleRegion(col, lin, len, nc, nl, sl);
			// A null value skips the text lookup, since GetStrValue would call ToString on it;
			// originalText is then left unset.
			if(val != null) {
				// For a keyword with value 7 this stores the text KeywordNames2 gives for index 7;
				// for an Int holding 42 it stores "42".
				originalText = GetStrValue();
			}
		}


		public Token2(int type, object val, int lin, int col, int len, int nl, int nc, int sl, string sval) : this(type, val, lin, col, len, nl, nc, sl)
		{
			// The chained constructor runs first and may already have filled originalText from
			// GetStrValue; the source text given here then replaces it, even when sval is null.
			originalText = sval;
		}


		/// <summary>
		/// Shared, position-free tokens for comparing against lexed ones with Equals; the numbers
		/// are indices resolved by OperatorTokens, PunctuatorTokens and KeywordNames2, not
		/// character codes.
		/// </summary>
		static public readonly Token2 Operator0          = new Token2(TokenKind.Operator, 0);
		static public readonly Token2 Operator1          = new Token2(TokenKind.Operator, 1);
		static public readonly Token2 Operator2          = new Token2(TokenKind.Operator, 2);
		static public readonly Token2 Operator3          = new Token2(TokenKind.Operator, 3);
		static public readonly Token2 Operator4          = new Token2(TokenKind.Operator, 4);
		static public readonly Token2 Operator5          = new Token2(TokenKind.Operator, 5);
		static public readonly Token2 Operator6          = new Token2(TokenKind.Operator, 6);
		static public readonly Token2 Operator7          = new Token2(TokenKind.Operator, 7);
		static public readonly Token2 Operator8          = new Token2(TokenKind.Operator, 8);
		static public readonly Token2 Operator9          = new Token2(TokenKind.Operator, 9);
		static public readonly Token2 Operator10         = new Token2(TokenKind.Operator, 10);
		static public readonly Token2 Operator11         = new Token2(TokenKind.Operator, 11);
		static public readonly Token2 Operator12         = new Token2(TokenKind.Operator, 12);
		static public readonly Token2 Operator13         = new Token2(TokenKind.Operator, 13);
		static public readonly Token2 Operator14         = new Token2(TokenKind.Operator, 14);
		static public readonly Token2 Operator15         = new Token2(TokenKind.Operator, 15);
		static public readonly Token2 Operator16         = new Token2(TokenKind.Operator, 16);
		static public readonly Token2 Operator36         = new Token2(TokenKind.Operator, 36);
		static public readonly Token2 Operator17         = new Token2(TokenKind.Operator, 17);
		static public readonly Token2 Operator18         = new Token2(TokenKind.Operator, 18);
		static public readonly Token2 Operator19         = new Token2(TokenKind.Operator, 19);
		static public readonly Token2 Operator20         = new Token2(TokenKind.Operator, 20);
		static public readonly Token2 Operator21         = new Token2(TokenKind.Operator, 21);
		static public readonly Token2 Operator22         = new Token2(TokenKind.Operator, 22);
		static public readonly Token2 Operator23         = new Token2(TokenKind.Operator, 23);
		static public readonly Token2 Operator24         = new Token2(TokenKind.Operator, 24);
		static public readonly Token2 Operator25         = new Token2(TokenKind.Operator, 25);
		static public readonly Token2 Operator26         = new Token2(TokenKind.Operator, 26);
		static public readonly Token2 Operator27         = new Token2(TokenKind.Operator, 27);
		static public readonly Token2 Operator28         = new Token2(TokenKind.Operator, 28);
		static public readonly Token2 Operator29         = new Token2(TokenKind.Operator, 29);
		static public readonly Token2 Operator30         = new Token2(TokenKind.Operator, 30);
		static public readonly Token2 Operator31         = new Token2(TokenKind.Operator, 31);
		static public readonly Token2 Operator32         = new Token2(TokenKind.Operator, 32);
		static public readonly Token2 Operator33         = new Token2(TokenKind.Operator, 33);
		static public readonly Token2 Operator34         = new Token2(TokenKind.Operator, 34);
		static public readonly Token2 Operator35         = new Token2(TokenKind.Operator, 35);
		static public readonly Token2 Punctuation0       = new Token2(TokenKind.Punctuation, 0);
		static public readonly Token2 Punctuation1       = new Token2(TokenKind.Punctuation, 1);
		static public readonly Token2 Punctuation2       = new Token2(TokenKind.Punctuation, 2);
		static public readonly Token2 Punctuation3       = new Token2(TokenKind.Punctuation, 3);
		static public readonly Token2 Punctuation4       = new Token2(TokenKind.Punctuation, 4);
		static public readonly Token2 Punctuation5       = new Token2(TokenKind.Punctuation, 5);
		static public readonly Token2 Punctuation6       = new Token2(TokenKind.Punctuation, 6);
		static public readonly Token2 Punctuation7       = new Token2(TokenKind.Punctuation, 7);
		static public readonly Token2 Punctuation8       = new Token2(TokenKind.Punctuation, 8);
		static public readonly Token2 Punctuation9       = new Token2(TokenKind.Punctuation, 9);
		static public readonly Token2 Keyword0           = new Token2(TokenKind.Keyword, 0);
		static public readonly Token2 Keyword1           = new Token2(TokenKind.Keyword, 1);
		static public readonly Token2 Keyword2           = new Token2(TokenKind.Keyword, 2);
		static public readonly Token2 Keyword3           = new Token2(TokenKind.Keyword, 3);
		static public readonly Token2 Keyword4           = new Token2(TokenKind.Keyword, 4);
		static public readonly Token2 Keyword5           = new Token2(TokenKind.Keyword, 5);
		static public readonly Token2 Keyword6           = new Token2(TokenKind.Keyword, 6);
		static public readonly Token2 Keyword9           = new Token2(TokenKind.Keyword, 9);
		static public readonly Token2 Keyword10          = new Token2(TokenKind.Keyword, 10);
		static public readonly Token2 Keyword11          = new Token2(TokenKind.Keyword, 11);
		static public readonly Token2 Keyword12          = new Token2(TokenKind.Keyword, 12);
		static public readonly Token2 Keyword13          = new Token2(TokenKind.Keyword, 13);
		static public readonly Token2 Keyword14          = new Token2(TokenKind.Keyword, 14);
		static public readonly Token2 Keyword15          = new Token2(TokenKind.Keyword, 15);
		static public readonly Token2 Keyword16          = new Token2(TokenKind.Keyword, 16);
		static public readonly Token2 Keyword17          = new Token2(TokenKind.Keyword, 17);
		static public readonly Token2 Keyword18          = new Token2(TokenKind.Keyword, 18);
		static public readonly Token2 Keyword21          = new Token2(TokenKind.Keyword, 21);
		static public readonly Token2 Keyword23          = new Token2(TokenKind.Keyword, 23);
		static public readonly Token2 Keyword24          = new Token2(TokenKind.Keyword, 24);
		static public readonly Token2 Keyword26          = new Token2(TokenKind.Keyword, 26);
		static public readonly Token2 Keyword27          = new Token2(TokenKind.Keyword, 27);
		static public readonly Token2 Keyword28          = new Token2(TokenKind.Keyword, 28);
		static public readonly Token2 Keyword29          = new Token2(TokenKind.Keyword, 29);
		static public readonly Token2 Keyword30          = new Token2(TokenKind.Keyword, 30);
		static public readonly Token2 Keyword31          = new Token2(TokenKind.Keyword, 31);
		static public readonly Token2 Keyword37          = new Token2(TokenKind.Keyword, 37);
		static public readonly Token2 Keyword43          = new Token2(TokenKind.Keyword, 43);
		static public readonly Token2 Keyword47          = new Token2(TokenKind.Keyword, 47);
		static public readonly Token2 Keyword48          = new Token2(TokenKind.Keyword, 48);
		static public readonly Token2 Keyword49          = new Token2(TokenKind.Keyword, 49);
		static public readonly Token2 Keyword52          = new Token2(TokenKind.Keyword, 52);
		static public readonly Token2 Keyword53          = new Token2(TokenKind.Keyword, 53);
		static public readonly Token2 Keyword54          = new Token2(TokenKind.Keyword, 54);
		static public readonly Token2 Keyword55          = new Token2(TokenKind.Keyword, 55);
		static public readonly Token2 Keyword56          = new Token2(TokenKind.Keyword, 56);
		static public readonly Token2 Keyword57          = new Token2(TokenKind.Keyword, 57);
		static public readonly Token2 Keyword58          = new Token2(TokenKind.Keyword, 58);
		static public readonly Token2 Keyword60          = new Token2(TokenKind.Keyword, 60);
		static public readonly Token2 Keyword61          = new Token2(TokenKind.Keyword, 61);
		static public readonly Token2 Keyword72          = new Token2(TokenKind.Keyword, 72);
		static public readonly Token2 Keyword73          = new Token2(TokenKind.Keyword, 73);
		static public readonly Token2 Keyword74          = new Token2(TokenKind.Keyword, 74);
		static public readonly Token2 Keyword7           = new Token2(TokenKind.Keyword, 7);
		static public readonly Token2 Keyword8           = new Token2(TokenKind.Keyword, 8);
		/// <summary>
		/// Contextual words are Identifier tokens holding the word as a string, so Equals compares
		/// them by text: a lexed identifier "get" at any position equals ContextualGet.
		/// </summary>
		static public readonly Token2 ContextualAdd      = new Token2(TokenKind.Identifier, "add");
		static public readonly Token2 ContextualRemove   = new Token2(TokenKind.Identifier, "remove");
		static public readonly Token2 ContextualGet      = new Token2(TokenKind.Identifier, "get");
		static public readonly Token2 ContextualSet      = new Token2(TokenKind.Identifier, "set");
		static public readonly Token2 ContextualPartial  = new Token2(TokenKind.Identifier, "partial");
		static public readonly Token2 ContextualGlobal   = new Token2(TokenKind.Identifier, "global");
		static public readonly Token2 ContextualWhere    = new Token2(TokenKind.Identifier, "where");
		static public readonly Token2 ContextualYield    = new Token2(TokenKind.Identifier, "yield");
		static public readonly Token2 Keyword62          = new Token2(TokenKind.Keyword, 62);
		static public readonly Token2 ContextualAlias    = new Token2(TokenKind.Identifier, "alias");
		static public readonly Token2 Operator38         = new Token2(TokenKind.Operator, 38);
		static public readonly Token2 ContextualAsync    = new Token2(TokenKind.Identifier, "async");
		static public readonly Token2 ContextualAwait    = new Token2(TokenKind.Identifier, "await");
		/// <summary>
		/// Its value is null, which Equals tolerates because the EndOfFile case returns true
		/// without reading Value.
		/// </summary>
		static public readonly Token2 EndOfFile          = new Token2(TokenKind.EndOfFile, null);
		/// <summary>
		/// SingleChar tokens hold a char; Equals compares them by that char.
		/// </summary>
		static public readonly Token2 DollarChar         = new Token2(TokenKind.SingleChar, '$');
		static public readonly Token2 OpenBraceChar      = new Token2(TokenKind.SingleChar, '{');
		static public readonly Token2 CloseBraceChar     = new Token2(TokenKind.SingleChar, '}');


		// Equals ignorint Range, so we can find replaced tokens.
		public override bool Equals(IToken t)
		{
			// Kinds are checked before values because each case below unboxes both values to one
			// type, which would fail if the kinds differed.
			if(t == null) {
				return false;
			}
			
			if(t.Type != Type) {
				return false;
			}

			switch(t.Type) {
				case TokenKind.Identifier:
				case TokenKind.Comment:
				case TokenKind.String:
					// The string == operator compares contents, so two distinct string objects
					// with equal text match, and two null values also match.
					return (string)t.Value == (string)Value;
				case TokenKind.Keyword:
					// Keyword, operator and punctuation values are compared as table indices, so
					// Operator5 equals any lexed operator token with index 5.
					return (int)t.Value == (int)Value;
				case TokenKind.Operator:
					return (int)t.Value == (int)Value;
				case TokenKind.Punctuation:
					return (int)t.Value == (int)Value;
				case TokenKind.Char:
					return (char)t.Value == (char)Value;
				case TokenKind.Int:
					return (int)t.Value == (int)Value;
				case TokenKind.UInt:
					return (uint)t.Value == (uint)Value;
				case TokenKind.Long:
					return (long)t.Value == (long)Value;
				case TokenKind.ULong:
					return (ulong)t.Value == (ulong)Value;
				case TokenKind.Float:
					// Float and double use ==, under which a NaN value is never equal to itself,
					// so a NaN literal token would not match a copy of itself.
					return (float)t.Value == (float)Value;
				case TokenKind.Double:
					return (double)t.Value == (double)Value;
				case TokenKind.Decimal:
					return (decimal)t.Value == (decimal)Value;
				case TokenKind.EndOfFile:
					return true;
				case TokenKind.SingleChar:
					return (char)t.Value == (char)Value;
				// Empty tokens never compare equal, not even to another Empty token.
				case TokenKind.Empty:
					return false;
				// Kinds with no case here, such as Other, raise ParserException instead of
				// returning false.
				default:	
					throw new ParserException("error: unknown type");
			}
		}
		

		public override bool IsLiteral()
		{
			switch(Type) {
				case TokenKind.Int:
				case TokenKind.UInt:
				case TokenKind.Long:
				case TokenKind.ULong:
				case TokenKind.Float:
				case TokenKind.Double:
				case TokenKind.Decimal:
				case TokenKind.Char:
				case TokenKind.String:
					return true;
				case TokenKind.Keyword:
					// Keyword values 7, 8 and 75 count as literals; GetLiteralType maps 7 and 8 to
					// Boolean and 75 to Null, so the two methods must change together.
					int val = (int)Value;
					if(val == 7 || val == 8 || val == 75) {
						return true;
					}
					return false;
				default:
					return false;
			}
		}
		
		
		public override string ToString()
		{
			// SingleChar, Other and Empty tokens fall through to "unknown" here, although
			// GetStrValue would give a SingleChar's character, so a '{' token prints as "unknown"
			// while its original text is "{".
			switch(Type) {
				case TokenKind.Identifier:
				case TokenKind.String:
				case TokenKind.Int:
				case TokenKind.UInt:
				case TokenKind.Long:
				case TokenKind.ULong:
				case TokenKind.Float:
				case TokenKind.Double:
				case TokenKind.Decimal:
				case TokenKind.Char:
				case TokenKind.Comment:
					return Value.ToString();
				case TokenKind.Keyword:
					// Index-valued kinds are turned back into text through the same lookup tables
					// GetStrValue uses.
					return KeywordNames2.GetKeywordText((int)Value);
				case TokenKind.Operator:
					return OperatorTokens.GetOperatorText((int)Value);
				case TokenKind.Punctuation:
					return PunctuatorTokens.GetPunctuatorText((int)Value);
				case TokenKind.EndOfFile:
					return "EOF";
				default:
					// With no format arguments this simply yields the literal text "unknown".
					return String.Format("unknown");
			}
		}
		
		
		public override LiteralType GetLiteralType()
		{
			// Returns Unknown for every non-literal kind and for keywords other than 7, 8 and 75,
			// which matches what IsLiteral reports as non-literal.
			switch(Type) {
				case TokenKind.String:
					return LiteralType.String;
				case TokenKind.Char:
					return LiteralType.Char;
				case TokenKind.Int:
					return LiteralType.Integer;
				case TokenKind.UInt:
					return LiteralType.UnsignedInteger;
				case TokenKind.Long:
					return LiteralType.Long;
				case TokenKind.ULong:
					return LiteralType.UnsignedLong;
				case TokenKind.Float:
					return LiteralType.Single;
				case TokenKind.Double:
					return LiteralType.Double;
				case TokenKind.Decimal:
					return LiteralType.Decimal;
				case TokenKind.Keyword:
					int val = (int)Value;
					if(val == 7 || val == 8) {
						return LiteralType.Boolean;
					}
					if(val == 75) {
						return LiteralType.Null;
					}
					return LiteralType.Unknown; 
				default:
					return LiteralType.Unknown;
			}
		}
		
		
		/// <summary>
		/// Maps a kind code to a lowercase display name; SingleChar, Other, Empty and any
		/// out-of-range code give "unknown".
		/// </summary>
		static public string TypeName(int i)
		{
			switch(i) {
				case TokenKind.Comment:                 return "comment";
				case TokenKind.Identifier:              return "identifier";
				case TokenKind.Keyword:                 return "keyword";
				case TokenKind.Operator:                return "operator";
				case TokenKind.Punctuation:             return "punctuation";
				case TokenKind.String:                  return "string";
				case TokenKind.Char:                    return "char";
				case TokenKind.Int:                     return "int";
				case TokenKind.UInt:                    return "uint";
				case TokenKind.Long:                    return "long";
				case TokenKind.ULong:                   return "ulong";
				case TokenKind.Float:                   return "float";
				case TokenKind.Double:                  return "double";
				case TokenKind.Decimal:                 return "decimal";
				case TokenKind.EndOfFile:               return "eof";
				default:
					return "unknown";
			}
		}


		/// <summary>
		/// Builds the text stored as originalText by the positional constructor, which calls it
		/// only for a non-null value; index kinds go through their lookup tables, while every other
		/// kind, SingleChar included, uses the value's ToString, so a '$' token yields "$".
		/// </summary>
		string GetStrValue()
		{
			switch(tokenType) {
				case TokenKind.Keyword:
					return KeywordNames2.GetKeywordText((int)tokenValue);
				case TokenKind.Operator:
					return OperatorTokens.GetOperatorText((int)tokenValue);
				case TokenKind.Punctuation:
					return PunctuatorTokens.GetPunctuatorText((int)tokenValue);
				default:
					return tokenValue.ToString();
			}
		}
	}

	#endregion Token2
}
