using System.Drawing;

namespace Analysis
{
	/// <summary>
	/// Colours the panels use where the IDE theme gives none.
	/// </summary>
	internal static class ThemeHelper
	{
		/// <summary>
		/// The colour of plain text in the IDE's own windows.
		/// </summary>
		public static Color GuiTextColor
		{
			get { return SystemColors.ControlText; }
		}
	}
}
