using System.Drawing;

namespace Analysis
{
	/// <summary>
	/// Turns the colour names severity attributes carry ("Black", "Red", "#FF8000") into colours.
	/// </summary>
	internal static class ConversionTools
	{
		public static Color StringToColor(string value)
		{
			return ColorTranslator.FromHtml(value);
		}
	}
}
