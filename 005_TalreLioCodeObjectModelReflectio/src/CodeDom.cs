using System;
using System.CodeDom.Compiler;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// This class sorts out operator types.
	/// </summary>
	public sealed class OperatorType
	{
		/// <summary>
		/// Unknown operator type.
		/// </summary>
		public const int Unknown			=  0;
		/// <summary>
		/// The plus sign.
		/// </summary>
		public const int Plus				=  1;
		/// <summary>
		/// The minus sign.
		/// </summary>
		public const int Minus				=  2;
		/// <summary>
		/// The multiplier sign.
		/// </summary>
		public const int Mul				=  3;
		/// <summary>
		/// The division sign.
		/// </summary>
		public const int Div				=  4;
		/// <summary>
		/// The modulator sign.
		/// </summary>
		public const int Mod				=  5;
		/// <summary>
		/// The binary AND.
		/// </summary>
		public const int BitwiseAnd			=  6;
		/// <summary>
		/// The binary OR.
		/// </summary>
		public const int BitwiseOr			=  7;
		/// <summary>
		/// The bitwise exclusive OR.
		/// </summary>
		public const int Xor				=  8;
		/// <summary>
		/// The not operator.
		/// </summary>
		public const int Not				=  9;
		/// <summary>
		/// The bitwise complement operator.
		/// </summary>
		public const int BitwiseComplement	= 10;
		/// <summary>
		/// The assignment operator.
		/// </summary>
		public const int Assign				= 11;
		/// <summary>
		/// The less than operator.
		/// </summary>
		public const int Less				= 12;
		/// <summary>
		/// The more than operator.
		/// </summary>
		public const int More				= 13;
		/// <summary>
		/// The question mark operator.
		/// </summary>
		public const int Question			= 14;
		/// <summary>
		/// The increment operator.
		/// </summary>
		public const int Increment			= 15;
		/// <summary>
		/// The decrement operator.
		/// </summary>
		public const int Decrement			= 16;
		/// <summary>
		/// The logical AND.
		/// </summary>
		public const int And				= 17;
		/// <summary>
		/// The logical OR.
		/// </summary>
		public const int Or					= 18;
		/// <summary>
		/// Shift left.
		/// </summary>
		public const int ShiftLeft			= 19;
		/// <summary>
		/// Shift right.
		/// </summary>
		public const int ShiftRight			= 20;
		/// <summary>
		/// Equal.
		/// </summary>
		public const int Equal				= 21;
		/// <summary>
		/// Not equal.
		/// </summary>
		public const int NotEqual			= 22;
		/// <summary>
		/// Less or equal.
		/// </summary>
		public const int LessEqual			= 23;
		/// <summary>
		/// More or equal.
		/// </summary>
		public const int MoreEqual			= 24;
		/// <summary>
		/// Plus assign.
		/// </summary>
		public const int PlusEqual			= 25;
		/// <summary>
		/// Minus assign.
		/// </summary>
		public const int MinusEqual			= 26;
		/// <summary>
		/// Multiply assign.
		/// </summary>
		public const int MulEqual			= 27;
		/// <summary>
		/// Division assign.
		/// </summary>
		public const int DivEqual			= 28;
		/// <summary>
		/// Modulus assign.
		/// </summary>
		public const int ModEqual			= 29;
		/// <summary>
		/// AND assign.
		/// </summary>
		public const int AndEqual			= 30;
		/// <summary>
		/// OR assign.
		/// </summary>
		public const int OrEqual			= 31;
		/// <summary>
		/// Exclusive OR assign.
		/// </summary>
		public const int XorEqual			= 32;
		/// <summary>
		/// Shift left assign.
		/// </summary>
		public const int ShiftLeftEqual		= 33;
		/// <summary>
		/// Shift right assign.
		/// </summary>
		public const int ShiftRightEqual	= 34;
		/// <summary>
		/// The pointer dereference operator or multiplication.
		/// </summary>
		public const int Dereference		= 35;
		/// <summary>
		/// Separates an alias from a qualified name, as in the C# token '::'.
		/// </summary>
		public const int NamespaceAliasQualifier = 36;
		/// <summary>
		/// Represents the NULL coalescing operator.
		/// For the expression 'arg1 ?? arg2' comprise arg2 if arg1 is null.
		/// </summary>
		public const int NullCoalescing = 37;
		/// <summary>
		/// Represents the end symbol of an asp.net embedded expression '&gt;%'.
		/// </summary>
		public const int AspExpressionEnd = 38;
		/// <summary>
		/// Represents the integer division operator 'DIV'.
		/// </summary>
		public const int DivInt = 39;
		/// <summary>
		/// Represents the exponent operator '**'.
		/// </summary>
		public const int Exponent = 40;
		/// <summary>
		/// Represents the exponent assignment operator '**='.
		/// </summary>
		public const int ExponentAssign = 41;
		/// <summary>
		/// Represents the integer division assignment operator '\\='.
		/// </summary>
		public const int DivIntAssign = 42;
		/// <summary>
		/// Represents the concatenatation assignment operator '&='.
		/// </summary>
		public const int ConcatAssign = 43;
		/// <summary>
		/// Represents the concatenatation operator '&'.
		/// </summary>
		public const int Concat = 44;

		/// <summary>
		/// The private constructor keeps this class a holder of constants only.
		/// </summary>
		private OperatorType() {}
	}
	
	/// <summary>
	/// This class sorts out separator types.
	/// </summary>
	public sealed class SeparatorType
	{
		/// <summary>
		/// Unknown separator type.
		/// </summary>
		public const int Unknown			=  0;
		/// <summary>
		/// Open curly brace.
		/// </summary>
		public const int OpenCurlyBrace		=  1;
		/// <summary>
		/// Close curly brace.
		/// </summary>
		public const int CloseCurlyBrace	=  2;
		/// <summary>
		/// Open brace.
		/// </summary>
		public const int OpenBrace			=  3;
		/// <summary>
		/// Close brace.
		/// </summary>
		public const int CloseBrace			=  4;
		/// <summary>
		/// Open square bracket.
		/// </summary>
		public const int OpenSquareBracket	=  5;
		/// <summary>
		/// Close square bracket.
		/// </summary>
		public const int CloseSquareBracket	=  6;
		/// <summary>
		/// The period.
		/// </summary>
		public const int Period				=  7;
		/// <summary>
		/// The comma.
		/// </summary>
		public const int Comma				=  8;
		/// <summary>
		/// The colon.
		/// </summary>
		public const int Colon				=  9;
		/// <summary>
		/// Semicolon.
		/// </summary>
		public const int Semicolon			= 10;
		/// <summary>
		/// The diez character '#'.
		/// </summary>
		public const int Diez				= 11;
		/// <summary>
		/// Represents the exclamation mark '!'.
		/// </summary>
		public const int ExclamationMark	= 12;
		/// <summary>
		/// Represents the dollar sign '$'.
		/// </summary>
		public const int Dollar				= 13;
		/// <summary>
		/// Represents the question mark '?'.
		/// </summary>
		public const int Question			= 14;
		/// <summary>
		/// Represents the start of an XML enmbedded expression in VB.NET '&lt;%='.
		/// </summary>
		public const int XMLEmbeddedStart	= 15;
		/// <summary>
		/// Represents the end of an XML enmbedded expression in VB.NET '%&gt;'.
		/// </summary>
		public const int XMLEmbeddedEnd		= 16;

		/// <summary>
		/// The private constructor keeps this class a holder of constants only.
		/// </summary>
		private SeparatorType() {}
	}

	/// <summary>
	/// This class sorts out tag types.
	/// </summary>
	public sealed class TagType
	{
		/// <summary>
		/// This is a (XML) document declaration.
		/// For example '&lt;?xml version="1.0" ... &gt;'.
		/// </summary>
		public const int DocTypeTag			= 0;
		/// <summary>
		/// This is an (XML) opening tag.
		/// For example '&lt;summary&gt;'.
		/// </summary>
		public const int OpenTag			= 1;
		/// <summary>
		/// This is an (XML) closing tag.
		/// For example '&lt;/summary&gt;'.
		/// </summary>
		public const int CloseTag			= 2;
		/// <summary>
		/// General text.
		/// </summary>
		public const int GeneralText		= 3;
		/// <summary>
		/// A directive tag found in ASP.NET.
		/// For example '&lt;%@ ... %&gt;'.
		/// </summary>
		public const int DirectiveTag		= 4;
		/// <summary>
		/// A code tag found in ASP or in ASP.NET.
		/// For example '&lt;% ... %&gt;'.
		/// </summary>
		public const int CodeTag			= 5;
		/// <summary>
		/// A common HTML comment. 
		/// For example '&lt;!-- ... --&gt;'.
		/// </summary>
		public const int HtmlCommentTag		= 6;
		/// <summary>
		/// A comment spanned over &lt;%-- ... --%&gt; tags.
		/// </summary>
		public const int ServerCommentTag	= 7;
		/// <summary>
		/// A tag that binds a value to an html tag. For example '&lt;%# ... %&gt;'.
		/// </summary>
		public const int DataBindingTag		= 8;
		/// <summary>
		/// Codes run from 0 with no gap and Unknown is 20, the last value, unlike the other groups
		/// where Unknown is 0.
		/// </summary>
		public const int ServerSourceText	= 9;
		/// <summary>
		/// Server script tag.
		/// </summary>
		public const int ServerScriptTag	= 10;
		/// <summary>
		/// A code expression found in ASP.NET. For example '&lt;%= ... %&gt;'.
		/// </summary>
		public const int CodeExpression		= 11;
		/// <summary>
		/// A control tag that must be register with a specific tag prefix.
		/// </summary>
		public const int ControlTag			= 12;
		/// <summary>
		/// A code tag found in Java. For example '&lt;code&gt;'.
		/// </summary>
		public const int CodeTagOpen		= 13;
		/// <summary>
		/// A code tag found in Java. For example '&lt;/code&gt;'.
		/// </summary>
		public const int CodeTagClose		= 14;
		/// <summary>
		/// AspNetExpression and XmlCdataOpenTag carry no further description; callers rely on the
		/// numeric values, so they must not be renumbered.
		/// </summary>
		public const int AspNetExpression	= 15;
		public const int XmlCdataOpenTag	= 16;
		/// <summary>
		/// End of file.
		/// </summary>
		public const int EOF				= 17;
		/// <summary>
		/// An empty XML element. For example '&lt;emptyElement /&gt;'.
		/// </summary>
		public const int EmptyTag			= 18;
		/// <summary>
		/// A cdata tag.
		/// </summary>
		public const int CdataTag			= 19;
		/// <summary>
		/// Unknown tag type.
		/// </summary>
		public const int Unknown			= 20;
	}
	
	/// <summary>
	/// This class sorts out token types.
	/// </summary>
	public sealed class TokenType
	{
		/// <summary>
		/// Unknown token type.
		/// </summary>
		public const int Unknown				=  0;
		/// <summary>
		/// A documentation comment.
		/// </summary>
		public const int DocumentationComment	=  1;
		/// <summary>
		/// An identifier.
		/// </summary>
		public const int Identifier				=  2;
		/// <summary>
		/// A keyword.
		/// </summary>
		public const int Keyword				=  3;
		/// <summary>
		/// An operator.
		/// </summary>
		public const int Operator				=  4;
		/// <summary>
		/// A separator.
		/// </summary>
		public const int Separator				=  5;
		/// <summary>
		/// A literal string.
		/// </summary>
		public const int String					=  6;
		/// <summary>
		/// A literal character.
		/// </summary>
		public const int Char					=  7;
		/// <summary>
		/// A literal signed 32 bit integer.
		/// </summary>
		public const int Int32					=  8;
		/// <summary>
		/// A literal unsigned 32 bit integer.
		/// </summary>
		public const int UInt32					=  9;
		/// <summary>
		/// A literal signed 64 bit integer.
		/// </summary>
		public const int Int64					= 10;
		/// <summary>
		/// A literal unsigned 64 bit integer.
		/// </summary>
		public const int UInt64					= 11;
		/// <summary>
		/// A literal float value.
		/// </summary>
		public const int Float					= 12;
		/// <summary>
		/// A literal double value.
		/// </summary>
		public const int Double					= 13;
		/// <summary>
		/// A literal decimal value.
		/// </summary>
		public const int Decimal				= 14;
		/// <summary>
		/// A literal single value.
		/// </summary>
		public const int Single					= 15;
		/// <summary>
		/// An EOL token.
		/// </summary>
		public const int EOL					= 16;
		/// <summary>
		/// End of file.
		/// </summary>
		public const int EOF					= 17;
		/// <summary>
		/// A [space] token.
		/// </summary>
		public const int Space					= 18;
		/// <summary>
		/// A [tab] token.
		/// </summary>
		public const int Tab					= 19;

		private TokenType() {}
	}

	/// <summary>
	/// Carries the compiler errors from a failed template run; T4Errors is null when the
	/// message-only constructors are used.
	/// </summary>
	public sealed class T4Exception : Exception
	{
		/// <summary>
		/// The collection is stored as given, and later changes to it show through T4Errors.
		/// </summary>
		private CompilerErrorCollection t4Errors;

		public T4Exception() 
		{
		}

		public T4Exception(String message)
			: base(message)
		{
		}

		public T4Exception(String message, CompilerErrorCollection t4Errors)
			: base(message)
		{
			this.t4Errors = t4Errors;
		}

		public CompilerErrorCollection T4Errors
		{
			get
			{
				return this.t4Errors;
			}
		}
	}

	/// <summary>
	/// Helper class that classifies to which method(Get or Set) to append lines.
	/// </summary>
	public sealed class GetSet
	{
		public const int Nothing    = 0;
		public const int Get        = 1;
		public const int Set        = 2;
		/// <summary>
		/// Both is 4, not Get | Set (3), so a bitwise test of Both against Get or Set finds
		/// neither; compare for equality.
		/// </summary>
		public const int Both       = 4;

		public GetSet()
		{
		}
	}

	/// <summary>
	/// Defines globaly used additional properties.
	/// </summary>
	[Serializable]
	public sealed class GlobalProperty
	{
		private String _name;
		private String _value;
		
		public GlobalProperty()
		{
		}

		public GlobalProperty(String name, String value)
			: this()
		{
			this._name = name;
			this._value = value;
		}

		public String Name
		{
			get
			{
				return _name;
			}

			set
			{
				_name = value;
			}
		}

		public String Value
		{
			get
			{
				return _value;
			}

			set
			{
				_value = value;
			}
		}
	}
}
