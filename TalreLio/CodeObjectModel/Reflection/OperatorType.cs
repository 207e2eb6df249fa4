/*
 * Integer codes for operator tokens, held as constants in a class that cannot be created. The
 * values run without gaps from 0 to 44, and callers compare them as plain ints.
 */
namespace TalreLio.CodeObjectModel.Reflection
{
	public sealed class OperatorType {    
		/// <summary>
		/// Zero is the code for an operator that was not recognised.
		/// </summary>
		public const int Unknown = 0;
    
		public const int Plus = 1;
    
		public const int Minus = 2;
    
		public const int Mul = 3;
    
		public const int Div = 4;
    
		public const int Mod = 5;
    
		public const int BitwiseAnd = 6;
    
		public const int BitwiseOr = 7;
    
		public const int Xor = 8;
    
		public const int Not = 9;
    
		public const int BitwiseComplement = 10;
    
		public const int Assign = 11;
    
		public const int Less = 12;
    
		public const int More = 13;
    
		public const int Question = 14;
    
		public const int Increment = 15;
    
		public const int Decrement = 16;
    
		/// <summary>
		/// Logical And and Or have their own codes, separate from BitwiseAnd (6) and BitwiseOr (7).
		/// </summary>
		public const int And = 17;
    
		public const int Or = 18;
    
		public const int ShiftLeft = 19;
    
		public const int ShiftRight = 20;
    
		public const int Equal = 21;
    
		public const int NotEqual = 22;
    
		public const int LessEqual = 23;
    
		public const int MoreEqual = 24;
    
		/// <summary>
		/// The gap between a compound assignment and its plain operator is not constant: PlusEqual
		/// is Plus + 24 and ShiftLeftEqual is ShiftLeft + 14. Map one to the other explicitly, not
		/// by adding an offset.
		/// </summary>
		public const int PlusEqual = 25;
    
		public const int MinusEqual = 26;
    
		public const int MulEqual = 27;
    
		public const int DivEqual = 28;
    
		public const int ModEqual = 29;
    
		public const int AndEqual = 30;
    
		public const int OrEqual = 31;
    
		public const int XorEqual = 32;
    
		public const int ShiftLeftEqual = 33;
    
		public const int ShiftRightEqual = 34;
    
		/// <summary>
		/// Dereference operator ( ->   )
		/// </summary>
		public const int Dereference = 35;
    
		public const int NamespaceAliasQualifier = 36;
    
		public const int NullCoalescing = 37;
    
		public const int AspExpressionEnd = 38;
    
		public const int DivInt = 39;
    
		public const int Exponent = 40;
    
		public const int ExponentAssign = 41;
    
		public const int DivIntAssign = 42;
    
		public const int ConcatAssign = 43;
    
		public const int Concat = 44;
    
		/// <summary>
		/// The private constructor stops instances from being made, so the class only groups the
		/// constants.
		/// </summary>
		private OperatorType() {}
	}
}
