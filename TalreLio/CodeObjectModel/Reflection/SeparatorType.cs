/*
 * Integer codes for separator tokens, from 0 (unknown) to 16 without gaps, held as constants in a
 * class that cannot be created.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class SeparatorType {    
		public const int Unknown = 0;
    
		public const int OpenCurlyBrace = 1;
    
		public const int CloseCurlyBrace = 2;
    
		public const int OpenBrace = 3;
    
		public const int CloseBrace = 4;
    
		public const int OpenSquareBracket = 5;
    
		public const int CloseSquareBracket = 6;
    
		public const int Period = 7;
    
		public const int Comma = 8;
    
		public const int Colon = 9;
    
		public const int Semicolon = 10;
    
		public const int Diez = 11;
    
		public const int ExclamationMark = 12;
    
		public const int Dollar = 13;
    
		/// <summary>
		/// This has the same value, 14, as OperatorType.Question, so a code only has meaning
		/// together with the class it came from.
		/// </summary>
		public const int Question = 14;
    
		public const int XMLEmbeddedStart = 15;
    
		public const int XMLEmbeddedEnd = 16;
    
		private SeparatorType() {}
	}
}
