using System.Drawing;

namespace App
{
	/// <summary>
	/// Stands for the background colour of the analysis window's grids, Color.White (the colour
	/// their layout appearance gives them), used for borders that are not to show.
	/// </summary>
	internal static class ColorManager
	{
		public static Color GridBGColor
		{
			get { return Color.White; }
		}
	}
}
