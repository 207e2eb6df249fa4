using System.Collections;

namespace Parsing
{
	/// <summary>
	/// Maps operator codes to their operator method names.
	/// </summary>
	internal sealed class OperatorNameTable
	{
		/// <summary>
		/// Keys are boxed ints, so lookups must also pass an int. Keys 0 and 1 hold the unary
		/// names, which the parser replaces for binary declarations.
		/// </summary>
		public static SortedList OperatorNames;

		static OperatorNameTable()
		{
			OperatorNames = new SortedList();
			OperatorNames.Add(0, "op_UnaryPlus");
			OperatorNames.Add(1, "op_UnaryNegation");
			OperatorNames.Add(2, "op_Multiply");
			OperatorNames.Add(3, "op_Division");
			// Code 5 maps to op_IntegerDivision, distinct from plain division.
			OperatorNames.Add(5, "op_IntegerDivision");
			OperatorNames.Add(33, "op_Concatenate");
			OperatorNames.Add(31, "op_LeftShift");
			OperatorNames.Add(32, "op_RightShift");
			OperatorNames.Add(7, "op_Equality");
			OperatorNames.Add(16, "op_Inequality");
			OperatorNames.Add(18, "op_LessThan");
			OperatorNames.Add(17, "op_GreaterThan");
			OperatorNames.Add(20, "op_GreaterThanOrEqual");
			OperatorNames.Add(19, "op_LessThanOrEqual");
		}
	}
}
