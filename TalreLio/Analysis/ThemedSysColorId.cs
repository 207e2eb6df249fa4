using System.Drawing;

namespace Analysis
{
	/// <summary>
	/// Stands for the system colour of the environment background, SystemColors.Control, the
	/// colour ThemeService.GetThemedSysColor themes as the environment's.
	/// </summary>
	internal static class ThemedSysColorId
	{
		public static Color VSCOLOR_ENVIRONMENT
		{
			get { return SystemColors.Control; }
		}
	}
}
