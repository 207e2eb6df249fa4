using System.Drawing;

namespace Singletons
{
	/// <summary>
	/// The images of the package's markers and windows. Their resource images ship nowhere, so each
	/// is a blank placeholder of its size.
	/// </summary>
	internal static class MarkerImages
	{
		/// <summary>The busy animation of the splash window (32x32).</summary>
		public static Bitmap bigrotation
		{
			get { return new Bitmap(32, 32); }
		}

		/// <summary>The status image of an active item (16x16).</summary>
		public static Bitmap Pause
		{
			get { return new Bitmap(16, 16); }
		}

		/// <summary>The status image of a closed item (16x16).</summary>
		public static Bitmap Forward
		{
			get { return new Bitmap(16, 16); }
		}

		/// <summary>The status image of any other item (16x16).</summary>
		public static Bitmap Info
		{
			get { return new Bitmap(16, 16); }
		}
	}
}
