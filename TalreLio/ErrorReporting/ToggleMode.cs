/*
 * One flag at bit 1, value 2; bit 0 has no member.
 */
namespace ErrorReporting
{
	[System.Flags]
	internal enum ToggleMode : int
	{
		Enabled = 1 << 1,
	}
}
