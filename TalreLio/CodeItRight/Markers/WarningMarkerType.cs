using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace TalreLio.CodeItRight.Markers
{
	/// <summary>
	/// Defines a custom warning marker type
	/// </summary>
	[Guid("BA34F28B-6D50-492D-B33C-7512F26755EC")]
	public sealed class WarningMarkerType : BaseIRMarkerType
	{
		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="WarningMarkerType"/> class.
		/// </summary>
		public WarningMarkerType()
		{
			// White text on a blue background is the high-color pair the IDE reads for this
			// marker.
			HiForeground = System.Drawing.Color.White;
			HiBackground = System.Drawing.Color.FromArgb(89, 89, 197);
			// The glyph uses the same blue as the text background so the margin matches the marked
			// span.
			GlyphBackground = HiBackground;
			
			// Only these four version strings get the maroon foreground and white line; any other
			// version keeps the base class defaults.
			if (TalreLio.Core.Constants.Version == "11.0" || TalreLio.Core.Constants.Version == "12.0" || TalreLio.Core.Constants.Version == "14.0" || TalreLio.Core.Constants.Version == "15.0")
			{
				Foreground = Microsoft.VisualStudio.TextManager.Interop.COLORINDEX.CI_MAROON;
				HiLine = System.Drawing.Color.White;
			}
		}
		#endregion

		private static WarningMarkerType provider = new WarningMarkerType();

		#region Properties
		/// <summary>
		/// Gets the instance.
		/// </summary>
		/// <value>
		/// The instance.
		/// </value>
		public static WarningMarkerType Instance => provider;

		/// <summary>
		/// Gets the marker ID.
		/// </summary>
		/// <value>
		/// The marker ID.
		/// </value>
		public override int MarkerID
		{
			get
			{
				return 4;
			}
		}
		#endregion

		#region IVsMergableUIItem Implementation

		/// <summary>
		/// Returns the non-localized canonical name of the marker type.
		/// </summary>
		/// <param name="pbstrNonLocalizeName">The canonical name.</param>
		/// <returns></returns>
		public override int GetCanonicalName(out string pbstrNonLocalizeName)
		{
			pbstrNonLocalizeName = "CodeIt.Right Warning Marker";
			return VSConstants.S_OK;
		}

		/// <summary>
		/// When implemented by a class, gets a merge-ready description.
		/// </summary>
		/// <param name="pbstrDesc">Returns merge-ready description.</param>
		/// <returns></returns>
		public override int GetDescription(out string pbstrDesc)
		{
			pbstrDesc = "CodeIt.Right Warning Marker";
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Returns the merge-ready display name.
		/// </summary>
		/// <param name="pbstrDisplayName">Returns the display name.</param>
		/// <returns></returns>
		public override int GetDisplayName(out string pbstrDisplayName)
		{
			pbstrDisplayName = "CodeIt.Right Warning Marker";
			return VSConstants.S_OK;
		}
		#endregion
	}
}
