using System;

namespace TalreLio.CodeObjectModel.Reflection
{
	/// <summary>
	/// Token kind codes; EOF matches TagType.EOF at 17 but the two sets are separate.
	/// </summary>
	public sealed class TokenType {    
		public const int Unknown = 0;
    
		public const int DocumentationComment = 1;
    
		public const int Identifier = 2;
    
		public const int Keyword = 3;
    
		public const int Operator = 4;
    
		public const int Separator = 5;
    
		public const int String = 6;
    
		public const int Char = 7;
    
		public const int Int32 = 8;
    
		public const int UInt32 = 9;
    
		public const int Int64 = 10;
    
		public const int UInt64 = 11;
    
		public const int Float = 12;
    
		public const int Double = 13;
    
		public const int Decimal = 14;
    
		public const int Single = 15;
    
		/// <summary>
		/// Represents the end of a line, which is not visable, but
		/// requierd of the compiler.
		/// </summary>
		public const int EOL = 16;
    
		/// <summary>
		/// Represents the end of a file, not visible but required for
		/// code generation, e.g. for routines expecting 
		/// </summary>
		public const int EOF = 17;
    
		/// <summary>
		/// Whitespace is tokenized explicitly, so formatting can be kept.
		/// </summary>
		public const int Space = 18;
    
		public const int Tab = 19;
    
		private TokenType() {}
	}
}
