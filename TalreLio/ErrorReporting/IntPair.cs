/*
 * Holds two private ints, laid out sequentially as C# structs are by default.
 */
namespace ErrorReporting
{
	internal struct IntPair
	{
		private int first;
		private int second;
	}
}
