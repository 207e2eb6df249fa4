/*
 * Maps integer keys to metadata operator names in a SortedList filled once by the static
 * constructor. ParseOperatorName looks up the int value of the operator token here, and for some
 * keys it swaps the stored unary name for a binary one when the declaration has more than one
 * parameter.
 */
using System.Collections;

using TalreLio.CodeObjectModel.Reflection;

namespace CodeParsing
{
	/// <summary>
	/// This class contains the operator dictionary.
    /// </summary>
	internal sealed class OperatorNameTable
	{
		/// <summary>
		/// This is the operator dictionary.
		/// </summary>
		public static SortedList OperatorNames;


		/// <summary>
		/// SortedList.Add throws on a duplicate key, so every key added here must be distinct.
		/// </summary>
		static OperatorNameTable()
		{
			// Init operator dictionary
			OperatorNames = new SortedList();
			// Key 5 keeps op_AddressOf only when Parameters is null or holds one entry; otherwise
			// ParseOperatorName uses op_BitwiseAnd.
			OperatorNames.Add(5, "op_AddressOf");

			// With two or more parameters, ParseOperatorName turns keys 0 and 1 into op_Addition
			// and op_Subtraction.
			OperatorNames.Add(0, "op_UnaryPlus");
			OperatorNames.Add(1, "op_UnaryNegation");
			OperatorNames.Add(6, "op_BitwiseOr");
			OperatorNames.Add(15, "op_Decrement");
			OperatorNames.Add(3, "op_Division");
			OperatorNames.Add(20, "op_Equality");
			OperatorNames.Add(7, "op_ExclusiveOr");
			OperatorNames.Add(12, "op_GreaterThan");
			OperatorNames.Add(23, "op_GreaterThanOrEqual");
			OperatorNames.Add(14, "op_Increment");
			OperatorNames.Add(21, "op_Inequality");
			OperatorNames.Add(18, "op_LeftShift");
			OperatorNames.Add(11, "op_LessThan");
			OperatorNames.Add(22, "op_LessThanOrEqual");
			OperatorNames.Add(4, "op_Modulus");
			OperatorNames.Add(2, "op_Multiply");
			OperatorNames.Add(9, "op_OnesComplement");
			// A ">>" lexed as two tokens is named op_RightShift by ParseOperatorName whatever this
			// entry holds.
			OperatorNames.Add(19, "op_RightShift");
			OperatorNames.Add(8, "op_LogicalNot");
			OperatorNames.Add(16, "op_LogicalAnd");
			OperatorNames.Add(17, "op_LogicalOr");
			OperatorNames.Add(10, "op_Assign");
			OperatorNames.Add(26, "op_MultiplicationAssignment");
			OperatorNames.Add(25, "op_SubtractionAssignment");
			OperatorNames.Add(31, "op_ExclusiveOrAssignment");
			OperatorNames.Add(32, "op_LeftShiftAssignment");
			OperatorNames.Add(28, "op_ModulusAssignment");
			OperatorNames.Add(24, "op_AdditionAssignment");
			OperatorNames.Add(29, "op_BitwiseAndAssignment");
			OperatorNames.Add(30, "op_BitwiseOrAssignment");
			OperatorNames.Add(27, "op_DivisionAssignment");
			OperatorNames.Add(33, "op_RightShiftAssignment");
			OperatorNames.Add(34, "op_MemberSelection");
		}
	}
}
