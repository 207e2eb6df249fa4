/*
 * Three single-bit flags that combine by OR; values 1, 2 and 4.
 */
namespace ErrorReporting
{
	[System.Flags]
	internal enum OptionFlags : int
	{
		FirstOption = 1 << 0,
		SecondOption = 1 << 1,
		ThirdOption = 1 << 2,
	}
}
