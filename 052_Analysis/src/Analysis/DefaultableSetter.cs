using Infragistics.Win;

namespace Analysis
{
	/// <summary>
	/// Stands for setting FontData.Strikeout.
	/// </summary>
	internal static class DefaultableSetter
	{
		public static void Invoke(FontData fontData, DefaultableBoolean value)
		{
			fontData.Strikeout = value;
		}
	}
}
